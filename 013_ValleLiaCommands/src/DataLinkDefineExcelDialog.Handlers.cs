using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using static ValleLia.Application;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    using Math = System.Math;

    public partial class DataLinkDefineExcelDialog
    {
        private void ChangeModeBySelectFrame(IRange range)
        {
            this.ChangeModeBySelectFrame(range, true);
        }

        private void UpdateButtonState(IRange range)
        {
            this.UpdateButtonState(range, true);
        }

        private List<DataLinkValueMapping> ShowMarkerConditionMappingSettingDialog(List<DataLinkValueMapping> valueMappingList)
        {
            return this.ShowMarkerConditionMappingSettingDialog(valueMappingList, null, null);
        }

        private void FlatButtonSearch_ButtonClick(object sender, EventArgs e)
        {
            this.SearchEntitiesToDataGridViewResult();
        }

        /// <summary>The icons of the result grid's cell column are laid out on the cells, so they are drawn again.</summary>
        private void SplitContainer_Panel1_SizeChanged(object sender, EventArgs e)
        {
            this.dataGridViewResult.Invalidate();
        }

        /// <summary>
        /// Draws the picking icon on the cell column of the current row while the mode allows
        /// placing properties on the sheet, and keeps where it stands for the click test
        /// (ClickedPropertyListIcon): the dropper starts picking, the cancel mark removes the cells.
        /// </summary>
        private void DataGridViewResult_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex != this.dataGridViewResult.CurrentCellAddress.Y
                || this.dataGridViewResult.Columns[e.ColumnIndex].Name != "ColumnCell")
                return;
            IconType iconType = IconType.Both;
            if (!this.IsShowIconDatagridViewResult(ref iconType))
            {
                this.dgvImageRect = Rectangle.Empty;
                return;
            }
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            int size = Math.Min(e.CellBounds.Height - 4, 16);
            Rectangle rect = new Rectangle(e.CellBounds.Right - size - 2, e.CellBounds.Top + (e.CellBounds.Height - size) / 2, size, size);
            this.dgvImageKey = iconType == IconType.Cancel ? "Cancel" : "Dropper";
            this.dgvImageRect = rect;
            using (Pen pen = new Pen(iconType == IconType.Cancel ? Color.Firebrick : Color.SteelBlue))
            {
                e.Graphics.DrawRectangle(pen, rect);
                if (iconType == IconType.Cancel)
                {
                    e.Graphics.DrawLine(pen, rect.Left + 3, rect.Top + 3, rect.Right - 3, rect.Bottom - 3);
                    e.Graphics.DrawLine(pen, rect.Left + 3, rect.Bottom - 3, rect.Right - 3, rect.Top + 3);
                }
                else
                {
                    e.Graphics.DrawLine(pen, rect.Left + 3, rect.Bottom - 3, rect.Right - 3, rect.Top + 3);
                }
            }
            e.Handled = true;
        }

        /// <summary>The entity whose values the result grid shows (displayPartsInfoIndex over the search results); null if none.</summary>
        private DbEntity GetDisplayedEntity()
        {
            if (this.searchResults == null || this.searchEntities == null || !this.searchResults.Contains(this.dataLinkTypeName))
                return null;
            int i = 0;
            UInt32CollectionDictionary results = this.searchResults.get_Item(this.dataLinkTypeName);
            foreach (uint externalID in results.Keys)
            {
                foreach (uint id in results[externalID])
                {
                    if (i++ != this.displayPartsInfoIndex)
                        continue;
                    DbEntities entities = this.searchEntities.Find(externalID);
                    return entities == null ? null : entities.Find(id);
                }
            }
            return null;
        }

        /// <summary>Fills the value column of the property select dialog with the values of the entity shown.</summary>
        private void PropertyExportPropertySelectDialog_RowsAdded(object sender, EventArgs e)
        {
            PropertyExportPropertySelectDialog dialog = sender as PropertyExportPropertySelectDialog;
            DbEntity entity = this.GetDisplayedEntity();
            if (dialog == null || entity == null || !dialog.DataGridViewProperty.Columns.Contains("dataLinkPropertyValueColumn"))
                return;
            foreach (DataGridViewRow row in dialog.DataGridViewProperty.Rows)
            {
                PropertyInfo info = row.Tag as PropertyInfo;
                if (info != null)
                    row.Cells["dataLinkPropertyValueColumn"].Value = this.GetPropertyValue(entity, info.ID);
            }
        }

        /// <summary>
        /// A cell picked for the property dialog that waits: its text goes back to that dialog,
        /// which opens again (the property setting dialog, or the select dialog with its resume data).
        /// </summary>
        private void SpuitablePanel_SpreadsheetGearViewMouseClick(object sender, MouseEventArgs e)
        {
            SpuitablePanel panel = sender as SpuitablePanel;
            if (panel == null || e.Button != MouseButtons.Left)
                return;
            IRange cell = this.spreadsheetGearView.GetCellRange(e.Location);
            if (cell == null)
                return;
            string text = this.spreadsheetGearView.GetCellValue(cell);
            panel.Detach();
            panel.Dispose();
            if (this.spuitingDialog != null)
            {
                this.ShowPropertySettingDialog(this.spuitingDialog.Type, text);
            }
            else if (this.propertySelectData != null)
            {
                this.propertySelectData.PropertyName = text;
                if (this.propertySelectData.AddMode)
                    this.ButtonItemAdd_ButtonClick(this, EventArgs.Empty);
                else
                    this.ButtonItemEdit_ButtonClick(this, EventArgs.Empty);
            }
        }

        /// <summary>The cells from the first picked cell to the cell under the point.</summary>
        private IRange GetPickedCellRange(Point point)
        {
            IRange start = this.spreadsheetGearView.GetCellRange(new Point((int)this.propIDToCellsInfo.StartPos.X, (int)this.propIDToCellsInfo.StartPos.Y));
            IRange end = this.spreadsheetGearView.GetCellRange(point);
            if (start == null || end == null)
                return null;
            int row = Math.Min(start.Row, end.Row);
            int column = Math.Min(start.Column, end.Column);
            int bottom = Math.Max(start.Row + start.RowCount, end.Row + end.RowCount);
            int right = Math.Max(start.Column + start.ColumnCount, end.Column + end.ColumnCount);
            return start.Worksheet.Cells[row, column, bottom - 1, right - 1];
        }

        /// <summary>While picking cells for the selected properties, the cells from the first click follow the mouse.</summary>
        private void SpuitablePanel_CellRangeSpreadsheetGearViewMouseMove(object sender, MouseEventArgs e)
        {
            if (this.propIDToCellsInfo == null || !this.propIDToCellsInfo.FirstClicked)
                return;
            IRange range = this.GetPickedCellRange(e.Location);
            if (range != null)
                this.spreadsheetGearView.SelectCell(range);
        }

        /// <summary>
        /// The first click picks the first cell, the second the last one; the selected properties
        /// are then put on the cells from one to the other, as the put-out button does.
        /// </summary>
        private void SpuitablePanel_CellRangeSpreadsheetGearViewMouseClick(object sender, MouseEventArgs e)
        {
            SpuitablePanel panel = sender as SpuitablePanel;
            if (panel == null || this.propIDToCellsInfo == null || e.Button != MouseButtons.Left)
                return;
            if (!this.propIDToCellsInfo.FirstClicked)
            {
                IRange first = this.spreadsheetGearView.GetCellRange(e.Location);
                if (first == null)
                    return;
                this.propIDToCellsInfo.FirstClicked = true;
                this.propIDToCellsInfo.StartPos = new ValleLia.Math.Point2D(e.X, e.Y);
                this.propIDToCellsInfo.Pane = this.spreadsheetGearView.GetPane(e.Location);
                this.spreadsheetGearView.SelectCell(first);
                this.SetOperationMessage();
                return;
            }
            IRange range = this.GetPickedCellRange(e.Location);
            if (range == null)
                return;
            this.spreadsheetGearView.SelectCell(range);
            panel.Detach();
            panel.Dispose();
            this.propIDToCellsInfo = null;
            this.ButtonFlushCellRange_Click(this, EventArgs.Empty);
            this.dataGridViewResult.Refresh();
        }

        private void SpuitablePanel_MenuCancelClicked(object sender, EventArgs e)
        {
            this.propIDToCellsInfo = null;
            this.SetOperationMessage();
        }

        /// <summary>Keeps the marker search settings the keyword drop-down was closed with.</summary>
        private void DataLinkDefineMarkerKeywordDialog_Closed(object sender, EventArgs e)
        {
            DataLinkDefineMarkerKeywordDialog dialog = sender as DataLinkDefineMarkerKeywordDialog;
            if (dialog != null)
                this.dataLinkSetting.RebroSearch.MarkerSearchingSettings.Copy(dialog.Settings);
        }

        /// <summary>Writes the picked values to the temporary parameters, which LoadPropertyValuesCache reads back.</summary>
        private void SavePropertyValuesCache()
        {
            if (this.cachePropValues == null)
                return;
            foreach (var pair in this.cachePropValues)
            {
                string key = string.Format("DataLinkSpuitCache|{0}|", pair.Key);
                int count = 0;
                foreach (string value in pair.Value)
                    TemporaryParameters.set_String(key + (count++).ToString(), value);
                TemporaryParameters.set_Int32(key + "Count", count);
            }
        }
    }
}
