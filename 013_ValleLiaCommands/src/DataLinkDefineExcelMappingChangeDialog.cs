/*
 * Edits one mapping between a row of spreadsheet cell values and a single target value.
 * RebroCandidateMode and AddMode control the layout, CandidateValues fills the drop-down, Mapping
 * builds a one-row grid with one column per value, and ExcelHeaderTextList labels those columns.
 * OnShown then shows either the combo box or the text box, aligns it to the same right edge, and
 * adds an empty row if columns exist without one. The Mapping getter later reads row 0 back,
 * together with the trimmed text of whichever box the mode selects.
 */
namespace ValleLia.Commands
{
    public class DataLinkDefineExcelMappingChangeDialog : System.Windows.Forms.Form, ValleLia.Forms.IMoveFocusByEnterKey
    {
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private ValleLia.Forms.Controls.ValueBox comboBoxRebro;
        private ValleLia.Forms.Controls.ValueBox textBoxRebro;
        private System.Windows.Forms.Label labelRebro;
        private System.Windows.Forms.Label labelExcel;
        private ValleLia.Forms.Controls.DataGridView dataGridViewExcel;
        /// <summary>
        /// Chooses the drop-down of candidate values instead of the free text box. OnShown, the
        /// Mapping getter and MoveFocusByEnterKey all read it, and box visibility is only set in
        /// OnShown, so it needs its final value before the form is shown.
        /// </summary>
        public bool RebroCandidateMode;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private bool addMode;
        private ValleLia.Tools.StringCollection candidateValues;
        private System.ComponentModel.Container components;
        public DataLinkDefineExcelMappingChangeDialog()
        {
            // Stays false if InitializeComponent or any later step throws, so the finally block
            // disposes the partly built form.
            bool constructed = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                // The designer leaves the border as None. Switching to Sizable and pinning
                // MinimumSize to the designed size lets the user enlarge the dialog but not shrink
                // it below its layout.
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                MinimumSize = base.Size;
                // Setting ColumnCount to 0 removes the designer column Column1, so the grid stays
                // empty until Mapping or ExcelHeaderTextList creates columns.
                dataGridViewExcel.ColumnCount = 0;
                dataGridViewExcel.RowCount = 0;
                textBoxRebro.Text = "";
                comboBoxRebro.Text = "";
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            var resources =
                new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineExcelMappingChangeDialog));
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            comboBoxRebro = new ValleLia.Forms.Controls.ValueBox();
            textBoxRebro = new ValleLia.Forms.Controls.ValueBox();
            labelRebro = new System.Windows.Forms.Label();
            labelExcel = new System.Windows.Forms.Label();
            dataGridViewExcel = new ValleLia.Forms.Controls.DataGridView();
            Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)dataGridViewExcel).BeginInit();
            SuspendLayout();
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(comboBoxRebro, "comboBoxRebro");
            comboBoxRebro.ItemHeight = 20;
            comboBoxRebro.Name = "comboBoxRebro";
            comboBoxRebro.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            resources.ApplyResources(textBoxRebro, "textBoxRebro");
            textBoxRebro.ItemHeight = 20;
            textBoxRebro.Name = "textBoxRebro";
            resources.ApplyResources(labelRebro, "labelRebro");
            labelRebro.Name = "labelRebro";
            resources.ApplyResources(labelExcel, "labelExcel");
            labelExcel.Name = "labelExcel";
            dataGridViewExcel.AllowUserToAddRows = false;
            dataGridViewExcel.AllowUserToDeleteRows = false;
            dataGridViewExcel.AllowUserToResizeRows = false;
            resources.ApplyResources(dataGridViewExcel, "dataGridViewExcel");
            dataGridViewExcel.BackgroundColor = System.Drawing.SystemColors.Window;
            dataGridViewExcel.ColumnHeadersHeightSizeMode =
                System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewExcel.Columns.AddRange(Column1);
            dataGridViewExcel.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            dataGridViewExcel.Name = "dataGridViewExcel";
            dataGridViewExcel.RowHeadersVisible = false;
            dataGridViewExcel.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            resources.ApplyResources(Column1, "Column1");
            Column1.Name = "Column1";
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            CancelButton = buttonCancel;
            Controls.Add(dataGridViewExcel);
            Controls.Add(labelExcel);
            Controls.Add(labelRebro);
            Controls.Add(textBoxRebro);
            Controls.Add(comboBoxRebro);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DataLinkDefineExcelMappingChangeDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)dataGridViewExcel).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The setter also sets the window caption to one fixed text for add mode and another for
        /// edit mode. In add mode OnShown does not move focus to the value box.
        /// </summary>
        public bool AddMode
        {
            get
            {
                return addMode;
            }
            set
            {
                if (value)
                {
                    addMode = true;
                    base.Text = "追加";
                    return;
                }

                addMode = false;
                base.Text = "編集";
            }
        }
        /// <summary>
        /// Replaces the drop-down items with the given list. A null list is ignored and leaves the
        /// current items.
        /// </summary>
        public System.Collections.Generic.List<string> CandidateValues
        {
            set
            {
                if (value != null)
                {
                    comboBoxRebro.Items.Clear();
                    comboBoxRebro.Items.AddRange(value.ToArray());
                }
            }
        }

        public ValleLia.Tools.DataLinkValueMapping Mapping
        {
            get
            {
                var mapping = new ValleLia.Tools.DataLinkValueMapping();
                // Only row 0 is read. Each of its cells becomes one entry and null cells become
                // empty strings, so the array length equals the column count. With no columns or
                // no rows the result is an empty array, never null.
                if (dataGridViewExcel.ColumnCount > 0 && dataGridViewExcel.RowCount > 0)
                {
                    var excelValues = new System.Collections.Generic.List<string>();
                    foreach (System.Windows.Forms.DataGridViewCell cell in dataGridViewExcel.Rows[0].Cells)
                    {
                        var cellValue = cell.Value;
                        if (cellValue != null)
                        {
                            excelValues.Add(cellValue.ToString());
                        }
                        else
                        {
                            excelValues.Add("");
                        }
                    }

                    mapping.ExcelValueList = excelValues.ToArray();
                }
                else
                {
                    mapping.ExcelValueList = new string[0];
                }

                // The value comes from the box that matches the mode and is trimmed, so "  A1 " is
                // returned as "A1".
                if (RebroCandidateMode)
                {
                    mapping.RebroValue = comboBoxRebro.Text.Trim();
                }
                else
                {
                    mapping.RebroValue = textBoxRebro.Text.Trim();
                }

                return mapping;
            }
            set
            {
                // Clears all columns, including headers set earlier through ExcelHeaderTextList,
                // so headers have to be set after this setter. A null value leaves the grid empty
                // and both boxes unchanged.
                dataGridViewExcel.Columns.Clear();
                dataGridViewExcel.Rows.Clear();
                if (value != null)
                {
                    var excelValueList = value.ExcelValueList;
                    if (excelValueList != null && excelValueList.Length > 0)
                    {
                        // Example: the values {"A","B",""} give three columns and one row holding
                        // A, B and an empty cell. A null or empty list leaves the grid with no
                        // columns or rows.
                        dataGridViewExcel.ColumnCount = excelValueList.Length;
                        var dataGridViewRow = new System.Windows.Forms.DataGridViewRow();
                        var array = value.ExcelValueList;
                        for (var itemIndex = 0; itemIndex < array.Length; itemIndex++)
                        {
                            var text = array[itemIndex];
                            var cell = new System.Windows.Forms.DataGridViewTextBoxCell
                            {
                                Value = text
                            };
                            dataGridViewRow.Cells.Add(cell);
                        }

                        dataGridViewExcel.Rows.Add(dataGridViewRow);
                    }

                    string rebroValue;
                    if (string.IsNullOrEmpty(value.RebroValue))
                    {
                        rebroValue = "";
                    }
                    else
                    {
                        rebroValue = value.RebroValue;
                    }

                    // Both boxes get the same text, with null turned into an empty string, so
                    // whichever box OnShown makes visible already shows it.
                    textBoxRebro.Text = rebroValue;
                    comboBoxRebro.Text = rebroValue;
                }
            }
        }

        public string[] ExcelHeaderTextList
        {
            set
            {
                if (value != null)
                {
                    // Creates one column per header only when the grid has none; otherwise the
                    // existing column count is kept.
                    if (dataGridViewExcel.ColumnCount == 0)
                    {
                        dataGridViewExcel.ColumnCount = value.Length;
                    }

                    var headerIndex = 0;
                    var enumerator =
                        dataGridViewExcel.Columns.GetEnumerator();
                    int headerCount = value.Length;
                    // Headers are applied by position. With three columns and {"X"}, the headers
                    // become X, empty, empty. Headers beyond the column count are ignored.
                    while (enumerator.MoveNext())
                    {
                        var dataGridViewColumn =
                            (System.Windows.Forms.DataGridViewColumn)enumerator.Current;
                        dataGridViewColumn.HeaderText = "";
                        if (headerIndex < headerCount)
                        {
                            dataGridViewColumn.HeaderText = value[headerIndex];
                            headerIndex++;
                        }
                    }
                }
            }
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            // num starts as the right edge of the text box, and both branches keep that edge.
            // Example: a text box at X=100 with width 200 gives 300, so a combo box at X=80 is
            // widened to 220.
            int num = textBoxRebro.Location.X + textBoxRebro.Width;
            if (RebroCandidateMode)
            {
                textBoxRebro.Visible = false;
                comboBoxRebro.Visible = true;
                num -= comboBoxRebro.Location.X;
                comboBoxRebro.Width = num;
                if (!AddMode)
                {
                    comboBoxRebro.Focus();
                }
            }
            else
            {
                comboBoxRebro.Visible = false;
                textBoxRebro.Visible = true;
                var point = textBoxRebro.Location;
                // The text box is moved to the combo box's left position and stretched back to the
                // same right edge, so both modes cover the same span.
                point.X = comboBoxRebro.Location.X;
                textBoxRebro.Location = point;
                num -= textBoxRebro.Location.X;
                textBoxRebro.Width = num;
                if (!AddMode)
                {
                    textBoxRebro.Focus();
                }
            }

            // Every column is made unsortable. The loop leaves the last column in
            // dataGridViewColumn, which then fills any extra width when the dialog is enlarged but
            // never gets narrower than its initial width.
            System.Windows.Forms.DataGridViewColumn dataGridViewColumn = null;
            var enumerator = dataGridViewExcel.Columns.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var dataGridViewColumn2 =
                    (System.Windows.Forms.DataGridViewColumn)enumerator.Current;
                dataGridViewColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                dataGridViewColumn = dataGridViewColumn2;
            }

            if (dataGridViewColumn != null)
            {
                dataGridViewColumn.MinimumWidth = dataGridViewColumn.Width;
                dataGridViewColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            }

            // Columns created through ExcelHeaderTextList alone have no row. Adding an empty one
            // gives the user cells to type into and lets the Mapping getter, which needs RowCount
            // above 0, return one entry per column.
            if (dataGridViewExcel.ColumnCount > 0 && dataGridViewExcel.RowCount == 0)
            {
                dataGridViewExcel.Rows.Add();
            }
        }

        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            // The grid is registered first and then the visible value box, both with 0 as the
            // second argument, following RebroCandidateMode as OnShown does.
            list.Add(dataGridViewExcel, 0);
            if (RebroCandidateMode)
            {
                list.Add(comboBoxRebro, 0);
                return;
            }

            list.Add(textBoxRebro, 0);
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the designer components are released first, and the finally
            // block makes sure the base form is disposed even if that throws.
            if (disposing)
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                base.Dispose(disposing);
        }
    }
}
