/*
 * A borderless drop-down form that lists flow items in a grid and keeps row selection and the
 * column-0 check boxes in step. The constructor adds one row per flow item, with the check box
 * off, the item itself, and an enabled flag. That flag is false for flows that aren't electric
 * when electric-only mode is on. Selecting rows by click, button or SelectedFlowIndexs copies the
 * selection into the check boxes of enabled rows and raises SelectionChanged. The getter reads
 * back the checked, enabled rows. The caller places the form with CalcBounds, and showing and
 * closing add it to and remove it from the application's form manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ControlPaint = ValleLia.Forms.ControlPaint;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using DataGridViewColumn = System.Windows.Forms.DataGridViewColumn;
using DataGridViewSelectionMode = System.Windows.Forms.DataGridViewSelectionMode;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using AutomaticShaftRouteCreateSetting = ValleLia.Tools.AutomaticShaftRouteCreateSetting;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Commands.Facility
{
    public class AutomaticShaftRouteCreateFlowDropDown : Form
    {
        private DataGridView flowDataGridView;
        private FlatButton flowCheckAllButton;
        private FlatButton flowUncheckAllButton;
        private Panel panel1;
        private DataGridViewCheckBoxColumn flowCheckColumn;
        private DataGridViewCustomTextColumn flowNameColumn;
        private DataGridViewCheckBoxColumn enabledColumn;

        private System.ComponentModel.Container components;

        public event EventHandler SelectionChanged;

        /// <summary>
        /// While true, FlowDataGridView_SelectionChanged does nothing, so selection changes made in
        /// code don't touch the check boxes or raise SelectionChanged row by row.
        /// </summary>
        private bool isSkipEvent;

        private Document document;

        public AutomaticShaftRouteCreateFlowDropDown(Document document, AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting)
        {
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                FormBorderStyle = FormBorderStyle.Sizable;
                this.document = document;

                // The selection handler casts column 2 to bool, which would fail on a row whose
                // cells are not filled yet, so it stays off while rows are added.
                isSkipEvent = true;
                foreach (AutomaticShaftRouteCreateUtils.FlowItem flowItem in AutomaticShaftRouteCreateUtils.CreateFlowItems(document, automaticShaftRouteCreateSetting))
                {
                    int i = flowDataGridView.Rows.Add();
                    // Column 0 is the check box, column 1 holds the FlowItem and column 2 the
                    // enabled flag; every other method indexes cells by these numbers, so they
                    // must match the column order set in InitializeComponent.
                    flowDataGridView.Rows[i].Cells[0].Value = false;
                    flowDataGridView.Rows[i].Cells[1].Value = flowItem;

                    // Outside electric-only mode every row is enabled; inside it, only flows whose
                    // layer purpose is electric are.
                    if (IsElectricOnly && !IsElectricPurpose(flowItem))
                    {
                        flowDataGridView.Rows[i].Cells[2].Value = false;
                    }
                    else
                    {
                        flowDataGridView.Rows[i].Cells[2].Value = true;
                    }
                }

                isSkipEvent = false;
            }
            catch
            {
                // A form that fails during setup is disposed before the exception goes on, so no
                // half-built form is left behind.
                Dispose();
                throw;
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticShaftRouteCreateFlowDropDown));
            this.flowDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.flowCheckColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.flowNameColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
            this.enabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.flowCheckAllButton = new ValleLia.Forms.Controls.FlatButton();
            this.flowUncheckAllButton = new ValleLia.Forms.Controls.FlatButton();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.flowDataGridView)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowDataGridView
            // 
            this.flowDataGridView.AllowUserToAddRows = false;
            this.flowDataGridView.AllowUserToDeleteRows = false;
            this.flowDataGridView.AllowUserToResizeColumns = false;
            this.flowDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.flowDataGridView, "flowDataGridView");
            this.flowDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.flowDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.flowDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.flowDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.flowDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.flowDataGridView.ColumnHeadersVisible = false;
            this.flowDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.flowCheckColumn,
            this.flowNameColumn,
            this.enabledColumn});
            this.flowDataGridView.DisplayDisabled = false;
            this.flowDataGridView.Name = "flowDataGridView";
            this.flowDataGridView.NotSelectColumns = new int[] {
        0};
            this.flowDataGridView.ReadOnly = true;
            this.flowDataGridView.RowHeadersVisible = false;
            this.flowDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.flowDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.flowDataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.FlowDataGridView_NotSelectColumnCellClick);
            this.flowDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.FlowDataGridView_CellPainting);
            this.flowDataGridView.SelectionChanged += new System.EventHandler(this.FlowDataGridView_SelectionChanged);
            this.flowDataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FlowDataGridView_MouseDown);
            // 
            // flowCheckColumn
            // 
            this.flowCheckColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.flowCheckColumn, "flowCheckColumn");
            this.flowCheckColumn.Name = "flowCheckColumn";
            this.flowCheckColumn.ReadOnly = true;
            this.flowCheckColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.flowCheckColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // flowNameColumn
            // 
            this.flowNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.flowNameColumn.ButtonImageKey = null;
            this.flowNameColumn.ButtonText = null;
            this.flowNameColumn.ButtonWidth = 0;
            this.flowNameColumn.FormatString = null;
            resources.ApplyResources(this.flowNameColumn, "flowNameColumn");
            this.flowNameColumn.Name = "flowNameColumn";
            this.flowNameColumn.ReadOnly = true;
            this.flowNameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.flowNameColumn.ShowDropDownButton = false;
            this.flowNameColumn.ShowImageButton = false;
            this.flowNameColumn.ShowTextButton = false;
            // 
            // enabledColumn
            // 
            resources.ApplyResources(this.enabledColumn, "enabledColumn");
            this.enabledColumn.Name = "enabledColumn";
            this.enabledColumn.ReadOnly = true;
            this.enabledColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.enabledColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // flowCheckAllButton
            // 
            resources.ApplyResources(this.flowCheckAllButton, "flowCheckAllButton");
            this.flowCheckAllButton.FlatStyle = false;
            this.flowCheckAllButton.Name = "flowCheckAllButton";
            this.flowCheckAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flowCheckAllButton.ButtonClick += new System.EventHandler(this.FlowCheckAllButton_ButtonClick);
            // 
            // flowUncheckAllButton
            // 
            resources.ApplyResources(this.flowUncheckAllButton, "flowUncheckAllButton");
            this.flowUncheckAllButton.FlatStyle = false;
            this.flowUncheckAllButton.Name = "flowUncheckAllButton";
            this.flowUncheckAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flowUncheckAllButton.ButtonClick += new System.EventHandler(this.FlowUncheckAllButton_ButtonClick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.flowDataGridView);
            this.panel1.Controls.Add(this.flowCheckAllButton);
            this.panel1.Controls.Add(this.flowUncheckAllButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // AutomaticShaftRouteCreateFlowDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutomaticShaftRouteCreateFlowDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.flowDataGridView)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Both callers pass null EventArgs and the form itself as sender.
        /// </summary>
        protected void OnSelectionChanged(object sender, EventArgs e)
        {
            SelectionChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Setter and getter are not mirror images: the setter works on row selection, while the
        /// getter reads the column-0 check boxes.
        /// </summary>
        public List<int> SelectedFlowIndexs
        {
            set
            {
                // Out-of-range indexes and disabled rows are ignored; for example, with three
                // rows, the value {0, 5} selects only row 0, if it is enabled. A null value
                // selects every row, disabled ones included.
                isSkipEvent = true;
                if (value != null)
                {
                    flowDataGridView.ClearSelection();
                    foreach (int index in value)
                    {
                        if (index >= 0 && index < flowDataGridView.RowCount && (bool)flowDataGridView.Rows[index].Cells[2].Value)
                        {
                            flowDataGridView.Rows[index].Selected = true;
                        }
                    }
                }
                else
                {
                    flowDataGridView.SelectAll();
                }
                isSkipEvent = false;
                // Runs after the flag is cleared, so the check boxes follow the new selection and
                // SelectionChanged fires once for the whole change.
                FlowDataGridView_SelectionChanged(this, null);
            }
            get
            {
                List<int> flowIndex = new List<int>();
                foreach (DataGridViewRow row in flowDataGridView.Rows)
                {
                    // A disabled row is left out even if its column-0 value is true.
                    if (!(bool)row.Cells[2].Value)
                    {
                        continue;
                    }
                    if ((bool)row.Cells[0].Value)
                    {
                        flowIndex.Add(row.Index);
                    }
                }
                return flowIndex;
            }
        }

        /// <summary>
        /// True if either application flag is set; it is read only in the constructor, so rows keep
        /// their enabled state if the mode changes later.
        /// </summary>
        private static bool IsElectricOnly => ValleLia.Application.Info.ElectricOption || ValleLia.Application.ElectricMode;

        /// <summary>
        /// Enter and Escape both close the drop-down; the choice already made stays readable
        /// through SelectedFlowIndexs.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                Close();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ValleLia.Application.FormManager.AddDropDown(this);
            // Bounds is replaced by the result of BoundsInWorkingArea once the form is shown, so a
            // position set earlier by CalcBounds can still be moved here.
            Rectangle cellBounds = ControlPaint.BoundsInWorkingArea(Bounds);
            Bounds = cellBounds;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            ValleLia.Application.FormManager.Remove(this);
        }

        public void CalcBounds(Rectangle cellBounds, Size size)
        {
            Rectangle bounds = ControlPaint.GetDropDownBounds(cellBounds, size);
            Bounds = bounds;
        }

        /// <summary>
        /// Keeps the form's height and widens it to at least the cell width; for example, a
        /// 150-wide form under a 200-wide cell becomes 200 wide, while a 250-wide form stays 250.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds)
        {
            Size size = Size;
            if (size.Width < cellBounds.Width)
            {
                size.Width = cellBounds.Width;
            }

            Rectangle bounds = ControlPaint.GetDropDownBounds(cellBounds, size);
            Bounds = bounds;
        }

        /// <summary>
        /// Follows the flow's layer ID to a Layer, then the layer's PurposeID to a Purpose. A
        /// missing or wrongly typed entity at either step gives false, which disables the row in
        /// electric-only mode.
        /// </summary>
        private bool IsElectricPurpose(AutomaticShaftRouteCreateUtils.FlowItem flowItem)
        {
            uint layerId = flowItem.FlowAttribute.LayerID;

            DbEntity entity = document.Database.FindEntity(layerId);
            Layer layer = entity as Layer;
            if (layer != null)
            {
                entity = document.Database.FindEntity(layer.PurposeID);
                if (entity is Purpose purpose)
                {
                    return purpose.IsElectric();
                }
            }

            return false;
        }

        /// <summary>
        /// Only column 0 of disabled rows is drawn here: the cell is filled with the selection or
        /// normal back color and given an unchecked, disabled check box, whatever the cell holds.
        /// Enabled rows and other columns fall through to default painting.
        /// </summary>
        private void FlowDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                int enableColumnIndex = 2;
                int rowCount = flowDataGridView.RowCount;
                if (e.RowIndex < rowCount)
                {
                    if ((bool)flowDataGridView.Rows[e.RowIndex].Cells[enableColumnIndex].Value)
                    {
                        return;
                    }
                    else
                    {
                        e.Handled = true;
                        DataGridViewElementStates state = e.State;
                        bool selected = (state & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
                        Color backgroundColor;
                        if (selected)
                        {
                            backgroundColor = e.CellStyle.SelectionBackColor;
                        }
                        else
                        {
                            backgroundColor = e.CellStyle.BackColor;
                        }

                        Rectangle rect = e.CellBounds;
                        ControlPaint.FillRectangle(e.Graphics, rect, backgroundColor);

                        Rectangle cellBounds = e.CellBounds;
                        ControlPaint.DrawCheckBox(e.Graphics, cellBounds, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);

                    }
                }
            }
        }

        private void FlowDataGridView_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
        {
            e.Handled = true;

            bool enabled = (bool)flowDataGridView.Rows[e.RowIndex].Cells[2].Value;

            DataGridViewElementStates state = e.State;
            bool selected = (state & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;

            Color foreColor;
            Color backColor;
            if (selected)
            {
                if (enabled)
                {
                    foreColor = e.Style.SelectionForeColor;
                }
                else
                {
                    foreColor = Color.FromKnownColor(KnownColor.LightGray);
                }

                backColor = e.Style.SelectionBackColor;
            }
            else
            {
                if (enabled)
                {
                    foreColor = e.Style.ForeColor;
                }
                else
                {
                    foreColor = Color.FromKnownColor(KnownColor.DarkGray);
                }

                backColor = e.Style.BackColor;
            }

            string text = "";
            if (e.FormattedValue != null)
            {
                text = e.FormattedValue.ToString();
            }

            AutomaticShaftRouteCreateUtils.FlowItem flowItem = (AutomaticShaftRouteCreateUtils.FlowItem)e.Value;
            Rectangle bounds = e.Bounds;
            Document doc = document;
            Color color = AutomaticShaftRouteCreateUtils.GetRGBColor(document, doc.Database.Colors, flowItem.FlowAttribute);
            ControlPaint.DrawRGBColorItem(e.Graphics, (uint)color.ToArgb(), text, e.Style.Font, bounds, foreColor, backColor);
        }

        /// <summary>
        /// A left click in the check-box column of an enabled row flips its value and selects or
        /// deselects the row to match. Other buttons and disabled rows change nothing.
        /// </summary>
        private void FlowDataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataGridView dataGridView = flowDataGridView;
                if (e.RowIndex < dataGridView.Rows.Count)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        if ((bool)flowDataGridView.Rows[e.RowIndex].Cells[2].Value)
                        {
                            DataGridViewCell cell = flowDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                            bool value = !(bool)cell.Value;
                            cell.Value = value;
                            cell.OwningRow.Selected = value;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Copies each enabled row's selected state into its column-0 check box, then raises
        /// SelectionChanged; disabled rows keep their stored value.
        /// </summary>
        private void FlowDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (!isSkipEvent)
            {
                foreach (DataGridViewRow row in flowDataGridView.Rows)
                {
                    if ((bool)row.Cells[2].Value)
                    {
                        row.Cells[0].Value = row.Selected;
                    }
                }
                OnSelectionChanged(this, null);
            }
        }

        /// <summary>
        /// Only left or right presses are handled; a press on empty grid area clears the selection,
        /// which through the selection handler unchecks every enabled row.
        /// </summary>
        private void FlowDataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == 0 && (e.Button & MouseButtons.Right) == 0)
            {
                return;
            }
            else
            {
                DataGridView.HitTestInfo info = flowDataGridView.HitTest(e.X, e.Y);
                if (info is null)
                {
                    return;
                }
                else
                {
                    if (info.Type == DataGridViewHitTestType.None)
                    {
                        flowDataGridView.ClearSelection();
                    }
                }
            }
        }

        /// <summary>
        /// Checking works through selection: every enabled row is selected and the selection
        /// handler sets its check box, while disabled rows stay unselected.
        /// </summary>
        private void FlowCheckAllButton_ButtonClick(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in flowDataGridView.Rows)
            {
                if ((bool)row.Cells[2].Value)
                {
                    row.Selected = true;
                }
            }
        }

        /// <summary>
        /// Clearing the selection makes the selection handler uncheck every enabled row.
        /// </summary>
        private void FlowUncheckAllButton_ButtonClick(object sender, EventArgs e)
        {
            flowDataGridView.ClearSelection();
        }
    }
}
