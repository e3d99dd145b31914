/*
 * These members move electrical board data between facility entities and spreadsheet cells.
 * UpdateElBoardLoadCapacityAutoSum_Old collects facility entities from the main database and its
 * external reference databases, then keeps one cloned legacy management info per board name. It
 * pushes individual circuit loads to the connected machines, recomputes each circuit's auto-sum
 * fields on the clones, and writes the clones back to local boards. The two DataLinkUpdate methods
 * map a board table item type to entity parameters, write a value to local entities, report
 * whether anything changed and collect the changed IDs. SetElBoardDataToExcel fills board rows
 * into the active worksheet and stops with a resume index when the row budget runs out; its sum
 * rows use the two TryGet sum helpers.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ElectricBoardManagementInfo = ValleLia.Tools.ElectricBoardManagementInfo;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// The individual loads are written to the machines before the auto-sum pass runs over the
        /// same machine collection. Only entities not marked external are modified; boards and
        /// machines from reference databases are read but left unchanged.
        /// </summary>
        public void UpdateElBoardLoadCapacityAutoSum_Old()
        {
            // The first element is the main database's entity set, followed by one set for each
            // external reference database, in that order.
            List<DbEntities> entities = new List<DbEntities>();
            entities.Add(database.FindEntities(typeof(FacilityEntity)));

            foreach (var xrefDatabase in database.ExternalReferenceDatabases)
            {
                var db = xrefDatabase.Database;
                entities.Add(db.FindEntities(typeof(FacilityEntity)));
            }


            // Maps each circuit key (board name, circuit type, circuit number name, subscript) to
            // the machines connected to it, taken from all the gathered sets.
            Dictionary<ElectricCircuitNumberInfo, List<FacilityEntity>> serviceMachinesCollection =
                GetElBoardConnectingMachines(entities);


            // Keyed by board name. Item1 is the board entity and Item2 is a clone of its legacy
            // info, so all edits go to the copy until the final loop assigns it back.
            Dictionary<string, Tuple<FacilityEntity, ElectricBoardManagementInfo_Old>> bdinfos =
                new Dictionary<string, Tuple<FacilityEntity, ElectricBoardManagementInfo_Old>>();


            foreach (var entityCollection in entities)
            {
                foreach (DbEntity dbEntity in entityCollection)
                {
                    FacilityEntity entity = dbEntity as FacilityEntity;
                    if (entity != null && entity.IsElBoard())
                    {
                        if (entity.ElBoardManagementInfo_Old == null)
                            continue;
                        string boardName = entity.ElBoardName;
                        if (string.IsNullOrEmpty(boardName))
                            continue;
                        // The first board seen with a given name wins. Because the main database's
                        // set comes first, a local board takes precedence over an external board
                        // with the same name.
                        if (bdinfos.ContainsKey(boardName))
                            continue;
                        ElectricBoardManagementInfo_Old bdinfo = entity.ElBoardManagementInfo_Old;
                        // Cloning keeps the entity's stored info untouched until the assignment in
                        // the last loop.
                        if (bdinfo != null)
                            bdinfo = bdinfo.Clone();
                        bdinfos[boardName] = new Tuple<FacilityEntity, ElectricBoardManagementInfo_Old>(entity, bdinfo);
                    }
                }
            }

            // First pass: for circuits flagged NeedUpdateLoadCapacityIndividual, copy the entered
            // individual load into ElLoadCapacityVA on every connected machine.
            foreach (var boardName in bdinfos.Keys)
            {
                var bdinfo = bdinfos[boardName].Item2;
                if (bdinfo == null)
                    continue;
                foreach (ElectricBoardManagementCircuitNumberInfo_Old item in bdinfo.CircuitNumberInfos)
                {
                    if (!item.NeedUpdateLoadCapacityIndividual)
                        continue;

                    string load = item.GetInputLoadCapacityIndividual();
                    ElectricCircuitNumberInfo info =
                        new ElectricCircuitNumberInfo(
                        boardName,
                        item.CircuitType,
                        item.CircuitNumberName,
                        item.CircuitNumberSubScript);

                    List<FacilityEntity> entityList = null;
                    // With no entry for this circuit there are no connected machines, so the
                    // circuit is skipped.
                    if (!serviceMachinesCollection.TryGetValue(info, out entityList))
                        continue;

                    foreach (var entity in entityList)
                    {
                        // Machines from reference databases keep their values; only local machines
                        // receive the load.
                        if (entity.IsExternal)
                            continue;

                        entity.SetParameter("ElLoadCapacityVA", load);
                    }
                }
            }

            // Each tuple holds the auto-sum text, the auto individual text and the parts count for
            // one circuit key.
            Dictionary<ElectricCircuitNumberInfo, Tuple<string, string, int>> serviceMachinesLoadCapacityAutoSumInfos =
                GetElBoardLoadCapacityAutoSumInfos(serviceMachinesCollection);

            // Second pass: refresh the auto-sum fields on the cloned infos of local boards only.
            foreach (var boardName in bdinfos.Keys)
            {
                var bdinfo = bdinfos[boardName];
                if (bdinfo.Item1.IsExternal)
                    continue;
                ElectricBoardManagementInfo_Old info = bdinfo.Item2;
                if (info == null)
                    continue;

                foreach (ElectricBoardManagementCircuitNumberInfo_Old item in info.CircuitNumberInfos)
                {
                    ElectricCircuitNumberInfo ckey =
                        new ElectricCircuitNumberInfo(
                        boardName,
                        item.CircuitType,
                        item.CircuitNumberName,
                        item.CircuitNumberSubScript);

                    Tuple<string, string, int> tpl = null;
                    if (serviceMachinesLoadCapacityAutoSumInfos.TryGetValue(ckey, out tpl))
                    {
                        item.SetLoadCapacityAutoSum(tpl.Item1);
                        item.SetLoadCapacityAutoIndividual(tpl.Item2);
                        item.SetLoadCapacityPartsCount(tpl.Item3);
                    }
                    else
                    {
                        // Circuits with no auto-sum entry are reset to empty text and a zero
                        // count, so values from an earlier run do not remain.
                        item.SetLoadCapacityAutoSum("");
                        item.SetLoadCapacityAutoIndividual("");
                        item.SetLoadCapacityPartsCount(0);
                    }
                }
            }

            // Write the edited clones back to their local boards; external boards are skipped as
            // in the pass above.
            foreach (var value in bdinfos.Values)
            {
                FacilityEntity entity = value.Item1;
                if (entity.IsExternal)
                    continue;

                ElectricBoardManagementInfo_Old elBoardManagementInfo_Old = value.Item2;
                if (entity != null && elBoardManagementInfo_Old != null)
                {
                    entity.ElBoardManagementInfo_Old = elBoardManagementInfo_Old;
                }
            }

        }

        #region DataLinkBoardData

        /// <summary>
        /// Maps itemType to one entity parameter name and writes value to each local machine of the
        /// circuit in elBoardItemRow. Main line kVA and kW values are scaled by 1000 to VA and W,
        /// while inner output values are written as given. Returns false for an unmapped item type,
        /// a row without a circuit ID, or an unknown circuit; otherwise returns true only if at
        /// least one entity changed.
        /// </summary>
        protected bool DataLinkUpdateEntitiesElAttribute(
            ElectricBoardManagementInfo elBoardInfo,
        ElectricBoardManagementSecondaryTableRow elBoardItemRow,
        ElectricBoardTypeSettingSecondaryItemType itemType,
        string value,
            ValleLia.Tools.UInt32Collection updatedIDs)
        {
            string parameterName;
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.MainLineOutputKVA)
            {
                parameterName = "ElLoadCapacityVA";
                double res = 0.0;
                if (double.TryParse(value, out res))
                {
                    // For example, "2.5" kVA becomes 2500 and is written as "2500". Text that does
                    // not parse is passed through unchanged.
                    res = res * 1000.0;
                    value = res.ToString();
                }
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.InnerOutputKVA)
            {
                parameterName = "ElLoadCapacityVA";
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.MainLineOutputKW)
            {
                parameterName = "ElLoadCapacityW";
                double res = 0.0;
                if (double.TryParse(value, out res))
                {
                    res = res * 1000.0;
                    value = res.ToString();
                }
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.InnerOutputKW)
            {
                parameterName = "ElLoadCapacityW";
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.Phase)
            {
                parameterName = "ElPhase";
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.Pressure)
            {
                parameterName = "ElVoltage";
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.OperationRatedCurrent)
            {
                parameterName = "ElOpeRatedCurrent";
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.OperationMaxCurrent)
            {
                parameterName = "ElOpeMaxCurrent";
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.ConstructionSection)
            {
                parameterName = "ElConstructionSection";
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.StartMethod)
            {
                parameterName = "ElStartMethod";
            }
            else
            {
                return false;
            }

            bool modified = false;

            uint id = 0;
            // TryGetCircuitID fills id through ref; a row without a circuit yields false and
            // nothing is written.
            if (!elBoardItemRow.TryGetCircuitID(ref id))
                return false;

            ElectricBoardManagementInfoCircuitItem circuitItem = elBoardInfo.get_CircuitItem(id);
            if (circuitItem == null)
                return false;

            // Only keys with ExternalID 0 are handled, so FindEntity is always called with
            // external ID 0, meaning local entities.
            foreach (var key in circuitItem.MachineEntityList)
            {
                if (key.ExternalID != 0)
                    continue;

                uint entityId = key.EntityID;
                uint extId = key.ExternalID;

                var entity = this.database.FindEntity(extId, entityId) as FacilityEntity;
                if (entity != null)
                {
                    string val = null;
                    entity.GetParameter(parameterName, ref val);
                    // The plain string comparison skips writes whose text already matches, so
                    // updatedIDs only receives entities that actually changed. "2500" and "2500.0"
                    // count as different and are rewritten.
                    if (val != value)
                    {
                        entity.SetParameter(parameterName, value);
                        modified = true;
                        if (updatedIDs != null)
                            updatedIDs.Add(entity.ID);
                    }
                }
            }

            return modified;
        }
        /// <summary>
        /// Handles three item types: the parent board circuit number name, circuit type and
        /// subscript. Each one resolves the list of property names that share its property ID. For
        /// circuit type, the displayed name is turned into the stored value through the circuit
        /// type list before writing. Returns false for any other item type, and otherwise returns
        /// whether any local entity was modified.
        /// </summary>
        protected bool DataLinkUpdateEntitiesCurcuitTypes(
            List<EntityKey> entityKeys,
            ElectricBoardTypeSettingSecondaryItemType itemType,
            string value,
            UInt32Collection updatedIDs)
        {
            StringCollection targetNames;
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.ParentBoardCircuitNumberName)
            {
                string pname = "ElParentBoard.CircuitNumberName";
                targetNames = Application.PropertyInfos.GetSameIDs(pname);
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType)
            {
                string pname = "ElParentBoard.CircuitType";
                targetNames = Application.PropertyInfos.GetSameIDs(pname);


                var types = CreateElCircuitTypeList();
                // A blank entry becomes a single space before the name lookup. If the list has no
                // entry with that name, it falls through to Normal like any other unknown name.
                value = value.Trim();
                if (string.IsNullOrEmpty(value))
                    value = " ";
                if (types.ContainsName(value))
                {
                    value = types.get_ValueOfName(value);
                }
                else
                {
                    // Unknown names are stored as the enum name of ElectricCircuitType.Normal.
                    value = ElectricCircuitType.Normal.ToString();
                }
            }
            else if (itemType == ElectricBoardTypeSettingSecondaryItemType.ParentBoardCircuitNumberSubScript)
            {
                string pname = "ElParentBoard.CircuitNumberSubScript";
                targetNames = Application.PropertyInfos.GetSameIDs(pname);
            }
            else
            {
                return false;
            }

            bool modified = false;

            foreach (var key in entityKeys)
            {
                // External keys are skipped, so only entities of the main database are modified.
                if (key.IsExternal)
                    continue;

                uint entityId = key.EntityID;
                uint extId = key.ExternalID;

                var entity = this.database.FindEntity(extId, entityId);
                DbEntity dbEntity = entity;
                if (dbEntity != null)
                {
                    // Target names are tried in order, and names whose property is Compound on
                    // this entity are skipped. The first name that has a PropertyInfo ends the
                    // loop, whether its value already matches, the write fails or the write
                    // succeeds, so at most one parameter is written per entity.
                    foreach (var targetName in targetNames)
                    {
                        if (dbEntity.GetPropertyState(targetName) == DbEntity.PropertyState.Compound)
                            continue;
                        PropertyInfo pinfo = Application.PropertyInfos[targetName];
                        if (pinfo != null)
                        {
                            string val = null;
                            dbEntity.GetParameter(pinfo.ParameterName, ref val);
                            if (val == value)
                                break;

                            // A failed write leaves modified unchanged and does not add the ID.
                            if (!dbEntity.SetParameter(pinfo.ParameterName, value))
                                break;

                            modified = true;
                            if (updatedIDs != null)
                                updatedIDs.Add(dbEntity.ID);
                            break;
                        }
                    }
                }
            }
            return modified;
        }
        /// <summary>
        /// Writes the rows of the boards in boardIDCollection into the active worksheet. The start
        /// cell is the ElBoardLink range shifted by range. startRow is the row index to resume
        /// from. It is reset to 0 when every row fits or when there are no ranges. When the budget
        /// set by the first board range's RowCount is exhausted, the method returns false and sets
        /// startRow to the current dataIndex, so a later call can continue from there.
        /// </summary>
        protected bool SetElBoardDataToExcel(
            UInt32Collection boardIDCollection,
            DataLinkExcelSetting excelSetting,
            DataLinkCellRange range,
            SpreadsheetGear.IWorkbook workBook,
            uint boardClassificationID,
            ref int startRow)
        {
            if (excelSetting.ElBoardLink != null && boardIDCollection != null)
            {
                DataLinkCellRange eRange = excelSetting.GetElBoardRange(0);
                // Without a board range there is nowhere to write, so this counts as finished.
                if (eRange == null)
                    return true;

                // elRowCountMax is the budget of sheet rows. colOffset holds the rows used so far
                // below targetRow.
                int elRowCountMax = eRange.RowCount;
                int colOffset = 0;

                int row = (int)excelSetting.ElBoardLink.Range.Row;
                int targetRow = (int)(row + (int)range.Row);
                int column = (int)excelSetting.ElBoardLink.Range.Column;
                int targetColumn = (int)(column + (int)range.Column);
                int colCount = (int)excelSetting.ElBoardLink.ColumnTypeItems.Count;
                bool definedParentMainLine = excelSetting.ElBoardLink.IsDefinedParentMainLineColumn();
                bool subtotal = excelSetting.ElBoardLink.Subtotal;

                try
                {
                    int dataIndex = 0;
                    // dataIndex comes back through ref and is incremented for each written row.
                    // Its value when the budget runs out becomes the resume point.
                    var elBoardRangeList = Chart.GetElBoardRangeList(database, excelSetting, boardClassificationID, boardIDCollection, startRow,ref dataIndex);
                    if (elBoardRangeList == null)
                    {
                        startRow = 0;
                        return true;
                    }

                    colOffset = 0;
                    foreach (var elRange in elBoardRangeList)
                    {
                        // The loop runs up to RowCountWithEmptyRows, so padding rows after a
                        // board's table are also emitted and count against the budget.
                        for(int elRow = elRange.StartIndex; elRow < elRange.RowCountWithEmptyRows; elRow++) 
                        {
                            if (colOffset >= elRowCountMax)
                            {
                                startRow = dataIndex;
                                return false;
                            }
                            bool isSumRow = false;
                            if (excelSetting.ElBoardLink.Sum)
                            {
                                // When sums are enabled, the row at RowOffsetForSum is a sum row
                                // instead of a data row.
                                isSumRow |= (elRow == elRange.RowOffsetForSum);
                            }
                            for (int col = 0; col < colCount; col++)
                            {
                                string lvl = null;

                                DataLinkElBoardLinkItem colItem = excelSetting.ElBoardLink.ColumnTypeItems[col];
                                // Valid columns start as empty text, which clears the cell.
                                // Invalid columns start as null and are written only if a branch
                                // below sets a value.
                                lvl = "";
                                if (!colItem.Valid)
                                    lvl = null;
                                if (isSumRow)
                                {
                                    if (col == excelSetting.ElBoardLink.SumTitleColumnOffset)
                                    {
                                        lvl = excelSetting.ElBoardLink.SumTitle;
                                    }

                                    // With a parent main line column, each board gets its own sum.
                                    // Otherwise the sum row totals all boards of the
                                    // classification.
                                    if (definedParentMainLine)
                                    {
                                        TryGetElBoardSumOfLoadCapacityAllSum(
                                            elRange.BoardItem, colItem, ref lvl);
                                    }
                                    else
                                    {
                                        TryGetSumOfElBoardsSumOfLoadCapacityAllSum(
                                            boardIDCollection,
                                            boardClassificationID,
                                            colItem, ref lvl);
                                    }
                                }
                                else
                                {
                                    if (colItem.ParentMainLine)
                                    {
                                        // Parent main line names and primary values appear only on
                                        // a board's first row.
                                        if (elRow == 0)
                                        {
                                            ElectricBoardManagementInfoMainLineItem mainLineItem = elRange.BoardItem.ParentMainLineItem;
                                            if (mainLineItem != null)
                                            {
                                                lvl = mainLineItem.Name;
                                            }
                                        }
                                    }
                                    if (colItem.CombinedSystemDiagram)
                                    {
                                        // Padding rows lie beyond the table's Rows, so the index
                                        // is checked before reading shapes.
                                        if (elRow < elRange.BoardItem.BoardManagementSecondaryTable.Rows.Count)
                                        {
                                            lvl = ElectricBoardManagementSystemDiagram.ToString(
                            elRange.BoardItem.BoardManagementSecondaryTable.Rows[elRow].GetSystemDiagramShapes()
                            , true);
                                        }
                                    }
                                    else if (colItem.ValidItem)
                                    {
                                        var boardItem = elRange.BoardItem;

                                        lvl = GetElBoardCellValue( 
                                            boardItem, elRow, (int)colItem.ItemId, subtotal );
                                        if (colItem.CircuitWithSymbol)
                                        {
                                            var circuitBoardItem = elRange.BoardItem;
                                            // Circuit type symbols are placed at the same sheet
                                            // cell this column is writing.
                                            SetElBoardCircuitTypes(
                                                excelSetting,
                                                circuitBoardItem,
                                                elRow,
                                                workBook.ActiveWorksheet.Name,
                                                col + targetColumn,
                                                targetRow + colOffset);
                                        }
                                    }
                                    else if (colItem.PrimaryItemType != DataLinkElBoardPrimaryItemType.None)
                                    {
                                        if (elRow == 0)
                                        {
                                            TryGetElBoardPrimaryMainLinePropertyValue(elRange, colItem, ref lvl);
                                        }
                                    }
                                    else if (colItem.PrimaryValidItem)
                                    {
                                        if (elRow == 0)
                                        {
                                            lvl = GetElBoardPrimaryCellValue(
                                                elRange.BoardItem, colItem );
                                        }
                                    }
                                }
                                if (lvl != null)
                                {
                                    try
                                    {
                                        // Exceptions are swallowed per cell, so one failed write
                                        // does not stop the rest of the export.
                                        workBook.ActiveWorksheet.Cells[targetRow + colOffset, col + targetColumn].Value =
                                            lvl;
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }

                            // The row offset advances by the height GetExcelSheetCellHeight
                            // reports at this row, so a taller cell uses more of the budget than
                            // one row.
                            colOffset += GetExcelSheetCellHeight(workBook.ActiveWorksheet, targetRow + colOffset, targetColumn);
                            dataIndex++;
                        }
                    }
                    startRow = 0;
                }
                finally
                {
                    // Runs on every exit, including the early false return and exceptions, and
                    // receives the rows used so far.
                    ClearWorkBookBoardDataInCellFrame(excelSetting, range, colOffset, workBook);
                }

                return true;
            }
            return true;
        }
        /// <summary>
        /// Sets value to the board's aggregate that matches the column's secondary item type, such
        /// as total kVA, W or current. Returns false when the column item is not found on the board
        /// or its type is not one of these aggregates. A zero total is shown as empty text. For
        /// example, LoadCapacityAllSum_kVA of 0 formats as "0" and becomes "".
        /// </summary>
        protected bool TryGetElBoardSumOfLoadCapacityAllSum(
            ElectricBoardManagementInfoBoardItem brdItem,
            DataLinkElBoardLinkItem columnElBoardItem,
            ref string value)
        {
            ElectricBoardTypeSettingSecondaryItemInfo info = null;
            if (brdItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(columnElBoardItem.ItemId, ref info))
            {
                if (info.ItemType == ElectricBoardTypeSettingSecondaryItemType.OutputKVA)
                {
                    double v = brdItem.LoadCapacityAllSum_kVA;
                    value = v.ToString();

                }
                else if (info.ItemType == ElectricBoardTypeSettingSecondaryItemType.OutputVA)
                {
                    double v = brdItem.LoadCapacityAllSum_VA;
                    value = v.ToString();
                }
                else if (info.ItemType == ElectricBoardTypeSettingSecondaryItemType.OutputKW)
                {
                    double v = brdItem.LoadCapacityAllSum_kW;
                    value = v.ToString();

                }
                else if (info.ItemType == ElectricBoardTypeSettingSecondaryItemType.OutputW)
                {
                    double v = brdItem.LoadCapacityAllSum_W;
                    value = v.ToString();
                }
                else if (info.ItemType == ElectricBoardTypeSettingSecondaryItemType.OperationRatedCurrent_A)
                {
                    double v = brdItem.OpeRatedCurrentAllSum_A;
                    value = v.ToString();
                }
                else if (info.ItemType == ElectricBoardTypeSettingSecondaryItemType.OperationRatedCurrent_kA)
                {
                    double v = brdItem.OpeRatedCurrentAllSum_kA;
                    value = v.ToString();
                }
                else if (info.ItemType == ElectricBoardTypeSettingSecondaryItemType.OperatingMaximumCurrent_A)
                {
                    double v = brdItem.OpeMaxCurrentAllSum_A;
                    value = v.ToString();
                }
                else if (info.ItemType == ElectricBoardTypeSettingSecondaryItemType.OperatingMaximumCurrent_kA)
                {
                    double v = brdItem.OpeMaxCurrentAllSum_kA;
                    value = v.ToString();
                }
                else
                {
                    return false;
                }
                // Only the exact text "0" is blanked; any non-zero total keeps its formatted text.
                if (value == "0")
                    value = "";
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds up TryGetElBoardSumOfLoadCapacityAllSum over the output boards of the
        /// classification. Boards whose total was blanked as zero, or whose text does not parse,
        /// are not counted. If no board contributed, it returns false and value keeps what the
        /// caller passed in, such as the sum title or empty text. Example: totals "3" and "" give a
        /// sum of 3, value "3" and true.
        /// </summary>
        protected bool TryGetSumOfElBoardsSumOfLoadCapacityAllSum(
            UInt32Collection boardIDCollection,
            uint boardClassificationID,
            DataLinkElBoardLinkItem columnElBoardItem,
            ref string value)
        {
            double sum = 0.0;
            bool calc = false;

            var brds = Chart.GetOutputBoardItem(database, boardClassificationID, boardIDCollection);
            foreach (var brdItem in brds)
            {
                string itemValue = "";
                if (TryGetElBoardSumOfLoadCapacityAllSum(brdItem, columnElBoardItem, ref itemValue))
                {
                    double res = 0.0;
                    if (!string.IsNullOrEmpty(itemValue) && double.TryParse(itemValue, out res))
                    {
                        sum = sum + res;
                        calc = true;
                    }
                }
            }
            if (calc)
            {
                // A total that adds up to exactly zero is shown as empty text, the same as a
                // single board's zero.
                if (sum == 0)
                {
                    value = "";
                }
                else
                {
                    value = sum.ToString();
                }

                return true;
            }
            return false;
        }
        #endregion
    }
}
