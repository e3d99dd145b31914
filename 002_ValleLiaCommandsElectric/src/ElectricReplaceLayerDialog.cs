/*
 * Lets the user choose, for each layer, conversion to symbols, conversion to wires or no
 * conversion, and hands the choice back as two layer ID collections. The constructor adds one grid
 * row per layer, tags the row with its Layer and preselects a choice from the passed collections
 * or, when both are empty, from the layer name prefix. GetUseLayers later reads the rows back
 * through those tags. The wire-grouping checkbox is loaded from the stored parameters when the
 * form is shown and saved only when it closes with OK. While a combo cell is being edited, picking
 * an item copies it to every selected row.
 */
namespace ValleLia.Commands.Electric
{
    using static ValleLia.Application;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;
    using ValleLia.Tools;
    using ValleLia.Drawing;
    using SystemColors = System.Drawing.SystemColors;

    public class ElectricReplaceLayerDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private Label label1;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewComboBoxColumn Column2;
        private CheckBox wireGroupingCheckBox;
        private Container components;
        private Layers layers;
        private DataGridViewComboBoxEditingControl editingComboBox;

        /// <summary>
        /// symbolLayers and wireLayers only supply the initial selection here; they are read, not
        /// changed.
        /// </summary>
        public ElectricReplaceLayerDialog(Layers layers, ValleLia.Tools.UInt32Collection symbolLayers, ValleLia.Tools.UInt32Collection wireLayers)
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                this.FormBorderStyle = FormBorderStyle.Sizable;
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.layers = layers;
                using (Dictionary<uint, Layer>.ValueCollection.Enumerator enumerator = this.layers.LayerCollection.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Layer current = enumerator.Current;
                        int rowIndex = this.dataGridView.Rows.Add();
                        string str = current.Name;
                        this.dataGridView.Rows[rowIndex].Cells[0].Value = str;
                        this.dataGridView.Rows[rowIndex].Tag = current;
                        DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)this.dataGridView.Rows[rowIndex].Cells[1];
                        // These three strings must match exactly the ones GetUseLayers compares
                        // against, or a row's choice will not be recognised.
                        string item = "Conversion to symbol";
                        cell.Items.Add(item);
                        string str5 = "Convert to wire";
                        cell.Items.Add(str5);
                        string str4 = "Without conversion";
                        cell.Items.Add(str4);
                        // With both collections empty, a layer named "(S)Motors" starts as symbol
                        // conversion, "(W)Power" as wire conversion, and any other name as no
                        // conversion. If either collection has entries, prefixes are ignored, and
                        // an ID present in both gets symbol conversion because symbolLayers is
                        // checked first.
                        if ((symbolLayers.Count == 0) && (wireLayers.Count == 0))
                        {
                            if (current.Name.StartsWith("(S)"))
                            {
                                cell.Value = "Conversion to symbol";
                            }
                            else if (current.Name.StartsWith("(W)"))
                            {
                                cell.Value = "Convert to wire";
                            }
                            else
                            {
                                cell.Value = "Without conversion";
                            }
                        }
                        else if (symbolLayers.Contains(current.ID))
                        {
                            cell.Value = "Conversion to symbol";
                        }
                        else if (wireLayers.Contains(current.ID))
                        {
                            cell.Value = "Convert to wire";
                        }
                        else
                        {
                            cell.Value = "Without conversion";
                        }
                    }
                }
                // Rows are sorted by layer name after filling, so row order need not follow the
                // collection order; the row Tag keeps each row tied to its layer.
                this.dataGridView.Sort(this.Column1, ListSortDirection.Ascending);
                GC.KeepAlive(this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// base.Dispose(true) is in the finally block, so it runs even though the try block returns
        /// early.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Container container = this.components;
                    if (container != null)
                    {
                        container.Dispose();
                    }
                    GC.KeepAlive(this);
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ElectricReplaceLayerDialog));
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewComboBoxColumn();
            this.label1 = new Label();
            this.wireGroupingCheckBox = new CheckBox();
            ((ISupportInitialize)this.dataGridView).BeginInit();
            base.SuspendLayout();
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = SystemColors.Window;
            DataGridViewColumn[] dataGridViewColumns = new DataGridViewColumn[] { this.Column1, this.Column2 };
            this.dataGridView.Columns.AddRange(dataGridViewColumns);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.ShowCellErrors = false;
            this.dataGridView.ShowEditingIcon = false;
            this.dataGridView.ShowRowErrors = false;
            this.dataGridView.CellEndEdit += this.dataGridView_CellEndEdit;
            this.dataGridView.EditingControlShowing += this.dataGridView_EditingControlShowing;
            this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
            this.Column2.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.wireGroupingCheckBox, "wireGroupingCheckBox");
            this.wireGroupingCheckBox.Name = "wireGroupingCheckBox";
            this.wireGroupingCheckBox.UseVisualStyleBackColor = true;
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            CheckBox checkBox = this.wireGroupingCheckBox;
            this.Controls.Add(checkBox);
            Label label = this.label1;
            this.Controls.Add(label);
            ValleLia.Forms.Controls.DataGridView gridView = this.dataGridView;
            this.Controls.Add(gridView);
            Button button = this.cancelButton;
            this.Controls.Add(button);
            Button button2 = this.okButton;
            this.Controls.Add(button2);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ElectricReplaceLayerDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((ISupportInitialize)this.dataGridView).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Reads and writes the checkbox directly; AcquireParameters uses the setter when the form
        /// is shown.
        /// </summary>
        public bool WireGroupingChecked
        {
            get
            {
                bool checked1 = this.wireGroupingCheckBox.Checked;
                GC.KeepAlive(this);
                return checked1;
            }
            set
            {
                this.wireGroupingCheckBox.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Loads the stored value after the form appears, so it replaces any value assigned to
        /// WireGroupingChecked before showing.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.AcquireParameters();
        }

        /// <summary>
        /// Saves only on OK; closing with Cancel or the window frame leaves the stored value as it
        /// was.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult == DialogResult.OK)
            {
                this.UpdateParameters();
            }
        }

        public void AcquireParameters()
        {
            // Must be the same key as in UpdateParameters so the checkbox state round-trips
            // between sessions; false is used when nothing is stored yet.
            string path = "Cmd.Electric.ElectricReplaceLayerDialog.WireGroupingChecked";
            this.WireGroupingChecked = Parameters.GetBoolean(path, false);
            GC.KeepAlive(this);
        }

        public void UpdateParameters()
        {
            string path = "Cmd.Electric.ElectricReplaceLayerDialog.WireGroupingChecked";
            Parameters.set_Boolean(path, this.WireGroupingChecked);
            GC.KeepAlive(this);
        }

        public void GetUseLayers(ValleLia.Tools.UInt32Collection symbolLayers, ValleLia.Tools.UInt32Collection wireLayers)
        {
            // Both collections are cleared first, so afterwards they hold only this dialog's
            // result. For three rows set to symbol, wire and no conversion, each collection
            // receives one ID and the third layer appears in neither.
            symbolLayers.Clear();
            wireLayers.Clear();
            foreach (DataGridViewRow current in this.dataGridView.Rows)
            {
                Layer layer = (Layer)current.Tag;
                string str3;
                string str = "Conversion to symbol";
                // Every row was given a Value in the constructor, and a combo cell only offers the
                // three added items.
                if (current.Cells[1].Value.ToString() == str)
                {
                    symbolLayers.Add(layer.ID);
                }
                else
                {
                    str3 = "Convert to wire";
                    if (current.Cells[1].Value.ToString() == str3)
                    {
                        wireLayers.Add(layer.ID);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Detaches the handler once editing ends, so a later selection change on that combo
        /// control does not keep rewriting rows after this edit.
        /// </summary>
        private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (this.editingComboBox != null)
            {
                this.editingComboBox.SelectedIndexChanged -= this.ComboBox_SelectedIndexChanged;
                this.editingComboBox = null;
            }
        }

        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The field is overwritten on every edit: it holds the combo editor, or null when the
            // editor is of another type, which ComboBox_SelectedIndexChanged and
            // dataGridView_CellEndEdit both check.
            DataGridViewComboBoxEditingControl editingControl = e.Control as DataGridViewComboBoxEditingControl;
            this.editingComboBox = editingControl;
            if (editingControl != null)
            {
                this.editingComboBox.SelectedIndexChanged += this.ComboBox_SelectedIndexChanged;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Allows a bulk change. With three rows selected under full-row selection, choosing
        /// "Convert to wire" in one row's combo writes that item to column 1 of all three rows,
        /// including the row being edited.
        /// </summary>
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataGridViewComboBoxEditingControl editingControl = this.editingComboBox;
            if (editingControl != null)
            {
                object item = editingControl.SelectedItem;
                foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                {
                    row.Cells[1].Value = item;
                }
                GC.KeepAlive(this);
            }
        }
    }
}
