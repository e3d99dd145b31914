using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// A data grid whose rows are grouped under group bar rows: RowAdd puts a row at the end of its
    /// group, adding the group's bar first (groups in GroupKeyOrder, others after them in the
    /// order they come), and the bar shows the group's name (GroupNamesOfKey, else the key). Each
    /// row carries a data object (this[row]); bars carry none.
    /// </summary>
    public class GroupingDataGridView : ValleLia.Forms.Controls.DataGridView
    {
        /// <summary>Marks a group bar row and names its group.</summary>
        private sealed class GroupBar
        {
            public readonly string Key;

            public GroupBar(string key)
            {
                this.Key = key;
            }
        }

        private readonly Dictionary<DataGridViewRow, object> rowObjects = new Dictionary<DataGridViewRow, object>();

        /// <summary>Order of the group keys; null or a key not in it: after the listed groups.</summary>
        public List<string> GroupKeyOrder { get; set; }

        /// <summary>Names shown on the group bars by key; null or a key not in it: the key itself.</summary>
        public Dictionary<string, string> GroupNamesOfKey { get; set; }

        public bool IsGroupBar(int rowIndex)
        {
            return 0 <= rowIndex && rowIndex < this.Rows.Count && this.Rows[rowIndex].Tag is GroupBar;
        }

        /// <summary>The data object of a row (null for a group bar).</summary>
        public object this[int rowIndex]
        {
            get
            {
                object value;
                return this.rowObjects.TryGetValue(this.Rows[rowIndex], out value) ? value : null;
            }
            set { this.rowObjects[this.Rows[rowIndex]] = value; }
        }

        /// <summary>Adds a row at the end of the group and returns its index.</summary>
        public int RowAdd(string groupKey)
        {
            if (groupKey == null)
                groupKey = "";
            int barIndex = this.FindGroupBar(groupKey);
            if (barIndex < 0)
            {
                barIndex = this.GetNewGroupIndex(groupKey);
                this.Rows.Insert(barIndex, 1);
                DataGridViewRow bar = this.Rows[barIndex];
                bar.Tag = new GroupBar(groupKey);
                bar.ReadOnly = true;
                bar.DefaultCellStyle.BackColor = SystemColors.ControlDark;
                bar.DefaultCellStyle.ForeColor = SystemColors.ControlLightLight;
                bar.DefaultCellStyle.SelectionBackColor = SystemColors.ControlDark;
                bar.DefaultCellStyle.SelectionForeColor = SystemColors.ControlLightLight;
            }
            int index = barIndex + 1;
            while (index < this.Rows.Count && !this.IsGroupBar(index))
            {
                index++;
            }
            this.Rows.Insert(index, 1);
            return index;
        }

        private int FindGroupBar(string groupKey)
        {
            for (int i = 0; i < this.Rows.Count; i++)
            {
                GroupBar bar = this.Rows[i].Tag as GroupBar;
                if (bar != null && bar.Key == groupKey)
                    return i;
            }
            return -1;
        }

        private int GetOrder(string groupKey)
        {
            int order = this.GroupKeyOrder == null ? -1 : this.GroupKeyOrder.IndexOf(groupKey);
            return order < 0 ? int.MaxValue : order;
        }

        /// <summary>Where a new group's bar goes: before the first group that comes later in the order.</summary>
        private int GetNewGroupIndex(string groupKey)
        {
            int order = this.GetOrder(groupKey);
            for (int i = 0; i < this.Rows.Count; i++)
            {
                GroupBar bar = this.Rows[i].Tag as GroupBar;
                if (bar != null && order < this.GetOrder(bar.Key))
                    return i;
            }
            return this.Rows.Count;
        }

        private string GetGroupName(string groupKey)
        {
            string name;
            if (this.GroupNamesOfKey != null && this.GroupNamesOfKey.TryGetValue(groupKey, out name))
                return name;
            return groupKey;
        }

        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            List<DataGridViewRow> gone = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in this.rowObjects.Keys)
            {
                if (row.Index < 0)
                    gone.Add(row);
            }
            foreach (DataGridViewRow row in gone)
            {
                this.rowObjects.Remove(row);
            }
            base.OnRowsRemoved(e);
        }

        /// <summary>A group bar is painted as one band across the row with the group's name.</summary>
        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            base.OnRowPostPaint(e);
            GroupBar bar = e.RowIndex >= 0 ? this.Rows[e.RowIndex].Tag as GroupBar : null;
            if (bar == null)
                return;
            Rectangle bounds = e.RowBounds;
            using (Brush back = new SolidBrush(SystemColors.ControlDark))
            {
                e.Graphics.FillRectangle(back, bounds);
            }
            TextRenderer.DrawText(e.Graphics, this.GetGroupName(bar.Key), this.Font, bounds, SystemColors.ControlLightLight,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
