/*
 * A dialog that lists smoke exhaust area groups with a check column, lets the user tick the ones
 * to export and hands back their IDs. SetDataGridView fills one unticked row per group and keeps
 * each group's ID in the row Tag; GetSelectedAreaGroupIDs reads the ticked rows' tags back after
 * the dialog closes. The grid is read-only and edited only from code, so ticks change only through
 * the check-column click handler and the select-all and clear-all buttons. Closing with OK is
 * refused until at least one row is ticked. The width of the area group column is stored in
 * Parameters and restored on the next construction.
 */
namespace ValleLia.Commands.Facility
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;
    using SystemColors = System.Drawing.SystemColors;

    public class SmokeExhaustAreaExportExcelDialog : Form
    {
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private FlatButton allDeleteFlatButton;
        private FlatButton allSelectFlatButton;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnChecked;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnAreGroupColumnAreGroup;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnMachine;
        private System.ComponentModel.Container components;
        /// <summary>
        /// False while the constructor restores the saved column width, so the ColumnWidthChanged
        /// event this triggers is not written straight back to Parameters.
        /// </summary>
        private bool isInitialized;

        public SmokeExhaustAreaExportExcelDialog()
        {
            this.InitializeComponent();
            this.isInitialized = false;
            this.ColumnAreGroupColumnAreGroup.Width = Parameters.GetDots("SmokeExhaustAreaExportExcelDialog.ColumnWidth." + this.ColumnAreGroupColumnAreGroup.Name, this.ColumnAreGroupColumnAreGroup.Width, false);
            this.isInitialized = true;
        }

        /// <summary>
        /// Sets column 0 of every row to false; an empty grid is left untouched.
        /// </summary>
        private void AllReleaseFlatButton_ButtonClick(object sender, EventArgs e)
        {
            int rowIndex = 0;
            if (rowIndex < this.dataGridView.RowCount)
            {
                do
                {
                    this.dataGridView.Rows[rowIndex].Cells[0].Value = false;
                    rowIndex++;
                }
                while (rowIndex < this.dataGridView.RowCount);
            }
        }

        private void AllSelectFlatButton_ButtonClick(object sender, EventArgs e)
        {
            int rowIndex = 0;
            if (rowIndex < this.dataGridView.RowCount)
            {
                do
                {
                    this.dataGridView.Rows[rowIndex].Cells[0].Value = true;
                    rowIndex++;
                }
                while (rowIndex < this.dataGridView.RowCount);
            }
        }

        private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            string[] textArray1;
            if (this.isInitialized && (e.Column.Name == this.ColumnAreGroupColumnAreGroup.Name))
            {
                textArray1 = new string[] { "SmokeExhaustAreaExportExcelDialog.ColumnWidth.", e.Column.Name };
                Parameters.SetDots(string.Concat(textArray1), e.Column.Width);
            }
        }

        /// <summary>
        /// Returns IDs in row order. Each check cell must hold a bool, as SetDataGridView and the
        /// handlers set it, and each Tag is unboxed as uint, so the rows must come from
        /// SetDataGridView.
        /// </summary>
        public List<uint> GetSelectedAreaGroupIDs()
        {
            List<uint> list = new List<uint>();
            int rowIndex = 0;
            if (rowIndex < this.dataGridView.RowCount)
            {
                do
                {
                    if ((bool) this.dataGridView.Rows[rowIndex].Cells[0].Value)
                    {
                        list.Add((uint) this.dataGridView.Rows[rowIndex].Tag);
                    }
                    rowIndex++;
                }
                while (rowIndex < this.dataGridView.RowCount);
            }
            return list;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmokeExhaustAreaExportExcelDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.ColumnChecked = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnAreGroupColumnAreGroup = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnMachine = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.allDeleteFlatButton = new FlatButton();
            this.allSelectFlatButton = new FlatButton();
            ((System.ComponentModel.ISupportInitialize) this.dataGridView).BeginInit();
            base.SuspendLayout();
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = SystemColors.Window;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { this.ColumnChecked, this.ColumnAreGroupColumnAreGroup, this.ColumnMachine });
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] { 0 };
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeightTemplate = 30;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.NotSelectColumnCellClick += new DataGridViewCellMouseEventHandler(this.SystemDataGridView_NotSelectColumnCellClick);
            this.dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(this.DataGridView_ColumnWidthChanged);
            resources.ApplyResources(this.ColumnChecked, "ColumnChecked");
            this.ColumnChecked.Name = "ColumnChecked";
            this.ColumnChecked.ReadOnly = true;
            this.ColumnChecked.Resizable = DataGridViewTriState.False;
            this.ColumnAreGroupColumnAreGroup.FillWeight = 131.4286f;
            resources.ApplyResources(this.ColumnAreGroupColumnAreGroup, "ColumnAreGroupColumnAreGroup");
            this.ColumnAreGroupColumnAreGroup.Name = "ColumnAreGroupColumnAreGroup";
            this.ColumnAreGroupColumnAreGroup.ReadOnly = true;
            this.ColumnAreGroupColumnAreGroup.Resizable = DataGridViewTriState.True;
            this.ColumnMachine.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnMachine.FillWeight = 68.57142f;
            resources.ApplyResources(this.ColumnMachine, "ColumnMachine");
            this.ColumnMachine.Name = "ColumnMachine";
            this.ColumnMachine.ReadOnly = true;
            this.ColumnMachine.Resizable = DataGridViewTriState.True;
            resources.ApplyResources(this.allDeleteFlatButton, "allDeleteFlatButton");
            this.allDeleteFlatButton.FlatStyle = false;
            this.allDeleteFlatButton.Name = "allDeleteFlatButton";
            this.allDeleteFlatButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.allDeleteFlatButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.allDeleteFlatButton.ButtonClick += new EventHandler(this.AllReleaseFlatButton_ButtonClick);
            resources.ApplyResources(this.allSelectFlatButton, "allSelectFlatButton");
            this.allSelectFlatButton.FlatStyle = false;
            this.allSelectFlatButton.Name = "allSelectFlatButton";
            this.allSelectFlatButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.allSelectFlatButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.allSelectFlatButton.ButtonClick += new EventHandler(this.AllSelectFlatButton_ButtonClick);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.allDeleteFlatButton);
            this.Controls.Add(this.allSelectFlatButton);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            this.Name = "SmokeExhaustAreaExportExcelDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.FormClosing += new FormClosingEventHandler(this.SmokeExhaustAreaExportExcelDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize) this.dataGridView).EndInit();
            base.ResumeLayout(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Replaces all rows. The object array follows the column order of check, area group and
        /// machine, and the check starts false.
        /// </summary>
        public void SetDataGridView(List<SmokeExhaustAreaGroup> groupList)
        {
            this.dataGridView.Rows.Clear();
            using (List<SmokeExhaustAreaGroup>.Enumerator enumerator = groupList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int index;
                    SmokeExhaustAreaGroup current = enumerator.Current;
                    object[] values = new object[] { false, current.Name, current.FanCode };
                    index = this.dataGridView.Rows.Add(values);
                    this.dataGridView.Rows[index].Tag = current.ID;
                }
            }
        }

        /// <summary>
        /// Only an OK close is checked: the first ticked row lets it proceed. If none is ticked,
        /// including when the grid is empty, an error is shown and the close is cancelled, so the
        /// dialog stays open.
        /// </summary>
        private void SmokeExhaustAreaExportExcelDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool checkedValue = true;
            if (base.DialogResult == DialogResult.OK)
            {
                int rowIndex = 0;
                if (rowIndex < this.dataGridView.RowCount)
                {
                    do
                    {
                        if (((bool) this.dataGridView.Rows[rowIndex].Cells[0].Value) == checkedValue)
                        {
                            return;
                        }
                        rowIndex++;
                    }
                    while (rowIndex < this.dataGridView.RowCount);
                }
                ValleLia.Application.MessageBox.ShowError("出力対象を選択してください。");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Toggles from the clicked cell's current value. When that row is one of two or more
        /// selected rows, all selected rows get the same new value in column 0. For example,
        /// clicking an unticked row among three selected rows ticks all three, whatever their
        /// previous state. Otherwise the selection moves to the clicked row alone. Header clicks
        /// (row -1) and buttons other than the left are ignored.
        /// </summary>
        private void SystemDataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataGridViewCell cell;
                bool newChecked;
                if ((e.RowIndex < this.dataGridView.Rows.Count) && (e.Button == MouseButtons.Left))
                {
                    cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    newChecked = !((bool) cell.Value);
                    if ((this.dataGridView.SelectedRows.Count >= 2) && this.dataGridView.SelectedRows.Contains(cell.OwningRow))
                    {
                        foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                        {
                            row.Cells[0].Value = newChecked;
                        }
                        return;
                    }
                    this.dataGridView.ClearSelection();
                    cell.Value = newChecked;
                    cell.OwningRow.Selected = true;
                }
            }
        }
    }
}
