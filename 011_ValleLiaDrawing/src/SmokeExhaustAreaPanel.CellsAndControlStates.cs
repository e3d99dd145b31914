/*
 * Sets up and maintains the smoke exhaust area grid. It attaches per-column cell handlers and
 * paints the column header in two tiers, with coloured group bands in the upper half and the
 * normal header text in the lower half. After the grid is rebuilt it restores selection, current
 * cell and scroll position. It turns edited cells into "|Verb:areaID:values" command strings and
 * decides which group, floor, delete and simulation controls may be enabled. Programmatic
 * selection changes set the shared isSkipEvent flag while they run, then clear it and call
 * AreaDataGridView_SelectionChanged once with null event args.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 排煙エリア入力用パネル
    /// </summary>
    public partial class SmokeExhaustAreaPanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Wires painting and button handlers onto each custom text cell of a row, chosen by column
        /// position; cells of any other type are skipped.
        /// </summary>
        private void SetCells(DataGridViewRow row)
        {
            foreach (var item in row.Cells)
            {
                if (!(item is DataGridViewCustomTextCell cell)) continue;
                // Data columns start at grid column 2, so subtracting 2 maps column 2 to case 0
                // (area name) and column 14 to case 12. Columns 0 and 1 fall below zero and get no
                // handlers.
                switch (cell.ColumnIndex - 2)
                {
                    case 0:
                        cell.CellContentPainting += AreaNameCell_CellContentPainting;
                        break;
                    case 1:
                        cell.CellContentPainting += AdjacentAreasCell_CellContentPainting;
                        cell.DropDownButtonClicked += AdjacentAreasCell_DropDownButtonClicked;
                        cell.ImageButtonClicked += AdjacentAreasCell_ImageButtonClicked;
                        break;

                    case 2:
                        cell.CellContentPainting += SynchronousAreasCell_CellContentPainting;
                        cell.DropDownButtonClicked += SynchronousAreasCell_DropDownButtonClicked;
                        break;
                    case 3:
                        cell.CellContentPainting += ReferenceSpaceCell_CellContentPainting;
                        cell.DropDownButtonClicked += ReferenceSpaceCell_DropDownButtonClicked;
                        cell.ImageButtonClicked += ReferenceSpaceCell_ImageButtonClicked;
                        break;
                    case 4:
                        cell.CellContentPainting += AreaSizeCell_CellContentPainting;
                        break;
                    case 5:
                        cell.CellContentPainting += RequiredAirVolumeCell_CellContentPainting;
                        break;
                    case 6:
                        cell.CellContentPainting += DiffuserCheckCell_CellContentPainting;
                        cell.DropDownButtonClicked += DiffuserCheckCell_DropDownButtonClicked;
                        break;
                    case 7:
                        cell.CellContentPainting += AirSpeedCell_CellContentPainting;
                        break;
                    case 8:
                        cell.CellContentPainting += RequiredApertureAreaCell_CellContentPainting;
                        break;
                    case 9:
                        cell.CellContentPainting += ApertureRatioCell_CellContentPainting;
                        break;
                    case 10:
                        cell.CellContentPainting += DiffuserSizeCell_CellContentPainting;
                        cell.TextButtonClicked += DiffuserSizeCell_TextButtonClicked;
                        cell.ImageButtonClicked += DiffuserSizeCell_ImageButtonClicked;
                        break;
                    case 11:
                        cell.CellContentPainting += DiffuserCountCell_CellContentPainting;
                        cell.DropDownButtonClicked += DiffuserCountCell_DropDownButtonClicked;
                        break;
                    case 12:
                        cell.CellContentPainting += OutletApertureAreaCell_CellContentPainting;
                        break;
                }
            }
        }

        /// <summary>
        /// 行のインデックスから、行がグループ行かを判定
        /// </summary>
        /// <param name="rowIndex">行のインデックス</param>
        private bool IsGroupRow(int rowIndex)
        {
            // Out-of-range indices, such as -1 for the header row, count as non-group rows instead
            // of throwing.
            if (rowIndex < 0) return false;
            if (rowIndex >= areaDataGridView.RowCount) return false;
            // Group rows carry a RowGroupTag, while area rows carry a SmokeExhaustArea; callers
            // rely on this before casting Tag.
            return areaDataGridView.Rows[rowIndex].Tag is RowGroupTag;
        }
        /// <summary>
        /// 行グループのヘッダーを描画
        /// </summary>
        private void UpdateDataGridViewHeader(Graphics g)
        {
            // Bands cover columns 0–2, 3–6 and 7–11, plus three columns starting at
            // colIndexDiffuserSize; each band spans the header cells it is given.
            Color backRangeColor;
            Color backPassingHeadColor;
            Color backFanSelectionColor;
            Color backDiffuserColor = Color.Gainsboro;

            //名前
            UpdateDataGridViewHeaderDrawGroupingHeader(g, 0, 3, "名前", backDiffuserColor);

            //排煙エリア
            backRangeColor = Color.Moccasin;
            UpdateDataGridViewHeaderDrawGroupingHeader(g, 3, 4, "排煙エリア", backRangeColor);

            //排煙口選定
            backFanSelectionColor = Color.PowderBlue;
            UpdateDataGridViewHeaderDrawGroupingHeader(g, 7, 5, "排煙口選定", backFanSelectionColor);

            //排煙口
            backPassingHeadColor = Color.MistyRose;
            UpdateDataGridViewHeaderDrawGroupingHeader(g, colIndexDiffuserSize, 3, "排煙口", backPassingHeadColor);
        }

        /// <summary>
        /// 行グループのヘッダー部を描画
        /// </summary>
        private void UpdateDataGridViewHeaderDrawGroupingHeader(Graphics g, int columnIndex, int columnCount, string headerText, Color backColor)
        {
            Brush backBrush = new SolidBrush(backColor);
            Brush foreBrush = new SolidBrush(areaDataGridView.ColumnHeadersDefaultCellStyle.ForeColor);
            Rectangle r;
            Rectangle r1;
            StringFormat f;
            RectangleF rf;

            int width = 0;
            for (int i = 0; i < columnCount; i++)
            {
                // Row -1 addresses the column header. With cutOverflow true, a partly scrolled
                // column adds only its visible width and a fully hidden one adds 0, so the band
                // shrinks as the grid scrolls.
                Rectangle r0 = areaDataGridView.GetCellDisplayRectangle(i + columnIndex, -1, true);
                width += r0.Width;
            }

            r1 = areaDataGridView.GetCellDisplayRectangle(columnIndex, -1, true);
            // The band fills the upper half of the header, inset by 1 pixel on each side. For
            // example, with a header 40 high at Y=0, the band is drawn at Y=1 with height 18.
            r = new Rectangle(r1.X + 1, r1.Y + 1, width - 2, r1.Height / 2 - 2);

            g.FillRectangle(backBrush, r);

            f = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };
            rf = r;
            // The text is centred both ways inside the band, using the grid's own header font and
            // foreground colour.
            g.DrawString(headerText, areaDataGridView.ColumnHeadersDefaultCellStyle.Font, foreBrush, rf, f);
        }

        /// <summary>
        /// Called from cell painting; handles only real column header cells, and the RowIndex -1,
        /// ColumnIndex -1 corner cell is left to default painting.
        /// </summary>
        private void UpdateDataGridViewCell(DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex == -1 && e.ColumnIndex >= 0)
            {
                Rectangle r;

                areaDataGridView.SuspendLayout();

                // Moves the paint area to the lower half. For example, bounds Y=0, H=40 become
                // Y=20, H=20, which leaves the upper half free for the group bands.
                r = e.CellBounds;
                r.Height = r.Height / 2;
                r.Y = r.Y + r.Height;

                e.PaintBackground(r, true);
                e.PaintContent(r);
                // Marking the event handled stops the default painter from drawing over the whole
                // cell, which would erase the band drawn in the upper half.
                e.Handled = true;

                areaDataGridView.ResumeLayout();
            }
        }

        private void UpdateDataGridViewInvalidate()
        {
            // Invalidates only the top half of the header so that the group bands are redrawn,
            // without repainting the rest of the grid.
            Rectangle r = areaDataGridView.DisplayRectangle;
            r.Height = areaDataGridView.ColumnHeadersHeight / 2;
            areaDataGridView.Invalidate(r);
        }

        /// <summary>
        /// Selects every cell of each area row whose ID is in selectIds and makes the first such
        /// cell current.
        /// </summary>
        private void SetSelectedRows(UInt32Collection selectIds)
        {
            // Suppresses selection-driven handlers while the selection is rebuilt; the single
            // SelectionChanged call at the end then reports the final state.
            isSkipEvent = true;
            areaDataGridView.ClearSelection();
            areaDataGridView.CurrentCell = null;
            bool isFirst = true;
            foreach (DataGridViewRow row in areaDataGridView.Rows)
            {
                // Group rows are skipped because their Tag is not a SmokeExhaustArea and the cast
                // below would throw.
                if (IsGroupRow(row.Index)) continue;
                SmokeExhaustArea area = (SmokeExhaustArea)row.Tag;
                if (!selectIds.Contains(area.ID)) continue;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    cell.Selected = true;
                    if (isFirst)
                    {
                        areaDataGridView.CurrentCell = cell;
                        isFirst = false;
                    }
                }
            }
            isSkipEvent = false;
            AreaDataGridView_SelectionChanged(this, null);
        }

        /// <summary>
        /// 排煙口の寸法・個数を自動選定
        /// </summary>
        private void AutoSelectionDiffuserRow(DataGridViewRow row)
        {
            var ids = new UInt32Collection();
            // Reads the required aperture area from column 9 by unboxing it, so the row must be an
            // area row and that cell must hold a boxed double.
            SmokeExhaustArea area = (SmokeExhaustArea)row.Tag;
            ids.Add(area.ID);

            double requiredApertureArea = (double)row.Cells[9].Value;
            bool isFormulaResult = false;
            int estimateDiffuserCount = DiffuserCountCell_GetCellDisplayValue(row.Cells[colIndexDiffuserCount], out isFormulaResult);
            SmokeExhaustAreaDiffuserSelectionTable divisionTable = new SmokeExhaustAreaDiffuserSelectionTable(requiredApertureArea, estimateDiffuserCount);
            isFormulaResult = false;
            double outletApertureArea = AreaSizeCell_GetCellDisplayValue(row.Cells[6], out isFormulaResult);

            string key = "Cmd.Facility.AutoSelectionRange";
            // The application parameter supplies the search range passed to the selection table;
            // if it is not set, 0 is used.
            int range = Application.Parameters.GetInt32(key, 0);
            double rectangle2 = 0;
            double rectangle1 = 0;
            double rate = 0;
            // Size and ratio are written back only when a selection is found; otherwise the row is
            // left unchanged. The size tuple stores rectangle2 as Item1 and rectangle1 as Item2.
            if (divisionTable.GetSelectionDiffuser(outletApertureArea, requiredApertureArea, estimateDiffuserCount, range, ref rectangle2, ref rectangle1, ref rate))
            {
                row.Cells[colIndexDiffuserSize].Value = new Tuple<double, double>(rectangle2, rectangle1);
                row.Cells[colIndexApertureRatio].Value = rate;
            }
        }

        private void OnCommand(string command, string args)
        {
            // Keeps the current cell address while the document runs the command. If
            // UpdateDatabase runs meanwhile with no current cell, it can fall back to this
            // address. Afterwards the address returns to Point.Empty, which is cell (0,0).
            backupCurrentCellAddressForCommand = areaDataGridView.CurrentCellAddress;
            document.OnCommand(command + args);
            backupCurrentCellAddressForCommand = Point.Empty;
        }

        private void OnCommand(string args)
        {
            // Prefixes the panel's edit command, so callers pass only the "|Verb:..." part built
            // by AddUpdateCommandLine.
            OnCommand(settingEditCommand, args);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // The diffuser cache is rebuilt from the current edge entity keys before the grid is
            // refilled; isInitialized is set only after both steps finish.
            EntityKeys edgeEntityKeys = document.GetSmokeExhaustEdgeEntityKeys();
            cacheDiffusersByAreas = new CacheDiffusersByAreas(document, edgeEntityKeys);
            UpdateDataGridView();
            isInitialized = true;
        }

        /// <summary>
        /// Rebuilds the grid from the document while keeping the user's view. It records selected
        /// cells, the current cell and the scroll position, refills the grid, then reapplies
        /// whatever still fits the new row and column counts.
        /// </summary>
        public void UpdateDatabase()
        {
            var edgeEntityKeys = document.GetSmokeExhaustEdgeEntityKeys();
            cacheDiffusersByAreas = new CacheDiffusersByAreas(document, edgeEntityKeys);

            var selectedPoint = new List<Point>();
            foreach (DataGridViewCell cell in areaDataGridView.SelectedCells)
            {
                // Positions are stored as (column, row) so they can be matched against the new
                // grid.
                var point = new Point(cell.ColumnIndex, cell.RowIndex);
                selectedPoint.Add(point);
            }

            Point currentCellPoint = Point.Empty;
            if (areaDataGridView.CurrentCell != null)
            {
                currentCellPoint = areaDataGridView.CurrentCellAddress;
            }
            else
            {
                // With no current cell, the address saved by OnCommand is used instead.
                currentCellPoint = this.backupCurrentCellAddressForCommand;
            }


            int first_column_index = this.areaDataGridView.FirstDisplayedScrollingColumnIndex;
            int first_row_index = this.areaDataGridView.FirstDisplayedScrollingRowIndex;

            this.UpdateDataGridView();

            isSkipEvent = true;


            // Each restore step is bounds-checked because the rebuilt grid may have fewer rows or
            // columns. For example, if there were 10 rows and now there are 8, a saved row index
            // of 9 is dropped.
            if (first_row_index >= 0
                && first_row_index < this.areaDataGridView.RowCount)
                this.areaDataGridView.FirstDisplayedScrollingRowIndex = first_row_index;

            if (first_column_index >= 0
                && first_column_index < this.areaDataGridView.ColumnCount)
                this.areaDataGridView.FirstDisplayedScrollingColumnIndex = first_column_index;


            if (currentCellPoint.Y >= 0 && currentCellPoint.Y < this.areaDataGridView.RowCount)
                if (currentCellPoint.X >= 0 && currentCellPoint.X < this.areaDataGridView.ColumnCount)
                    this.areaDataGridView.CurrentCell = this.areaDataGridView.Rows[currentCellPoint.Y].Cells[currentCellPoint.X];


            foreach (var point in selectedPoint)
            {
                // Indices taken from existing cells are never negative, so only the upper bounds
                // are checked here.
                if (point.Y < this.areaDataGridView.RowCount)
                    if (point.X < this.areaDataGridView.ColumnCount)
                        this.areaDataGridView.Rows[point.Y].Cells[point.X].Selected = true;
            }

            isSkipEvent = false;
            AreaDataGridView_SelectionChanged(this, null);
        }

        /// <summary>
        /// 実行対象排煙エリアを指定
        /// </summary>
        /// <param name="smokeExhaustAreaId">実行対象排煙エリアのID</param>
        public void SetSelectionSmokeExhaustArea(UInt32 smokeExhaustAreaId)
        {
            // Wraps a single ID in a collection and defers to the multi-ID overload.
            ClearSelection();
            var ids = new UInt32Collection();
            ids.Add(smokeExhaustAreaId);
            SetSelectionSmokeExhaustAreas(ids);
        }

        /// <summary>
        /// 実行対象排煙エリアを複数指定
        /// </summary>
        public void SetSelectionSmokeExhaustAreas(UInt32Collection smokeExhaustAreaIds)
        {
            // Clearing first also nulls the current cell, so the null check below picks the first
            // matching row in grid order. That row's column 2, the name column, becomes current.
            ClearSelection();
            isSkipEvent = true;
            foreach (DataGridViewRow row in areaDataGridView.Rows)
            {
                // Group rows are skipped before the cast, as in SetSelectedRows.
                if (IsGroupRow(row.Index)) continue;
                SmokeExhaustArea area = (SmokeExhaustArea)row.Tag;
                if (smokeExhaustAreaIds.Contains(area.ID))
                {
                    if (areaDataGridView.CurrentCell == null)
                    {
                        areaDataGridView.CurrentCell = row.Cells[2];
                    }
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        cell.Selected = true;
                    }
                }
            }
            isSkipEvent = false;
            AreaDataGridView_SelectionChanged(this, null);
        }

        public void ClearSelection()
        {
            areaDataGridView.ClearSelection();
            areaDataGridView.CurrentCell = null;
        }

        /// <summary>
        /// セルの内容から実行コマンド文字列作成
        /// </summary>
        private bool AddUpdateCommandLine(DataGridViewCell cell, ref string commandLine)
        {
            // Produces "|Verb:areaID:values" for the edited cell and returns false when the column
            // has no command or the value cannot be used. For example, area 12 with 3.5 in column
            // 6 yields "|SetAreaSize:12:3.5".
            SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;

            //参照空間
            if (cell.ColumnIndex == 5)
            {
                EntityKey ek = (EntityKey)cell.Value;
                commandLine = "|SetReferenceSpaceEntityKey:" + area.ID.ToString() + ":" + ek.ExternalID.ToString() + "," + ek.EntityID.ToString();
                return true;
            }
            //通過風速
            if (cell.ColumnIndex == 9)
            {
                double v = (double)cell.Value;
                commandLine = "|SetPassingAirSpeed:" + area.ID.ToString() + ":" + v.ToString();
                return true;
            }
            //開口面積
            if (cell.ColumnIndex == 6)
            {
                double v = (double)cell.Value;
                commandLine = "|SetAreaSize:" + area.ID.ToString() + ":" + v.ToString();
                return true;
            }
            //名前
            if (cell.ColumnIndex == 2)
            {
                string v = "";
                // A null or empty name becomes an empty string, giving "|SetAreaName:12:".
                if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                {
                    v = cell.Value.ToString();
                }
                commandLine = "|SetAreaName:" + area.ID.ToString() + ":" + v;
                return true;
            }
            //排煙口開放空地比率
            if (cell.ColumnIndex == colIndexApertureRatio)
            {
                bool isFormulaResult = false;
                var values = ApertureRatioCell_GetCellDisplayValue(cell, out isFormulaResult);
                // A value produced by a formula, or an empty value list, sends no command; only
                // the first value is used.
                if (!isFormulaResult && values.Count > 0)
                {
                    double v = values[0];
                    commandLine = "|SetApertureRatio:" + area.ID.ToString() + ":" + v.ToString();
                    return true;
                }
            }
            //排煙口 寸法
            if (cell.ColumnIndex == colIndexDiffuserSize)
            {
                bool isFormulaResult = false;
                var values = DiffuserSizeCell_GetCellDisplayValue(cell, out isFormulaResult);
                // Only the first size pair is used; Item1 is written before Item2, separated by a
                // comma.
                if (!isFormulaResult && values.Count > 0)
                {
                    double v0 = values[0].Item1;
                    double v1 = values[0].Item2;
                    commandLine = "|SetDiffuserSize:" + area.ID.ToString() + ":" + v0.ToString() + "," + v1.ToString();
                    return true;
                }
            }
            //排煙口 設置数量
            if (cell.ColumnIndex == colIndexDiffuserCount)
            {
                {
                    bool isFormulaResult = false;
                    int count = DiffuserCountCell_GetCellDisplayValue(cell, out isFormulaResult);

                    // The count is sent only when it is not a formula result and the row has at
                    // least one size pair and one ratio value. The formula flags of size and ratio
                    // are not checked.
                    if (!isFormulaResult)
                    {
                        {
                            bool isFormulaResult2 = false;
                            var values = DiffuserSizeCell_GetCellDisplayValue(cell.OwningRow.Cells[colIndexDiffuserSize], out isFormulaResult2);
                            if (values.Count > 0)
                            {
                                bool isFormulaResult3 = false;
                                var values1 = ApertureRatioCell_GetCellDisplayValue(cell.OwningRow.Cells[colIndexApertureRatio], out isFormulaResult3);
                                if (values1.Count > 0)
                                {
                                    double v0 = values1[0];
                                    double v1 = values[0].Item2;
                                    double v2 = values[0].Item1;

                                    // The order is count, size Item1, size Item2, ratio, followed
                                    // by a trailing comma. For example, count 2, size (500, 300)
                                    // and ratio 0.8 give "|SetDiffuserCount:7:2,500,300,0.8,".
                                    commandLine = "|SetDiffuserCount:" + area.ID.ToString() + ":" + count.ToString() + "," + v2.ToString() + "," + v1.ToString() + "," + v0.ToString() + ",";
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// グループ操作ボタンを有効化するか判定
        /// </summary>
        private bool IsEnabledGroupEditControl()
        {
            // True only when a group row is selected and no area rows are.
            if (SelectedAreaRows.Length == 0 && SelectedAreaGroupRow != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// グループ解除ボタンを有効化するか判定
        /// </summary>
        private bool IsEnabledGroupRemoveControl()
        {
            // The same as IsEnabledGroupEditControl, except that the group with ID 0 never enables
            // removal.
            if (SelectedAreaRows.Length == 0 && SelectedAreaGroupRow != null
                && ((RowGroupTag)SelectedAreaGroupRow.Tag).GroupID != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// グループ変更ボタンを有効化するか判定
        /// </summary>
        private bool IsEnabledGroupChangeControl()
        {
            // Distinct selected rows are collected; isGroup becomes true as soon as any of them is
            // an area row, despite its name.
            List<DataGridViewRow> list = new List<DataGridViewRow>();
            bool isGroup = false;
            foreach (DataGridViewCell cell in areaDataGridView.SelectedCells)
            {
                if (!list.Contains(cell.OwningRow))
                {
                    list.Add(cell.OwningRow);
                    isGroup = IsGroupRow(cell.RowIndex) ? isGroup : true;
                }
            }
            if (list.Count == 0) return false;
            // Disabled when nothing is selected, or when only group rows are selected and there
            // are more than one. Any area row in the selection, or exactly one group row, enables
            // it.
            if (!isGroup && list.Count != 1) return false;
            return true;
        }

        /// <summary>
        /// 基準階変更ボタンを有効化するか判定
        /// </summary>
        /// <param name="selectedBaseFloorName">基準階名</param>
        private bool IsEnabledBaseFloorChangeControl(ref string selectedBaseFloorName)
        {
            // Only areas with a manually set base floor name take part; missing areas and
            // automatic names are skipped.
            selectedBaseFloorName = string.Empty;
            bool retVal = false;

            foreach (uint id in this.SelectedSmokeExhaustAreaIDs)
            {
                SmokeExhaustArea area = document.SmokeExhaustAreas[id];
                if (area == null) continue;
                if (area.IsAutoBaseFloorName) continue;

                // The first manual name becomes the reference, and each later area must match it.
                // For areas named "2F" and "2F" the result is true with "2F". For "2F" then "3F"
                // the name is cleared and the loop stops, while retVal keeps the true set by the
                // first area.
                if (string.IsNullOrEmpty(selectedBaseFloorName))
                {
                    selectedBaseFloorName = area.BaseFloorName;
                }
                else if (selectedBaseFloorName != area.BaseFloorName)
                {
                    //異なる基準階名が存在する場合は、対象外
                    selectedBaseFloorName = string.Empty;
                    break;
                }
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// 基準階変更ボタンを有効化するか判定
        /// </summary>
        private bool IsEnabledBaseFloorChangeControl()
        {
            {
                // Discards the floor name and keeps only the enable decision.
                string dummy = null;
                return this.IsEnabledBaseFloorChangeControl(ref dummy);
            }

        }

        /// <summary>
        /// エリア削除ボタンを有効化するか判定
        /// </summary>
        private bool IsEnabledAreaRemoveControl()
        {
            // True as soon as any selected cell belongs to an area row; a selection of only group
            // rows gives false.
            var rows = new List<DataGridViewRow>();
            bool isGroup = false;
            foreach (DataGridViewCell cell in areaDataGridView.SelectedCells)
            {
                if (!rows.Contains(cell.OwningRow))
                {
                    rows.Add(cell.OwningRow);
                    isGroup = IsGroupRow(cell.RowIndex) ? isGroup : true;
                }
            }
            return isGroup;
        }

        /// <summary>
        /// シミュレーション適用ボタンを有効化するか判定
        /// </summary>
        /// <param name="retIsGroupSelect">グループ選択状態</param>
        /// <param name="retSmokeExhaustAreaGroupId">グルーブID</param>
        /// <param name="retSelectedAreaIds">選択しているエリアのリスト</param>
        private bool IsEnabledSimulationAddControl(ref bool retIsGroupSelect, ref UInt32 retSmokeExhaustAreaGroupId, ref List<UInt32> retSelectedAreaIds)
        {
            // A HashSet gives one entry per row even when several of its cells are selected.
            var rows = new HashSet<DataGridViewRow>();
            foreach (DataGridViewCell cell in areaDataGridView.SelectedCells)
            {
                if (!rows.Contains(cell.OwningRow))
                {
                    rows.Add(cell.OwningRow);
                }
            }
            if (rows.Count == 0)
            {
                return false;
            }
            uint smokeExhaustAreaGroupId = 0;
            var index = new List<Tuple<int, uint>>();
            bool isGroupSelect = false;
            foreach (DataGridViewRow row in rows)
            {
                if (IsGroupRow(row.Index))
                {
                    // A group row is rejected once a non-zero group ID has already been taken from
                    // another group row or an area row. An area with group ID 0 leaves the ID at 0
                    // and does not block.
                    if (smokeExhaustAreaGroupId != 0)//排煙エリア選択済
                    {
                        return false;
                    }
                    smokeExhaustAreaGroupId = ((RowGroupTag)row.Tag).GroupID;
                    isGroupSelect = true;
                    continue;
                }
                SmokeExhaustArea area = (SmokeExhaustArea)row.Tag;
                if (smokeExhaustAreaGroupId == 0)
                {
                    // The first non-zero area group ID becomes the reference, and areas in any
                    // other non-zero group make the check fail.
                    smokeExhaustAreaGroupId = area.GroupID;
                }
                else
                {
                    if (smokeExhaustAreaGroupId != area.GroupID)
                    {
                        return false;
                    }
                }
                index.Add(new Tuple<int, uint>(row.Index, area.ID));
            }
            // HashSet order is unspecified, so the (row index, ID) pairs are sorted by row index
            // so that IDs come out in grid order. For example, rows 5 and 2 holding IDs 40 and 41
            // give [41, 40].
            index.Sort();
            // Valid only for exactly one group row with no area rows, or for area rows alone; a
            // mix of both, or group rows with none, is rejected.
            if (isGroupSelect && index.Count != 0 || !isGroupSelect && index.Count == 0)
            {
                return false;
            }

            // Output parameters are written only on success; on any false return they keep the
            // caller's values.
            retIsGroupSelect = isGroupSelect;
            retSmokeExhaustAreaGroupId = smokeExhaustAreaGroupId;
            retSelectedAreaIds = new List<UInt32>();
            foreach (Tuple<int, uint> tag in index)
            {
                retSelectedAreaIds.Add(tag.Item2);
            }
            return true;
        }
    }
}
