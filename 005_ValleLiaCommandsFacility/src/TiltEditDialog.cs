/*
 * Lets the user edit a table of maximum slopes by size and saves it to application parameters
 * under the prefix CmdPanel.Facility.TiltPanel. SetDataGridView loads rows from a TiltValueList
 * read from those parameters. Each size threshold gets its own row, shown as "N以下", and a fixed
 * catch-all row "それより大きい" cannot be edited or deleted. The grid's edit events strip and re-add the
 * "以下" suffix, reject duplicate sizes, and turn typed slopes into "1/N" text, which CellValidating
 * passes to CellEndEdit through strkeeptilt. buttonOK_Click writes the rows back as numbered
 * KeyValue/Value pairs, plus a Count and a MaxValue.
 */
namespace ValleLia.Commands.Facility {
    using global::ValleLia.Commands;
    using global::ValleLia.Entities;
    using global::ValleLia.Entities.Facility;
    using global::ValleLia.Forms.Controls;
    using global::ValleLia.Math;
    using global::ValleLia.Primitives;
    using global::ValleLia.Tools;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ComboBox = System.Windows.Forms.ComboBox;
    using SystemColors = System.Drawing.SystemColors;

    public class TiltEditDialog : Form {
        // メソッド
        public TiltEditDialog() {
            // If InitializeComponent or the grid load throws, the finally block disposes the
            // half-built form before the exception leaves the constructor.
            bool successfulConstruction = false;
            try {
                this.InitializeComponent();
                global::ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "勾配の一括付加";
                this.SetDataGridView();
                // strkeeptilt starts empty, so the first CellEndEdit on the slope column has
                // nothing to write back.
                this.strkeeptilt = "";
                successfulConstruction = true;
            }
            finally {
                if (!successfulConstruction) {
                    base.Dispose(true);
                }
            }
        }

        // イベント ハンドラー (メソッド)
        public void buttonCancel_Click(object sender, EventArgs e) {
            base.Close();
        }

        public void buttonDelete_Click(object sender, EventArgs e) {
            DataGridViewSelectedCellCollection selcells = this.dataGridView1.SelectedCells;
            // Only the first selected cell's row counts, and a row whose size cell is null, such
            // as a blank new row, is left alone.
            if (((selcells != null) && (selcells.Count > 0)) && (this.dataGridView1.Rows[selcells[0].RowIndex].Cells[0].Value != null)) {
                string strofver = "それより大きい";
                // The catch-all row is never removed, matching the test in SetDelButtonEnable.
                if (this.dataGridView1.Rows[selcells[0].RowIndex].Cells[0].Value.ToString() != strofver) {
                    this.dataGridView1.Rows.RemoveAt(selcells[0].RowIndex);
                }
            }
        }

