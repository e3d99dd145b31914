/*
 * Keeps a chart's table cells in step with the drawing entities and markers they are linked to.
 * When a linked item is deleted, the cells that reference it are updated, either through the
 * workbook's attribute ranges or by visiting every cell. When a marker changes, its comments, pin
 * information or measured values are rewritten into the workbook block it fills, and cells in that
 * block that no marker fills any more are cleared. Helper methods turn a comma-separated ID list
 * into markers and other entities, and rewrite the list when its members change. Every branch that
 * edits a cell or format calls Backup() first, and chartForm supplies the workbook, cells and link
 * settings that all of these methods share.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Entities.General
{
    // リンク
    public partial class Chart : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyOnAxis, IDeleteRange, IModifyRectangleVertex, ICopyToClipboard, IChart
    {
        // 項目削除に伴う表の値更新
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity ,string parameter1, string parameter2)
        {
            // The base class gets the first chance to handle the deletion. If it reports true, the
            // chart does nothing more and takes no backup.
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                return true;
            }

            // The state is backed up before any cell can change, so the whole deletion can be
            // reverted as one step.
            Backup();

            // linkageFlag is the return value and records whether any cell's linkage was affected.
            // changedFlag only decides whether the display text is rebuilt.
            bool linkageFlag = false;
            bool changedFlag;

            if (HaveWorkBook())
            {
                changedFlag = false;
                bool lnkNotFound = false;
                // In workbook mode, only deletions whose link name starts with "TextLink" are
                // handled here. The numeric ID inside the name's parentheses selects the attribute
                // items of one output range.
                if (linkageName.StartsWith("TextLink"))
                {
                    int id = StringConvert.GetParameterParenthesisToInt(linkageName, 0);
                    Dictionary<string, DataLinkCellAddress> cells = chartForm.DataLinkSetting.ExcelSetting.GetAttrItemsInRange(id);
                    // When no attribute items exist for that range, nothing was touched and the
                    // method reports no linkage.
                    if (cells == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    foreach (string propID in cells.Keys)
                    {
                        DataLinkCellAddress dlAddress = cells[propID];
                        Dictionary<string, string> propIDData = new Dictionary<string, string>();
                        bool hasKey = false;
                        bool isMultipleValues = false;
                        // The per-cell overload fills propIDData with the new value of each
                        // property it resolves. It also sets hasKey when the cell held the key,
                        // isMultipleValues when several values were combined, and lnkNotFound when
                        // a value had no value-mapping entry.
                        if (NotifyDeletedLinkage(chartForm.GetCellByWorkBookAddress(dlAddress), linkageName, senderEntity, parameter1, parameter2, propIDData, ref hasKey, ref isMultipleValues, ref lnkNotFound))
                        {
                            linkageFlag = true;
                            changedFlag = true;
                        }
                        // A new value for this property is spread to the other cells that share
                        // its value mapping. If the cell held the key but produced no values at
                        // all, those mapped cells are cleared instead.
                        if (propIDData.ContainsKey(propID))
                        {
                            if (UpdateOtherCellsForValueMapping(dlAddress, propID, propIDData[propID], isMultipleValues))
                            {
                                changedFlag = true;
                            }
                        }
                        else if ((propIDData.Count == 0) && hasKey)
                        {
                            if (ClearOtherCellsForValueMapping(dlAddress, propID))
                            {
                                changedFlag = true;
                            }
                        }
                    }
                    // The display text is rebuilt once after the loop, and only when something
                    // changed and the workbook is still present.
                    if (changedFlag && HaveWorkBook())
                    {
                        UpdateDisplayText();
                    }
                }
                // The error tells the user that the changed property's value is not in the
                // value-conversion settings, so the table was not updated.
                if (lnkNotFound)
                {
                    Message.Stock.Error("変更したプロパティが値変換の設定にない値のため、表の値を更新しませんでした。「値変換の設定」を見直してください。");
                }
            }
            else
            {
                // Without a workbook, the symbol list is taken before the cells change. Every cell
                // is then notified without a data dictionary, and UpdateDesignSymbol is applied
                // with the list taken beforehand.
                SymbolListEditCellDataList list = GetSymbolListEditCellDataList();
                bool hasKey = false;
                bool isMultipleValues = false;
                bool lnkNotFound = false;
                foreach (ChartCell cell in chartForm.GetAllCells())
                {
                    linkageFlag |= NotifyDeletedLinkage(cell, linkageName, senderEntity,parameter1,parameter2, null, ref hasKey, ref isMultipleValues, ref lnkNotFound);
                }
                UpdateDesignSymbol(list);
            }

            return linkageFlag;
        }

        // Excelにデータ保持している場合のリンク値の更新
        public bool SetChangeLinkageValueForDrawingMarkerMultiCells(
            ChartCell cell0,
            StringConvert.FormatComponent component,
            DbEntity senderEntity)
        {
            DataLinkAttrItem dlAttrItem = null;
            // Without a matching data-link attribute item, the property has no workbook layout, so
            // nothing is written.
            if (!TryGetDataLinkAttrItem(component.PropertyID, ref dlAttrItem))
            {
                return false;
            }
            // The call is routed by property ID: comments go to one handler and the three pin
            // properties to another. Any other "Marker." property is not handled and returns
            // false. Every non-marker property is treated as a measured value of the linked
            // target.
            if (component.PropertyID == "Marker.Comments")
            {
                GC.KeepAlive(this);
                return SetChangeLinkageValueForMarkerComments(senderEntity, cell0, component, dlAttrItem);
            }
            else if (component.PropertyID == "Marker.PinPosition" ||
                component.PropertyID == "Marker.PinFloor" ||
                component.PropertyID == "Marker.PinHeight")
            {
                GC.KeepAlive(this);
                return SetChangeLinkageValueForMarkerPinInfo(senderEntity, cell0, component, dlAttrItem);
            }
            else if (component.PropertyID.StartsWith("Marker."))
            {
                return false;
            }
            else
            {
                GC.KeepAlive(this);
                return SetChangeLinkageValueForMarkerTarget(cell0, component, dlAttrItem);
            }
        }

        // Excelにデータ保持している場合のリンク値の更新(吹出のコメント)
        public bool SetChangeLinkageValueForMarkerComments(
            DbEntity senderEntity,
            ChartCell cell0,
            StringConvert.FormatComponent component,
            DataLinkAttrItem attrItem)
        {
            // The component's cell must map to a workbook address. That address is the top-left
            // anchor of the block the marker values are written into.
            ChartCellAddress addr0 = cell0.Address;
            DataLinkCellAddress dlAddr = chartForm.GetDataLinkCellAddress(addr0);
            if (dlAddr == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            DataLinkMarkerComments dlMarker = attrItem.MarkerComments;
            if (dlMarker == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            bool isChanged = false;

            ISystemMarker[] markers = null;
            DbEntities entities = null;
            // Callers must pass a non-null EntityID, because it is split without a null check. IDs
            // that no longer resolve drop out of markers and entities.
            SplitMarkerLinkageEntities(component.EntityID, ref markers, ref entities);
            // When no linked marker exists any more, every field of the component is cleared. The
            // loop below then adds nothing, so every cell in the block is cleared.
            if(markers.Length == 0)
            {
                component.LinkName = null;
                component.EntityID = null;
                component.PropertyID = null;
                component.ParameterType = null;
                component.Value = null;
                isChanged = true;
            }
            else if(!string.IsNullOrEmpty(component.EntityID) &&
               UpdateLinkageEntities(ref component.EntityID, markers, entities))
            {
                isChanged = true;
            }
            else if (!isChanged && !(senderEntity is ISystemMarker))
            {
                return false;
            }

            // Each marker adds its comment values to dlMarkerDic, keyed by workbook address. The
            // addresses are placed from dlAddr according to DrawingMarkerOrder.
            DataLinkMarkerValueDictionary dlMarkerDic = new DataLinkMarkerValueDictionary();
            foreach (ISystemMarker marker in markers)
            {
                SetExcelValueForMarkerComments(chartForm.WorkBook,chartForm.DataLinkSetting.DrawingMarkerOrder, marker, dlMarker, dlAddr, dlMarkerDic);
            }

            // The block has one column per comment item and one row per output. For example, 3
            // items and an output count of 5 give 5 rows by 3 columns. In left-right direction the
            // counts swap to 3 rows by 5 columns.
            int maxColumnCount = dlMarker.ItemList.Count;
            int maxRowCount = dlMarker.OutputCount;
            if (dlMarker.IsDirLeftRight)
            {
                Calc.Swap(ref maxColumnCount, ref maxRowCount);
            }
            List<DataLinkCellAddress> removableAddressList = GetAddressList(chartForm.WorkBook,dlAddr, maxRowCount, maxColumnCount);

            foreach (DataLinkCellAddress dlAddr2 in dlMarkerDic.Keys)
            {
                ChartCell cell = chartForm.GetCellByWorkBookAddress(dlAddr2);
                if (cell != null)
                {
                    // An address that receives a value is taken out of the removal list. Whatever
                    // remains in that list afterwards lies inside the block but belongs to no
                    // marker.
                    removableAddressList.Remove(dlAddr2);

                    string type;
                    string newText;
                    // Date values are written in the fixed "yyyy/MM/dd" number format and pushed
                    // back to the workbook cell. All other values pass through the value mapping
                    // of the attribute item.
                    if (dlMarkerDic[dlAddr2].DateTimeList.Count > 0)
                    {
                        type = "yyyy/MM/dd";
                        newText = dlMarkerDic[dlAddr2].GetDateTimeValue(type);
                    }
                    else
                    {
                        type = "";
                        newText = GetValueMappingForMarker(dlAddr2, dlMarkerDic[dlAddr2].GetValue(), dlMarkerDic[dlAddr2].MultipleValues, attrItem);
                    }
                    // A cell is backed up and written only when its text actually differs, so
                    // unchanged data creates no undo step.
                    if (cell.Text != newText)
                    {
                        Backup();
                        cell.Text = newText;
                        if (!string.IsNullOrEmpty(type))
                        {
                            cell.SetNumberFormat(type);
                            chartForm.SetCellByExcel(cell);
                        }                       

                        // When the rewritten cell is the component's own cell, the component's
                        // stored value follows the new text and the change is reported.
                        if (dlAddr2 == dlAddr)
                        {
                            component.Value = newText;
                            isChanged = true;
                        }
                    }
                }
            }
            // Cells left in the block, which are stale from an earlier, larger set of markers, are
            // emptied. Cells that are already empty get no backup.
            foreach (DataLinkCellAddress dlAddr2 in removableAddressList)
            {
                ChartCell cell = chartForm.GetCellByWorkBookAddress(dlAddr2);
                if (cell != null && !string.IsNullOrEmpty(cell.Text))
                {
                    Backup();
                    cell.Text = null;
                }
            }

            GC.KeepAlive(this);
            return isChanged;
        }

        // Excelにデータ保持している場合のリンク値の更新(吹出のピン情報)
        public bool SetChangeLinkageValueForMarkerPinInfo(
            DbEntity senderEntity,
            ChartCell cell0,
            StringConvert.FormatComponent component,
            DataLinkAttrItem attrItem)
        {
            // Follows the same flow as the comments handler, but places one value per marker along
            // a single row or column of the widen layout.
            ChartCellAddress addr0 = cell0.Address;
            DataLinkCellAddress dlAddr = chartForm.GetDataLinkCellAddress(addr0);
            if (dlAddr == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Pin information is only written when the attribute item defines a widen layout.
            DataLinkWidenAttrItem dlWiden = attrItem.Widen;
            if (dlWiden == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            bool isChanged = false;

            ISystemMarker[] markers = null;
            DbEntities entities = null;
            SplitMarkerLinkageEntities(component.EntityID, ref markers, ref entities);
            // The component is cleared when no marker resolves. The block is then emptied below,
            // because no values are collected.
            if (markers.Length == 0)
            {
                component.LinkName = null;
                component.EntityID = null;
                component.PropertyID = null;
                component.ParameterType = null;
                component.Value = null;
                isChanged = true;
            }
            else if (!string.IsNullOrEmpty(component.EntityID) &&
                UpdateLinkageEntities(ref component.EntityID, markers, entities))
            {
                isChanged = true;
            }
            else if (!isChanged && !(senderEntity is ISystemMarker))
            {
                return false;
            }

            DataLinkMarkerValueDictionary dlMarkerDic = new DataLinkMarkerValueDictionary();
            foreach (ISystemMarker marker in markers)
            {
                string propIDpin = component.PropertyID;
                SetExcelValueForMarkerPinInfo(Database, chartForm.WorkBook, chartForm.DataLinkSetting.DrawingMarkerOrder, marker, propIDpin, dlWiden, dlAddr, dlMarkerDic);
            }

            // The block is one row of CellCount cells, or one column when IsColumn is set. For
            // example, CellCount 4 gives 1 by 4, or 4 by 1.
            int rowCount = 1;
            int columnCount = dlWiden.CellCount;
            if (dlWiden.IsColumn)
            {
                Calc.Swap(ref rowCount, ref columnCount);
            }
            List<DataLinkCellAddress> removableAddressList = GetAddressList(chartForm.WorkBook, dlAddr, columnCount, rowCount);

            foreach (DataLinkCellAddress dlAddr2 in dlMarkerDic.Keys)
            {
                ChartCell cell = chartForm.GetCellByWorkBookAddress(dlAddr2);
                if (cell != null)
                {
                    removableAddressList.Remove(dlAddr2);

                    // Pin values are written as returned, with no date format and no value
                    // mapping.
                    string newText = dlMarkerDic[dlAddr2].GetValue();
                    if (cell.Text != newText)
                    {
                        Backup();
                        cell.Text = newText;

                        if (dlAddr2 == dlAddr)
                        {
                            component.Value = newText;
                            isChanged = true;
                        }
                    }
                }
            }
            foreach (DataLinkCellAddress dlAddr2 in removableAddressList)
            {
                ChartCell cell = chartForm.GetCellByWorkBookAddress(dlAddr2);
                if (cell != null && !string.IsNullOrEmpty(cell.Text))
                {
                    Backup();
                    cell.Text = null;
                }
            }

            GC.KeepAlive(this);
            return isChanged;
        }

        // Excelにデータ保持している場合のリンク値の更新(吹出の実測値)
        public bool SetChangeLinkageValueForMarkerTarget(
            ChartCell cell0,
            StringConvert.FormatComponent component,
            DataLinkAttrItem attrItem)
        {
            // Uses the same widen layout as the pin handler, but values are looked up through the
            // Excel setting as well.
            ChartCellAddress addr0 = cell0.Address;
            DataLinkCellAddress dlAddr = chartForm.GetDataLinkCellAddress(addr0);
            if (dlAddr == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            DataLinkWidenAttrItem dlWiden = attrItem.Widen;
            if (dlWiden == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            bool isChanged = false;

            ISystemMarker[] markers = null;
            DbEntities entities = null;
            SplitMarkerLinkageEntities(component.EntityID, ref markers, ref entities);
            // There is no early return here, unlike the comments and pin handlers, so the cells
            // are refreshed whatever the sender is. After clearing, EntityID is null, so the
            // ID-rewrite check that follows is skipped.
            if (markers.Length == 0)
            {
                component.LinkName = null;
                component.EntityID = null;
                component.PropertyID = null;
                component.ParameterType = null;
                component.Value = null;
                isChanged = true;
            }
            if (!string.IsNullOrEmpty(component.EntityID) &&
               UpdateLinkageEntities(ref component.EntityID, markers, entities))
            {
                isChanged = true;
            }


            DataLinkMarkerValueDictionary dlMarkerDic = new DataLinkMarkerValueDictionary();
            foreach (ISystemMarker marker in markers)
            {
                string propIDtarget = component.PropertyID;
                SetExcelValueForMarkerTarget(Database, chartForm.WorkBook, chartForm.DataLinkSetting.ExcelSetting, chartForm.DataLinkSetting.DrawingMarkerOrder, marker, propIDtarget,
                    dlWiden, dlAddr, dlMarkerDic);
            }

            int rowCount = 1;
            int columnCount = dlWiden.CellCount;
            if (dlWiden.IsColumn)
            {
                Calc.Swap(ref rowCount, ref columnCount);
            }
            List<DataLinkCellAddress> removableAddressList = GetAddressList(chartForm.WorkBook, dlAddr, columnCount, rowCount);

            foreach (DataLinkCellAddress dlAddr2 in dlMarkerDic.Keys)
            {
                ChartCell cell = chartForm.GetCellByWorkBookAddress(dlAddr2);
                if (cell != null)
                {
                    removableAddressList.Remove(dlAddr2);

                    string newText = dlMarkerDic[dlAddr2].GetValue();
                    if (cell.Text != newText)
                    {
                        Backup();
                        cell.Text = newText;

                        if (dlAddr2 == dlAddr)
                        {
                            component.Value = newText;
                            isChanged = true;
                        }
                    }
                }
            }
            foreach (DataLinkCellAddress dlAddr2 in removableAddressList)
            {
                ChartCell cell = chartForm.GetCellByWorkBookAddress(dlAddr2);
                if (cell != null && !string.IsNullOrEmpty(cell.Text))
                {
                    Backup();
                    cell.Text = null;
                }
            }

            GC.KeepAlive(this);
            return isChanged;
        }

        // プロパティ一致の存在有無を取得(項目比較で使用)
        public bool TryGetDataLinkAttrItem(
            string propertyID,
            ref DataLinkAttrItem attrItem)
        {
            // attrItem is reset first, so callers never see a stale item when the lookup fails.
            attrItem = null;
            // The property ID is widened to all IDs that count as the same property. The first of
            // them that the Excel setting knows supplies the attribute item.
            Tools.StringCollection sameIDs = Application.PropertyInfos.GetSameIDs(propertyID);
            if (sameIDs == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            DataLinkExcelSetting setting = chartForm.DataLinkSetting.ExcelSetting;
            foreach (string searchPropName in sameIDs)
            {
                if (setting.TryGetAttrItem(searchPropName, ref attrItem))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        
        /// <summary>
        /// Joins the five parallel collections into one format string, and rewrites the cell only
        /// when that string differs from the cell's current one. It returns true only in that case.
        /// </summary>
        public bool UpdateCell(
            ChartCell cell,
            StringCollection linkNames,
            StringCollection entityIDs,
            StringCollection propertyIDs,
            StringCollection parameterTypes,
            StringCollection values)
        {
            string stringFormat = StringConvert.JoinStringFormat(linkNames,entityIDs, propertyIDs, parameterTypes, values);
            if (cell.StringFormat != stringFormat)
            {
                Backup();
                cell.StringFormat = stringFormat;
                // Image properties carry no text value, so the cell text is left as it is for
                // them.
                if (!ContainsImagePropertyID(propertyIDs))  // 画像の場合、値は空
                {
                    cell.Text = StringConvert.JoinStringFormat(values);
                }
                // After the cell changes, its display text, its row's display text and the row
                // heights are rebuilt in that order.
                chartForm[cell.RowIndex, cell.ColumnIndex].CreateDisplayText();
                chartForm.UpdateDisplayTextRow(cell.RowIndex);
                chartForm.UpdateRowsHeight(false);

                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        // リンクのID文字列を吹出の配列とエンティティに分ける
        public void SplitMarkerLinkageEntities(string entityIDText, ref ISystemMarker[] markers, ref DbEntities entities)
        {
            // Tokens that do not parse as unsigned integers are skipped. For example, "12,x,7"
            // yields the IDs 12 and 7.
            UInt32Collection ids = new UInt32Collection();
            foreach (string val in entityIDText.Split(','))
            {
                if (uint.TryParse(val, out uint parsedId))
                {
                    ids.Add(parsedId);
                }
            }

            List<ISystemMarker> markerList = new List<ISystemMarker>();
            // Markers are searched first, and each match is removed from the pending IDs. If every
            // ID turns out to be a marker, the method returns early with an empty entity
            // collection.
            foreach (ISystemMarker marker in base.Database.get_Entities(typeof(ISystemMarker)))
            {
                uint id = ((DbEntity)marker).ID;
                if (ids.Contains(id))
                {
                    markerList.Add(marker);
                    ids.Remove(id);
                    if (ids.Count == 0)
                    {
                        markers = markerList.ToArray();
                        entities = new DbEntities();
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }

            // IDs still pending are looked up among ordinary entities. IDs found nowhere are
            // dropped silently, which lets the callers detect deleted links.
            DbEntities entityList = new DbEntities();
            foreach (Entity entity in base.Database.get_Entities(typeof(Entity)))
            {
                if (ids.Contains(entity.ID))
                {
                    entityList.Add(entity);
                    ids.Remove(entity.ID);
                    if (ids.Count == 0)
                    {
                        break;
                    }
                }
            }

            // The markers follow database enumeration order, not the order of the ID text.
            markers = markerList.ToArray();
            entities = entityList;

            GC.KeepAlive(this);
        }

        // 登録リンクIDの比較と、文字列(entityIDText)の更新
        public bool UpdateLinkageEntities(ref string entityIDText, IEnumerable<ISystemMarker> markers, DbEntities entities)
        {
            // The comparison is a set comparison, so order and duplicates do not count. Stored
            // "7,12" against the resolved 12 and 7 gives no change. Stored "12,7,99" with 99 gone
            // is rewritten as "12,7", with markers listed first and entities after them.
            var idSet = new HashSet<string>(entityIDText.Split(','));
            var idList = new List<string>();

            foreach (var marker in markers)
            {
                uint id = ((DbEntity)marker).ID;
                idList.Add(id.ToString());
            }

            uint[] ids = entities.ToIDArray();
            for (int i = 0; i < ids.Length; i++)
            {
                uint id = ids[i];
                idList.Add(id.ToString());
            }

            // A non-numeric token in the stored text also breaks set equality, so the text is
            // rewritten without it.
            if (!idSet.SetEquals(idList))
            {
                entityIDText = string.Join(",", idList);
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        // バウンディングボックスを取得する
        // 【戻り値】バウンディングボックス
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            // The box starts centred on BasePoint and oriented by the chart's normal and vector.
            // If the chart has no primitives, the box is returned as it is.
            Box bb = new Box();

            Math.Point normal = this.Normal;
            Math.Point vector = this.Vector;
            bb.Normal = normal;
            bb.Vector = vector;
            Math.Point center = this.BasePoint;
            bb.Center = center;

            ValleLia.Primitives.Primitives prims = this.GetPrimitives(drawingSurface);
            if (prims != null)
            {
                bool firstFlag = true;
                foreach (string keyName in prims.Keys)
                {
                    Box bb2 = prims[keyName].GetBoundingBox(normal, vector);
                    // The first primitive's box centre replaces BasePoint as the starting centre,
                    // so the base point itself does not widen the area.
                    if (firstFlag)
                    {
                        bb.Center = bb2.Center;
                        firstFlag = false;
                    }

                    // All 8 corners of each primitive's box, taken in the chart's orientation,
                    // expand the result to cover that primitive.
                    for (int i = 0; i < 8; i++)
                    {
                        Math.Point p = bb2.get_Edge(i);
                        bb.ExpandArea(p);
                    }
                }
            }
            GC.KeepAlive(this);
            return bb;
        }
    }
}
