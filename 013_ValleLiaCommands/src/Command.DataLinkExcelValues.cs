using System;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region インストール先変更対応用

        //-------------------------------------------------
        /// <summary>
        /// Excelの設定セル値を空とします。
        /// </summary>
        /// <param name="dataLinkSetting">データリンク設定</param>
        /// <param name="workBook">Excel のブック情報</param>
        /// <param name="keyList">結果保留リスト</param>
        protected void ClearWorkBookDataInCellFrames(DataLinkSetting dataLinkSetting, IWorkbook workBook, List<string> keyList)
        {
            // When either the setting or the workbook is null, the whole call does nothing and no
            // cell is touched.
            if (dataLinkSetting != null && workBook != null)
            {
                DataLinkExcelSetting excelSetting = dataLinkSetting.ExcelSetting;
                // Each index ii picks one cell range, and attribute items, static texts and the
                // board block are all cleared for that range before moving to the next.
                for (int ii = 0; ii < excelSetting.CellRange.Count; ii++)
                {
                    //Attr.
                    Dictionary<string, DataLinkCellAddress> attrItems = excelSetting.GetAttrItemsInRange(ii, true);
                    foreach (string propertyID in attrItems.Keys)
                    {
                        // Property IDs in keyList are skipped, so their cells keep their current
                        // content; a null keyList skips nothing.
                        if (keyList != null && keyList.Contains(propertyID))
                        {
                            continue;
                        }
                        DataLinkCellAddress addr = attrItems[propertyID];
                        string sheetName = addr.SheetName;
                        IWorksheet worksheet = workBook.Worksheets[sheetName];
                        // A sheet name that isn't in the workbook gives null, and that item is
                        // skipped.
                        if (worksheet == null)
                        {
                            continue;
                        }
                        // On electronic charts, marker multi-cell properties are blanked as one
                        // block. When that helper returns false, the item falls through to the
                        // single or repeated clearing below.
                        if(dataLinkSetting.Type == DataLinkSetting.TypeFlag.ElectronicChart &&
                           Chart.IsDataLinkMarkerMultiCellProperty(propertyID) == true)
                        {
                            //　オーナーマーカー用
                            bool bRet = ClearWorkBookMultiCellMarkerInCellFrame(excelSetting, propertyID, addr, worksheet);
                            if (bRet == true)
                            {
                                continue;
                            }
                        }
                        // cnt is how many Excel values the setting requests for this property. A
                        // count of 0 or 1 blanks only the one cell at addr.
                        int cnt = excelSetting.GetRequestCountExcelValues(propertyID);
                        if (cnt <= 1)
                        {
                            // Write errors are ignored so that one bad address doesn't stop the
                            // remaining items.
                            try
                            {
                                string str = "";
                                int c = addr.Column;
                                int r = addr.Row;
                                worksheet.Cells[r, c].Value = str;
                            }
                            catch(Exception)
                            {
                            }
                            continue;
                        }

                        // For repeated values a cursor starts at addr and steps past each written
                        // cell, including the full width or height of a merged cell.
                        int row = addr.Row;
                        int col = addr.Column;
                        for (int i = 0; i < cnt; i++)
                        {
                            // If reading the merge area throws, the step falls back to one cell.
                            int colCnt = 1;
                            int rowCnt = 1;
                            IRange range = worksheet.Cells[row, col];
                            try
                            {
                                string str = "";
                                range.Value = str;
                                // An unmerged cell's merge area is the cell itself, so both counts
                                // are 1. A three-column merge gives colCnt 3, so the next value
                                // starts three columns to the right.
                                colCnt = range.MergeArea.ColumnCount;
                                rowCnt = range.MergeArea.RowCount;
                            }
                            catch(Exception)
                            {
                            }
                            // When IsDirLeftRight is false the cursor moves across columns, and
                            // when it is true it moves down rows. Example: cnt 3 at row 5, column
                            // 2, unmerged, flag false: cells (5,2), (5,3) and (5,4) are blanked.
                            if (excelSetting.IsDirLeftRight == false)
                            {
                                col += colCnt;
                            }
                            else
                            {
                                row += rowCnt;
                            }
                        }
                    }
                    //Static text
                    DataLinkStaticTextItem[] staticItems = excelSetting.GetStaticTextsInRange(ii);
                    // Static text cells are always blanked, with no keyList filter.
                    for (int jj = 0; jj < staticItems.Length; jj++)
                    {
                        DataLinkCellAddress addr = staticItems[jj].Addr;
                        string sheetName = addr.SheetName;
                        IWorksheet worksheet = workBook.Worksheets[sheetName];
                        // The write sits inside the try, so an item whose sheet isn't found is
                        // passed over without stopping the loop.
                        try
                        {
                            string str = "";
                            int c = addr.Column;
                            int r = addr.Row;
                            worksheet.Cells[r, c].Value = str;
                        }
                        catch(Exception)
                        {
                        }
                    }

                    //Board info
                    if (excelSetting.ElBoardLink != null)
                    {
                        DataLinkCellRange range = excelSetting.CellRange.GetRange(ii);
                        // startRow 0 clears every row of the board block in this range.
                        ClearWorkBookBoardDataInCellFrame(excelSetting, range, 0, workBook);
                    }
                }
            }
        }

        //-------------------------------------------------
        /// <summary>
        /// Excelの設定項目「電気関係の出力項目」の設定セル値を空とします。
        /// </summary>
        /// <param name="excelSetting">Excelの設定データ</param>
        /// <param name="range">対象の範囲</param>
        /// <param name="startRow">最初の行数(0～)</param>
        /// <param name="workBook">Excelブック</param>
        protected void ClearWorkBookBoardDataInCellFrame(DataLinkExcelSetting excelSetting, DataLinkCellRange range, int startRow, IWorkbook workBook)
        {
            // A setting with no board link has no board block, so nothing is cleared.
            if (excelSetting.ElBoardLink == null)
            {
                GC.KeepAlive(this);
                return;
            }

            int c, r;
            int rowOffset = excelSetting.ElBoardLink.Range.Row;
            // The block's top-left cell is the range origin plus the board link's own offset.
            // Example: range.Row 10 and ElBoardLink.Range.Row 2 give row0 12.
            int row0 = range.Row + rowOffset;
            int columnOffset = excelSetting.ElBoardLink.Range.Column;
            int column0 = range.Column + columnOffset;

            IWorksheet worksheet = null;
            try
            {
                // A failed or missing sheet lookup leaves worksheet null, and the method returns
                // without clearing anything.
                worksheet = workBook.Worksheets[range.SheetName];
            }
            catch (Exception)
            {
            }
            if (worksheet == null)
            {
                GC.KeepAlive(this);
                return;
            }

            int rowCnt = excelSetting.ElBoardLink.Range.RowCount;
            int colCnt = excelSetting.ElBoardLink.ColumnTypeItems.Count;
            // Rows run from startRow to RowCount−1, relative to row0, so a caller can keep the
            // first rows by passing a larger startRow. There is one column per column-type item.
            for (r = startRow; r < rowCnt; r++)
            {
                for (c = 0; c < colCnt; c++)
                {
                    DataLinkElBoardLinkItem item = excelSetting.ElBoardLink.ColumnTypeItems[c];
                    try
                    {
                        // Only valid column items are blanked. An invalid item still takes up its
                        // column index, so that column keeps its content.
                        if (item.Valid == true)
                        {
                            string value = "";
                            worksheet.Cells[r + row0, c + column0].Value = value;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            GC.KeepAlive(this);
        }
        //-------------------------------------------------
        /// <summary>
        /// マーカーの複数セル項目のExcelセル値を空とします。
        /// </summary>
        /// <param name="excelSetting">Excelの設定データ</param>
        /// <param name="propertyID">対象のプロパティID</param>
        /// <param name="addr">マーカーのコメントの有効となる開始行の設定情報</param>
        /// <param name="worksheet">対象のExcelワークシート</param>
        /// <returns>セル値を空とした場合:true</returns>
        protected bool ClearWorkBookMultiCellMarkerInCellFrame(DataLinkExcelSetting excelSetting, string propertyID,
            DataLinkCellAddress addr, IWorksheet worksheet)
        {
            // When TryGetAttrItem fails, both sizes stay 0, and the address list is still built
            // and blanked with those sizes before true is returned.
            int rowCount = 0, colCount = 0;
            DataLinkAttrItem dataLinkAttrItem = null;
            if(excelSetting.TryGetAttrItem(propertyID, ref dataLinkAttrItem) == true)
            {
                // Comments use one column per comment item and one row per output count. Example:
                // 3 items and 5 outputs give 5 rows by 3 columns, and with IsDirLeftRight true the
                // swap gives 3 rows by 5 columns.
                if(propertyID == "Marker.Comments")
                {
                    DataLinkMarkerComments comments = dataLinkAttrItem.MarkerComments;
                    if(comments == null)
                    {
                        GC.KeepAlive(this);
                        // A comments property without comment settings returns false, so the
                        // caller clears it as an ordinary cell.
                        return false;
                    }
                    colCount = comments.ItemList.Count;
                    rowCount = comments.OutputCount;
                    if(comments.IsDirLeftRight == true)
                    {
                        //横位置の場合は行数と列数を入れ替える
                        Math.Calc.Swap(ref colCount, ref rowCount);
                    }
                }
                else if(propertyID == "Marker.PinPosition" ||
                        propertyID == "Marker.PinFloor" ||
                        propertyID == "Marker.PinHeight" ||
                        propertyID.StartsWith("Marker.") == false)
                {
                    // The pin properties and any ID outside "Marker." use the Widen item: one
                    // column of CellCount rows. IsColumn true swaps this into one row of CellCount
                    // columns.
                    DataLinkWidenAttrItem markerVerticalPositionItem = dataLinkAttrItem.Widen;
                    if(markerVerticalPositionItem == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    colCount = 1;
                    rowCount = markerVerticalPositionItem.CellCount;
                    if(markerVerticalPositionItem.IsColumn == true)
                    {
                        //横位置の場合は行数と列数を入れ替える
                        Math.Calc.Swap(ref colCount, ref rowCount);
                    }
                }
                else if(propertyID.StartsWith("Marker.") == true)
                {
                    // Any other "Marker." ID returns false and is left to the caller's normal
                    // clearing.
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // Chart.GetAddressList turns the start address and block size into the cell addresses
            // on this sheet; each is blanked, and errors are ignored.
            List<DataLinkCellAddress> cellAddrs = Chart.GetAddressList(worksheet, addr, rowCount, colCount);
            foreach(DataLinkCellAddress cellAddr in cellAddrs)
            {
                try
                {
                    string str = "";
                    int c = cellAddr.Column;
                    int r = cellAddr.Row;
                    worksheet.Cells[r, c].Value = str;
                }
                catch(Exception)
                {
                }
            }

            GC.KeepAlive(this);
            // true tells the caller the block is done, so it skips its own clearing for this
            // property.
            return true;
        }
        #endregion

        #region データリンクからExcel


        /// <summary>
        /// データリンクキー情報からデータリンク対象のエンティティ群を取得します。
        /// 戻り値には基盤群の情報が含まれます。
        /// </summary>
        /// <param name="excelSetting">エクセル設定データ</param>
        /// <param name="entIDs">列挙するエンティティ群がはいるコレクション</param>
        /// <param name="boardIDCollection">基盤のIDのリストが収められる</param>
        /// <returns>データリンク対象のエンティティの情報</returns>
        protected DbEntitiesDictionary GetEntitiesByDataLinkKeyEntities(DataLinkExcelSetting excelSetting,
            List<DataLinkKeyEntity> entIDs, ref UInt32Collection boardIDCollection)
        {
            string errStr = null;
            // errStr is filled by the Chart call but is not passed on; only the dictionary and the
            // board ID list reach the caller.
            DbEntitiesDictionary ret = Chart.GetEntitiesByDataLinkKeyEntities(
                database, excelSetting, entIDs,
                ref boardIDCollection,
                ref errStr);

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Excelの設定セル値を取得します。
        /// </summary>
        /// <param name="ents">DataLinkチャートにするエンティティセット</param>
        /// <param name="boardIDCollection">基盤のIDのリスト</param>
        /// <param name="propertyID">プロパティID</param>
        /// <param name="dataLinkExcelSetting">Excel設定情報</param>
        /// <param name="excelValueList">値が返される（Excel出力用の文字列..変換前）</param>
        /// <returns>値変換設定登録にないプロパティ値があるとき false</returns>
        protected bool TryGetPropertyValueForExcel(DbEntitiesDictionary ents,
            UInt32Collection boardIDCollection, string propertyID, DataLinkExcelSetting dataLinkExcelSetting,
            ref string[] excelValueList)
        {
            //エンティティが0の場合はスペース1つとして抜ける
            //繰り返し回数が変動する場合は例外
            if (ents.EntitiesCount == 0 && boardIDCollection == null)
            {
                // With no entities and no board list, the result is one empty value and true,
                // whatever the property.
                excelValueList = new string[] { "" };
                GC.KeepAlive(this);
                return true;
            }            
            int rcnt = 0;
            // Count-type properties give their count as text, and a count of 0 gives an empty
            // cell. Example: rcnt 4 gives {"4"}.
            if (Chart.TryCountRefineDataLinkCountEntities(propertyID, ents, ref rcnt) == true)
            {
                excelValueList = new string[] { (rcnt > 0 ? "" + rcnt : "") };
                GC.KeepAlive(this);
                return true;
            }

            string connectioninfo = null;
            if (Chart.TryNonPropertyItemConnectionInformation(propertyID, ents, ref connectioninfo) == true)
            {
                // Connection information is used as it comes, except that "0" is written as an
                // empty cell.
                excelValueList = new string[] { (connectioninfo != "0" ? connectioninfo : "")};
                GC.KeepAlive(this);
                return true;
            }

            bool hasFailed = false;
            var propertyValue = "";
            PropertyInfo propertyInfo = Application.PropertyInfos[propertyID];
            if (propertyInfo != null)
            {
                var propertyName = propertyInfo.Name;
                var propertyCategory = propertyInfo.Category;
                // Every property ID that shares this category and name is gathered, so the same
                // logical property is found across different entity types.
                StringCollection ids = Application.PropertyInfos.GetIDs(propertyCategory, propertyName);
                List<string> propertyValueList = GetPropertyValueFromEntityForExcel(ents, ids, boardIDCollection);
                if (propertyValueList.Count > 0)
                {
                    // A single distinct value is used as it is.
                    if (propertyValueList.Count == 1)
                    {
                        propertyValue = propertyValueList[0];
                    }
                    else
                    {
                        // Several distinct values are joined and length-limited and marked
                        // hasFailed. Example: "A" and "B" become "A, B".
                        propertyValue = DataLinkExcelSetting.LimitTextLength(string.Join(", ", propertyValueList));
                        hasFailed = true;
                    }
                }
            }
            // The default is one entry: the chosen value, or empty when the property info is
            // unknown or no entity holds the property.
            excelValueList = new string[] { propertyValue };
            if (hasFailed == false)
            {
                if (dataLinkExcelSetting != null && 0 < dataLinkExcelSetting.GetRequestCountExcelValues(propertyID))
                {
                    // A single value goes through the value-conversion setting whenever that
                    // setting requests at least one value. If conversion fails, the raw value is
                    // kept as the only entry and false is returned, meaning the value is missing
                    // from the conversion setting.
                    if (dataLinkExcelSetting.TryGetValuesForExcel(propertyID, propertyValue, ref excelValueList) == false)
                    {
                        excelValueList = new string[] { propertyValue };
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            else if (dataLinkExcelSetting != null)
            {
                // With mixed values and a requested count c above 0, the joined text is replaced
                // by c empty strings, and the result stays true. Example: c 3 gives {"", "", ""}.
                // When c is 0, the joined text is kept.
                int c = dataLinkExcelSetting.GetRequestCountExcelValues(propertyID);
                if (0 < c)
                {
                    excelValueList = new string[c];
                    for (int i = 0; i < c; i++)
                    {
                        excelValueList[i] = "";
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// The distinct values, in the order first met, of a property (given by all its IDs of one
        /// category and name) over the entities of a data-link row; an entity gives the value of the
        /// first of the IDs it holds. For a row of boards, the name properties ("Parts.名称",
        /// "Common.Appellation") give the boards' names, as the board keys do.
        /// </summary>
        protected List<string> GetPropertyValueFromEntityForExcel(DbEntitiesDictionary ents, StringCollection ids, UInt32Collection boardIDCollection)
        {
            List<string> values = new List<string>();
            foreach (DbEntities entities in ents.Values)
            {
                foreach (DbEntity entity in entities)
                {
                    foreach (string id in ids)
                    {
                        // IDs the entity doesn't hold (state None) are skipped.
                        if (entity.GetPropertyState(id) == DbEntity.PropertyState.None)
                        {
                            continue;
                        }
                        // A null text becomes an empty string, which counts as a distinct value of
                        // its own.
                        string value = entity.GetPropertyText(id) ?? "";
                        if (!values.Contains(value))
                        {
                            values.Add(value);
                        }
                        // Stopping at the first held ID means each entity adds at most one value.
                        break;
                    }
                }
            }
            // Board names are added after all entity values, skipping duplicates and board IDs
            // with no board item.
            if (boardIDCollection != null && (ids.Contains("Parts.名称") || ids.Contains("Common.Appellation")))
            {
                foreach (uint boardID in boardIDCollection)
                {
                    var boardItem = this.Database.ElectricBoardManagementInfo.BoardItem(boardID);
                    if (boardItem != null && !values.Contains(boardItem.Name))
                    {
                        values.Add(boardItem.Name);
                    }
                }
            }
            GC.KeepAlive(this);
            return values;
        }


        /// <summary>
        /// 指定した基盤群から指定されたプロパティの値リストを取得します。
        /// 設定配線系の場合はこちらを呼び出してください。
        /// </summary>
        /// <param name="propertyID">対象のプロパティID</param>
        /// <param name="boardIDCollection">対象の基盤のIDのリスト</param>
        /// <returns>取得された値のリスト</returns>
        protected List<string> GetPropertyValueFromBoapelreBexForExcel(string propertyID, UInt32Collection boardIDCollection)
        {
            List<string> retList = new List<string>();
            var item = "";
            //->プロパティの名前によって分岐する
            bool isFind = false;
            // Only the board class, the two name IDs and the two table prefixes are handled; any
            // other ID returns an empty list.
            if (propertyID == "DataLink.BoardClass" || 
               propertyID == "Parts.名称" || 
               propertyID == "Common.Appellation" || 
               propertyID.StartsWith("ElParentBoardManagementSecondaryTable.") == true || 
               propertyID.StartsWith("ElBoardManagementPrimaryTable.") == true)
            {
                isFind = true;
            }
            if (isFind == false)
            {
                //該当するものが見つからなかった
                GC.KeepAlive(this);
                return retList;
            }
            // boardIDCollection is enumerated without a null check, so callers must pass a list
            // whenever propertyID matches.
            foreach (uint boardID in boardIDCollection)
            {
                ElectricBoardManagementInfoBoardItem boardItem = ElectricBoardManagementInfo.get_BoardItem(boardID);
                if (boardItem == null)
                {
                    continue;
                }
                // item is reset for each board. A board whose value isn't found adds a null entry,
                // and at most one such entry is added.
                item = null;
                if (propertyID == "DataLink.BoardClass")
                {
                    uint classificationID = boardItem.BoardClassificationID;
                    // The board class is the name of the classification item looked up by the
                    // board's classification ID.
                    ElectricBoardClassificationItem classificationItem = boardItem.BoardManagementInfo[classificationID];
                    if (classificationItem != null)
                    {
                        item = classificationItem.Name;
                    }
                }
                else if (propertyID.StartsWith("ElParentBoardManagementSecondaryTable.") == true)
                {
                    TryGetElParentBoardSecondaryPropertyValueForExcel(propertyID, boardItem, ref item);
                }
                else if (propertyID.StartsWith("ElBoardManagementPrimaryTable.") == true)
                {
                    TryGetElBoardPrimaryPropertyValueForExcel(propertyID, boardItem, ref item);
                }
                else
                {
                    // "Parts.名称" and "Common.Appellation" both give the board's own name.
                    item = boardItem.Name;
                }
                // Values stay distinct and in the order the boards are listed.
                if (retList.Contains(item) == false)
                {
                    retList.Add(item);
                }
            }
            GC.KeepAlive(this);
            return retList;
        }

        /// <summary>
        /// Excelに出力する電気系回路の上位回路の二次出力テーブル項目の値を取得します。
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <param name="boardItem">対象の分電盤</param>
        /// <param name="value">値文字列(出力用:値変換する前の文字列)</param>
        /// <returns>値が取得できた場合:true</returns>
        protected bool TryGetElParentBoardSecondaryPropertyValueForExcel(string propertyID,
            ElectricBoardManagementInfoBoardItem boardItem, ref string value)
        {
            // false is returned when the ID is unknown, when the board has no parent board or
            // parent main line, or when the parent has no board type setting; in each case value
            // is left unchanged.
            var propertyInfo = Application.PropertyInfos[propertyID];
            if (propertyInfo == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 上位配線系のリストを取得
            ElectricBoardManagementInfoBoardItem parentBoard = boardItem.ParentBoardItem;
            if (parentBoard == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            ElectricBoardManagementInfoMainLineItem parentMainLineItem = boardItem.ParentMainLineItem;
            if (parentMainLineItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            var boardSetting = parentBoard.BoardTypeSettingTypeInfo;
            if (boardSetting == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            uint secondaryTableID;
            var ckt = new ElectricCircuitTypeSetting();
            // The circuit type setting is loaded fresh from the document settings on each call,
            // using the type name plus "." as the key prefix.
            ckt.Load(database.DocumentSettings, typeof(ElectricCircuitTypeSetting).Name + ".");
            foreach (string p in GetElParentBoardSecondaryPropertyIDs(boardItem))
            {
                // Candidate IDs are normalised by GetDataLinkPropertyIDCommonKey and then matched
                // by category and name rather than by the raw ID string.
                string pid = GetDataLinkPropertyIDCommonKey(p);
                PropertyInfo parentPropertyInfo = Application.PropertyInfos[pid];
                if (propertyInfo != null && propertyInfo.Category == parentPropertyInfo.Category
                   && propertyInfo.Name == parentPropertyInfo.Name)
                {
                    // 配線系統分類
                    if (ElectricBoardManagementInfo.IsParentClassificationPropertyID(pid) == true)
                    {
                        uint classificationID = parentBoard.BoardClassificationID;
                        ElectricBoardClassificationItem classificationItem =
                            ElectricBoardManagementInfo[classificationID];
                        // The parent's classification is written as empty when it is the root
                        // classification, and as its name otherwise.
                        if (ElectricBoardManagementInfo.RootBoardClassificationItem.Equals(classificationItem))
                        {
                            value = "";
                        }
                        else
                        {
                            value = classificationItem.Name;
                        }
                        GC.KeepAlive(this);
                        return true;
                    }

                    // 二次テーブル項目
                    secondaryTableID = 0;
                    // The secondary item ID is looked up by property name in the parent's board
                    // type setting, and 0 means no such item.
                    boardSetting.TryGetSecondaryItemID(propertyInfo.Name, ref secondaryTableID);
                    if (secondaryTableID != 0)
                    {
                        // The value is read from the parent board's secondary table, for this
                        // board on the parent main line, using the loaded circuit settings.
                        value = parentBoard.GetSecondaryTablePropertyValue(secondaryTableID, boardItem.ID, parentMainLineItem.ID, ckt);
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            GC.KeepAlive(this);
            // No matching candidate returns false with value unchanged.
            return false;
        }

        /// <summary>
        /// Excelに出力する電気系基盤の出力用の値を取得します。
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <param name="boardItem">対象の分電盤</param>
        /// <param name="value">値
        /// (出力用:値変換する前の文字列)</param>
        /// <returns>値が取得できた場合:true</returns>
        protected bool TryGetElBoardPrimaryPropertyValueForExcel(string propertyID,ElectricBoardManagementInfoBoardItem boardItem, ref string value)
        {
            if (boardItem == null)
            {
                // A null board returns false before any lookup.
                return false;
            }
            var propertyInfo = Application.PropertyInfos[propertyID];
            if (propertyInfo == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (propertyID == "ElBoardManagementPrimaryTable.ElParentPowerSupplyType")
            {
                // The parent power supply type, phase and voltage come from the parent main line.
                // With no main line the method drops through to false at the end.
                if (boardItem.ParentMainLineItem != null)
                {
                    value = boardItem.ParentMainLineItem.PowerSupplyType;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (propertyID == "ElBoardManagementPrimaryTable.ElParentPhase")
            {
                if (boardItem.ParentMainLineItem != null)
                {
                    value = boardItem.ParentMainLineItem.Phase;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (propertyID == "ElBoardManagementPrimaryTable.ElParentVoltage")
            {
                if (boardItem.ParentMainLineItem != null)
                {
                    value = boardItem.ParentMainLineItem.Voltage;
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (propertyID == "ElBoardManagementPrimaryTable.ElParentPhaseVoltage")
            {
                string phaseValue = "";
                // The combined phase-voltage is built from two recursive calls for phase and
                // voltage.
                bool isFoundPhase = TryGetElBoardPrimaryPropertyValueForExcel(
                    "ElBoardManagementPrimaryTable.ElParentPhase", boardItem, ref phaseValue);
                string voltageValue = "";
                bool isFoundVoltage = TryGetElBoardPrimaryPropertyValueForExcel(
                    "ElBoardManagementPrimaryTable.ElParentVoltage", boardItem, ref voltageValue);
                // The result is true when either part is found, and a missing part contributes "".
                // Example: phase "A" and voltage "B" give "AB", and only "B" gives "B".
                if (isFoundPhase == false && isFoundVoltage == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                value = phaseValue + voltageValue;
                GC.KeepAlive(this);
                return true;
            }
            else
            {
                uint itemID = 0;
                //デフォルトの設定から探す
                var btSettingTypeInfo = boardItem.BoardTypeSettingTypeInfo;
                if (btSettingTypeInfo != null)
                {
                    // Any other ID is resolved to a primary item ID by property name in the board
                    // type setting, and 0 means not found.
                    btSettingTypeInfo.TryGetPrimaryItemID(propertyInfo.Name, ref itemID);
                }
                if (itemID != 0)
                {
                    ElectricBoardManagementPrimaryTable primaryTable = boardItem.BoardManagementPrimaryTable;
                    if (primaryTable != null)
                    {
                        // The primary table's TryGetData result is returned as it is, and a board
                        // with no primary table returns false.
                        bool ret = primaryTable.TryGetData(itemID, ref value);
                        GC.KeepAlive(this);
                        return ret;
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Excelセル値変換時のエラー発生としなくて良いProperty名チェック関数です。
        /// </summary>
        /// <param name="id">プロパティ名</param>
        /// <returns>エラー発生としなくて良い:true</returns>
        protected bool IsIgnoreErrorPropertyID(string id)
        {
            //**********************************************
            // 長さ、距離、正面面積、外形面積
            //**********************************************
            if (id == "Route.LengthRealLines" || //実線長
                id == "Route.LengthCenterLines" || //中心線長
                id == "Route.BendPartLengthRealLines" || //曲がり部実線長
                id == "Route.BendPartLengthCenterLines" || //曲がり部中心線長
                id == "Route.SurfaceAreaReal" || //正面面積
                id == "Route.SurfaceAreaCenter" || //外形面積
                id == "Aggregate.StraightLineLength" || //直線距離
                id == "Aggregate.RightAngleLength" || //垂直・水平距離
                id == "Aggregate.ShortestLength" || //最短距離
                id == "Aggregate.StartSectionDistance" || //始点外部距離
                id == "Aggregate.EndSectionDistance" || //終点外部距離
                id == "Aggregate.StartExtraLength" || //始点方向余長
                id == "Aggregate.EndExtraLength" || //終点方向余長
                id == "Geometry.BasePointX" || //基準点座標(x)
                id == "Geometry.BasePointY" || //基準点座標(y)
                id == "Geometry.BasePointZ")//基準点座標(z)
            {
                // The match is exact and case-sensitive against the sixteen IDs above; every other
                // ID gives false.
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        #endregion
        
        #region エクセルからデータリンク

        /// <summary>
        /// Excelのワークブックの内容でデータリンクチャートフォームを更新します。
        /// </summary>
        /// <param name="form">データリンクチャートフォーム</param>
        /// <param name="dataLinkSetting">データリンク設定</param>
        /// <param name="keyCategorize">データリンクキーの分類情報</param>
        protected void UpdateDataLinkChartFormByExcel(
            ChartForm form, DataLinkSetting dataLinkSetting, DataLinkKeyCategorize keyCategorize)
        {
            //***********************************************
            // Excel更新
            //***********************************************
            IWorkbook orgWorkBook = form.WorkBook;
            try
            {
                // The form's workbook is taken off the form before it is rebuilt. If the rebuild
                // throws, the original workbook is put back, so the form keeps a workbook.
                IWorkbook workBook = form.WorkBook;
                form.WorkBook = null;
                if (form.WorkBookOverwriteMode == false)
                {
                    // keyCategorize is sorted before the workbook is built from it, so the new
                    // workbook follows the sorted order for the form's board classification.
                    SortDataLinkKeyCategorize(keyCategorize, dataLinkSetting, form.ElBoardClassificationID);
                    workBook = DataLinkCreateWorkbook(
                        dataLinkSetting, keyCategorize, workBook,
                        form.ElBoardClassificationID, form.DataLinkPageNo, 
                        form.WorksheetCopyManager, form.ShapeManager);
                }
                else
                {
                    // Overwrite mode uses the overwrite builder with a false flag and no page
                    // number, rewriting the existing workbook.
                    workBook = DataLinkCreateWorkbookOverWrite(dataLinkSetting,
                        keyCategorize, workBook, false,
                        form.ElBoardClassificationID,
                        form.WorksheetCopyManager, form.ShapeManager);
                }

                Database db = this.database;

                // The form rebuilds its chart from the new workbook, using its display sheet name
                // and original setting. Any exception in the build or here goes to the catch
                // below.
                form.CreateChartByExcelSpecifySheet(
                    db,
                    workBook,
                    dataLinkSetting, keyCategorize,
                    form.WorkBookOverwriteMode, form.DataLinkDisplaySheetName,
                    form.ElBoardClassificationID, form.OrgDataLinkSetting, true);
            }
            catch(Exception)
            {
                // The original workbook is restored only when the form still has none. The
                // exception is not rethrown, and the method returns normally.
                if (form.WorkBook == null)
                {
                    form.WorkBook = orgWorkBook;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データリンクチャート画像データを作成します。ただし、既に画像が存在する場合は作成しません。
        /// </summary>
        /// <param name="chart">データリンクチャートエンティティ</param>
        /// <param name="pictDict">画像情報</param>
        protected void CreateDataLinkPictures(Chart chart, DataLinkPictureDictionary pictDict)
        {
            //**********************************************
            // シートの取得
            //**********************************************
            ChartForm chartForm = chart.ChartForm;

            string dataLinkDisplaySheetName = chartForm.DataLinkDisplaySheetName;
            IWorksheet dispWorkSheet = null;
            // With no display sheet name or no display worksheet, no pictures are made.
            if (dataLinkDisplaySheetName != null)
            {
                dispWorkSheet = chartForm.DataLinkDisplayWorksheet; //ここで存在チェック
            }
            if (dispWorkSheet == null)
            {
                GC.KeepAlive(this);
                return;
            }

            //**********************************************
            // 画像作成・削除
            //**********************************************
            if (chartForm.ShapeManager.Contains(dataLinkDisplaySheetName) == true)
            {
                // Only shape infos registered under the display sheet name are handled.
                foreach (DataLinkShapeInfo shapeInfo in chartForm.ShapeManager[dataLinkDisplaySheetName].Values)
                {
                    //-----------------------------------
                    // 既にリンクされた画像がExcel上に存在するか
                    //-----------------------------------
                    IShape dispShape = null;
                    foreach (IShape findShape in dispWorkSheet.Shapes)
                    {
                        // Shapes are matched by ID, and a shape info whose shape is no longer on
                        // the sheet is skipped.
                        if (findShape.ID == shapeInfo.ShapeID)
                        {
                            dispShape = findShape;
                            break;
                        }
                    }
                    if (dispShape == null)
                    {
                        continue;
                    }

                    //-----------------------------------
                    // データリンクされた画像が存在するか
                    // ※複数個の場合でも最初に見つかった１つのみ対象
                    //-----------------------------------
                    Image dataLinkPict = null;
                    uint pictEntityID = shapeInfo.PictEntityID;
                    // An ID of 0 means no image is linked. An ID that still finds an Image entity
                    // is skipped, and one that doesn't is recreated below.
                    if (pictEntityID != 0)
                    {
                        dataLinkPict = FindEntity(pictEntityID) as Image;
                        //-----------------------------------
                        // 既にリンクされた画像が存在する場合はスルー
                        // そうでない場合は作り直し
                        //-----------------------------------
                        if (dataLinkPict != null)
                        {
                            continue;
                        }
                    }

                    //-----------------------------------
                    // 画像作成
                    //-----------------------------------
                    DataLinkPictureInfo info = null;
                    // Picture info is looked up by cell address in this sheet's dictionary entry,
                    // and it stays null when the sheet or the address isn't found.
                    if (pictDict.ContainsKey(dataLinkDisplaySheetName) == true)
                    {
                        DataLinkCellAddress dataLinkCellAddress = shapeInfo.Address;
                        info = pictDict[dataLinkDisplaySheetName].Find(dataLinkCellAddress);
                    }
                    Image img = DataLinkCreatePicture(chart, dispShape, info);
                    if (img != null)
                    {
                        // Storing the new image ID makes later calls skip this shape while the
                        // image exists.
                        shapeInfo.PictEntityID = img.ID;
                    }
                }

                //-----------------------------------
                // ストア
                //-----------------------------------
                chart.ChartForm = chartForm;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面上に配置されているデータリンクチャート画像を削除します。
        /// </summary>
        /// <param name="pictInfos">削除された画像情報がここにセーブされます。</param>
        protected void DeleteDataLinkPictures(DataLinkPictureInfos pictInfos)
        {
            Image img;
            foreach (DataLinkPictureInfo info in pictInfos)
            {
                // 削除する前に情報を取得
                uint pictEntityID = info.PictEntityID;
                // An ID with no entity is skipped, and its info keeps its old layer, layout and
                // viewport.
                DbEntity entity = database.FindEntity(pictEntityID);
                GC.KeepAlive(this);
                if (entity != null)
                {
                    // Layer, layout and viewport are copied into the info before Delete. A
                    // non-Image entity is still deleted, but copies nothing.
                    img = entity as Image;
                    if (img != null)
                    {
                        info.LayerID = img.LayerID;
                        info.LayoutID = img.LayoutID;
                        info.ViewportName = img.ViewportName;
                    }
                    entity.Delete();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Excelで「(数値)」の形の文字列が数値に変換されないよう、
        /// 先頭に「'」(半角シングルクォーテーション)をつけます。
        /// </summary>
        /// <param name="value">文字列</param>
        /// <returns>修正した文字列</returns>
        protected string EscapeBracketsForExcel(string value)
        {
            //Excelの値で自動的に消えてしまう文字列
            //(0.91) => 0.91
            if (string.IsNullOrEmpty(value))
            {
                // A null or empty value is returned as it is.
                GC.KeepAlive(this);
                return value;
            }
            string str = value.Trim();
            if (str.StartsWith("(") && str.EndsWith(")"))
            {
                // The bracketed text needs at least one character inside, so "()" is left alone
                // and "(5)" is checked.
                int strLen = str.Length;
                if (3 <= strLen)
                {
                    double dVal;
                    // The inner text must parse as a double under the current culture; "(abc)" is
                    // left unchanged.
                    if (double.TryParse(str.Substring(1, strLen - 2), out dVal))
                    {
                        // Only the trimmed text gets the quote, so surrounding spaces stay.
                        // Example: " (0.91) " becomes " '(0.91) ".
                        value = value.Replace(str, "'" + str);
                    }
                }
            }
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// Excelからデータリンクへ変換する時に値変換で「値変換の設定にないもの」を検出した時に
        /// 警告するため、警告メッセージを作成する
        /// </summary>
        /// <param name="propertyIDList">対象のプロパティIDの一覧</param>
        /// <param name="isForSave">DataLink保存時にExcelに出力する場合:true</param>
        /// <returns>警告メッセージ</returns>
        protected string DataLinkCreateFailedMappingWarningText(string[] propertyIDList, bool isForSave)
        {
            string str = "";
            // Each ID is shown as its property name in 「」 when known, or as the raw ID otherwise,
            // joined by "、". Example: two IDs give 「A」、「B」. An empty array still builds the
            // message with an empty list.
            for (int i = 0; i < propertyIDList.Length; i++)
            {
                string propertyID = propertyIDList[i];
                if (!string.IsNullOrEmpty(str))
                {
                    str += "、";
                }
                var pi = Application.PropertyInfos.FindInfo(propertyID);
                if(pi != null)
                {
                    str += string.Format("「{0}」", pi.Name);
                }
                else
                {
                    str += string.Format("「{0}」", propertyID);
                }
            }

            // isForSave picks the export message, where values could not be written to Excel, over
            // the import message, where properties were not updated.
            if (isForSave)
            {
                string ret = string.Format("レブロのプロパティが「値変換の設定」にない値のため、Excelファイルに出力できない項目がありました。" +
                    "「値変換の設定」のプロパティ項目{0}を見直してください。", str);
                GC.KeepAlive(this);
                return ret;
            }
            else
            {
                string ret = string.Format("Excelのセル値が「値変換の設定」にないため、一部の要素のプロパティが更新されませんでした。" +
                "「値変換の設定」のプロパティ項目{0}を見直してください。", str);
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Excelワークシートからテキスト取得
        /// </summary>
        /// <param name="workBook">Excelワークブック</param>
        /// <param name="sheetName">Excelワークシート名</param>
        /// <param name="row">値を取得する行</param>
        /// <param name="column">値を取得する列</param>
        /// <param name="removeCRLF">改行削除</param>
        /// <returns>テキストデータ</returns>
        protected string GetTextFromWorkBook(IWorkbook workBook, string sheetName, int row, int column, bool removeCRLF)
        {
            string retStr = "";
            try
            {
                // Any failure, such as a missing sheet or a bad index, leaves the result empty.
                object retObj = workBook.Worksheets[sheetName].Cells[row, column].Value;

                if(retObj != null)
                {
                    // The value's text is trimmed, so a cell holding only spaces gives "".
                    retStr += retObj.ToString().Trim();

                    if(removeCRLF == true)
                    {
                        // 改行削除
                        string empty = "";
                        // Line breaks are removed, not replaced by spaces, and the text is trimmed
                        // again. Example: "a\r\nb" becomes "ab".
                        retStr = retStr.Replace("\r", empty).Replace("\n", empty).Trim();
                    }
                }
            }
            catch(Exception)
            {
            }
            GC.KeepAlive(this);
            return retStr;
        }

        /// <summary>
        /// Excelワークシートからテキスト取得
        /// </summary>
        /// <param name="workBook">Excelワークブック</param>
        /// <param name="row">値を取得する行</param>
        /// <param name="column">値を取得する列</param>
        /// <param name="removeCRLF">改行削除</param>
        /// <returns>テキストデータ</returns>
        protected string GetTextFromWorkBookForCSV(IWorkbook workBook, int row, int column, bool removeCRLF)
        {
            string retStr = "";
            try
            {
                // This reads only the first worksheet and otherwise behaves like
                // GetTextFromWorkBook, including returning "" on any error.
                object retObj = workBook.Worksheets[0].Cells[row, column].Value;

                if (retObj != null)
                {
                    retStr += retObj.ToString().Trim();

                    if (removeCRLF == true)
                    {
                        // 改行削除
                        string empty = "";
                        retStr = retStr.Replace("\r", empty).Replace("\n", empty).Trim();
                    }
                }
            }
            catch (Exception)
            {
            }
            GC.KeepAlive(this);
            return retStr;
        }

        /// <summary>
        /// 指定したセルが結合されている時、その幅を取得する
        /// 結合されていないときは単一セルの幅を取得する
        /// </summary>
        /// <param name="worksheet">対象のEcelワークシート</param>
        /// <param name="row">行数</param>
        /// <param name="col">列数</param>
        /// <returns>セルの幅</returns>
        protected int GetExcelSheetCellWidth(IWorksheet worksheet, int row, int col)
        { 
            // The merged-cell handling is done by Chart.GetExcelSheetCellWidth; this only passes
            // the result on.
            int width = Chart.GetExcelSheetCellWidth(worksheet, row, col);
            GC.KeepAlive(this);
            return width;
        }

        /// <summary>
        /// 指定したセルが結合されている時、その高さを取得する
        /// 結合されていないときは単一セルの高さを取得する
        /// </summary>
        /// <param name="worksheet">対象のEcelワークシート</param>
        /// <param name="row">行数</param>
        /// <param name="col">列数</param>
        /// <returns>セルの高さ</returns>
        protected int GetExcelSheetCellHeight(IWorksheet worksheet, int row, int col)
        {
            // The merged-cell handling is done by Chart.GetExcelSheetCellHeight; this only passes
            // the result on.
            int height = Chart.GetExcelSheetCellHeight(worksheet, row, col);
            GC.KeepAlive(this);
            return height;
        }
        //=====================================================================
        #endregion
    }
}