        public void buttonOK_Click(object sender, EventArgs e) {
            // count numbers only the rows actually saved, so KeyValue0 through KeyValue(count-1)
            // stay contiguous even when rows are skipped.
            int count = 0;
            int index = 0;
            if (0 < this.dataGridView1.RowCount) {
                do {
                    // A row is used only when it has both cells, a non-empty size and a non-null
                    // slope; any other row is skipped without being counted.
                    if (((this.dataGridView1.Rows[index].Cells.Count == 2) && (this.dataGridView1.Rows[index].Cells[0].Value != null)) && (!string.IsNullOrEmpty(this.dataGridView1.Rows[index].Cells[0].Value.ToString()) && (this.dataGridView1.Rows[index].Cells[1].Value != null))) {
                        string strdata = this.dataGridView1.Rows[index].Cells[1].Value.ToString();
                        // The slope is stored as its denominator: "1/100" becomes "100" and then
                        // 100.0, and a zero result skips the row.
                        strdata = strdata.Replace("1/", "");
                        double dtmaxslope = StringConvert.ToDouble(strdata);
                        if (dtmaxslope != 0.0) {
                            string strofval = "それより大きい";
                            string strparam = "CmdPanel.Facility.TiltPanel.";
                            // The catch-all row's slope is saved as MaxValue instead of as a
                            // numbered pair.
                            if (this.dataGridView1.Rows[index].Cells[0].Value.ToString() == strofval) {
                                string strpmval = "MaxValue";
                                global::ValleLia.Application.Parameters.set_Double((strparam + strpmval), dtmaxslope);
                            }
                            else {
                                strdata = this.dataGridView1.Rows[index].Cells[0].Value.ToString();
                                // Size text like "500以下" becomes 500.0; a zero size skips the row
                                // and leaves count unchanged.
                                strdata = strdata.Replace("以下", "");
                                double dtsizehead = StringConvert.ToDouble(strdata);
                                if (dtsizehead != 0.0) {
                                    // For the first saved row this writes KeyValue0 = size and
                                    // Value0 = denominator under the prefix, after which count
                                    // becomes 1.
                                    string strdatw = ("KeyValue" + count);
                                    global::ValleLia.Application.Parameters.set_Double((strparam + strdatw), dtsizehead);
                                    strdatw = ("Value" + count);
                                    global::ValleLia.Application.Parameters.set_Double((strparam + strdatw), dtmaxslope);
                                    count++;
                                }
                            }
                        }
                    }
                    index++;
                }
                while (index < this.dataGridView1.RowCount);
            }
            string stritemcount = "Count";
            string strcntrl = "CmdPanel.Facility.TiltPanel.";
            // Count is written after the loop, even when it is zero, and gives the number of pairs
            // this call saved.
            global::ValleLia.Application.Parameters.set_Int32((strcntrl + stritemcount), count);
            base.Close();
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Managed components are released only on an explicit dispose, and the finally makes
            // sure the base Form is disposed even if that throws.
            if (disposing) {
                try {
                    if (this.components != null) {
                        this.components.Dispose();
                    }
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }

        public void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e) {
            // Editing starts from the bare number: the "以下" suffix is removed from a size cell so
            // the user edits only the digits, and CellEndEdit adds it back.
            if (this.dataGridView1[e.ColumnIndex, e.RowIndex].Value != null) {
                string strdata = this.dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString();
                if (e.ColumnIndex == 0) {
                    // The catch-all row's label cannot be edited at all.
                    if (strdata == "それより大きい") {
                        e.Cancel = true;
                        return;
                    }
                    strdata = strdata.Replace("以下", "");
                    this.dataGridView1[e.ColumnIndex, e.RowIndex].Value = strdata;
                }
            }
        }

        public void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e) {
            if (this.dataGridView1[e.ColumnIndex, e.RowIndex].Value != null) {
                string strdata = this.dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString();
                // Re-adds the suffix, so "300" becomes "300以下"; the catch-all label is left as it
                // is.
                if ((e.ColumnIndex == 0) && (strdata != "それより大きい")) {
                    string strsize = "{0}以下";
                    this.dataGridView1[e.ColumnIndex, e.RowIndex].Value = string.Format(strsize, strdata);
                }
            }
            // In the slope column, the normalized text saved by CellValidating replaces what the
            // editing control committed, so a typed "0.5" ends as "1/2". strkeeptilt is then
            // cleared so it cannot leak into a later edit.
            if (e.ColumnIndex == 1) {
                if (!string.IsNullOrEmpty(this.strkeeptilt)) {
                    string strrow = this.strkeeptilt;
                    this.dataGridView1[e.ColumnIndex, e.RowIndex].Value = strrow;
                }
                this.strkeeptilt = "";
            }
            this.Invalidate();
        }

