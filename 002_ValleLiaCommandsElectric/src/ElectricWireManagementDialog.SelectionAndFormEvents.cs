/*
 * Connects the dialog's grid selection to the drawing tools and handles the form's lifecycle and
 * keyboard events. MainLineMode decides whether the main-line grid or the wire grid is used.
 * Selected rows become an editable route object, preview wires, or targets for picked entities and
 * points, and CurrentAction decides which field a pick fills. Right-angle routing is judged per
 * row from a layer name, preferring an uncommitted draft layer over the saved layer ID, and is
 * checked against the aggregate file picked in the application parameters. Draft layers stay on
 * rows until CommitDraftLayers turns them into layer IDs. Closing applies pending rows, may ask to
 * save, and stores column widths, remark history and the selected tab.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Point = ValleLia.Math.Point;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands.Electric
{
    public partial class ElectricWireManagementDialog : Form
    {
        /// <summary>
        /// Builds one route object standing for every selected row: a clone of the first selected
        /// row's data, whose routes are cleared if any other selected row differs. The editor then
        /// starts from a blank route instead of one row's route. Returns null when nothing is
        /// selected, and in that case isRightAngleRouting keeps whatever value the caller passed
        /// in. Example: rows 3 and 5 have equal routes, so the result is row 3's clone with its
        /// routes. If they differ, the clone holds just one route in the default construction.
        /// </summary>
        public ValleLia.Tools.IEditableVirtualElectricWire GetEditingVirtualWire(ref bool isRightAngleRouting)
        {
            var selectedRowIndices = this.GetSelectedRowIndices();
            if (selectedRowIndices.Length == 0)
            {
                return null;
            }

            // In main-line mode every row shares the single RightAngleRouting flag of
            // mainLineManagementInfo. In wire mode the flag comes from a layer name.
            if (this.MainLineMode)
            {
                // メイン線
                var virtualWire = mainLineDisplayRows[selectedRowIndices[0]].MainLineManagementInfoBranchItem.Clone();
                // Index 0 is the clone source, so the comparison starts at 1. One mismatch is
                // enough, hence the break.
                for (var i = 1; i < selectedRowIndices.Length; i++)
                {
                    var row = mainLineDisplayRows[selectedRowIndices[i]];
                    if (!row.MainLineManagementInfoBranchItem.EqualsRoutes(virtualWire))
                    {
                        // 経路が異なる
                        virtualWire.ClearRoutes();
                        break;
                    }
                }
                // This also covers a first row that had no routes of its own, so the returned
                // object always holds at least one route.
                if (virtualWire.Routes.Count == 0)
                {
                    virtualWire.AddRoute(this.GetDefaultConstructionID());    // 工区が未選択の場合は「共通工区」を使用する
                }

                // 直交配線判定
                isRightAngleRouting = mainLineManagementInfo.RightAngleRouting;

                return virtualWire;
            }
            else
            {
                // 配線
                var row = this.wireDisplayRows[selectedRowIndices[0]];
                // Only this first selected row's layer decides the right-angle flag below, however
                // many rows are selected.
                var virtualWire = row.WireManagementInfo.Clone();
                for (var i = 1; i < selectedRowIndices.Length; i++)
                {
                    var row2 = this.wireDisplayRows[selectedRowIndices[i]];
                    if (!row2.WireManagementInfo.EqualsRoutes(virtualWire))
                    {
                        // 経路が異なる
                        virtualWire.ClearRoutes();
                        break;
                    }
                }
                if (virtualWire.Routes.Count == 0)
                {
                    virtualWire.AddRoute(this.GetDefaultConstructionID());    // 工区が未選択の場合は「共通工区」を使用する
                }

                // 直交配線判定
                if (row.DraftLayer is var entity1 && entity1 != null)
                {
                    // 下書きレイヤーがある場合は、下書きレイヤーから判定
                    var name = GetLayerName(entity1);
                    isRightAngleRouting = this.IsRightAngleRouting(name);
                }
                else
                {
                    // 下書きレイヤーがない場合は、保存済みのレイヤーから判定
                    var name = GetLayerName(row.WireManagementInfo.LayerID);
                    isRightAngleRouting = this.IsRightAngleRouting(name);
                }

                return virtualWire;
            }
        }

        /// <summary>
        /// Writes routes edited in the drawing back into every selected row with CopyRoutes, then
        /// refreshes that row's construction and route cells and its length. Nothing happens when
        /// no row is selected or when the object's type does not match the current mode. A
        /// main-line branch item is needed in main-line mode and a wire info object in wire mode,
        /// so a mismatched object is ignored.
        /// </summary>
        public void SetEditingVirtualWire(ValleLia.Tools.IEditableVirtualElectricWire virtualWire)
        {
            var selectedRowIndices = this.GetSelectedRowIndices();
            if (selectedRowIndices.Length != 0)
            {
                if (this.MainLineMode)
                {
                    // メイン線
                    if (virtualWire is ValleLia.Tools.ElectricMainLineManagementInfoBranchItem mainLineBranch)
                    {
                        for (var i = 0; i < selectedRowIndices.Length; i++)
                        {
                            var rowNo = selectedRowIndices[i];
                            var row = mainLineDisplayRows[rowNo];
                            row.MainLineManagementInfoBranchItem.CopyRoutes(mainLineBranch);

                            // ビューに反映する
                            if (mainLineBranch.Routes.Count >= 1)
                            {
                                // Column 11 is the construction column (its width is saved under
                                // "Constr" in OnClosed). It shows the first route's construction
                                // division, or stays blank when the edited object has no routes.
                                SetDataGridViewCellValue(this.mainLineDataGridView, 11, rowNo,
                                    GetConstructionDivisionName(mainLineBranch.Routes[0].ConstructionID));
                            }
                            else
                            {
                                SetDataGridViewCellValue(this.mainLineDataGridView, 11, rowNo, string.Empty);
                            }
                            SetDataGridViewCellValue(this.mainLineDataGridView, MainLineRouteColumnIndex, rowNo, this.GetRoutesText(mainLineBranch));
                            // The length cell is refreshed for each row after its routes are
                            // replaced.
                            UpdateMainLineLength(rowNo);
                        }
                    }
                }
                else
                {
                    // 配線
                    if (virtualWire is ValleLia.Tools.ElectricWireManagementInfo wire)
                    {
                        for (var i = 0; i < selectedRowIndices.Length; i++)
                        {
                            var rowNo = selectedRowIndices[i];
                            var rowWire = wireDisplayRows[rowNo].WireManagementInfo;
                            rowWire.CopyRoutes(wire);

                            // ビューに反映する
                            SetDataGridViewCellValue(this.wireDataGridView, 6, rowNo, this.GetConstructionDivisionName(wire.Routes[0].ConstructionID));
                            // Column 6 above is the construction column and column 9 the route
                            // column, matching the "Constr" and "Route" width keys in OnClosed. In
                            // this wire branch the construction is read from the first route
                            // without checking the route count.
                            SetDataGridViewCellValue(this.wireDataGridView, 9, rowNo, this.GetRoutesText(wire));
                            this.UpdatedWireRow(rowNo);
                        }
                    }
                }
            }
        }

        public PreviewVirtualWire[] GetPreviewVirtualWires()
        {
            var selectedIndices = this.GetSelectedRowIndices();
            var rowCount = selectedIndices.Length;
            if (rowCount == 0)
            {
                return Array.Empty<PreviewVirtualWire>();
            }

            var virtualWireList = new List<PreviewVirtualWire>(rowCount);
            if (this.MainLineMode)
            {
                // メイン線
                var mainLineIds = new System.Collections.Generic.HashSet<int>();
                foreach (var index in selectedIndices)
                {
                    var row = mainLineDisplayRows[index];
                    // HashSet.Add returns false for a main-line ID already seen, so rows sharing a
                    // main line add its branches only once.
                    if (mainLineIds.Add((int)row.MainLineManagementInfoMainLineItem.MainLineID))
                    {
                        // メイン線に含まれる枝配線をプレビュー対象に含める
                        foreach (var branch in row.MainLineManagementInfoMainLineItem.Branches)
                        {
                            var previewVirtualWire = new PreviewVirtualWire();
                            previewVirtualWire.Wire = branch;
                            // All branches take the same global right-angle flag, just as
                            // GetEditingVirtualWire does in main-line mode.
                            previewVirtualWire.RightAngle = this.mainLineManagementInfo.RightAngleRouting;
                            virtualWireList.Add(previewVirtualWire);
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < rowCount; i++)
                {
                    var index = selectedIndices[i];
                    var row = wireDisplayRows[index];
                    var previewVirtualWire = new PreviewVirtualWire();
                    // The preview holds the row's own WireManagementInfo, not a clone as in
                    // GetEditingVirtualWire.
                    previewVirtualWire.Wire = row.WireManagementInfo;
                    if (row.DraftLayer is var entity1 && entity1 != null)
                    {
                        // 下書きレイヤーがある場合は、下書きレイヤーから判定
                        var name = GetLayerName(entity1);
                        previewVirtualWire.RightAngle = this.IsRightAngleRouting(name);
                    }
                    else
                    {
                        // 下書きレイヤーがない場合は、保存済みのレイヤーから判定
                        var name = GetLayerName(row.WireManagementInfo.LayerID);
                        previewVirtualWire.RightAngle = this.IsRightAngleRouting(name);
                    }
                    virtualWireList.Add(previewVirtualWire);
                }
            }

            return virtualWireList.ToArray();
        }

        /// <summary>
        /// Decides right-angle routing for a layer name against the aggregate file whose index is
        /// stored under the panel parameter (default 0). An index outside the list gives false. The
        /// first key of ElectricWireSepSetting found as a substring of the name decides. If two
        /// keys match, the dictionary's enumeration order picks the winner. With a null or empty
        /// name, or no match, the file-wide ElWireLengthType decides. Example: for the layer
        /// "2F-Power", a key "Power" mapped to Right returns true whatever the file default is.
        /// </summary>
        public bool IsRightAngleRouting(string layerName)
        {
            var aggregateFilesService = ValleLia.Application.AggregateFiles;
            var selectedIndex = ValleLia.Application.Parameters.GetInt32("CmdPanel.Drawing.AggregatePanel.SelectIndex", 0);
            AggregateFile aggregateFile = null;
            if (selectedIndex >= 0 && selectedIndex < aggregateFilesService.Count)
            {
                aggregateFile = aggregateFilesService[selectedIndex];
            }

            if (aggregateFile != null)
            {
                if (!string.IsNullOrEmpty(layerName))
                {
                    foreach (var key in aggregateFile.ElectricWireSepSetting.Keys)
                    {
                        if (layerName.Contains(key))
                        {
                            return aggregateFile.ElectricWireSepSetting[key] == AggregateFile.LengthType.Right;
                        }
                    }
                }
                return aggregateFile.ElWireLengthType == AggregateFile.LengthType.Right;
            }
            return false;
        }

        /// <summary>
        /// Applies an entity picked in the drawing to the single selected row, according to
        /// CurrentAction. A null entity, no selected row, or any other action leaves everything
        /// unchanged.
        /// </summary>
        public void SetSelectedEntity(FacilityEntity entity)
        {
            if (entity != null)
            {
                var index = GetSelectedRowIndex();
                if (index >= 0)
                {
                    if (this.CurrentAction == ElectricWireManagementDialogAction.SelectingStartEntity)
                    {
                        if (this.MainLineMode)
                        {
                            this.SetMainLineStartEntity(index, entity, true);
                        }
                        else
                        {
                            this.SetWireStartEntity(index, entity, true);
                        }
                    }
                    else if (this.CurrentAction == ElectricWireManagementDialogAction.SelectingEndEntity)
                    {
                        if (this.MainLineMode)
                        {
                            this.SetMainLineEndEntity(index, entity, true);
                        }
                        else
                        {
                            // For a wire end pick, the entity's parent board, floor, circuit type
                            // and circuit number fill the row first, each only when present. All
                            // of these pass false, and only the final SetWireEndEntity passes
                            // true.
                            if (!string.IsNullOrEmpty(entity.ElParentBoardName))
                            {
                                SetWireElBoard(index, entity.ElParentBoardName, false);
                                // The board and floor combo boxes are refreshed right after the
                                // value they list is set on the row.
                                this.UpdateElBoardComboBox();
                            }

                            if (!string.IsNullOrEmpty(entity.BaseFloorName))
                            {
                                SetWireFloor(index, entity.BaseFloorName, false);
                                this.UpdateFloorComboBox();
                            }

                            if (entity.ElCircuitType != ElectricCircuitType.None)
                            {
                                SetWireCType(index, entity.ElCircuitType, false);
                            }

                            if (!string.IsNullOrEmpty(entity.ElCircuitNumberName))
                            {
                                SetWireCNumber(index, entity.ElCircuitNumberName, false);
                            }

                            if (!string.IsNullOrEmpty(entity.ElParentBoardName))
                            {
                                // The parent board name also becomes the wire's start entity, set
                                // by name. The picked entity itself becomes the end.
                                this.SetWireStartEntity(index, entity.ElParentBoardName, false);
                            }
                            this.SetWireEndEntity(index, entity, true);
                        }
                    }
                }
            }
        }
        // 選択したエンティティの配線情報を一括で作る
        public void SetSelectedEntities(List<FacilityEntity> entities)
        {
            // Null or empty lists are ignored, and so is any action other than
            // SelectingEndEntities.
            if (entities != null && entities.Count != 0)
            {
                if (this.CurrentAction == ElectricWireManagementDialogAction.SelectingEndEntities)
                {
                    // Sort works in place, so the caller's list is reordered by CompareEntity.
                    // AddEntities then receives the entities in that order.
                    entities.Sort(this.CompareEntity);
                    this.AddEntities(entities);
                }
            }
        }

        /// <summary>
        /// Same dispatch as SetSelectedEntity, but for picked points. routePoint is passed on only
        /// for a main-line end point, and the wire end point does not receive it.
        /// </summary>
        public void SetSelectedPoint(Point point, bool routePoint)
        {
            var index = this.GetSelectedRowIndex();
            if (index >= 0)
            {
                if (this.CurrentAction == ElectricWireManagementDialogAction.SelectingStartPoint)
                {
                    if (this.MainLineMode)
                    {
                        this.SetMainLineStartPoint(index, point, true);
                    }
                    else
                    {
                        this.SetWireStartPoint(index, point, true);
                    }
                }
                else if (this.CurrentAction == ElectricWireManagementDialogAction.SelectingEndPoint)
                {
                    if (this.MainLineMode)
                    {
                        this.SetMainLineEndPoint(index, point, routePoint, true);
                    }
                    else
                    {
                        this.SetWireEndPoint(index, point, true);
                    }
                }
            }
        }

        /// <summary>
        /// For every row in the full row lists (not just the display rows used for selection), a
        /// draft layer is passed to layerFactory. The returned ID becomes the row's LayerID.
        /// Clearing DraftLayer afterwards makes later lookups use LayerID, and IsModified no longer
        /// counts the row as changed for its draft.
        /// </summary>
        public void CommitDraftLayers(Func<Layer, uint> layerFactory)
        {
            foreach (var row in this.mainLineRows)
            {
                if (row.DraftLayer is var layer && layer != null)
                {
                    row.MainLineManagementInfoBranchItem.LayerID = layerFactory(layer);
                    row.DraftLayer = null;
                }
            }

            foreach (var row in this.wireRows)
            {
                if (row.DraftLayer is var layer && layer != null)
                {
                    row.WireManagementInfo.LayerID = layerFactory(layer);
                    row.DraftLayer = null;
                }
            }
        }
        /// <summary>
        /// Resetting CurrentAction to None means the dialog opens with no pick pending. Buttons are
        /// then updated to match that state.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            this.CurrentAction = ElectricWireManagementDialogAction.None;

            this.UpdateButtonEnable();
        }

        /// <summary>
        /// Saves the width of every column of both grids under fixed keys. The wire grid uses
        /// indexes 0 to 12, and the main-line grid uses literal indexes mixed with named column
        /// constants. Reordering or adding columns therefore means changing these indexes and keys
        /// together. Remark history and the selected tab are saved last through
        /// SaveDialogParameters.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // 列の幅を保存
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.ElBoard", this.wireDataGridView.Columns[0].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.Floor", this.wireDataGridView.Columns[1].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.CType", this.wireDataGridView.Columns[2].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.CNumber", this.wireDataGridView.Columns[3].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.Layer", this.wireDataGridView.Columns[4].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.Material", this.wireDataGridView.Columns[5].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.Constr", this.wireDataGridView.Columns[6].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.Start", this.wireDataGridView.Columns[7].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.End", this.wireDataGridView.Columns[8].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.Route", this.wireDataGridView.Columns[9].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.ExtraLength", this.wireDataGridView.Columns[10].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.Length", this.wireDataGridView.Columns[11].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire.Remark", this.wireDataGridView.Columns[12].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.ParentBoard", this.mainLineDataGridView.Columns[0].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.MainLine", this.mainLineDataGridView.Columns[1].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Diagram", this.mainLineDataGridView.Columns[2].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Number", this.mainLineDataGridView.Columns[3].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Branch", this.mainLineDataGridView.Columns[4].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Board", this.mainLineDataGridView.Columns[5].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Floor", this.mainLineDataGridView.Columns[6].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Layer", this.mainLineDataGridView.Columns[7].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Material", this.mainLineDataGridView.Columns[8].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Size", this.mainLineDataGridView.Columns[9].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Pipe", this.mainLineDataGridView.Columns[10].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Constr", this.mainLineDataGridView.Columns[11].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Start", this.mainLineDataGridView.Columns[12].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.End", this.mainLineDataGridView.Columns[13].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Route", this.mainLineDataGridView.Columns[MainLineRouteColumnIndex].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.ExtraLength", this.mainLineDataGridView.Columns[MainLineExtraLengthColumnIndex].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Length", this.mainLineDataGridView.Columns[16].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.LoadCapacityVA", this.mainLineDataGridView.Columns[MainLineLoadCapacityVAColumnIndex].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.LoadCapacity", this.mainLineDataGridView.Columns[MainLineLoadCapacityColumnIndex].Width);
            ValleLia.Application.Parameters.SetDots("Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Remark", this.mainLineDataGridView.Columns[MainLineRemarkColumnIndex].Width);

            this.SaveDialogParameters();
        }

        /// <summary>
        /// base.OnFormClosing runs first, so FormClosing handlers run before the prompt.
        /// ApplyWireRows runs before IsModified so pending row edits count as changes. The prompt
        /// appears only when the result is neither OK nor Retry and something changed. Yes turns
        /// the result into OK, No closes with the existing result, and Cancel keeps the dialog
        /// open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            this.ApplyWireRows();

            if (this.DialogResult != DialogResult.OK &&
                this.DialogResult != DialogResult.Retry &&
                this.IsModified())
            {
                var dialogResult2 = ValleLia.Application.MessageBox.ShowInformationYesNoCancel("Changed, do you want to save?", this.Text);
                if (dialogResult2 == DialogResult.Yes)
                {
                    this.DialogResult = DialogResult.OK;
                }
                else if (dialogResult2 == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Shortcuts only act while no cell is being edited, so Delete and Ctrl+C/V keep their
            // normal text behaviour inside an editing cell. The edit state of both grids is
            // checked.
            if (!this.wireDataGridView.IsCurrentCellInEditMode && !this.mainLineDataGridView.IsCurrentCellInEditMode)
            {
                // Insert adds a row in either mode.
                if (e.KeyCode == Keys.Insert)
                {
                    this.InsertRow();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    // Ctrl+Delete deletes a row only in wire mode. In main-line mode Ctrl+Delete,
                    // and plain Delete in any mode, only clears the cell.
                    if (e.Control && this.WireMode)
                    {
                        this.DeleteRow();
                    }
                    else
                    {
                        this.ClearCell();
                    }
                    e.Handled = true;
                }
                else if (e.Control)
                {
                    if (e.KeyCode == Keys.C)
                    {
                        this.CopyCell();
                        e.Handled = true;
                    }
                    else if (e.KeyCode == Keys.V)
                    {
                        this.PasteCell();
                        e.Handled = true;
                    }
                }
            }

            // Runs after the shortcuts, so KeyDown handlers see Handled already set for a consumed
            // key.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Reads the saved remark count and then each numbered entry, skipping empty ones. The
        /// loaded history can therefore be shorter than the saved count, and SaveDialogParameters
        /// later rewrites it with consecutive indexes.
        /// </summary>
        private void LoadDialogParameters()
        {
            var history = ValleLia.Application.Parameters.GetInt32("Cmd.Electric.ElectricWireManagement.Remark.History.Count", 0);
            for (var i = 0; i < history; i++)
            {
                var value = ValleLia.Application.Parameters.GetString("Cmd.Electric.ElectricWireManagement.Remark.History." + i, "");
                if (!string.IsNullOrEmpty(value))
                {
                    this.remarkHistory.Add(value);
                }
            }

            // The number format is taken from the "b1" entry of the "LengthMeterFormat" value
            // list. If that list is absent, format keeps its current value.
            if (ValleLia.Application.ValueLists["LengthMeterFormat"] is var valueList && valueList != null)
            {
                this.format = valueList.get_ValueOfName("b1");
            }

            var selectedTabIndex = ValleLia.Application.Parameters.GetInt32("Cmd.Electric.ElectricWireManagement.SelectedTabIndex", 0);
            // A saved tab index outside the current tab count is ignored, and the designer's
            // selected tab stays.
            if (selectedTabIndex >= 0 && selectedTabIndex < this.tabControl.TabCount)
            {
                this.tabControl.SelectedIndex = selectedTabIndex;
            }
        }

        /// <summary>
        /// Writes the count first, then entries 0 to count-1. Entries left at higher indexes from
        /// an earlier, longer history are not read back, because LoadDialogParameters stops at the
        /// count.
        /// </summary>
        private void SaveDialogParameters()
        {
            ValleLia.Application.Parameters.set_Int32("Cmd.Electric.ElectricWireManagement.Remark.History.Count", this.remarkHistory.Count);
            for (var i = 0; i < this.remarkHistory.Count; i++)
            {
                ValleLia.Application.Parameters.set_String("Cmd.Electric.ElectricWireManagement.Remark.History." + i, this.remarkHistory[i]);
            }

            // 選択中のタブ
            ValleLia.Application.Parameters.set_Int32("Cmd.Electric.ElectricWireManagement.SelectedTabIndex", this.tabControl.SelectedIndex);
        }

        /// <summary>
        /// Compares the current main-line info and wire info with the backup copies through Equals.
        /// Any row still holding a draft layer also counts as modified, because its layer reaches
        /// LayerID only in CommitDraftLayers.
        /// </summary>
        private bool IsModified()
        {
            if (!this.mainLineManagementInfo.Equals(this.backupMainLineManagementInfo))
            {
                return true;
            }

            if (!this.wireManagementInfos.Equals(this.backupWireManagementInfos))
            {
                return true;
            }

            foreach (var row in this.mainLineRows)
            {
                if (row.DraftLayer != null)
                {
                    return true;
                }
            }
            foreach (var row in this.wireRows)
            {
                if (row.DraftLayer != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same route comparison as GetEditingVirtualWire but only reports the result. It
        /// gives false for an empty or single-row selection, and true as soon as any selected row
        /// differs from the first.
        /// </summary>
        private bool IsSelectedRowsDifferentRoutes()
        {
            var rowIndices = this.GetSelectedRowIndices();
            if (rowIndices.Length == 0)
            {
                return false;
            }

            if (this.MainLineMode)
            {
                // メイン線
                var virtualWire = this.mainLineDisplayRows[rowIndices[0]].MainLineManagementInfoBranchItem.Clone();
                for (var i = 1; i < rowIndices.Length; i++)
                {
                    var row = this.mainLineDisplayRows[rowIndices[i]];
                    if (!row.MainLineManagementInfoBranchItem.EqualsRoutes(virtualWire))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // 配線
                var virtualWire = this.wireDisplayRows[rowIndices[0]].WireManagementInfo.Clone();
                for (var i = 1; i < rowIndices.Length; i++)
                {
                    var row = this.wireDisplayRows[rowIndices[i]];
                    if (!row.WireManagementInfo.EqualsRoutes(virtualWire))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fills default values on a main-line row without overwriting anything already set. The
        /// start is filled only for sequence number 1, and the end only when a child board exists.
        /// Each is filled only when neither its entity ID nor its point is set, and it takes the
        /// board's entity key (external ID and entity ID together).
        /// </summary>
        private void UpdateMainLineValues(MainLineRow row)
        {
            if (row.SequenceNumber == 1)
            {
                // 1段目の配線始点を親盤、終点を子盤で設定する。
                if (row.MainLineManagementInfoBranchItem.StartEntityID == 0)
                {
                    if (row.MainLineManagementInfoBranchItem.StartPoint == null)
                    {
                        row.MainLineManagementInfoBranchItem.StartExternalID = row.BoardManagementInfoBoardItem.EntityKey.ExternalID;
                        row.MainLineManagementInfoBranchItem.StartEntityID = row.BoardManagementInfoBoardItem.EntityKey.EntityID;
                    }
                }
            }

            if (row.BoardManagementInfoChildBoardItem != null)
            {
                if (row.MainLineManagementInfoBranchItem.EndEntityID == 0)
                {
                    if (row.MainLineManagementInfoBranchItem.EndPoint == null)
                    {
                        row.MainLineManagementInfoBranchItem.EndExternalID = row.BoardManagementInfoChildBoardItem.EntityKey.ExternalID;
                        row.MainLineManagementInfoBranchItem.EndEntityID = row.BoardManagementInfoChildBoardItem.EntityKey.EntityID;
                    }
                }

                // An empty branch number becomes the main line's name plus "-" and one more than
                // the highest numeric suffix among sibling branches. Example: with the name "L1"
                // and branches "L1-2", "L1-5", "L1-x" and "M-9", the highest is 5, so the number
                // becomes "L1-6". With no match it becomes "L1-1".
                if (string.IsNullOrEmpty(row.MainLineManagementInfoBranchItem.Number))
                {
                    var prefix = row.BoardManagementInfoMainLineItem.Name + "-";
                    var number = 0;
                    for (var i = 0; i < row.MainLineManagementInfoMainLineItem.Branches.Count; i++)
                    {
                        var branch = row.MainLineManagementInfoMainLineItem.Branches[i];
                        if (!string.IsNullOrEmpty(branch.Number))
                        {
                            if (branch.Number.StartsWith(prefix))
                            {
                                var number2 = 0;
                                // The whole suffix must parse as an int, so "L1-3a" is skipped. A
                                // negative suffix never lowers the result, because the maximum
                                // starts at 0.
                                if (int.TryParse(branch.Number.Substring(prefix.Length), out number2))
                                {
                                    number = System.Math.Max(number2, number);
                                }
                            }
                        }
                    }
                    row.MainLineManagementInfoBranchItem.Number = prefix + (number + 1).ToString();
                }
            }
        }
    }
}
