/*
 * Builds and reads back the attribute item frames of the Excel data definition dialog on the
 * spreadsheet view. SetAttrItemList reads the saved setting and places one frame per item at its
 * absolute position. Static text, marker comments, widened items and value-mapped items each take
 * their own branch. Items that carry refine keys are not framed one by one; their locations are
 * collected and passed to SetAreaGroupRanges, which builds the DataLink.Count frame, then the area
 * range frame, then the group frame, because each step looks up the frame made by the step before
 * it. The reverse path (GetCellRange, TryGetAttrItemList, GetStaticItemList,
 * GetAttrItemRefineKeysList) turns the frames back into items whose row and column are relative to
 * the main range frame. IsDirLeftRight switches orientation everywhere: when false, items run
 * across columns and room and floor cells sit at row offsets; when true, the two axes swap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Tools;

using SpreadsheetGear;

namespace ValleLia.Commands
{
    #region   DataLinkDefineExcelDialog クラス
    /// <summary>
    /// Excelデータ定義ダイアログ
    /// </summary>
    public partial class DataLinkDefineExcelDialog : System.Windows.Forms.Form, IHelpTopic, IMoveFocusByEnterKey
    {
        #region   属性リスト

        /// <summary>
        /// 属性リストの設定
        /// </summary>
        /// <param name="isFailEditCell">セル編集の有効化に失敗している場合はtrue、それ以外はfalse</param>
        private void SetAttrItemList(ref bool isFailEditCell)
        {
            // Reset first so a true passed in by the caller does not survive; from here on it only
            // turns true, when any static item reports a failure.
            isFailEditCell = false;

            // ExcelDataSettingの属性項目情報を取得し、属性フレームを生成して追加します。
            int staticItemIndex = 0;
            // Every item is placed on the main range's sheet, so roomFloorDict ends up with at
            // most one key, this sheetIndex.
            int sheetIndex = spreadsheetGearView.GetSheetIndex(this.setting.CellRange.MainRange.SheetName);
            DataLinkCellRange mainRange = this.setting.CellRange.MainRange;
            Dictionary<int, List<RefineKeysLocation>> roomFloorDict = new Dictionary<int, List<RefineKeysLocation>>();
            int index;
            for (index = 0; index < setting.AttrItemList.Count; index++)
            {
                var attrItem = setting.AttrItemList[index];
                // Item positions are taken in terms of mainRange; each frame below is placed at
                // this absolute row and column.
                var row = attrItem.GetAbsoluteRow(mainRange);
                var column = attrItem.GetAbsoluteColumn(mainRange);

                // Items without valid static text are attribute items; the else branch at the
                // bottom handles static text cells.
                if (!attrItem.IsValidStaticText)
                {
                    var refineKeys = attrItem.RefineKeys;
                    // Items with refine keys get no frame of their own here; only their cell and
                    // their room and floor positions are recorded, and SetAreaGroupRanges later
                    // turns the whole list into the count, area and group frames.
                    if (refineKeys != null)
                    {
                        int offsetFloor = 0;
                        bool floorPosValid = false;
                        // The floor position counts only if floors come from the drawing and
                        // IsUseFloor is set, or, when they do not come from the drawing, if the
                        // key has a non-empty FloorName. Otherwise FloorPos keeps its default, and
                        // SetGroupForAreaFrame stops at the first location where ValidFloorPos is
                        // false.
                        if (this.setting.IsRoomFloorFromDrawing)
                        {
                            if (this.setting.IsUseFloor)
                            {
                                floorPosValid = true;
                                offsetFloor = refineKeys.OffsetFloorName;
                            }
                        }
                        else if (!string.IsNullOrEmpty(refineKeys.FloorName))
                        {
                            floorPosValid = true;
                            offsetFloor = refineKeys.OffsetFloorName;
                        }
                        int offsetRoom = refineKeys.OffsetRoomName;

                        var pos = new RefineKeysLocation();
                        pos.SheetIndex = sheetIndex;
                        pos.Row = row;
                        pos.Column = column;
                        pos.ValidFloorPos = floorPosValid;
                        // Offsets run across the direction of the items. For an item at row 5,
                        // column 3 with OffsetRoomName 2, RoomPos is row 7 when not left-right,
                        // and column 5 when left-right.
                        if (!IsDirLeftRight)
                        {
                            if (floorPosValid)
                            {
                                pos.FloorPos = offsetFloor + row;
                            }
                            pos.RoomPos = offsetRoom + row;
                        }
                        else
                        {
                            if (floorPosValid)
                            {
                                pos.FloorPos = offsetFloor + column;
                            }
                            pos.RoomPos = offsetRoom + column;
                        }
                        // The list is created when the sheet is first seen; locations are appended
                        // in AttrItemList order and sorted later.
                        if (!roomFloorDict.ContainsKey(sheetIndex))
                        {
                            roomFloorDict.Add(sheetIndex, new List<RefineKeysLocation>());
                        }
                        roomFloorDict[sheetIndex].Add(pos);
                    }
                    else if (attrItem.PropertyID == "Marker.Comments")
                    {
                        // Marker comments get their own frame setup and skip the property ID
                        // registration below, which only applies to the final else branch.
                        this.SetMarkerCommentsAttrItem(sheetIndex, row, column);   //マーカーコメント
                    }
                    else
                    {
                        // A widened item spans CellCount cells in one direction; for example
                        // IsColumn with CellCount 3 gives a 3 by 1 frame, otherwise a 1 by 3
                        // frame. TryGetAttrItemList builds this same Widen object back from the
                        // frame's width and height.
                        if (attrItem.Widen != null)
                        {
                            var widen = attrItem.Widen;
                            int w, h;
                            if (widen.IsColumn)
                            {
                                w = widen.CellCount;
                                h = 1;
                            }
                            else
                            {
                                w = 1;
                                h = widen.CellCount;
                            }
                            this.spreadsheetGearView.AddAttrItemInMainRangeFrame(attrItem.PropertyID, sheetIndex, row, column, w, h);

                            // The frame just added is looked up again by property ID so that both
                            // size flags can be set on it.
                            var nf = this.spreadsheetGearView.FrameList.GetAttrItemFrame(attrItem.PropertyID);
                            nf.FixHeightOnCanMove = true;
                            nf.FixWidthOnCanMove = true;
                        }
                        else
                        {
                            bool isAdded = false;
                            // With two or more Excel values in the first value mapping, the frame
                            // is widened to cover that many consecutive cells; with fewer values
                            // or no mapping, the default-size frame below is used.
                            if (valueMappingDict.ContainsKey(attrItem.PropertyID))
                            {
                                var valueMapping = valueMappingDict[attrItem.PropertyID];
                                if (valueMapping.Count > 0 && valueMapping[0].ExcelValueList != null)
                                {
                                    // Excel値リストの数が2以上ならば、結合セルの幅も広げておく
                                    int ls = valueMapping[0].ExcelValueList.Length;
                                    if (ls >= 2)
                                    {
                                        int w = 0;
                                        int h = 0;
                                        int r = row;
                                        int c = column;
                                        int j;
                                        // Each step reads the cell at (r, c) and moves past it, so
                                        // merged cells are counted with their full size. Not
                                        // left-right with 2 values, where the first cell is merged
                                        // over 2 columns and the next is 1 column: c moves 2 then
                                        // 1, w becomes 3, and h is the row count of the last cell.
                                        // Left-right accumulates rows into h instead. A null cell
                                        // leaves r and c unchanged, so the same position is read
                                        // again on the next step.
                                        for (j = 0; j < ls; j++)
                                        {
                                            IRange cell = this.spreadsheetGearView.GetCell(sheetIndex, r, c, true);
                                            if (cell != null)
                                            {
                                                if (!IsDirLeftRight)
                                                {
                                                    c += cell.ColumnCount;
                                                    w += cell.ColumnCount;
                                                    h = cell.RowCount;
                                                }
                                                else
                                                {
                                                    w = cell.ColumnCount;
                                                    h += cell.RowCount;
                                                    r += cell.RowCount;
                                                }
                                            }
                                        }
                                        this.spreadsheetGearView.AddAttrItemInMainRangeFrame(attrItem.PropertyID, sheetIndex, row, column, w, h);
                                        isAdded = true;
                                    }
                                }
                            }
                            // Fallback for items without a multi-value mapping: the overload
                            // without a width and height.
                            if (!isAdded)
                            {
                                this.spreadsheetGearView.AddAttrItemInMainRangeFrame(attrItem.PropertyID, sheetIndex, row, column);
                            }
                        }
                        // Registering the property ID here matters, because TryGetAttrItemList
                        // walks these keys to rebuild the list that is saved; an item left out
                        // here is not written back.
                        this.spreadsheetGearView.AttrItemPropertyIDs[attrItem.PropertyID] = false;
                        this.spreadsheetGearView.AddAttrItemsInSubRangeFrame(attrItem.PropertyID, null);
                    }
                }
                else
                {
                    // 静的項目
                    bool isFail = false;
                    // staticItemIndex counts only static items, so they get consecutive indexes 0,
                    // 1, 2 and so on, whatever their position in AttrItemList.
                    this.spreadsheetGearView.AddStaticItemInMainRangeFrame(attrItem.StaticText, sheetIndex, staticItemIndex, row, column, ref isFail);
                    // Keeps the first failure: once isFailEditCell is true, later successes do not
                    // clear it.
                    if (!isFailEditCell)
                    {
                        isFailEditCell = isFail;
                    }
                    this.spreadsheetGearView.AddStaticItemsInSubRangeFrame(staticItemIndex);
                    staticItemIndex++;
                }
            }

            //電力平面図の電板
            if (this.elBoardLink != null)
            {
                // The board frame is placed at its range offset from the main range's top-left
                // cell. Its label is the fixed text plus a line break and the board type text.
                var range = this.elBoardLink.Range;
                var nameText = "盤の管理" + "\r\n" + this.Command.GetElBoardTypeText(this.elBoardLink);
                this.spreadsheetGearView.AddElBoardLinkInRangeFrame(sheetIndex, mainRange.Row + range.Row, mainRange.Column + range.Column, range.ColumnCount, range.RowCount, nameText);
                // Registered under "ElBoardLink" so it is listed among the property IDs;
                // TryGetAttrItemList skips a frame with this ID when it saves.
                this.spreadsheetGearView.AttrItemPropertyIDs["ElBoardLink"] = false;
            }

            // Runs after the loop because it needs every refine-key location gathered before it
            // can check contiguity and total size.
            this.SetAreaGroupRanges(roomFloorDict);
        }

        /// <summary>
        /// 部屋・床範囲フレームとグループ範囲フレームを設定する
        /// </summary>
        /// <param name="roomFloorDict">部屋・グループの位置情報を含んだディクショナリ</param>
        private void SetAreaGroupRanges(Dictionary<int, List<RefineKeysLocation>> roomFloorDict)
        {
            // A null or empty dictionary, for example when no item had refine keys, adds no count,
            // area or group frame.
            if (roomFloorDict != null && roomFloorDict.Count > 0)
            {
                foreach (int sheetIndex in roomFloorDict.Keys)
                {
                    // 左右方向でなければ列でソート、左右方向なら行でソート
                    var location = roomFloorDict[sheetIndex];
                    // Locations must be in sheet order along the item direction, because the
                    // checks in the following methods require each cell to start exactly where the
                    // previous one ends.
                    if (!IsDirLeftRight)
                    {
                        location.Sort(CompareRefineKeysColumn);
                    }
                    else
                    {
                        location.Sort(CompareRefineKeysRow);
                    }

                    // The order is required: SetAreaRangeFrame and SetGroupForAreaFrame both look
                    // up the DataLink.Count frame made here. If the area frame cannot be built,
                    // the count frame is removed again. A group frame that fails its checks is
                    // only left out and removes nothing.
                    if (SetPropertyCountAttrItemRange(sheetIndex, location))
                    {
                        if (this.SetAreaRangeFrame(sheetIndex, location))
                        {
                            this.SetGroupForAreaFrame(sheetIndex, location);
                        }
                        else
                        {
                            this.spreadsheetGearView.RemoveDataLinkAttrItemRange("DataLink.Count");
                        }
                    }
                }
            }
            // GC.KeepAlive(this) only keeps the dialog reachable up to this call; it does not
            // affect any result.
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 変換個数属性アイテムの範囲を設定する
        /// </summary>
        /// <param name="sheetIndex">対象シートのインデックス</param>
        /// <param name="roomFloorList">部屋・床範囲の位置情報リスト</param>
        /// <returns>成功した場合はtrue、それ以外はfalse</returns>
        private bool SetPropertyCountAttrItemRange(int sheetIndex, List<RefineKeysLocation> roomFloorList)
        {
            // A null or empty list returns false and adds nothing.
            if (roomFloorList != null && roomFloorList.Count > 0)
            {
                int totalWidth = 0;
                IRange prevCell = null;
                int cnt = 0;
                foreach (RefineKeysLocation pos in roomFloorList)
                {
                    // The location must be the top-left cell of its (possibly merged) range. For
                    // example, a location at column 4 that lies inside a merge starting at column
                    // 3 returns a range with Column 3, so the method fails.
                    IRange cell = this.spreadsheetGearView.GetCell(sheetIndex, pos.Row, pos.Column, true);
                    if (cell == null || cell.Column != pos.Column || cell.Row != pos.Row)
                    {
                        System.GC.KeepAlive(this);
                        return false;
                    }
                    cnt++;
                    // Not left-right: each next cell must start at the previous cell's Column plus
                    // ColumnCount and have the same RowCount. Cells at column 3 (2 wide) and
                    // column 5 (1 wide), each 1 row high, give totalWidth 3; a following cell at
                    // column 7 would break the chain and return false. Left-right applies the same
                    // rule to rows.
                    if (!IsDirLeftRight)
                    {
                        // A totalWidth of zero marks the first cell; it sets the starting width
                        // and becomes the cell the next one is compared with.
                        if (totalWidth == 0)
                        {
                            totalWidth = cell.ColumnCount;
                            prevCell = cell;
                        }
                        else if (prevCell.Column + prevCell.ColumnCount == cell.Column && prevCell.RowCount == cell.RowCount)
                        {
                            totalWidth += cell.ColumnCount;
                            prevCell = cell;
                        }
                        else
                        {
                            System.GC.KeepAlive(this);
                            return false;
                        }
                    }
                    else
                    {
                        if (totalWidth == 0)
                        {
                            totalWidth = cell.RowCount;
                            prevCell = cell;
                        }
                        else if (prevCell.Row + prevCell.RowCount == cell.Row && prevCell.ColumnCount == cell.ColumnCount)
                        {
                            totalWidth += cell.RowCount;
                            prevCell = cell;
                        }
                        else
                        {
                            System.GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
                // The count frame starts at the first sorted location and spans the summed width
                // along the direction; across the direction it uses the last cell's size, which
                // the checks made equal for all cells.
                if (totalWidth != 0)
                {
                    // データリンク変換個数を追加
                    string propertyID = "DataLink.Count";
                    int row = roomFloorList[0].Row;
                    int column = roomFloorList[0].Column;
                    if (!IsDirLeftRight)
                    {
                        spreadsheetGearView.AddAttrItemInMainRangeFrame(propertyID, sheetIndex, row, column, totalWidth, prevCell.RowCount);
                    }
                    else
                    {
                        spreadsheetGearView.AddAttrItemInMainRangeFrame(propertyID, sheetIndex, row, column, prevCell.ColumnCount, totalWidth);
                    }

                    // CellSizeInMerge records how many locations the frame holds, not how many
                    // sheet cells it covers. For example, 2 locations spread over 3 columns give a
                    // width of 3 and a count of 2. On save, the per-cell size list of this frame
                    // is compared with the number of refine keys.
                    var nf = this.spreadsheetGearView.FrameList.GetAttrItemFrame(propertyID);
                    if (!IsDirLeftRight)
                    {
                        nf.CellSizeInMerge.Width = cnt;
                        nf.FixWidthOnCanMove = true;
                    }
                    else
                    {
                        nf.CellSizeInMerge.Height = cnt;
                        nf.FixHeightOnCanMove = true;
                    }
                    // Registered so that TryGetAttrItemList saves the count item, along the same
                    // path as the other attribute items.
                    spreadsheetGearView.AttrItemPropertyIDs[propertyID] = false;
                    spreadsheetGearView.AddAttrItemsInSubRangeFrame(propertyID, null);
                    System.GC.KeepAlive(this);
                    return true;
                }
            }
            System.GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 部屋・床範囲フレームを追加する
        /// </summary>
        /// <param name="sheetIndex">対象シートのインデックス</param>
        /// <param name="roomFloorList">部屋・床範囲の位置情報リスト</param>
        /// <returns>成功した場合はtrue、それ以外はfalse</returns>
        private bool SetAreaRangeFrame(int sheetIndex, List<RefineKeysLocation> roomFloorList)
        {
            if (roomFloorList != null && roomFloorList.Count > 0)
            {
                int totalWidth = 0;
                IRange prevCell = null;
                string propertyID = "DataLink.Count";
                // Depends on the count frame added by SetPropertyCountAttrItemRange; without it,
                // no area frame is built.
                DataLinkAttrItemFrame areaFrame = this.spreadsheetGearView.FrameList.GetAttrItemInMainRangeFrame(propertyID);
                if (areaFrame == null)
                {
                    System.GC.KeepAlive(this);
                    return false;
                }
                foreach (RefineKeysLocation pos in roomFloorList)
                {
                    int row;
                    int column;
                    // The room cell lies in the item's own column at row RoomPos, or, when
                    // left-right, in the item's own row at column RoomPos.
                    if (!IsDirLeftRight)
                    {
                        row = pos.RoomPos;
                        column = pos.Column;
                    }
                    else
                    {
                        row = pos.Row;
                        column = pos.RoomPos;
                    }
                    IRange cell = this.spreadsheetGearView.GetCell(sheetIndex, row, column, true);
                    // Each room cell must be the top-left of its range and must follow the
                    // previous one without a gap and with the same size across the direction; any
                    // other case returns false.
                    if (cell != null && cell.Column == column && cell.Row == row)
                    {
                        if (!IsDirLeftRight)
                        {
                            if (totalWidth == 0)
                            {
                                totalWidth = cell.ColumnCount;
                                prevCell = cell;
                            }
                            else
                            {
                                if (prevCell.Column + prevCell.ColumnCount != cell.Column || prevCell.RowCount != cell.RowCount)
                                {
                                    System.GC.KeepAlive(this);
                                    return false;
                                }
                                totalWidth += cell.ColumnCount;
                                prevCell = cell;
                            }
                        }
                        else
                        {
                            if (totalWidth == 0)
                            {
                                totalWidth = cell.RowCount;
                                prevCell = cell;
                            }
                            else
                            {
                                if (prevCell.Row + prevCell.RowCount != cell.Row || prevCell.ColumnCount != cell.ColumnCount)
                                {
                                    System.GC.KeepAlive(this);
                                    return false;
                                }
                                totalWidth += cell.RowCount;
                                prevCell = cell;
                            }
                        }
                    }
                    else
                    {
                        System.GC.KeepAlive(this);
                        return false;
                    }
                }
                // The room cells must cover exactly the same span as the count frame. For example,
                // a count frame 3 wide accepts room cells totalling 3 columns; a total of 4
                // returns false, and the caller then removes the count frame.
                if (totalWidth != 0)
                {
                    if (!IsDirLeftRight)
                    {
                        if (areaFrame.Width != totalWidth)
                        {
                            return false;
                        }

                        // The area frame starts at the first location's room position and spans
                        // the same cells as the count frame along the item direction.
                        int column = roomFloorList[0].Column;
                        int row = roomFloorList[0].RoomPos;
                        this.spreadsheetGearView.AddAreaRangeFrame(sheetIndex, row, column, totalWidth, prevCell.RowCount);
                    }
                    else
                    {
                        if (areaFrame.Height != totalWidth)
                        {
                            System.GC.KeepAlive(this);
                            return false;
                        }

                        int column = roomFloorList[0].RoomPos;
                        int row = roomFloorList[0].Row;
                        this.spreadsheetGearView.AddAreaRangeFrame(sheetIndex, row, column, prevCell.ColumnCount, totalWidth);
                    }
                    System.GC.KeepAlive(this);
                    return true;
                }
            }
            System.GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// グループ範囲フレームを追加する
        /// </summary>
        /// <param name="sheetIndex">対象シートのインデックス</param>
        /// <param name="roomFloorList">部屋・床範囲の位置情報リスト</param>
        private void SetGroupForAreaFrame(int sheetIndex, List<RefineKeysLocation> roomFloorList)
        {
            if (roomFloorList != null && roomFloorList.Count > 0)
            {
                int totalWidth = 0;
                IRange prevFloor = null;
                string propertyID = "DataLink.Count";
                // Both the count frame and the area frame must already exist; when either is
                // missing, no group frame is added.
                DataLinkAttrItemFrame attrFrame = this.spreadsheetGearView.FrameList.GetAttrItemInMainRangeFrame(propertyID);
                if (attrFrame == null)
                {
                    System.GC.KeepAlive(this);
                    return;
                }
                if (this.spreadsheetGearView.FrameList.GetAreaRangeFrame() == null)
                {
                    System.GC.KeepAlive(this);
                    return;
                }
                // group detail
                foreach (RefineKeysLocation pos in roomFloorList)
                {
                    // One location without a valid floor position stops the method, so no group
                    // frame is added for the sheet.
                    if (!pos.ValidFloorPos)
                    {
                        System.GC.KeepAlive(this);
                        return;
                    }
                    int floorRow;
                    int floorColumn;
                    if (!IsDirLeftRight)
                    {
                        floorRow = pos.FloorPos;
                        floorColumn = pos.Column;
                    }
                    else
                    {
                        floorRow = pos.Row;
                        floorColumn = pos.FloorPos;
                    }
                    // Unlike the room cells, the floor cell need not start at the requested
                    // position, so a floor cell merged across several items is accepted.
                    var floor = this.spreadsheetGearView.GetCell(sheetIndex, floorRow, floorColumn, true);
                    if (floor == null)
                    {
                        System.GC.KeepAlive(this);
                        return;
                    }

                    if (!IsDirLeftRight)
                    {
                        if (totalWidth == 0)
                        {
                            totalWidth = floor.ColumnCount;
                            prevFloor = floor;
                        }
                        else
                        {
                            // A floor range identical to the previous one is the same merged floor
                            // cell again and is counted once. For example, items at columns 3, 4
                            // and 5, where the floor is merged over columns 3 to 4 and then a
                            // separate cell at column 5: the range (col 3, 2 wide) is counted,
                            // repeated once and skipped, then column 5 is adjacent and adds 1, so
                            // totalWidth is 3.
                            if (prevFloor.Row != floor.Row || prevFloor.Column != floor.Column || prevFloor.RowCount != floor.RowCount || prevFloor.ColumnCount != floor.ColumnCount)
                            {
                                if (prevFloor.Column + prevFloor.ColumnCount != floor.Column || prevFloor.RowCount != floor.RowCount)
                                {
                                    System.GC.KeepAlive(this);
                                    return;
                                }
                                totalWidth += floor.ColumnCount;
                                prevFloor = floor;
                            }
                        }
                    }
                    else
                    {
                        if (totalWidth == 0)
                        {
                            totalWidth = floor.RowCount;
                            prevFloor = floor;
                        }
                        else
                        {
                            if (prevFloor.Row != floor.Row || prevFloor.Column != floor.Column || prevFloor.RowCount != floor.RowCount || prevFloor.ColumnCount != floor.ColumnCount)
                            {
                                if (prevFloor.Row + prevFloor.RowCount != floor.Row || prevFloor.ColumnCount != floor.ColumnCount)
                                {
                                    System.GC.KeepAlive(this);
                                    return;
                                }
                                totalWidth += floor.RowCount;
                                prevFloor = floor;
                            }
                        }
                    }
                }

                // group
                if (totalWidth != 0)
                {
                    if (!IsDirLeftRight)
                    {
                        // The group frame is added only when the floor cells span exactly the
                        // count frame's width; otherwise nothing is added.
                        if (attrFrame.Width == totalWidth)
                        {
                            int column = roomFloorList[0].Column;
                            int row = roomFloorList[0].FloorPos;
                            this.spreadsheetGearView.AddGroupForAreaFrame(sheetIndex, row, column, totalWidth, prevFloor.RowCount);
                        }
                        else
                        {
                            System.GC.KeepAlive(this);
                        }
                    }
                    else
                    {
                        // Here the local named row holds FloorPos and the local named column holds
                        // the item row; they are passed in swapped order, so the call receives the
                        // item row as its row and FloorPos as its column, mirroring the branch
                        // above.
                        if (attrFrame.Height == totalWidth)
                        {
                            int row = roomFloorList[0].FloorPos;
                            int column = roomFloorList[0].Row;
                            this.spreadsheetGearView.AddGroupForAreaFrame(sheetIndex, column, row, prevFloor.ColumnCount, totalWidth);
                        }
                        else
                        {
                            System.GC.KeepAlive(this);
                        }
                    }
                }

            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 属性項目フレームを追加する
        /// </summary>
        /// <param name="propertyID">属性項目のプロパティID</param>
        private void CreatePropertyIDToCellFrame(string propertyID)
        {
            // In any other dialog mode nothing happens.
            if (this.Mode == DialogMode.Default || this.Mode == DialogMode.PropertyIDToCellWithMapping)
            {
                // 属性項目フレームを追加
                List<string> leastCells = new List<string>();
                // In marker design mode, Marker.Comments, marker pin IDs and IDs not starting with
                // "Marker." get dedicated cells. If creating one fails, the method returns at once
                // and skips the grid, button and dialog updates below. Other "Marker." IDs fall
                // through to the general path.
                bool isMarkerCellCreated = false;
                if (this.isDrawingMarkerDesignMode)
                {
                    //ドロワー編集マーカー対象レイヤーの設定
                    if (propertyID == "Marker.Comments")
                    {
                        if (!this.TryCreateMarkerCommentCell(true, propertyID, leastCells))
                        {
                            return;
                        }
                        isMarkerCellCreated = true;
                    }
                    else if (this.IsMarkerPinPropertyID(propertyID))
                    {
                        if (!this.TryCreateMarkerPinCell(propertyID, leastCells))
                        {
                            return;
                        }
                        isMarkerCellCreated = true;
                    }
                    else if (!propertyID.StartsWith("Marker."))
                    {
                        if (!this.TryCreateMarkerTargetCell(propertyID, leastCells))
                        {
                            return;
                        }
                        isMarkerCellCreated = true;
                    }
                }
                if (!isMarkerCellCreated)
                {
                    bool useValueMapping = this.Mode == DialogMode.PropertyIDToCellWithMapping;
                    // The called methods fill leastCells with property IDs; each one is refreshed
                    // in the result grid by the loop below, after the general path or a marker
                    // cell was created.
                    this.spreadsheetGearView.SetDataLinkAttrItemRange(propertyID, false, useValueMapping, null, leastCells);
                    this.spreadsheetGearView.ActiveAttrItems(propertyID);

                    // DataGridView
                    this.dgvResultManager.UpdateCellPos(propertyID);
                }

                foreach (string pid in leastCells)
                {
                    this.dgvResultManager.UpdateCellPos(pid);
                }

                // 状態を更新
                this.UpdateButtonState();

                // 値マッピングクリア
                if (this.Mode == DialogMode.PropertyIDToCellWithMapping)
                {
                    // Any mapping already set for this property is dropped before the dialog
                    // opens. Marker.Condition uses its own mapping dialog instead of the general
                    // one.
                    this.valueMappingDict.Remove(propertyID);
                    if (propertyID == "Marker.Condition")
                    {
                        this.ShowMarkerConditionMappingSettingDialog(propertyID);
                    }
                    else
                    {
                        //値マッピング設定ダイアログを表示
                        this.ShowValueMappingSettingDialog(propertyID);
                    }
                }
                else if (this.Mode == DialogMode.Default)
                {
                    // For image-type properties in default mode, cancelling the image dialog
                    // removes the range that was just created and refreshes its grid position.
                    if (this.IsImageTypePropertyID(propertyID))
                    {
                        if (!this.ShowImageSettingDialog(propertyID))
                        {
                            // キャンセルされた場合はリンク設定セルを削除
                            this.spreadsheetGearView.RemoveDataLinkAttrItemRange(propertyID);
                            this.dgvResultManager.UpdateCellPos(propertyID);
                        }
                    }
                }

                // 需要であれば次項目を選択
                if (this.propertyIDSelectNextMode)
                {
                    // Runs only after a frame has been set up in one of the two modes, never after
                    // an early return.
                    this.SelectNextPropertyItem();
                }
            }
        }

        /// <summary>
        /// Subtraction comparer for List.Sort: a negative result puts a first, so locations end up
        /// in ascending column order.
        /// </summary>
        private int CompareRefineKeysColumn(RefineKeysLocation a, RefineKeysLocation b)
        {
            return a.Column - b.Column;
        }

        /// <summary>
        /// Same as above for rows, used when items run left-right.
        /// </summary>
        private int CompareRefineKeysRow(RefineKeysLocation a, RefineKeysLocation b)
        {
            return a.Row - b.Row;
        }

        /// <summary>
        /// 2つのサブセル範囲フレームの比較
        /// </summary>
        /// <param name="a">比較ターゲット サブセル範囲フレーム</param>
        /// <param name="b">比較コース サブセル範囲フレーム</param>
        /// <returns>比較結果</returns>
        private int CompareSubCellRangeFrames(DataLinkFrameData a, DataLinkFrameData b)
        {
            // Direct casts: an element that is not a DataLinkCellRangeFrame throws
            // InvalidCastException while sorting. Frames are ordered by ascending Index.
            DataLinkCellRangeFrame a2 = (DataLinkCellRangeFrame)a;
            DataLinkCellRangeFrame b2 = (DataLinkCellRangeFrame)b;
            var ret = a2.Index.CompareTo(b2.Index);
            System.GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// リンク対象のスプレッドシートセル範囲情報を取得します。
        /// </summary>
        /// <returns>スプレッドシートセル範囲情報</returns>
        private DataLinkTargetCellRange GetCellRange()
        {
            // With no main frame, or a null sub-frame array, the new object is returned with
            // neither MainRange nor SubRange assigned; mainRange computed below is then not used.
            var cellRange = new DataLinkTargetCellRange();

            // メインセル範囲
            DataLinkCellRangeFrame mainCellRangeFrame = this.spreadsheetGearView.FrameList.GetMainCellRangeFrame();
            if (mainCellRangeFrame == null)
            {
                System.GC.KeepAlive(this);
                return cellRange;
            }
            var mainRange = this.CreateDataLinkCellRange(mainCellRangeFrame);

            // サブセル範囲リスト
            DataLinkFrameData[] frames = this.spreadsheetGearView.FrameList.GetSubCellRangeFrames();
            if (frames == null)
            {
                System.GC.KeepAlive(this);
                return cellRange;
            }
            // Sorting by Index fixes the order of SubRange, so saved sub ranges follow the frames'
            // indexes and not their order in the frame list.
            Array.Sort(frames, this.CompareSubCellRangeFrames); // 昇順ソート
            List<DataLinkCellRange> subRange = new List<DataLinkCellRange>();
            int index;
            for (index = 0; index < frames.Length; index++)
            {
                // フレーム要素の実体がDataLinkCellRangeFrameクラスであるが、定義の都合上、DataLinkFrameDataクラスの型で扱われています。
                DataLinkCellRangeFrame frame = frames[index] as DataLinkCellRangeFrame;
                // The main range frame may appear among the sub frames and is skipped; each sub
                // frame can add several ranges.
                if (frame != null && !frame.MainRange)
                {
                    subRange.AddRange(this.CreateDataLinkSubCellRangeList(frame));
                }
            }

            cellRange.MainRange = mainRange;
            cellRange.SubRange = subRange;
            System.GC.KeepAlive(this);
            return cellRange;
        }


        /// <summary>
        /// XMLに保存する属性項目リストを取得します。
        /// </summary>
        /// <param name="attrItemList">属性項目リスト（戻り値）</param>
        /// <param name="isFloorError">床セル不正エラー時はtrue、それ以外はfalse</param>
        /// <returns>正常に終了した場合はtrue、それ以外はfalse</returns>
        private bool TryGetAttrItemList(List<DataLinkAttrItem> attrItemList, ref bool isFloorError)
        {
            // Reset so that only an error found in this call is reported.
            isFloorError = false;

            // 属性項目リスト
            DataLinkCellRangeFrame mainCellRangeFrame = this.spreadsheetGearView.FrameList.GetMainCellRangeFrame();
            // With no main frame there is nothing to position against: the method reports success
            // and adds nothing to attrItemList.
            if (mainCellRangeFrame == null)
            {
                System.GC.KeepAlive(this);
                return true;
            }
            // Only property IDs registered in AttrItemPropertyIDs are saved, and only when a frame
            // still exists for them; removed frames are skipped silently.
            foreach (string propertyID in this.spreadsheetGearView.AttrItemPropertyIDs.Keys)
            {
                DataLinkAttrItemFrame frame = this.spreadsheetGearView.FrameList.GetAttrItemFrame(propertyID);
                if (frame == null)
                {
                    continue;
                }
                // 電力平面図の管理対象
                if (frame.ID == "ElBoardLink")
                {
                    continue;
                }
                List<DataLinkAttrItemRefineKeys> refineKeysList = null;
                Size[] sizeList = null;
                DataLinkWidenAttrItem widen = null;

                // The count item becomes one attribute item per refine key, each moved along the
                // frame by the cell sizes before it.
                if (propertyID == "DataLink.Count")
                {
                    // 変換個数属性アイテム
                    refineKeysList = this.GetAttrItemRefineKeysList(ref isFloorError);
                    // An empty floor name where one is required fails the whole save, with
                    // isFloorError left true for the caller.
                    if (isFloorError)
                    {
                        System.GC.KeepAlive(this);
                        return false;
                    }
                    sizeList = frame.GetCellSizeListFor1xN();

                    // 絞り込みキー数とセル数が一致しない場合は失敗
                    if (refineKeysList != null && refineKeysList.Count != sizeList.Length)
                    {
                        System.GC.KeepAlive(this);
                        return false;
                    }
                }
                else if (isDrawingMarkerDesignMode)
                {
                    // In marker design mode, pin IDs and non-marker IDs store their frame size as
                    // Widen: a width of 2 or more gives IsColumn with CellCount equal to the
                    // width; otherwise a row widen with CellCount equal to the height. For
                    // example, a 1 by 4 frame gives IsColumn false and CellCount 4, which
                    // SetAttrItemList turns back into a 1 by 4 frame.
                    if (IsMarkerPinPropertyID(propertyID) || !propertyID.StartsWith("Marker."))
                    {
                        widen = new DataLinkWidenAttrItem();
                        bool columnWiden = (frame.Width >= 2) ? (true) : (false);
                        widen.IsColumn = columnWiden;
                        var max = frame.Width >= 2 ? frame.Width : frame.Height;
                        widen.CellCount = max;
                    }
                }

                // Without refine keys, exactly one item is written for the property.
                int refineKeysCount = (refineKeysList != null) ? (refineKeysList.Count) : (1);
                for (int i = 0; i < refineKeysCount; i++)
                {
                    DataLinkAttrItem attrItem = new DataLinkAttrItem();
                    attrItem.PropertyID = propertyID;
                    // Positions are stored relative to the main range frame's top-left cell;
                    // SetAttrItemList converts them back with GetAbsoluteRow and
                    // GetAbsoluteColumn.
                    attrItem.Row = frame.Row - mainCellRangeFrame.Row;
                    attrItem.Column = frame.Column - mainCellRangeFrame.Column;

                    // 結合セルを考慮して、インデックス分セル位置をずらす
                    if (sizeList != null)
                    {
                        // The i-th item is moved by the sizes of the i cells before it. For
                        // example, sizes of widths 2, 1 and 3 put item 2 at the frame column plus
                        // 3.
                        for (int j = 0; j < i; j++)
                        {
                            Size size = sizeList[j];
                            if (!IsDirLeftRight)
                            {
                                attrItem.Column += size.Width;
                            }
                            else
                            {
                                attrItem.Row += size.Height;
                            }
                        }
                    }
                    if (this.valueMappingDict.ContainsKey(propertyID))
                    {
                        // The item gets the same mapping object held in the dictionary, not a
                        // copy.
                        attrItem.ValueMappingList = this.valueMappingDict[propertyID];
                    }
                    if (refineKeysList != null)
                    {
                        attrItem.RefineKeys = refineKeysList[i];
                    }

                    //マーカーコメントフレーム値
                    if (propertyID == "Marker.Comments")
                    {
                        var mc = this.markerComments;
                        if (mc != null)
                        {
                            attrItem.MarkerComments = mc;
                        }
                    }

                    if (this.imageSettingDict.ContainsKey(propertyID))
                    {
                        attrItem.ImageSetting = this.imageSettingDict[propertyID];
                    }

                    //ドロワー編集マーカー対象レイヤー設定
                    if (widen != null)
                    {
                        // Every item of this property shares the same Widen object.
                        attrItem.Widen = widen;
                    }

                    attrItemList.Add(attrItem);
                }
            }

            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// XMLに保存する静的文字列の属性項目リストを取得する
        /// </summary>
        /// <returns>静的文字列の属性項目リスト</returns>
        private List<DataLinkAttrItem> GetStaticItemList()
        {
            DataLinkAttrItem attrItem;
            List<DataLinkAttrItem> staticItemList = new List<DataLinkAttrItem>();
            // With no main frame, an empty list is returned.
            DataLinkCellRangeFrame mainCellRangeFrame = this.spreadsheetGearView.FrameList.GetMainCellRangeFrame();
            if (mainCellRangeFrame == null)
            {
                System.GC.KeepAlive(this);
                return staticItemList;
            }
            DataLinkStaticItemFrame[] items = this.spreadsheetGearView.GetStaticItemsInMainRangeFrame();
            int itemArraySize = items.Length;

            int i;
            for (i = 0; i < itemArraySize; i++)
            {
                DataLinkStaticItemFrame item = items[i];
                // Row and column are relative to the main range frame, as for the attribute items.
                int row = item.Row - mainCellRangeFrame.Row;
                string backupText = item.BackupText;
                string modifiedText = item.ModifiedValue;
                int column = item.Column - mainCellRangeFrame.Column;
                attrItem = new DataLinkAttrItem();
                // Text priority: the modified value, then the backup text, then an empty string,
                // so StaticText is never null.
                if (modifiedText != null)
                {
                    attrItem.StaticText = modifiedText;
                }
                else if (backupText != null)
                {
                    attrItem.StaticText = backupText;
                }
                else
                {
                    attrItem.StaticText = "";
                }
                attrItem.Row = row;
                attrItem.Column = column;
                staticItemList.Add(attrItem);
            }

            System.GC.KeepAlive(this);
            return staticItemList;
        }

        /// <summary>
        /// XMLに保存する属性項目絞り込みキーリストを取得します。
        /// </summary>
        /// <param name="isFloorError">床セル不正エラー時はtrue、それ以外はfalse</param>
        /// <returns>属性項目絞り込みキーリスト</returns>
        private List<DataLinkAttrItemRefineKeys> GetAttrItemRefineKeysList(ref bool isFloorError)
        {
            isFloorError = false;

            // A missing count frame or area frame returns null with no error; TryGetAttrItemList
            // then writes a single item for DataLink.Count.
            DataLinkAttrItemFrame countFrame = this.spreadsheetGearView.FrameList.GetAttrItemInMainRangeFrame("DataLink.Count");
            if (countFrame == null)
            {
                System.GC.KeepAlive(this);
                return null;
            }
            DataLinkAreaRangeFrame areaFrame = this.spreadsheetGearView.FrameList.GetAreaRangeFrame();
            if (areaFrame == null)
            {
                System.GC.KeepAlive(this);
                return null;
            }
            DataLinkGroupForAreaRangeFrame groupFrame = this.spreadsheetGearView.FrameList.GetGroupForAreaRangeFrame();
            List<DataLinkAttrItemRefineKeys> refineKeysList = null;
            // One key is built for each cell of the area frame, in index order. If an area cell is
            // null, its key is added with default values.
            int areaFrameCount = areaFrame.Count;
            int index;
            for (index = 0; index < areaFrameCount; index++)
            {
                DataLinkAttrItemRefineKeys attrRefineKey = new DataLinkAttrItemRefineKeys();
                DataLinkAreaRangeFrame.CellInfo areaCell = areaFrame.GetCellInfo(index);
                if (areaCell != null)
                {
                    attrRefineKey.RoomName = areaCell.Value;
                    int areaRow;
                    if (!IsDirLeftRight)
                    {
                        // Offsets are measured from the count frame, the inverse of RoomPos =
                        // offset + row in SetAttrItemList. For example, a count frame at row 4 and
                        // a room cell at row 6 give OffsetRoomName 2.
                        areaRow = areaCell.Row - countFrame.Row;
                    }
                    else
                    {
                        areaRow = areaCell.Column - countFrame.Column;
                    }
                    attrRefineKey.OffsetRoomName = areaRow;
                }
                if (groupFrame != null && areaCell != null)
                {
                    // The floor cell is looked up from the room cell's position; if none is found,
                    // the key keeps its default floor name and offset.
                    DataLinkGroupForAreaRangeFrame.CellInfo groupCell = groupFrame.GetProjectFloorCell(areaCell.Row, areaCell.Column);
                    if (groupCell != null)
                    {
                        string floorName;
                        if (groupCell.Value != null)
                        {
                            floorName = groupCell.Value;
                        }
                        else
                        {
                            floorName = "";
                        }
                        attrRefineKey.FloorName = floorName;
                        // When floors are not taken from the drawing (this dialog's
                        // isRoomFloorFromDrawing field), an empty floor name is an error: the
                        // whole list is discarded and isFloorError is set.
                        if (!this.isRoomFloorFromDrawing && string.IsNullOrEmpty(floorName))
                        {
                            isFloorError = true;
                            System.GC.KeepAlive(this);
                            return null;
                        }
                        int floorRow;
                        if (!IsDirLeftRight)
                        {
                            floorRow = groupCell.Row - countFrame.Row;
                        }
                        else
                        {
                            floorRow = groupCell.Column - countFrame.Column;
                        }
                        attrRefineKey.OffsetFloorName = floorRow;
                    }
                }
                // The list is created lazily, so an area frame with zero cells returns null rather
                // than an empty list.
                if (refineKeysList == null)
                {
                    refineKeysList = new List<DataLinkAttrItemRefineKeys>();
                }
                refineKeysList.Add(attrRefineKey);
            }
            System.GC.KeepAlive(this);
            return refineKeysList;
        }

        /// <summary>
        /// リンク対象のスプレッドシートセル情報を生成します。
        /// </summary>
        /// <param name="frame">メインセル範囲フレーム or サブセル範囲フレーム</param>
        /// <returns>スプレッドシートセル情報</returns>
        private DataLinkCellRange CreateDataLinkCellRange(DataLinkFrameData frame)
        {
            // The frame's Height becomes RowCount and its Width becomes ColumnCount; the sheet
            // name is read from the view by the frame's sheet index, and the index is also stored.
            DataLinkCellAddress leftTopCell = new DataLinkCellAddress();
            leftTopCell.SheetName = this.spreadsheetGearView.GetSheetName(frame.SheetIndex);
            leftTopCell.DefinedSheetIndex = frame.SheetIndex;
            leftTopCell.Row = frame.Row;
            leftTopCell.Column = frame.Column;
            DataLinkCellRange cellRange = new DataLinkCellRange();
            cellRange.LeftTopCell = leftTopCell;
            cellRange.RowCount = frame.Height;
            cellRange.ColumnCount = frame.Width;
            System.GC.KeepAlive(this);
            return cellRange;
        }

        #endregion
    }
    #endregion
}