        public void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
            // Cleared first so that a rejected entry leaves nothing for CellEndEdit to write back.
            this.strkeeptilt = "";
            string strvalidating = e.FormattedValue.ToString();
            if (!string.IsNullOrEmpty(strvalidating)) {
                if (e.ColumnIndex == 0) {
                    int rowindex = 0;
                    while (rowindex < this.dataGridView1.RowCount) {
                        // The duplicate check compares other rows' stored text with the suffix
                        // added, because stored size cells carry "以下" while the value being
                        // validated does not.
                        if (((rowindex != e.RowIndex) && (this.dataGridView1[0, rowindex].Value != null)) && (this.dataGridView1[0, rowindex].Value.ToString() == string.Format("{0}以下", strvalidating))) {
                            global::ValleLia.Application.MessageBox.Show(this, "そのサイズはすでに定義されています。", "勾配の一括付加");
                            e.Cancel = true;
                            break;
                        }
                        rowindex++;
                    }
                }
                if (e.ColumnIndex == 1) {
                    // Both forms map to a fraction: "1/50" parses to 50 and is inverted to 0.02,
                    // while a plain "0.02" stays 0.02.
                    double dtentryval = StringConvert.ToDouble(strvalidating.Replace("1/", ""));
                    if (strvalidating.Contains("1/")) {
                        dtentryval = 1 / dtentryval;
                    }
                    // Only values strictly between 0 and 1 pass; a value of 1 or more, or of 0 or
                    // less, is rejected with a message.
                    if (!(dtentryval >= 1) && !(dtentryval <= 0)) {
                        DataGridViewComboBoxCell combo = this.dataGridView1[1, e.RowIndex] as DataGridViewComboBoxCell;
                        if (combo != null) {
                            // A typed value, written in "1/" form, is added to the cell's item
                            // list and kept in strkeeptilt. CellEndEdit then writes this exact
                            // text back as the cell value.
                            if (!strvalidating.Contains("1/")) {
                                // A plain fraction is rewritten in "1/" form, so 0.5 gives 1/0.5 =
                                // 2 and the text "1/2".
                                strvalidating = "1/" + (1 / dtentryval).ToString();
                            }
                            // The item is added before the text is kept, so the combo cell already
                            // lists the value that CellEndEdit is about to assign.
                            this.InsertComboBoxCell(combo, strvalidating);
                            this.strkeeptilt = strvalidating;
                        }
                    }
                    else {
                        global::ValleLia.Application.MessageBox.Show(this, "１以上の数値は設定できません。", "勾配の一括付加");
                        e.Cancel = true;
                    }
                }
            }
        }

