using System;
using System.Windows.Forms;

namespace ValleLia.Commands
{
    public partial class DataLinkDefineExcelDialog
    {
        private partial class EntityProperties
        {
            /// <summary>The grid of the properties, one row a property with its item in the row's Tag.</summary>
            private readonly ValleLia.Forms.Controls.DataGridView dataGridView;
            /// <summary>The sheet view that holds the frames of the properties' cells.</summary>
            private readonly DataLinkSpreadsheetGearView spreadsheetGearView;

            public EntityProperties(ValleLia.Forms.Controls.DataGridView dgv, DataLinkSpreadsheetGearView sgv)
            {
                this.dataGridView = dgv;
                this.spreadsheetGearView = sgv;
            }

            public int Count { get { return this.dataGridView.Rows.Count; } }

            public int SelectedCount { get { return this.dataGridView.SelectedRows.Count; } }

            public void Clear()
            {
                this.dataGridView.Rows.Clear();
            }

            /// <summary>Adds a row for the property at the bottom of the grid.</summary>
            public void Add(PropertyIDItem item)
            {
                int index = this.dataGridView.Rows.Add();
                Set(this.dataGridView.Rows[index], item, true);
            }

            /// <summary>
            /// Shows the item in the row; with replace the row takes the item as its own, otherwise
            /// the row's item is only drawn again.
            /// </summary>
            public void Set(DataGridViewRow row, PropertyIDItem item, bool replace)
            {
                if (row == null || item == null)
                    return;
                if (replace)
                    row.Tag = item;
                row.Cells["ColumnCategory"].Value = item.Category;
                row.Cells["ColumnName"].Value = item.Name;
                this.dataGridView.InvalidateRow(row.Index);
            }

            /// <summary>
            /// Removes the row; with removeFrame the frame of the property's cell goes from the sheet
            /// view as well.
            /// </summary>
            public void Remove(int rowIndex, bool removeFrame)
            {
                if (rowIndex < 0 || rowIndex >= this.dataGridView.Rows.Count)
                    return;
                PropertyIDItem item = this.dataGridView.Rows[rowIndex].Tag as PropertyIDItem;
                this.dataGridView.Rows.RemoveAt(rowIndex);
                if (removeFrame && item != null && this.spreadsheetGearView != null)
                {
                    DataLinkFrameData frame = this.spreadsheetGearView.FrameList.GetAttrItemFrame(item.ID);
                    if (frame != null)
                    {
                        this.spreadsheetGearView.FrameList.Remove(frame);
                        this.spreadsheetGearView.Invalidate();
                    }
                }
            }
        }
    }
}
