/*
 * Shows a utilization factor table as a grid with 12 room-index rows and 17 reflectance columns,
 * after a leading read-only label column. The constructor builds the 17 columns from the
 * reflectance ratio array. The UtilFactor setter fills the rows from a UtilizationFactor, and the
 * getter parses the cells back into a new one. SelectUtil highlights the cell for a room index and
 * reflectance triple, and SetRefMode turns the dialog into a read-only viewer.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public class LightDistributionDataUtilDialog : Form
    {
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private Button buttonOK;
        private Button buttonCancel;
        private DataGridViewTextBoxColumn ColumnUtil;
        private System.ComponentModel.Container components = null;

        public LightDistributionDataUtilDialog()
        {
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            DataGridViewTextBoxColumn column;
            // Row i of refs supplies the three values stacked in header i, so the array needs at
            // least 17 rows.
            double[,] refs = ValleLia.Tools.UtilizationFactor.GetreflectanceRatioArray();
            // These columns follow ColumnUtil, so reflectance column i sits at grid index i + 1.
            // UtilFactor and SelectUtil both rely on this offset.
            for (int i = 0; i < 17; i++)
            {
                column = new DataGridViewTextBoxColumn();
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                if (i == 0)
                {
                    // The first column is wider because its header also carries a label for each
                    // stacked value.
                    column.FillWeight = 12;
                    column.HeaderText = String.Format("天井 {0}\n壁 {1}\n床 {2}", refs[i, 0], refs[i, 1], refs[i, 2]);
                }
                else
                {
                    column.FillWeight = 8;
                    column.HeaderText = String.Format("{0}\n{1}\n{2}", refs[i, 0], refs[i, 1], refs[i, 2]);
                }
                column.Name = "Column" + i;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                this.dataGridView.Columns.Add(column);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LightDistributionDataUtilDialog));
            DataGridViewCellStyle headerCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.ColumnUtil = new DataGridViewTextBoxColumn();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)this.dataGridView).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            headerCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerCellStyle.BackColor = System.Drawing.SystemColors.Control;
            headerCellStyle.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            headerCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerCellStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = headerCellStyle;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.ColumnUtil});
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            defaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
            defaultCellStyle.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            defaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = defaultCellStyle;
            this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = null;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            // 
            // ColumnUtil
            // 
            resources.ApplyResources(this.ColumnUtil, "ColumnUtil");
            this.ColumnUtil.Name = "ColumnUtil";
            this.ColumnUtil.ReadOnly = true;
            this.ColumnUtil.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // LightDistributionDataUtilDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.dataGridView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LightDistributionDataUtilDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)this.dataGridView).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Grid row j, column i + 1 holds table entry [j, i].
        /// </summary>
        public UtilizationFactor UtilFactor
        {
            get
            {
                UtilizationFactor ret = new UtilizationFactor();
                // With no rows the getter returns a new UtilizationFactor without touching it.
                if (this.dataGridView.RowCount > 0)
                {
                    int j = 0;
                    while (j < 12)
                    {
                        DataGridViewRow row = this.dataGridView.Rows[j];
                        int i = 0;
                        // A row with only its label cell is skipped. Otherwise at most Cells.Count
                        // - 1 entries are read, and any entries not read keep the new object's
                        // values.
                        if ((row.Cells.Count - 1) > 0)
                        {
                            while (i < 17)
                            {
                                // An empty cell becomes NaN, just as the setter writes NaN as an
                                // empty cell.
                                if (row.Cells[i + 1].Value == null)
                                {
                                    ret[j, i] = Double.NaN;
                                }
                                else
                                {
                                    // Values come back from the two-decimal text the setter wrote,
                                    // so a stored 0.456 reads back as 0.46.
                                    ret[j, i] = Math.StringConvert.ToDouble(row.Cells[i + 1].Value.ToString());
                                }

                                i++;
                                if (i >= (row.Cells.Count - 1))
                                {
                                    break;
                                }
                            }
                        }
                        j++;
                        if (j >= this.dataGridView.RowCount)
                        {
                            break;
                        }
                    }
                }
                return ret;
            }
            set
            {
                // Rebuilds all 12 rows from scratch, so the room index array must supply at least
                // 12 values.
                this.dataGridView.Rows.Clear();
                double[] indexArr = ValleLia.Tools.UtilizationFactor.GetRoomIndexArray();
                for (int j = 0; j < 12; j++)
                {
                    // The label cell shows the room index to two decimals, so 0.6 appears as 0.60.
                    object[] vals = new object[] { String.Format("{0:0.00}", indexArr[j]) };
                    int index = dataGridView.Rows.Add(vals);
                    DataGridViewRow row = dataGridView.Rows[index];
                    int i = 0;
                    int col;
                    while (i < 17)
                    {
                        if (Double.IsNaN(value[j, i]))
                        {
                            col = i + 1;
                            row.Cells[col].Value = null;
                        }
                        else
                        {
                            col = i + 1;
                            row.Cells[col].Value = String.Format("{0:0.00}", value[j, i]);
                        }
                        i = col;
                    }
                }
            }
        }

        public Boolean ProtectData
        {
            set
            {
                this.dataGridView.ReadOnly = value;
            }
        }

        /// <summary>
        /// Selects nothing when either lookup falls outside the grid, for example a negative result
        /// or an empty grid.
        /// </summary>
        public void SelectUtil(double roomIndex, double refCeiling, double refWall, double refFloor)
        {
            int col;
            int ri = UtilizationFactor.GetNearRoomIndexNo(roomIndex);
            col = UtilizationFactor.GetReflectanceRatioNo(refCeiling, refWall, refFloor);
            if ((col >= 0) && (col < (dataGridView.ColumnCount - 1)))
            {
                if ((ri >= 0) && (ri < this.dataGridView.RowCount))
                {
                    dataGridView[col + 1, ri].Selected = true;
                }
            }
        }

        /// <summary>
        /// Cells become read-only, OK is hidden and Cancel is relabelled, so the dialog can only be
        /// closed with a Cancel result.
        /// </summary>
        public void SetRefMode()
        {
            ProtectData = true;
            buttonOK.Visible = false;
            buttonCancel.Text = "閉じる";
        }
    }
}
