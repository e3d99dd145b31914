/*
 * Converts stored drawing data down to the 2023 and 2024 formats as part of the DownConvert
 * command. Each private method walks one kind of entity in the drawing and rewrites its data. The
 * two electric-board methods work in the same way. They read each board management table, write
 * the values of selected typed secondary items into the rows as cell text, and store the table
 * back. Then, in every board type setting, they reset those item types to None or remove them. The
 * main-line variant takes its text from an ElectricMainLineManagementInfo entity, which
 * DeleteMainLineManagementInfo removes, so it has to run before that deletion. The
 * refrigerant-pipe method recomputes outside diameters from cached size lists and then has each
 * affected container readjust its pipes.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities;
using ElectricBoardManagementInfo = ValleLia.Entities.Facility.ElectricBoardManagementInfo;
using ElectricBoardTypeSetting = ValleLia.Entities.Facility.ElectricBoardTypeSetting;
using ElectricMainLineManagementInfo = ValleLia.Entities.Facility.ElectricMainLineManagementInfo;
// The board schedules' table classes under the names this file gives them.
using ElectricBoardManagementInfoTable = ValleLia.Tools.ElectricBoardManagementInfo;
using ElectricBoardTypeSettingTable = ValleLia.Tools.ElectricBoardTypeSetting;

namespace ValleLia.Commands.Drawing
{
    public partial class DownConvert : Command
    {
        #region Convert
        // 2024/03/30 追加
        // ElectricBoardManagementInfoの入力内容を主幹項目から配線管理に移設
        private void ConvertMainLineItemTypeOfElectricBoardManagementInfo()
        {
            // Runs in two parts: board tables first, then type settings. The first part needs the
            // main-line management entity as its text source. When none exists, the tables are
            // left as they are, but the type-setting part below still runs.
            ElectricMainLineManagementInfo electricMainLineManagementInfo = base.FindEntity(typeof(ElectricMainLineManagementInfo)) as ElectricMainLineManagementInfo;
            if (electricMainLineManagementInfo != null)
            {
                foreach (DbEntity enumeratorEntity in base.FindEntities(typeof(ElectricBoardManagementInfo)))
                {
                    ElectricBoardManagementInfo electricBoardManagementInfo = enumeratorEntity as ElectricBoardManagementInfo;
                    if (electricBoardManagementInfo != null)
                    {
                        // Edits are made on the table returned here and handed back with
                        // SetElectricBoardManagementInfo once every board item is done. It is
                        // pointed at this command's ElectricBoardTypeSetting before any board
                        // item's BoardTypeSettingTypeInfo is read.
                        ElectricBoardManagementInfoTable table = electricBoardManagementInfo.GetElectricBoardManagementInfo();
                        table.SetReferenceBoardTypeSetting(this.ElectricBoardTypeSetting);
                        foreach (ElectricBoardManagementInfoBoardItem enumeratorItem2 in table.BoardItems)
                        {
                            ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = enumeratorItem2.BoardTypeSettingTypeInfo;
                            ElectricBoardTypeSettingSecondaryItemInfo item;
                            string displayText;
                            // mainEntityID and branchNo are shared by all five row loops and by
                            // every row. Each loop reads them only after TryGetParentMainLineID
                            // returns true for the current row, so values left over from an
                            // earlier row are not used.
                            uint mainEntityID = 0;
                            int branchNo = 0;
                            item = null;
                            // Each of the five blocks handles one item type in the same way. If
                            // the board's type defines that secondary item, every row that hangs
                            // off a main-line branch gets a cell for it. Types without the item
                            // skip the block.
                            if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.FloorName, ref item))
                            {
                                foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow4 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                                {
                                    // Rows with no parent main line are left unchanged for this
                                    // item.
                                    if (enumeratorRow4.TryGetParentMainLineID(ref mainEntityID, ref branchNo))
                                    {
                                        ElectricBoardManagementSecondaryTableCell cell4 = null;
                                        // Only rows that have no cell for the item yet are filled,
                                        // so text already present is kept. The found cell itself
                                        // is not used.
                                        if (!enumeratorRow4.TryGetCell(item.ItemId, ref cell4))
                                        {
                                            // FloorName cells take their text from
                                            // GetBranchNumber, looked up by board item ID,
                                            // main-line entity ID and branch number. The following
                                            // blocks use the same key with GetMaterial, GetSize
                                            // and GetPipe.
                                            displayText = electricMainLineManagementInfo.GetBranchNumber(enumeratorItem2.ID, mainEntityID, branchNo);
                                            enumeratorRow4.SetCellText(item.ItemId, displayText);
                                        }
                                    }
                                }
                            }
                            ElectricBoardTypeSettingSecondaryItemInfo item2 = null;
                            if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.FloorPlanCode, ref item2))
                            {
                                foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow5 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                                {
                                    if (enumeratorRow5.TryGetParentMainLineID(ref mainEntityID, ref branchNo))
                                    {
                                        ElectricBoardManagementSecondaryTableCell cell5 = null;
                                        if (!enumeratorRow5.TryGetCell(item2.ItemId, ref cell5))
                                        {
                                            displayText = electricMainLineManagementInfo.GetMaterial(enumeratorItem2.ID, mainEntityID, branchNo);
                                            enumeratorRow5.SetCellText(item2.ItemId, displayText);
                                        }
                                    }
                                }
                            }
                            ElectricBoardTypeSettingSecondaryItemInfo item3 = null;
                            if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.BranchSize, ref item3))
                            {
                                foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow6 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                                {
                                    if (enumeratorRow6.TryGetParentMainLineID(ref mainEntityID, ref branchNo))
                                    {
                                        ElectricBoardManagementSecondaryTableCell cell6 = null;
                                        if (!enumeratorRow6.TryGetCell(item3.ItemId, ref cell6))
                                        {
                                            displayText = electricMainLineManagementInfo.GetSize(enumeratorItem2.ID, mainEntityID, branchNo);
                                            enumeratorRow6.SetCellText(item3.ItemId, displayText);
                                        }
                                    }
                                }
                            }
                            ElectricBoardTypeSettingSecondaryItemInfo item4 = null;
                            if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.Pipe, ref item4))
                            {
                                foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow7 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                                {
                                    if (enumeratorRow7.TryGetParentMainLineID(ref mainEntityID, ref branchNo))
                                    {
                                        ElectricBoardManagementSecondaryTableCell cell7 = null;
                                        if (!enumeratorRow7.TryGetCell(item4.ItemId, ref cell7))
                                        {
                                            displayText = electricMainLineManagementInfo.GetPipe(enumeratorItem2.ID, mainEntityID, branchNo);
                                            enumeratorRow7.SetCellText(item4.ItemId, displayText);
                                        }
                                    }
                                }
                            }
                            ElectricBoardTypeSettingSecondaryItemInfo item5 = null;
                            // WireLength is not read as stored text. It is computed by the
                            // document from the branch entry and the main-line info's
                            // RightAngleRouting setting, then formatted with ToString(false,
                            // true).
                            if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.WireLength, ref item5))
                            {
                                foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow8 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                                {
                                    if (enumeratorRow8.TryGetParentMainLineID(ref mainEntityID, ref branchNo))
                                    {
                                        ElectricBoardManagementSecondaryTableCell cell8 = null;
                                        if (!enumeratorRow8.TryGetCell(item5.ItemId, ref cell8))
                                        {
                                            // The branch is fetched with the same three-part key
                                            // that the other blocks pass to their text getters.
                                            ElectricMainLineManagementInfoBranchItem branch = electricMainLineManagementInfo.GetBranch(enumeratorItem2.ID, mainEntityID, branchNo);
                                            VirtualElectricWireLength vectorLength = base.Document.GetVirtualElectricWireLength(0, branch, electricMainLineManagementInfo.RightAngleRouting);
                                            enumeratorRow8.SetCellText(item5.ItemId, vectorLength.ToString(false, true));
                                        }
                                    }
                                }
                            }
                            // DdcName cells are removed from every row, whether or not the row has
                            // a parent main line, for each DdcName item in the type. The
                            // type-setting pass below then drops the items themselves.
                            foreach (ElectricBoardTypeSettingSecondaryItemInfo enumeratorInfo1 in boardTypeSettingTypeInfo.SecondaryItemList)
                            {
                                if (enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.DdcName)
                                {
                                    foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow9 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                                    {
                                        enumeratorRow9.RemoveCell(enumeratorInfo1.ItemId);
                                    }
                                }
                            }
                        }
                        // Stores the table back once all of its board items are converted.
                        electricBoardManagementInfo.SetElectricBoardManagementInfo(table);
                    }
                }
            }
            #region ElectricBoardTypeSettingのコンバート
            // This pass comes after the tables are filled because the filling finds items by
            // FloorName, FloorPlanCode, BranchSize, Pipe and WireLength. Once reset to None, they
            // could no longer be found by those types.
            foreach (DbEntity enumeratorEntity in base.FindEntities(typeof(ElectricBoardTypeSetting)))
            {
                ElectricBoardTypeSetting electricBoardTypeSetting = enumeratorEntity as ElectricBoardTypeSetting;
                if (electricBoardTypeSetting != null)
                {
                    // The edits below are made on the returned type table and stored with Set.
                    ElectricBoardTypeSettingTable table = electricBoardTypeSetting.Get();
                    foreach (ElectricBoardTypeSettingTypeInfo enumeratorType in table.TypeList)
                    {
                        // An index loop is used so that DdcName items can be removed during the
                        // walk.
                        for (int i = 0; i < enumeratorType.SecondaryItemList.Count; i++)
                        {
                            ElectricBoardTypeSettingSecondaryItemInfo item = enumeratorType.SecondaryItemList[i];
                            if (item.ItemType == ElectricBoardTypeSettingSecondaryItemType.FloorName ||
                                item.ItemType == ElectricBoardTypeSettingSecondaryItemType.FloorPlanCode ||
                                item.ItemType == ElectricBoardTypeSettingSecondaryItemType.BranchSize ||
                                item.ItemType == ElectricBoardTypeSettingSecondaryItemType.Pipe ||
                                item.ItemType == ElectricBoardTypeSettingSecondaryItemType.WireLength)
                            {
                                // These five item types become None instead of being removed. The
                                // item and its ItemId stay in the list, next to the cell text
                                // written above under that ItemId.
                                item.ItemType = ElectricBoardTypeSettingSecondaryItemType.None;
                            }
                            else if (item.ItemType == ElectricBoardTypeSettingSecondaryItemType.DdcName)
                            {
                                // After RemoveAt, the next item moves into index i, so i is
                                // stepped back to visit it. Example: with [A, DdcName, B], i = 1
                                // removes DdcName and i drops to 0; the loop increment brings it
                                // to 1, so B is checked. Without the decrement, B would be
                                // skipped.
                                enumeratorType.SecondaryItemList.RemoveAt(i);
                                --i;
                            }
                        }
                    }
                    // The changed table is written back to its type-setting entity.
                    electricBoardTypeSetting.Set(table);
                }
            }
            #endregion
        }

        // 2024/03/30 変更
        // チャートのDataLinkSettingを現行化
        private void ConvertMainLineItemTypeOfDataLinkCharts()
        {
            // Only data-link charts whose form has a DataLinkSetting are touched. The form is
            // changed and then assigned back to ChartForm so the chart receives the changed form.
            foreach (Chart chart in base.get_Entities(typeof(Chart)))
            {
                if (chart.IsDataLinkChart())
                {
                    ValleLia.Entities.General.ChartForm form = chart.ChartForm;
                    if (form.DataLinkSetting != null)
                    {
                        form.DataLinkSetting.DownConvertForElBoardLinkTo2024();
                        chart.ChartForm = form;
                    }
                }
            }
        }

        // 2024/03/30 追加
        // ElectricMainLineManagementInfoを削除する。
        private void DeleteMainLineManagementInfo()
        {
            // Every ElectricMainLineManagementInfo entity is deleted.
            // ConvertMainLineItemTypeOfElectricBoardManagementInfo reads one of them as its text
            // source, so it has to run before this deletion or its board pass is skipped.
            DbEntities electricMainLineManagementInfos = base.FindEntities(typeof(ElectricMainLineManagementInfo));
            base.DeleteEntities(electricMainLineManagementInfos);
        }

        // 現場用記号の部品用途名を現行レベルに整理する
        private void ConvertCellPurposeTo2024()
        {
            foreach (Cell cell in base.get_Entities(typeof(Cell)))
            {
                // Every Cell in the drawing is reset this way, with no filter.
                cell.ResetChainedItemPurposeName();
            }
        }

        // 2023/11/17 変更
        // 電線管以外の最大長さを現行レベルに整理する
        private void ConvertElJointFittingsTo2024()
        {
            // Only ElRackStraight entities are converted here; each straight converts its own
            // length.
            foreach (ElRackStraight straight in base.get_Entities(typeof(ElRackStraight)))
            {
                straight.ConvertStraightLength();
            }
        }

        // 2023/11/17 追加
        // Ｈ型梁の腹部を現行レベルに整理する
        private void ConvertHtypeBeamHaunchTo2024()
        {
            foreach (ABeam beam in base.get_Entities(typeof(ABeam)))
            {
                // Only H-type beams change. Both haunch styles are set to Vertical whatever they
                // held before, and other beam types are untouched.
                if (beam.Type == ABeam.BeamType.H)
                {
                    beam.HaunchStyle1 = ABeam.HaunchStyle.Vertical;
                    beam.HaunchStyle2 = ABeam.HaunchStyle.Vertical;
                }
            }
        }

        // 2023/11/21 追加
        private void ConvertSubsetTo2023()
        {
            foreach (PartsSubSet subset in base.get_Entities(typeof(PartsSubSet)))
            {
                // Each PartsSubSet performs its own down-conversion; nothing is collected or
                // written back here.
                subset.EntityDownConvertTo2023();
            }
        }

        /// <summary>
        /// Recomputes the outside diameters of refrigerant pipes from the default outside-size list
        /// of each pipe's part. Only pipes whose outside sizes change are updated, and the
        /// containers holding those pipes are then asked to readjust them.
        /// </summary>
        private void ConvertRefrigerantPipeToManual()
        {
            // Thickness lists are cached by PartsFolderID so each folder's list is fetched once. A
            // null result is cached too, so a folder with no list is not looked up again and its
            // pipes are skipped at the null check below.
            Dictionary<string, DuctThicknessList> thicknessListCache = new Dictionary<string, DuctThicknessList>();
            // Collects the pipes whose size was set, for the container pass at the end.
            DbEntities updatePipes = new DbEntities();
            foreach (Pipe pipe in base.get_Entities(typeof(Pipe)))
            {
                // Pipes that are not refrigerant pipes are left unchanged.
                if (!pipe.IsRefrigerantPipe())
                {
                    continue;
                }
                DuctThicknessList thicknessList = null;
                if (thicknessListCache.ContainsKey(pipe.PartsFolderID))
                {
                    thicknessList = thicknessListCache[pipe.PartsFolderID];
                }
                else
                {
                    // On a cache miss, the list is read from the parts sheets with this pipe's
                    // PartsID and stored under its PartsFolderID.
                    thicknessList = PartsSubSet.GetRefrigerantPipeDefaultOutSizeList(pipe.PartsID, base.CachePartsSheets);
                    thicknessListCache.Add(pipe.PartsFolderID, thicknessList);
                }
                if (thicknessList == null)
                {
                    continue;
                }
                Size newSize = new Size();
                // newSize starts as a copy of the current size, so pipe.Size still holds the old
                // values for the comparisons below.
                newSize.Copy(pipe.Size);
                // 2Type and 3Type sizes are handled separately. A size of neither kind passes both
                // branches, is set back as its unchanged copy and is listed as updated.
                if (pipe.Size.IsRefrigerantPipe2Type())
                {
                    // GetOutSize takes the inside diameter and the current outside diameter and
                    // returns the outside diameter to use. The gas and liquid lines are each
                    // looked up this way.
                    newSize.GasOutside = thicknessList.GetOutSize(pipe.Size.GasInside, pipe.Size.GasOutside);
                    newSize.LiquidOutside = thicknessList.GetOutSize(pipe.Size.LiquidInside, pipe.Size.LiquidOutside);
                    // If neither outside diameter changed, the pipe is skipped: it is not set and
                    // is not sent to its container.
                    if (newSize.GasOutside == pipe.Size.GasOutside && newSize.LiquidOutside == pipe.Size.LiquidOutside)
                    {
                        continue;
                    }
                    // When the new size uses default width and height, the original pipe's
                    // RefrigerantPipe2W and RefrigerantPipe2H are copied onto it, so those values
                    // match the old size after the diameters change.
                    if (newSize.RefrigerantDefaultWH)
                    {
                        newSize.RefrigerantPipe2W = pipe.Size.RefrigerantPipe2W;
                        newSize.RefrigerantPipe2H = pipe.Size.RefrigerantPipe2H;
                    }
                }
                else if (pipe.Size.IsRefrigerantPipe3Type())
                {
                    newSize.GasOutside = thicknessList.GetOutSize(pipe.Size.GasInside, pipe.Size.GasOutside);
                    newSize.LiquidOutside = thicknessList.GetOutSize(pipe.Size.LiquidInside, pipe.Size.LiquidOutside);
                    // 3Type sizes also carry Gas2, which is looked up the same way. All three
                    // diameters must be unchanged for the pipe to be skipped.
                    newSize.Gas2Outside = thicknessList.GetOutSize(pipe.Size.Gas2Inside, pipe.Size.Gas2Outside);
                    if (newSize.GasOutside == pipe.Size.GasOutside && newSize.LiquidOutside == pipe.Size.LiquidOutside && newSize.Gas2Outside == pipe.Size.Gas2Outside)
                    {
                        continue;
                    }
                    if (newSize.RefrigerantDefaultWH)
                    {
                        newSize.RefrigerantPipe3W = pipe.Size.RefrigerantPipe3W;
                        newSize.RefrigerantPipe3H = pipe.Size.RefrigerantPipe3H;
                    }
                }
                // Reached only when at least one outside diameter changed, or for a size of
                // neither type.
                pipe.Set(newSize);
                updatePipes.Add(pipe);
            }
            // The updated pipes come back keyed by the ID of their container. Each container then
            // receives its own pipes in one call with the AdjustRefrigerantPipe work flag.
            var containerEntities = Container.GetContainerEntities(updatePipes);
            foreach (uint containerEntityId in containerEntities.Keys)
            {
                // IDs that do not resolve to a Container are skipped.
                Container container = base.FindEntity(containerEntityId) as Container;
                if (container != null)
                {
                    container.ReplacePointContainer(containerEntities[containerEntityId], ContainerNode.WorkFlag.AdjustRefrigerantPipe, true);
                }
            }
        }

        /// <summary>
        /// Uses the same two-pass layout as the main-line conversion, but every cell's text comes
        /// from the row itself. No main-line entity is needed, and rows are filled whether or not
        /// they have a parent main line.
        /// </summary>
        private void ConvertElectricManagementTo2023()
        {
            foreach (DbEntity enumeratorEntity in base.FindEntities(typeof(ElectricBoardManagementInfo)))
            {
                ElectricBoardManagementInfo electricBoardManagementInfo = enumeratorEntity as ElectricBoardManagementInfo;
                if (electricBoardManagementInfo != null)
                {
                    // Edits on this table are stored back with SetElectricBoardManagementInfo
                    // after all its board items are handled.
                    ElectricBoardManagementInfoTable table = electricBoardManagementInfo.GetElectricBoardManagementInfo();
                    table.SetReferenceBoardTypeSetting(this.ElectricBoardTypeSetting);
                    foreach (ElectricBoardManagementInfoBoardItem enumeratorItem2 in table.BoardItems)
                    {
                        ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = enumeratorItem2.BoardTypeSettingTypeInfo;
                        ElectricBoardTypeSettingSecondaryItemInfo item;
                        string displayText;

                        item = null;
                        // For each current item that the type defines, rows with no cell for it
                        // yet get the row's computed display text; existing cells keep their text.
                        if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrent, ref item))
                        {
                            foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow4 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                            {
                                ElectricBoardManagementSecondaryTableCell cell4 = null;
                                if (!enumeratorRow4.TryGetCell(item.ItemId, ref cell4))
                                {
                                    // The argument is true for OpeMaxCurrent and false for
                                    // OpeMaxCurrentNextYear; the rated-current pair below follows
                                    // the same pattern.
                                    displayText = enumeratorRow4.GetDisplayTextOfOpeMaxCurrentAllSum(true);
                                    enumeratorRow4.SetCellText(item.ItemId, displayText);
                                }
                            }
                        }
                        ElectricBoardTypeSettingSecondaryItemInfo item2 = null;
                        if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentNextYear, ref item2))
                        {
                            foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow5 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                            {
                                ElectricBoardManagementSecondaryTableCell cell5 = null;
                                if (!enumeratorRow5.TryGetCell(item2.ItemId, ref cell5))
                                {
                                    displayText = enumeratorRow5.GetDisplayTextOfOpeMaxCurrentAllSum(false);
                                    enumeratorRow5.SetCellText(item2.ItemId, displayText);
                                }
                            }
                        }
                        ElectricBoardTypeSettingSecondaryItemInfo item3 = null;
                        if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrent, ref item3))
                        {
                            foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow6 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                            {
                                ElectricBoardManagementSecondaryTableCell cell6 = null;
                                if (!enumeratorRow6.TryGetCell(item3.ItemId, ref cell6))
                                {
                                    displayText = enumeratorRow6.GetDisplayTextOfOpeRatedCurrentAllSum(true);
                                    enumeratorRow6.SetCellText(item3.ItemId, displayText);
                                }
                            }
                        }
                        ElectricBoardTypeSettingSecondaryItemInfo item4 = null; 
                        if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentNextYear, ref item4))
                        {
                            foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow7 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                            {
                                ElectricBoardManagementSecondaryTableCell cell7 = null;
                                if (!enumeratorRow7.TryGetCell(item4.ItemId, ref cell7))
                                {
                                    displayText = enumeratorRow7.GetDisplayTextOfOpeRatedCurrentAllSum(false);
                                    enumeratorRow7.SetCellText(item4.ItemId, displayText);
                                }
                            }
                        }
                        ElectricBoardTypeSettingSecondaryItemInfo item5 = null;
                        // OpeRatedCurrentIndividual and CircuitNumberSubscriptList are filled the
                        // same way, but from row getters that take no argument.
                        if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual, ref item5))
                        {
                            foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow8 in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                            {
                                ElectricBoardManagementSecondaryTableCell cell8 = null;
                                if (!enumeratorRow8.TryGetCell(item5.ItemId, ref cell8))
                                {
                                    displayText = enumeratorRow8.GetDisplayTextOfOpeRatedCurrentIndividual();
                                    enumeratorRow8.SetCellText(item5.ItemId, displayText);
                                }
                            }
                        }
                        ElectricBoardTypeSettingSecondaryItemInfo item6 = null;
                        if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptList, ref item6))
                        {
                            foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                            {
                                ElectricBoardManagementSecondaryTableCell cell = null;
                                if (!enumeratorRow.TryGetCell(item6.ItemId, ref cell))
                                {
                                    displayText = enumeratorRow.GetDisplayTextOfCircuitNumberSubscriptList();
                                    enumeratorRow.SetCellText(item6.ItemId, displayText);
                                }
                            }
                        }
                        // PowerSupplyType, Phase and Voltage are filled only on switch-board
                        // items. Unlike the blocks above, these overwrite any existing cell, but
                        // only when the row returns non-empty text; an empty result leaves the row
                        // as it was.
                        if (enumeratorItem2.IsSwitchBoardType)
                        {
                            ElectricBoardTypeSettingSecondaryItemInfo item7 = null;
                            if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType, ref item7))
                            {
                                foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                                {
                                    string str = enumeratorRow.GetDisplayTextOfPowerSupplyType();
                                    if (!string.IsNullOrEmpty(str))
                                    {
                                        enumeratorRow.SetCellText(item7.ItemId, str);
                                    }
                                }
                            }
                            ElectricBoardTypeSettingSecondaryItemInfo item8 = null;
                            if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.Phase, ref item8))
                            {
                                foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                                {
                                    string str = enumeratorRow.GetDisplayTextOfPhase();
                                    if (!string.IsNullOrEmpty(str))
                                    {
                                        enumeratorRow.SetCellText(item8.ItemId, str);
                                    }
                                }
                            }
                            ElectricBoardTypeSettingSecondaryItemInfo item9 = null;
                            if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.Voltage, ref item9))
                            {
                                foreach (ElectricBoardManagementSecondaryTableRow enumeratorRow in enumeratorItem2.BoardManagementSecondaryTable.Rows)
                                {
                                    string str = enumeratorRow.GetDisplayTextOfVoltage();
                                    if (!string.IsNullOrEmpty(str))
                                    {
                                        enumeratorRow.SetCellText(item9.ItemId, str);
                                    }
                                }
                            }
                        }
                    }
                    electricBoardManagementInfo.SetElectricBoardManagementInfo(table);
                }
            }
            // Runs after the tables are filled, since the filling finds items by the types that
            // are reset here.
            foreach (DbEntity enumeratorEntity in base.FindEntities(typeof(ElectricBoardTypeSetting)))
            {
                ElectricBoardTypeSetting electricBoardTypeSetting = enumeratorEntity as ElectricBoardTypeSetting;
                if (electricBoardTypeSetting != null)
                {
                    ElectricBoardTypeSettingTable table = electricBoardTypeSetting.Get();
                    foreach (ElectricBoardTypeSettingTypeInfo enumeratorType in table.TypeList)
                    {
                        foreach (ElectricBoardTypeSettingSecondaryItemInfo enumeratorInfo1 in enumeratorType.SecondaryItemList)
                        {
                            // PowerSupplyType and the current and circuit-number items become None
                            // in every board type. Phase and Voltage do so only in switch-board
                            // types, the same condition the filling above uses for them, so other
                            // types keep Phase and Voltage as typed items. No item is removed, so
                            // a foreach is enough here.
                            if (
                                enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType ||
                                (enumeratorType.IsSwitchBoardType && enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.Phase) ||
                                (enumeratorType.IsSwitchBoardType && enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.Voltage) ||
                                enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentNextYear ||
                                enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrent ||
                                enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentNextYear ||
                                enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrent ||
                                enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual ||
                                enumeratorInfo1.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptList
                                )
                            {
                                enumeratorInfo1.ItemType = ElectricBoardTypeSettingSecondaryItemType.None;
                            }
                        }
                    }
                    // The changed type table is written back to its entity.
                    electricBoardTypeSetting.Set(table);
                }
            }
        }

        // 2023/07/25 変更
        // 部品用現場用記号の高さ比率を現行対応する
        // 機器符号テキストを専用に変更する
        private void ConvertPartsCellTo2023()
        {
            // Applies two independent steps to every Cell that FindEntities returns. A parts cell
            // has its CellMark emptied, and any cell that is not a design symbol gets new
            // view-scale ratio settings. A single cell can receive both.
            foreach (DbEntity enumeratorEntity in base.FindEntities(typeof(Cell)))
            {
                Cell cell = enumeratorEntity as Cell;
                // Entities that are not a Cell are skipped.
                if (cell == null)
                {
                    continue;
                }
                if (cell.IsPartsCell())
                {
                    cell.CellMark = "";
                }
                if (!cell.IsDesignSymbol())
                {
                    // One new SymbolRatioByViewScale object is assigned to SymbolRatioByViewScale,
                    // SymbolRatioByViewScaleW and SymbolRatioByViewScaleH alike.
                    SymbolRatioByViewScale symbolRatio = new SymbolRatioByViewScale();
                    cell.SymbolRatioByViewScale = symbolRatio;
                    cell.SymbolRatioByViewScaleW = symbolRatio;
                    cell.SymbolRatioByViewScaleH = symbolRatio;
                }
            }
        }
        #endregion
    }
}
