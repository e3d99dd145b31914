/*
 * Shows a resizable list of room zones, one row per ZoneData with its name and a color swatch. The
 * user can reorder rows with the up and down buttons or by drag and drop, and can recolor a row
 * through a palette drop-down. The constructor clones the given setting and fills the grid from
 * its room category, keeping each ZoneData in its row's Tag. Color edits change those ZoneData
 * objects in place. GetZoneSetting then rebuilds the category from the rows in their current
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Web;
using ValleLia.Shading;
using ValleLia.Commands;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    public class RoomListDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private ValleLia.Forms.Controls.FlatButton downButton;
        private ValleLia.Forms.Controls.FlatButton upButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.ComponentModel.IContainer components;

        private ZoneSetting zoneSetting;

        public RoomListDialog(ZoneSetting zoneSetting)
        {
            InitializeComponent();

            // InitializeComponent leaves the form borderless; making it Sizable and fixing
            // MinimumSize at the designed size lets the user enlarge the dialog but not shrink it
            // below its layout.
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimumSize = this.Size;

            DpiHelper.SetupDefaultFont(this);

            // The dialog works on its own clone, so reordering and recoloring touch only this copy
            // until the caller reads GetZoneSetting.
            this.zoneSetting = zoneSetting.Clone();
            SetDataGridView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomListDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] {
        1};
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoomListDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        public System.String SelectedRoomName
        {
            get
            {
                // MultiSelect is off, so at most one row is selected; with none, no name is
                // returned.
                if (this.dataGridView.SelectedRows.Count == 0)
                {
                    return null;
                }
                var zoneData = this.GetDataGridViewZoneData(dataGridView.SelectedRows[0].Index);
                if (zoneData == null)
                {
                    return null;
                }
                return zoneData.Name;
            }
        }

        /// <summary>
        /// An existing room category is emptied and a missing one is created, then each row's
        /// ZoneData is added in display order, so button and drag moves decide the saved order; a
        /// further clone is returned instead of the working copy.
        /// </summary>
        public ZoneSetting GetZoneSetting()
        {
            var category = zoneSetting.GetRoomCategory();
            if (category == null)
            {
                category = zoneSetting.AddRoomCategory();
            }
            else
            {
                category.Clear();
            }

            for (int i = 0; i < dataGridView.RowCount; i++)
            {
                var zoneData = GetDataGridViewZoneData(i);
                category.Add(zoneData);
            }

            return zoneSetting.Clone();
        }

        private void SetDataGridView()
        {
            // Clearing first makes repeat calls rebuild instead of appending; with no room
            // category the grid stays empty.
            dataGridView.Rows.Clear();

            var category = zoneSetting.GetRoomCategory();
            if (category == null)
            {
                return;
            }

            foreach (ZoneData zoneData in category)
            {
                var strings = new object[2];
                strings[0] = zoneData.Name;
                // This text is not shown, because CellPainting takes over column 1 and draws a
                // swatch from the row's ZoneData color.
                strings[1] = zoneData.Color.ToString();

                int rowIndex = dataGridView.Rows.Add(strings);

                // The Tag holds the ZoneData itself, so it moves with its row and is what color
                // edits and GetZoneSetting read back.
                dataGridView.Rows[rowIndex].Tag = zoneData;
            }
            if (dataGridView.RowCount >= 1 && dataGridView.SelectedRows.Count == 0)
            {
                dataGridView.Rows[0].Selected = true;
            }
        }

        private ZoneData GetDataGridViewZoneData(int index)
        {
            if (index < 0 || dataGridView.RowCount < index)
            {
                return null;
            }
            return dataGridView.Rows[index].Tag as ZoneData;
        }

        /// <summary>
        /// Row whose color the open palette edits; each click in the color column first resets it
        /// to -1, so a callback without a valid row changes nothing.
        /// </summary>
        private int editingColorRowIndex;

        private void DropDownRGBColorPalette_Selected(uint color)
        {
            var zoneData = GetDataGridViewZoneData(editingColorRowIndex);
            if (zoneData != null)
            {
                // The palette's uint is reinterpreted as signed ARGB bits, so 0xFF0000FF becomes
                // opaque blue.
                var rgb = System.Drawing.Color.FromArgb((int)color);
                zoneData.Color = rgb;
                this.dataGridView[1, editingColorRowIndex].Value = zoneData.Color.ToString();
                // The visible color comes from CellPainting, so the cell must be invalidated to
                // repaint the swatch.
                dataGridView.InvalidateCell(1, editingColorRowIndex);
            }
        }

        /// <summary>
        /// Column 1 is in NotSelectColumns, so clicks there arrive here; the palette opens at the
        /// clicked cell's screen rectangle, preset to the row's color.
        /// </summary>
        private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            editingColorRowIndex = -1;

            if (e.ColumnIndex == 1 && e.RowIndex >= 0)
            {
                var zoneData = this.GetDataGridViewZoneData(e.RowIndex);
                if (zoneData == null)
                {
                    return;
                }

                editingColorRowIndex = e.RowIndex;

                var dropDown = new ValleLia.Forms.Controls.DropDownFormRGBColorPalette();

                dropDown.RecentKey = "General.Room.RecentColor";
                dropDown.SelectedColor = (uint)zoneData.Color.ToArgb();
                dropDown.EnabledZeroColor = false;
                var displayRectangle = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                var rect = this.dataGridView.RectangleToScreen(displayRectangle);
                dropDown.CalcBounds(rect);
                dropDown.Selected += DropDownRGBColorPalette_Selected;
                dropDown.Show(this);
            }
        }

        private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex != 1)
            {
                return;
            }

            var zoneData = GetDataGridViewZoneData(e.RowIndex);
            if (zoneData == null)
            {
                return;
            }

            var cellBounds = e.CellBounds;
            // Shrinking by one pixel leaves the right and bottom edges for the grid lines drawn
            // below.
            cellBounds.Width = cellBounds.Width - 1;
            cellBounds.Height = cellBounds.Height - 1;

            e.PaintBackground(cellBounds, e.State == DataGridViewElementStates.Selected);

            var paintRect = cellBounds;

            System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
            // The swatch is DpiHelper.ToDevice(16) wide and 80% of that high, truncated; a width
            // of 20 gives a height of 16.
            rect.Width = DpiHelper.ToDevice(16);
            rect.Height = (int)(rect.Width * 0.8);

            // Centers the swatch: a 20 by 16 swatch in a 100 by 22 area gets offsets of 40 and 3.
            int tmp = (paintRect.Width - rect.Width) / 2;
            rect.X = paintRect.X + tmp;
            tmp = (paintRect.Height - rect.Height) / 2;
            rect.Y = paintRect.Y + tmp;

            var backColor = zoneData.Color;
            ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, rect, backColor);
            ValleLia.Forms.ControlPaint.DrawRectangle(e.Graphics, rect, dataGridView.ForeColor);

            System.Drawing.Pen penGridColor = new System.Drawing.Pen(dataGridView.GridColor);

            e.Graphics.DrawLine(penGridColor, cellBounds.Left, cellBounds.Bottom, cellBounds.Right, cellBounds.Bottom);
            e.Graphics.DrawLine(penGridColor, cellBounds.Right, cellBounds.Top, cellBounds.Right, cellBounds.Bottom);
            if (penGridColor != null)
                ((IDisposable)(penGridColor)).Dispose();
            // Marking the event handled stops the default painting, which would draw the color
            // text over the swatch.
            e.Handled = true;
        }
    }
}