        public void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            try {
                // Changing a size re-sorts the rows with TiltValueListComparer, and any exception
                // from the sort is caught and ignored.
                if (e.ColumnIndex == 0) {
                    this.dataGridView1.Sort(new TiltValueListComparer());
                }
            }
            catch (Exception) {
            }
        }

        public void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {
            if (e.Control != null) {
                ComboBox combo = e.Control as ComboBox;
                if (combo != null) {
                    // DropDown style lets the user type a slope that is not in the list, which
                    // CellValidating then checks and normalizes.
                    combo.DropDownStyle = ComboBoxStyle.DropDown;
                }
            }
        }

        public void dataGridView1_SelectionChanged(object sender, EventArgs e) {
            this.SetDelButtonEnable();
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TiltEditDialog));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.dataGridView1 = new global::ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewComboBoxColumn();
            this.buttonDelete = new Button();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            base.SuspendLayout();
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.BackgroundColor = SystemColors.Window;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.Column1, this.Column2 });
            this.dataGridView1.EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.Disable;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.NotSelectColumns = null;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowsDownButton = null;
            this.dataGridView1.RowsUpButton = null;
            this.dataGridView1.RowTemplate.Height = 0x15;
            this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.CellValidating += new DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.SelectionChanged += new EventHandler(this.dataGridView1_SelectionChanged);
            this.dataGridView1.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column2.AutoComplete = false;
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
            this.Column2.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Items.AddRange(new object[] { "1/200", "1/150", "1/100", "1/50", "1/30" });
            this.Column2.Name = "Column2";
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TiltEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((ISupportInitialize)this.dataGridView1).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Inserts a "1/N" item into a combo cell's list, which stays in descending order of N,
        /// like the column presets 1/200 through 1/30. It parses N and returns on zero or when an
        /// item with equal N exists. Otherwise it inserts before the first item with a smaller N,
        /// or at the end. For "1/120" against the presets, 200 and 150 are larger and 100 is
        /// smaller, so the item goes at index 2.
        /// </summary>
        private void InsertComboBoxCell(DataGridViewComboBoxCell combo, string insertText) {
            if ((combo != null) && !string.IsNullOrEmpty(insertText)) {
                double dtinsertdata = StringConvert.ToDouble(insertText.Replace("1/", ""));
                if (dtinsertdata == 0.0) {
                    return;
                }
                int count = combo.Items.Count;
                for (int index = 0; index < combo.Items.Count; index++) {
                    string strcomboitem = combo.Items[index].ToString();
                    double dtcomboitem = StringConvert.ToDouble(strcomboitem.Replace("1/", ""));
                    if (dtcomboitem == dtinsertdata) {
                        return;
                    }
                    if (dtcomboitem < dtinsertdata) {
                        count = index;
                        break;
                    }
                }
                combo.Items.Insert(count, insertText);
            }
        }

        /// <summary>
        /// Rebuilds the grid from parameters read with the same prefix that buttonOK_Click writes.
        /// Each key of lstdata.List gives a row "key以下" with slope "1/value", and the MaxValue
        /// catch-all row is appended last. The rows are then sorted and the delete button state is
        /// refreshed.
        /// </summary>
        private void SetDataGridView() {
            this.dataGridView1.Rows.Clear();
            TiltValueList lstdata = new TiltValueList("CmdPanel.Facility.TiltPanel.", global::ValleLia.Application.Parameters);
            IEnumerator<double> enumerator = lstdata.List.Keys.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    double strinsert;
                    double dtkey = enumerator.Current;
                    object[] rowdatadown = new object[] { dtkey.ToString() + "以下", "1/" + lstdata.List[dtkey].ToString() };
                    this.dataGridView1.Rows.Add(rowdatadown);
                    // Count - 2 is the row just added, as long as the grid keeps its trailing
                    // blank entry row after it.
                    int index = this.dataGridView1.Rows.Count - 2;
                    DataGridViewComboBoxCell combo = this.dataGridView1.Rows[index].Cells[1] as DataGridViewComboBoxCell;
                    if (combo != null) {
                        // The slope text is added to this cell's own item list before it is set as
                        // the value, so a saved slope outside the presets is still a listed item.
                        this.InsertComboBoxCell(combo, "1/" + lstdata.List[dtkey].ToString());
                        strinsert = lstdata.List[dtkey];
                        this.dataGridView1.Rows[index].Cells[1].Value = "1/" + strinsert.ToString();
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            object[] rowdataover = new object[] { "それより大きい", "1/" + lstdata.MaxValue.ToString() };
            this.dataGridView1.Rows.Add(rowdataover);
            int count = this.dataGridView1.Rows.Count - 2;
            DataGridViewComboBoxCell comb = this.dataGridView1.Rows[count].Cells[1] as DataGridViewComboBoxCell;
            if (comb != null) {
                this.InsertComboBoxCell(comb, "1/" + lstdata.MaxValue.ToString());
                double dtrow = lstdata.MaxValue;
                this.dataGridView1.Rows[count].Cells[1].Value = "1/" + dtrow.ToString();
            }
            this.dataGridView1.Sort(new TiltValueListComparer());
            this.SetDelButtonEnable();
        }

        private void SetDelButtonEnable() {
            // The button is disabled by default and enabled only when the first selected cell's
            // row has a size and is not the catch-all row, the same test that buttonDelete_Click
            // repeats.
            this.buttonDelete.Enabled = false;
            DataGridViewSelectedCellCollection selcell = this.dataGridView1.SelectedCells;
            if (((selcell != null) && (selcell.Count > 0)) && (this.dataGridView1.Rows[selcell[0].RowIndex].Cells[0].Value != null)) {
                string strofselect = "それより大きい";
                if (this.dataGridView1.Rows[selcell[0].RowIndex].Cells[0].Value.ToString() != strofselect) {
                    this.buttonDelete.Enabled = true;
                }
            }
        }

        // フィールド
        private Button buttonCancel;
        private Button buttonDelete;
        private Button buttonOK;
        private IContainer components;
        private global::ValleLia.Forms.Controls.DataGridView dataGridView1;
        private DataGridViewComboBoxColumn Column2;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        /// <summary>
        /// Holds the normalized slope text that CellValidating hands to CellEndEdit; an empty value
        /// means there is nothing to write back.
        /// </summary>
        private string strkeeptilt;
    }
}
