/*
 * Connects a chart entity's data-link state to worksheet cells, picture shapes, marker entities
 * and ElBoard settings. Static helpers find the entities linked to markers in the host database
 * and in external reference databases, step through cell addresses, and classify property IDs.
 * Instance members work through the chart's chartForm, whose ShapeManager maps sheet names to
 * shape records; each record holds a workbook address and a picture entity ID. GetDataLinkCellData
 * and ModifyDataLinkPictures are used as a pair: the first saves each picture's cell center, and
 * the second later moves each picture by how far that center has shifted.
 * UpdateDaraLinkElboardInfo rebuilds chartForm.ElBoardInCellRangeDic from a key categorization,
 * and most instance methods end with GC.KeepAlive(this).
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Math.StringConvert;

namespace ValleLia.Entities.General
{
    public partial class Chart : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyOnAxis, IDeleteRange, IModifyRectangleVertex, ICopyToClipboard, IChart
    {
        /// <summary>
        /// Collects the entities linked to the given markers, grouped by external reference ID. The
        /// first pass asks the document for each marker's linked entities and groups their entity
        /// IDs by ExternalID. The second pass scans each database's entities once and keeps the
        /// ones that match.
        /// </summary>
        public static DbEntitiesDictionary GetMarkersTargetEntities(Database database, DbEntities ents)
        {
            // Maps each ExternalID to the entity IDs still being looked for in that database.
            var dic = new UInt32CollectionDictionary();
            foreach (DbEntity marker in ents)
            {
                foreach (var key in ((ValleLia.Drawing.Document)database.Document).GetMarkerLinkedEntities(marker.ID, false, true))
                {
                    dic.Add(key.ExternalID, key.EntityID);
                }
            }

            var r = new DbEntitiesDictionary();
            foreach (var exID in dic.Keys)
            {
                Database entDB;
                // ExternalID 0 means the entity lives in the given database. Any other ID is
                // looked up in ExternalReferenceDatabases, and a group whose external database is
                // not found is skipped completely.
                if (exID == 0) entDB = database;
                else
                {
                    var db_eDB = database.ExternalReferenceDatabases.Find(exID);
                    if (db_eDB == null) continue;
                    entDB = db_eDB.Database;
                }
                // ids is the collection stored in dic, so removing matches shrinks it and the scan
                // can stop early. For example, with ids {5, 9}, once entities 5 and 9 are both
                // matched Count becomes 0 and the loop breaks. IDs that are never found simply do
                // not appear in the result.
                var ids = dic[exID];
                foreach (Entity ent in entDB.get_Entities(typeof(Entity)))
                {
                    if (ids.Contains(ent.ID))
                    {
                        r.Add(exID, ent);
                        ids.Remove(ent.ID);
                        if (ids.Count == 0) break;
                    }
                }
            }
			return r;
        }

        /// <summary>
        /// (Set Property Dialogで)プロパティの設定アイテムが、
        /// データリンクマーカー用マルチセルタイプかどうか
        /// </summary>
        public static bool IsDataLinkMarkerMultiCellProperty(string propertyID)
        {
            // Gives true for drawing marker setting properties and for any ID that does not start
            // with "Marker.". A "Marker." ID gives false unless IsDrawingMarkerSettingProperty
            // accepts it.
            if (IsDrawingMarkerSettingProperty(propertyID)) return true;
            return !propertyID.StartsWith("Marker.");
        }

        /// <summary>
        /// Builds rowCount × colCount addresses starting at addr. Each step moves by the current
        /// cell's width or height from GetExcelSheetCellWidth/Height, so a multi-cell block counts
        /// as one step. For example, starting at column 2 with colCount 2, where the first cell has
        /// width 2, the result is columns 2 and 4. A count of zero or less gives an empty list.
        /// </summary>
        public static List<DataLinkCellAddress> GetAddressList(IWorksheet worksheet, DataLinkCellAddress addr, int rowCount, int colCount)
        {
            var list = new List<DataLinkCellAddress>();
            // Works on a clone so the caller's addr is left unchanged. Each stored entry is cloned
            // again so that later column increments do not change items already in the list.
            var rAddr = addr.Clone();
            for (int i = rowCount; 0 < i; i--)
            {
                var cAddr = rAddr.Clone();
                for (int j = colCount; 0 < j; j--)
                {
                    list.Add(cAddr.Clone());
                    int width = GetExcelSheetCellWidth(worksheet, cAddr.Row, cAddr.Column);
                    cAddr.Column += width;
                }
                // The row step is measured at the first cell of the row (rAddr), not at the other
                // cells along it.
                int height = GetExcelSheetCellHeight(worksheet, rAddr.Row, rAddr.Column);
                rAddr.Row += height;
            }
            return list;
        }

        /// <summary>
        /// Widths and heights are taken from the workbook's active worksheet.
        /// </summary>
        public static List<DataLinkCellAddress> GetAddressList(IWorkbook workBook, DataLinkCellAddress addr, int rowCount, int colCount)
        {
            return GetAddressList(workBook.ActiveWorksheet, addr, rowCount, colCount);
        }

        /// <summary>
        /// 画像タイプのプロパティIDかチェック
        /// </summary>
        /// <param name="propertyID"></param>
        /// <returns></returns>
        public static bool IsImageTypePropertyID(string propertyID)
        {
            // An ID that starts with any of these three prefixes is an image type; every other ID
            // returns false.
            if (!propertyID.StartsWith("ImageProperty.") &&
                !propertyID.StartsWith("DataLink.Viewpoint") &&
                !propertyID.StartsWith("DataLink.Expression"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// データリンクの図形を削除する
        /// 同時に、内部に保存してある削除したシェープの呼称を返す
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="addr"></param>
        /// <param name="shapeManager"></param>
        /// <returns></returns>
        public static DataLinkShapeInfo? DeleteDataLinkPicrureShape(IWorksheet sheet, DataLinkCellAddress addr, DataLinkShapeManager shapeManager)
        {
            // Returns null when the shown sheet is not the one named in addr, when no shape ID is
            // recorded for the address (0), or when no shape on the sheet has that ID. In the last
            // case the record stays in shapes.
            string sheetName = addr.SheetName;

            // シートが表示されていないならば削除しない
            if (sheet.Name != sheetName) return null;

            // シート上の図形を取得
            DataLinkSheetShapes shapes = shapeManager[sheet.Name];
            int shapeID = shapes.GetShapeID(addr);
            if (shapeID != 0)
            {
                foreach (IShape shape in sheet.Shapes)
                {
                    if (shape.ID != shapeID) continue;
                    // The record is read before it is removed from the manager, so the caller
                    // still receives its PictEntityID after the worksheet shape is deleted.
                    shape.Delete();
                    var retValue = shapes[shapeID];
                    shapes.Remove(shapeID);
                    return retValue;
                }
            }
            return null;
        }

        public void DeleteDataLinkPicrureShapeEntity(ChartCell cell)
        {
            // chartForm removes the cell's shape and returns its record. If that record names a
            // picture entity, Backup is taken first and then the entity is deleted from Database.
            var shapeInfo = chartForm.DeleteDataLinkPicrureShape(cell);
            if (shapeInfo != null)
            {
                var pictEntID = shapeInfo.PictEntityID;
                if (pictEntID != 0)
                {
                    try
                    {
                        // Any exception from Backup or DeleteEntity is swallowed, so the shape
                        // removal stays in effect even if deleting the entity fails.
                        Backup();
                        Database.DeleteEntity(pictEntID);
                    }
                    catch (System.Exception ex)
                    {
                        // なにもしない
                    }
                }
            }
            // Keeps this chart from being garbage collected before this point, that is, until the
            // chartForm work above has finished.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// プロパティIDのリストの中で一つでも画像(利用可能)タイプのプロパティがあれば true
        /// </summary>
        /// <returns></returns>
        public bool ContainsImagePropertyID(System.Collections.Specialized.StringCollection propertyIDs)
        {
            // Null entries are skipped, and an empty collection returns false.
            foreach (var propID in propertyIDs)
            {
                if (propID == null) continue;
                if (IsImageTypePropertyID(propID))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// For each shape record on the data-link display sheet, saves the workbook address and the
        /// current center of its chart cell. Returns an empty list when there is no workbook or
        /// when ShapeManager has no entry for the sheet.
        /// </summary>
        public DataLinkCellDataList GetDataLinkCellData()
        {
            var retValue = new DataLinkCellDataList();

            if (!HaveWorkBook()) return retValue;

            IDrawingSurface ?drawingSurface;
            string sheetName = chartForm.DataLinkDisplaySheetName;
            if (!chartForm.ShapeManager.Contains(sheetName))
            {
                GC.KeepAlive(this);
                return retValue;
            }
            
            var shapeMng = chartForm.ShapeManager[sheetName];
            foreach (DataLinkShapeInfo shapeInfo in shapeMng.Values)
            {
                var cell = chartForm.GetCellByWorkBookAddress(shapeInfo.Address);
                if (cell == null) continue;
                // Model charts measure cells against OwnerDrawingSurface; other charts pass null
                // to GetCellArea.
                if (IsModel)
                {
                    drawingSurface = OwnerDrawingSurface;
                }
                else drawingSurface = null;
                ChartCellAddress addr = cell.Address;
                Math.Rectangle cellArea = GetCellArea(addr, drawingSurface);
                IMove? pict = null;
                uint pictEntID = shapeInfo.PictEntityID;
                if (pictEntID != 0)
                {
                    pict = FindEntity(pictEntID) as IMove;
                }
                // Records with picture ID 0, or whose entity is not found or does not implement
                // IMove, are skipped. The list therefore holds only movable pictures.
                if (pict == null) continue;
                var cellData = new DataLinkCellData();
                cellData.Address = shapeInfo.Address;
                cellData.Center = cellArea.Center;
                retValue.Add(cellData);
            }

            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Counterpart of GetDataLinkCellData. For each shape record that has an entry in dataList,
        /// moves the picture by the new cell center minus the saved center. For example, a saved
        /// center of (10,20) and a new center of (15,18) give a move vector of (5,-2). Does nothing
        /// when dataList is empty, there is no workbook, or the sheet is not in ShapeManager.
        /// </summary>
        public void ModifyDataLinkPictures(DataLinkCellDataList dataList)
        {
            if (HaveWorkBook() && (dataList.Count != 0))
            {
                string sheetName = chartForm.DataLinkDisplaySheetName;
                if (!chartForm.ShapeManager.Contains(sheetName))
                {
                    GC.KeepAlive(this);
                    return;
                }

                var shapeMng = chartForm.ShapeManager[sheetName];
                foreach (DataLinkShapeInfo shapeInfo in shapeMng.Values)
                {
                    var cellData = dataList.Find(shapeInfo.Address);
                    // Records with no saved center, no chart cell, or no movable picture entity
                    // are left where they are.
                    if (cellData == null) continue;
                    var cell = chartForm.GetCellByWorkBookAddress(shapeInfo.Address);
                    if (cell == null) continue;

                    IMove? pict = null;
                    uint pictEntID = shapeInfo.PictEntityID;
                    if (pictEntID != 0)
                    {
                        pict = FindEntity(pictEntID) as IMove;
                    }
                    if (pict == null) continue;

                    Math.Point v;
                    Math.Rectangle area = cell.GetRectangle(OwnerDrawingSurface);
                    v = area.Center - cellData.Center;
                    MoveArg mArg = new MoveArg();
                    mArg.MoveVector = v;
                    pict.Move(mArg);
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Removes, in place, every Image in entities whose ID ShapeManager lists as a data-link
        /// picture. Non-image entities are kept, and nothing changes when there is no workbook.
        /// </summary>
        public void RemoveImagesUnderDataLinkChart(DbEntities entities)
        {
            if (HaveWorkBook())
            {
                // Matches are gathered into rems first and removed after the loop, so entities is
                // not changed while it is being enumerated.
                DbEntities rems = new DbEntities();
                foreach (DbEntity ent in entities)
                {
                    Image? image = ent as Image;
                    if (image == null) continue;
                    if (chartForm.ShapeManager.ContainsPicture(image.ID))
                    {
                        rems.Add(ent);
                    }
                }
                entities.Remove(rems);
                GC.KeepAlive(this);
            }
        }

        public DataLinkCellAddress? GetDataLinkCellAddress(ChartCellAddress address)
        {
            DataLinkCellAddress? retValue = chartForm.GetDataLinkCellAddress(address);
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Returns the name of the worksheet that holds chartForm.WorkBookRange, or null when there
        /// is no range.
        /// </summary>
        public string ?GetDataLinkDisplaySheet()
        {
            string? retValue;
            IRange range = chartForm.WorkBookRange;
            if (range == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            retValue = range.Worksheet.Name;
            GC.KeepAlive(this);
            return retValue;
        }

        public List<string> ?GetDataLinkUsedSheetNames()
        {
            var retValue = chartForm.GetDataLinkUsedSheetNames();
            GC.KeepAlive(this);
            return retValue;
        }

        public int GetDataLinkUsedSheetCount()
        {
            int retValue = chartForm.GetDataLinkUsedSheetNames().Count;
            GC.KeepAlive(this);
            return retValue;
        }

        public List<string> ?GetDataLinkSheetNames()
        {
            var retValue = chartForm.GetDataLinkSheetNames();
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Clears and rebuilds chartForm.ElBoardInCellRangeDic as key entity ID → (cell range index
        /// → board ID). It returns untouched when there is no workbook, and leaves the dictionary
        /// cleared but empty when no ElBoardLink is set. Only entities that have ExternalID 0 and
        /// are of type DataLinkKeyBoapelreBexID contribute.
        /// </summary>
        public void UpdateDaraLinkElboardInfo(DataLinkKeyCategorize keyCategorize)
        {
            if (!HaveWorkBook()) return;

            chartForm.ElBoardInCellRangeDic.Clear();
            if (chartForm.DataLinkSetting.ExcelSetting.ElBoardLink == null)
            {
                GC.KeepAlive(this);
                return;
            }

            uint boardID;

            // IsSaveAll: walks the keyword entries in order and stops once index i reaches the
            // number of configured cell ranges. Each entry's entities are mapped to the ranges
            // that GetCellRangeIndexFromIndex(i) returns.
            if (chartForm.DataLinkSetting.IsSaveAll)
            {
                for (int i = 0; i < keyCategorize.DataLinkKeyWord.Count; i++)
                {
                    if (chartForm.DataLinkSetting.ExcelSetting.CellRange.Count <= i) break;

                    var keywords = keyCategorize.DataLinkKeyWord[i].KeyCategories;
                    List<DataLinkKeyEntity> ents = keyCategorize[keywords];
                    foreach (DataLinkKeyEntity ent in ents)
                    {
                        if (ent.ExternalID != 0) continue;
                        var keyBoardEnt = ent as DataLinkKeyBoapelreBexID;
                        if (keyBoardEnt == null) continue;
                        var rngIDs = keyCategorize.GetCellRangeIndexFromIndex(i);
                        foreach (int rngID in rngIDs)
                        {
                            var dic = chartForm.ElBoardInCellRangeDic;
                            if (!dic.ContainsKey(ent.ID)) dic[ent.ID] = new UInt32CollectionDictionary();
                            boardID = keyBoardEnt.BoardID;
                            dic[ent.ID].Add(((uint)rngID), boardID);
                        }
                    }
                }
            }
            else
            {
                // Otherwise, for each configured range, reads the key property cells to build a
                // keyword list. Entities are mapped only when the categorization knows that list.
                var setting = chartForm.DataLinkSetting;
                var range = setting.ExcelSetting.CellRange;
                var wb = chartForm.WorkBook;
                for (int rngID = 0; rngID < range.Count; rngID++)
                {
                    var addrs = setting.ExcelSetting.GetAttrItemsInRange(rngID);
                    var keywords = new List<string>();
                    for (int i = 0; i < setting.RebroSearch.KeyPropertyIDs.Count; i++)
                    {
                        var addr = addrs[setting.RebroSearch.KeyPropertyIDs[i]];
                        var keyword = "";
                        // Failures while reading the cell are swallowed and leave that position as
                        // an empty string, so keyword positions stay aligned with KeyPropertyIDs.
                        try
                        {
                            int col = addr.Column;
                            int row = addr.Row;
                            string sheetName = addr.SheetName;
                            var cellValue = wb.Worksheets[sheetName].Cells[row, col].Value;
                            if (cellValue != null)
                            {
                                keyword += cellValue.ToString().Trim();
                            }
                        }
                        catch (Exception ex)
                        {
                            // なにもしない
                        }
                        keywords.Add(keyword);
                    }
                    if (keyCategorize.ContainsKeyWord(keywords))
                    {
                        var elIndex = keyCategorize.GetIndexByKeyWord(keywords);

                        List<DataLinkKeyEntity> ents = keyCategorize[keywords];
                        foreach (DataLinkKeyEntity ent in ents)
                        {
                            if (ent.ExternalID != 0) continue;
                            var keyBoardEnt = ent as DataLinkKeyBoapelreBexID;
                            if (keyBoardEnt == null) continue;
                            // The ranges come from the categorization index of the keywords, not
                            // from the loop's rngID.
                            var rngIDs = keyCategorize.GetCellRangeIndexFromIndex(elIndex);
                            foreach (int rngIdInner in rngIDs)
                            {
                                var dic = chartForm.ElBoardInCellRangeDic;
                                if (!dic.ContainsKey(ent.ID)) dic[ent.ID] = new UInt32CollectionDictionary();
                                boardID = keyBoardEnt.BoardID;
                                dic[ent.ID].Add(((uint)rngIdInner), boardID);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the charts in this database that have a workbook, the same resolved Excel path
        /// and the same setting Name, and whose ElBoard settings match this chart's.
        /// </summary>
        public List<Chart> GetSameWorkbookChart()
        {
            string? processExcelPath = null;

            string excelPath = chartForm.DataLinkSetting.GetExcelFullPath((Tools.Document)Database.Document);
            string? targetName = chartForm.DataLinkSetting.Name;
            string? targetBoardType = null;
            bool isGetTargetBoardType = TryGetElBoardType(chartForm.DataLinkSetting.ExcelSetting.ElBoardLink, ref targetBoardType);
            var list = new List<Chart>();
            foreach (Chart ent in FindEntities(typeof(Chart)))
            {
                if (!ent.HaveWorkBook()) continue;
                // Both paths are resolved against this chart's Database.Document.
                if (ent.chartForm.DataLinkSetting.GetExcelFullPath((Tools.Document)Database.Document) != excelPath) continue;
                if (ent.chartForm.DataLinkSetting.Name != targetName) continue;
                // If the candidate has an ElBoardLink, both board types must resolve and be equal.
                // If the candidate has none, it is kept only when this chart has none either.
                if (ent.chartForm.DataLinkSetting.ExcelSetting.ElBoardLink != null)
                {
                    if (!isGetTargetBoardType) continue;
                    // processExcelPath holds the candidate's board type string and is reset for
                    // each candidate.
                    processExcelPath = null;
                    if (!TryGetElBoardType(ent.chartForm.DataLinkSetting.ExcelSetting.ElBoardLink, ref processExcelPath))
                    {
                        continue;
                    }
                    if (processExcelPath != targetBoardType) continue;
                }
                else if (chartForm.DataLinkSetting.ExcelSetting.ElBoardLink != null)
                {
                    continue;
                }
                list.Add(ent);
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Resolves a board type name in priority order: the BoardType string, then BoardTypeID
        /// looked up in ElectricBoardTypeSetting.TypeList, then BoardTypeName. Returns false for a
        /// null link, a missing setting, an unknown ID, or when all three are empty or zero; in
        /// that case type is not assigned. A nonzero ID that is not found returns false without
        /// falling back to BoardTypeName.
        /// </summary>
        public bool TryGetElBoardType(DataLinkElBoardLink elBoardLink, ref string type)
        {
            if (elBoardLink == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(elBoardLink.BoardType))
            {
                type = elBoardLink.BoardType;
                GC.KeepAlive(this);
                return true;
            }
            else if (elBoardLink.BoardTypeID != 0)
            {
                if (ElectricBoardTypeSetting == null)
                {
                    return false;
                }
                foreach (ElectricBoardTypeSettingTypeInfo typeInfo in ElectricBoardTypeSetting.TypeList)
                {
                    if (typeInfo.TypeId == elBoardLink.BoardTypeID)
                    {
                        type = typeInfo.TypeName;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }
            else if (!string.IsNullOrEmpty(elBoardLink.BoardTypeName))
            {
                type = elBoardLink.BoardTypeName;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        public bool IsDataLinkDrawingMarkerMode()
        {
            // Returns true only for a data-link chart whose DataLinkSetting is non-null and has
            // Type Marker.
            if (IsDataLinkChart())
            {
                byte r;
                if ((chartForm.DataLinkSetting != null) && (chartForm.DataLinkSetting.Type == DataLinkSetting.TypeFlag.Marker))
                {
                    r = 1;
                }
                else
                {
                    r = 0;
                }
                GC.KeepAlive(this);
                return r != 0;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// そのマーカーが対象のオブジェクトに行われたか
        /// </summary>
        public bool IsTargetDataLinkDrawingMarker(string className, string tabName)
        {
            // The marker target list is checked only in drawing marker mode.
            if (!IsDataLinkDrawingMarkerMode()) return false;

            bool r = chartForm.DataLinkSetting.RebroSearch.MarkerTarget.ContainsCheckedTarget(className, tabName);
            GC.KeepAlive(this);
            return r;
        }

        /// <summary>
        /// そのマーカーが対象の一つは、マーカーがつけられているか
        /// </summary>
        /// <returns></returns>
        public bool ContainsDataLinkDrawingMarker(string className, string tabName)
        {
            // Returns true when some marker of className (and of tabName, if it is non-empty) has
            // its ID listed in the EntityID of a StringFormat component on a cell in any
            // configured range. For example, marker 42 and a cell component whose EntityID is
            // "17,42" give true.
            if (!IsTargetDataLinkDrawingMarker(className, tabName)) return false;

            if (chartForm.DataLinkSetting.ExcelSetting != null)
            {
                int count = chartForm.DataLinkSetting.ExcelSetting.CellRange.Count;
                if (0 < count)
                {
                    // Marker IDs are kept as decimal strings so they can be compared directly with
                    // the comma-split EntityID text. The comparison is exact, so " 42" with a
                    // space would not match.
                    var idStrs = new Tools.StringCollection();
                    foreach (ISystemMarker ent in Database.get_Entities(typeof(ISystemMarker)))
                    {
                        if (ent.ClassName != className) continue;
                        if (!string.IsNullOrEmpty(tabName))
                        {
                            if (ent.TabName != tabName) continue;
                        }
                        UInt32 entID = ((DbEntity)ent).ID;
                        idStrs.Add(entID.ToString());
                    }
                    // If no markers match, the method returns false without scanning any cells.
                    if (idStrs.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    for (int i = 0; i < count; i++)
                    {
                        foreach (DataLinkCellAddress addr in chartForm.DataLinkSetting.ExcelSetting.GetAttrItemsInRange(i).Values)
                        {
                            var cell = chartForm.GetCellByWorkBookAddress(addr);
                            if (cell == null) continue;
                            // Cells outside the chart, or cells without a StringFormat, cannot
                            // reference markers and are skipped.
                            if (string.IsNullOrEmpty(cell.StringFormat)) continue;
                            foreach (FormatComponent formatCmp in StringConvert.DivStringFormat(cell.StringFormat))
                            {
                                char[] sp = { ',' };
                                string[] entIDs = formatCmp.EntityID.Split(sp);
                                for (int j = 0; j < entIDs.Length; j++)
                                {
                                    string entID = entIDs[j];
                                    if (idStrs.Contains(entID))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        public bool IsElBoardChartByElBoardOrder()
        {
            // Returns ElBoardLink.OrderByElBoard only when there is a workbook and both
            // DataLinkSetting and ElBoardLink exist; otherwise returns false.
            if (HaveWorkBook())
            {
                var frm = ChartForm;
                if (frm.DataLinkSetting != null)
                {
                    if (frm.DataLinkSetting.ExcelSetting.ElBoardLink != null)
                    {
                        var rets = frm.DataLinkSetting.ExcelSetting.ElBoardLink.OrderByElBoard;
                        GC.KeepAlive(this);
                        return rets;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }
    }
}
