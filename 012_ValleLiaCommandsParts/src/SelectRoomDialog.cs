/*
 * Lets the user tick rooms from a set of zones, with one row for each distinct pair of floor name
 * and zone name. The constructor stores the zones and settings, then SetDataGridView groups the
 * zones into rows whose Tag keeps the group. Sorting orders floors by FloorHeightSetting and rooms
 * by ZoneCategory, and falls back to text comparison when either is null. Ticks change through the
 * check column, which also updates the other selected rows, or through the All and Clear buttons.
 * Callers read the result with GetSelectedRooms or GetSelectedRoomsNoDuplication.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Entities.General;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public class SelectRoomDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private Button buttonAll;
        private Button buttonClear;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private DataGridViewCheckBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private System.ComponentModel.Container components = null;

        public HashSet<Zone> rooms;
        /// <summary>
        /// The category and floor settings are read on every sort comparison and may be null.
        /// </summary>
        public ZoneCategory roomCategory;
        public FloorHeightSetting floorHeightSetting;
        public bool hideDuplicationRoom;

        public SelectRoomDialog(HashSet<Zone> rooms, ZoneCategory roomCategory, FloorHeightSetting floorHeightSetting, bool hideDuplicationRoom)
        {
            InitializeComponent();

            this.rooms = rooms;
            this.roomCategory = roomCategory;
            this.floorHeightSetting = floorHeightSetting;
            this.hideDuplicationRoom = hideDuplicationRoom;

            // Must run after the fields are set, because grouping reads rooms and the first sort
            // reads the category and floor settings.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectRoomDialog));
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.buttonAll = new Button();
            this.buttonClear = new Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new DataGridViewCheckBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)this.dataGridView).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // buttonAll
            // 
            resources.ApplyResources(this.buttonAll, "buttonAll");
            this.buttonAll.Name = "buttonAll";
            this.buttonAll.UseVisualStyleBackColor = true;
            this.buttonAll.Click += new EventHandler(this.buttonAll_Click);
            // 
            // buttonClear
            // 
            resources.ApplyResources(this.buttonClear, "buttonClear");
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new EventHandler(this.buttonClear_Click);
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.Column1,
                this.Column2,
                this.Column3});
            this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] { 0 };
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.NotSelectColumnCellClick += new DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
            this.dataGridView.SortCompare += new DataGridViewSortCompareEventHandler(this.dataGridView_SortCompare);
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.FillWeight = 30F;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.FillWeight = 70F;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // SelectRoomDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.buttonAll);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectRoomDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.SelectRoomDialog_Load);
            ((System.ComponentModel.ISupportInitialize)this.dataGridView).EndInit();
            this.ResumeLayout(false);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            Boolean ret;
            ret = DialogResult == DialogResult.Cancel;
        }

        /// <summary>
        /// Each checked row adds every zone in its group, so two zones with the same floor and name
        /// both appear. The bool cast relies on each check cell holding a bool, and rows start with
        /// false.
        /// </summary>
        public List<Zone> GetSelectedRooms()
        {
            List<Zone> ret = new List<Zone>();
            for (int j = 0; j < dataGridView.RowCount; j++)
            {
                DataGridViewRow item = dataGridView.Rows[j];
                if ((bool)item.Cells[0].Value)
                {
                    ret.AddRange((List<Zone>)item.Tag);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns one zone per checked row, the first in its group. For zones A and B both on
        /// floor 1F named Office, only the one the set enumerated first is returned.
        /// </summary>
        public List<Zone> GetSelectedRoomsNoDuplication()
        {
            List<Zone> ret = new List<Zone>();
            for (int j = 0; j < dataGridView.RowCount; j++)
            {
                DataGridViewRow item = dataGridView.Rows[j];
                if ((bool)item.Cells[0].Value)
                {
                    List<Zone> zs = (List<Zone>)item.Tag;
                    ret.Add(zs[0]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets the check cell of every row, for the All and Clear buttons.
        /// </summary>
        public void SetAllCheck(bool @checked)
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                row.Cells[0].Value = @checked;
            }
        }

        private void SetDataGridView()
        {
            dataGridView.Rows.Clear();
            // A null or empty set leaves the grid empty.
            if (rooms != null && (rooms.Count != 0))
            {
                Dictionary<String, List<Zone>> dic = new Dictionary<String, List<Zone>>();

                foreach (Zone z in rooms)
                {
                    // Zones with equal floor and zone names share a key and so a single row. The
                    // separator keeps floor "A" with room "BC" apart from floor "AB" with room
                    // "C".
                    String key = z.BaseFloorName + "&&" + z.ZoneName;
                    if (!dic.ContainsKey(key))
                    {
                        dic[key] = new List<Zone>();
                    }
                    dic[key].Add(z);
                }

                foreach (var zs in dic.Values)
                {
                    // The row shows the first zone's names, which are the same for every zone in
                    // the group.
                    Zone z = zs[0];
                    object[] vals = new object[] { false, z.BaseFloorName, z.ZoneName };
                    int index = dataGridView.Rows.Add(vals);
                    // The Tag holds the whole group, so the getters can return all of its zones or
                    // just one.
                    dataGridView.Rows[index].Tag = zs;
                }

                // This sort goes through dataGridView_SortCompare, which orders by floor and then
                // by room category.
                dataGridView.Sort(Column2, System.ComponentModel.ListSortDirection.Ascending);
            }
        }

        private void SelectRoomDialog_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Custom comparison applies only to the floor column (index 1) and the room column (index
        /// 2). Other columns keep the default comparison because Handled stays false. Null cells
        /// compare as empty strings.
        /// </summary>
        private void dataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            string empty = "";
            string value1 = empty;
            string value2 = empty;
            if (e.CellValue1 != null)
            {
                value1 = e.CellValue1.ToString();
            }
            if (e.CellValue2 != null)
            {
                value2 = e.CellValue2.ToString();
            }
            if (e.Column.Index == 1)
            {
                e.Handled = true;
                FloorHeightSetting settings = this.floorHeightSetting;
                if (settings == null)
                {
                    e.SortResult = String.Compare(value1, value2);
                    return;
                }
                // Floors are ordered by their position in the floor settings, not by their text.
                int floorOrder1 = settings.GetOrderIndex(value1);
                int floorOrder2 = this.floorHeightSetting.GetOrderIndex(value2);
                // Rows on the same floor are ordered by where their room names, read from column
                // 2, fall in the category.
                if (floorOrder1 == floorOrder2)
                {
                    string roomName1;
                    string roomName2;
                    if (this.dataGridView[2, e.RowIndex1].Value != null)
                    {
                        roomName1 = this.dataGridView[2, e.RowIndex1].Value.ToString();
                    }
                    else
                    {
                        roomName1 = "";
                    }
                    if (this.dataGridView[2, e.RowIndex2].Value != null)
                    {
                        roomName2 = this.dataGridView[2, e.RowIndex2].Value.ToString();
                    }
                    else
                    {
                        roomName2 = "";
                    }
                    ZoneCategory category = this.roomCategory;
                    if (category == null)
                    {
                        e.SortResult = String.Compare(roomName1, roomName2);
                        return;
                    }
                    int categoryIndex1 = category.IndexOf(roomName1);
                    int categoryIndex2 = this.roomCategory.IndexOf(roomName2);
                    e.SortResult = categoryIndex1.CompareTo(categoryIndex2);
                }
                else
                {
                    e.SortResult = floorOrder1.CompareTo(floorOrder2);
                }
            }
            else if (e.Column.Index == 2)
            {
                e.Handled = true;
                ZoneCategory category = this.roomCategory;
                if (category == null)
                {
                    e.SortResult = String.Compare(value1, value2);
                    return;
                }
                // The room column sorts by category position first, then by floor order.
                int categoryIndex1 = category.IndexOf(value1);
                int categoryIndex2 = this.roomCategory.IndexOf(value2);
                if (categoryIndex1 == categoryIndex2)
                {
                    string floorName1;
                    if (this.dataGridView[1, e.RowIndex1].Value != null)
                    {
                        floorName1 = this.dataGridView[1, e.RowIndex1].Value.ToString();
                    }
                    else
                    {
                        floorName1 = "";
                    }
                    string floorName2;
                    if (this.dataGridView[1, e.RowIndex2].Value != null)
                    {
                        floorName2 = this.dataGridView[1, e.RowIndex2].Value.ToString();
                    }
                    else
                    {
                        floorName2 = "";
                    }
                    FloorHeightSetting settings = this.floorHeightSetting;
                    if (settings == null)
                    {
                        e.SortResult = String.Compare(floorName1, floorName2);
                        return;
                    }
                    int floorOrder1 = settings.GetOrderIndex(floorName1);
                    int floorOrder2 = this.floorHeightSetting.GetOrderIndex(floorName2);
                    e.SortResult = floorOrder1.CompareTo(floorOrder2);
                }
                else
                {
                    e.SortResult = categoryIndex1.CompareTo(categoryIndex2);
                }
            }
        }

        private void buttonAll_Click(object sender, EventArgs e)
        {
            SetAllCheck(true);
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            SetAllCheck(false);
        }

        /// <summary>
        /// Column 0 is listed in NotSelectColumns, so a click there raises this event instead of
        /// selecting the row, and the handler toggles the tick itself.
        /// </summary>
        private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                // Commits any pending cell edit so that the value read next is current.
                dataGridView.EndEdit();
                bool flag = !((bool)dataGridView[0, e.RowIndex].Value);
                dataGridView[0, e.RowIndex].Value = flag;
                // If the clicked row is part of the selection, every selected row takes the same
                // new value. Ticking one of three selected rows ticks all three.
                if (dataGridView.SelectedRows != null
                    && dataGridView.SelectedRows.Count != 0
                    && dataGridView.Rows[e.RowIndex].Selected)
                {
                    foreach (DataGridViewRow row in dataGridView.SelectedRows)
                    {
                        row.Cells[0].Value = flag;
                    }
                }
            }
        }
    }
}
