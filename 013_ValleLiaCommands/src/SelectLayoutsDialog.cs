/*
 * Presents a list of layouts as checkable rows, each with a drawn thumbnail and a text
 * description, so the user can pick layouts for import or for saving. A flag given to the
 * constructor picks the mode: save mode hides the overwrite/rename choice, rearranges the
 * controls, and then asks for a file through the caller-supplied SaveFileDialog once OK is
 * pressed. Callers fill the grid through LayoutInfos, can preset the checks with
 * SelectedLayoutInfos, and read the checked layouts back the same way. In import mode the
 * Overwrite choice is loaded from application settings on Load and written back on FormClosed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using SystemColors = System.Drawing.SystemColors;
using RadioButton = System.Windows.Forms.RadioButton;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands
{
    public class SelectLayoutsDialog : Form
    {
        private RadioButton importOverwriteRadio;
        private RadioButton importRenameRadio;
        private GroupBox groupBox1;
        private Button cancelButton;
        private Button okButton;
        private DataGridView dataGridView;
        private Button allOnButton;
        private Button allOffButton;
        private Label labelCaption;
        private DataGridViewCheckBoxColumn checkColumn;
        private DataGridViewTextBoxColumn thumbnailColumn;
        private DataGridViewTextBoxColumn nameColumn;

        private System.ComponentModel.Container components ;
        /// <summary>
        /// Chooses import or save mode; the constructor layout, Load, FormClosing and FormClosed
        /// all branch on it.
        /// </summary>
        private bool importDialog;
        /// <summary>
        /// Shown by FormClosing in save mode after a non-empty selection, so the caller assigns it
        /// before showing the dialog in that mode.
        /// </summary>
        public SaveFileDialog SaveFileDialog;

        public SelectLayoutsDialog(bool importDialog)
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);

            this.importDialog = importDialog;

            // In save mode the hidden group box's space is handed to the grid. For example, if
            // groupBox1.Bottom is 300 and allOnButton.Bottom is 260, diffHeight is 40. The grid
            // grows by 40, both buttons move down 40, and the form then shrinks by 40.
            if ( !importDialog)
            {
                this.groupBox1.Visible = false;
                int bottom = this.allOnButton.Bottom;
                int diffHeight = this.groupBox1.Bottom - bottom;
                int height = this.dataGridView.Height + diffHeight;
                this.dataGridView.Height = height;
                int y = this.allOnButton.Top + diffHeight;
                this.allOnButton.Top = y;
                y = this.allOffButton.Top + diffHeight;
                this.allOffButton.Top = y;

                this.Text = "レイアウトの保存";
                this.labelCaption.Text = "保存するレイアウトを選択してください";
                this.Height -= diffHeight;
            }

            // Making the selection colours match the normal window colours keeps a selected row
            // looking unhighlighted.
            Color window = SystemColors.Window;
            this.dataGridView.DefaultCellStyle.SelectionBackColor = window;
            Color controlText = SystemColors.ControlText;
            this.dataGridView.DefaultCellStyle.SelectionForeColor = controlText;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates the controls and applies the localized resources. The grid has no headers and
        /// 72-pixel rows, which leave room for thumbnails. The grid and button handlers, plus Load,
        /// FormClosing and FormClosed, are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectLayoutsDialog));
            this.importOverwriteRadio = new System.Windows.Forms.RadioButton();
            this.importRenameRadio = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.dataGridView = new DataGridView();
            this.checkColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.thumbnailColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.allOnButton = new System.Windows.Forms.Button();
            this.allOffButton = new System.Windows.Forms.Button();
            this.labelCaption = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // importOverwriteRadio
            // 
            resources.ApplyResources(this.importOverwriteRadio, "importOverwriteRadio");
            this.importOverwriteRadio.Name = "importOverwriteRadio";
            this.importOverwriteRadio.TabStop = true;
            this.importOverwriteRadio.UseVisualStyleBackColor = true;
            // 
            // importRenameRadio
            // 
            resources.ApplyResources(this.importRenameRadio, "importRenameRadio");
            this.importRenameRadio.Name = "importRenameRadio";
            this.importRenameRadio.TabStop = true;
            this.importRenameRadio.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.importOverwriteRadio);
            this.groupBox1.Controls.Add(this.importRenameRadio);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            Color window = SystemColors.Window;
            this.dataGridView.BackgroundColor = window;
            this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView.ColumnHeadersVisible = false;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.checkColumn,
            this.thumbnailColumn,
            this.nameColumn});
            this.dataGridView.EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.None;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = null;
            this.dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 72;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.CellPainting += DataGridView_CellPainting;
            // 
            // checkColumn
            // 
            resources.ApplyResources(this.checkColumn, "checkColumn");
            this.checkColumn.Name = "checkColumn";
            this.checkColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // thumbnailColumn
            // 
            resources.ApplyResources(this.thumbnailColumn, "thumbnailColumn");
            this.thumbnailColumn.Name = "thumbnailColumn";
            this.thumbnailColumn.ReadOnly = true;
            this.thumbnailColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.thumbnailColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // nameColumn
            // 
            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // allOnButton
            // 
            resources.ApplyResources(this.allOnButton, "allOnButton");
            this.allOnButton.Name = "allOnButton";
            this.allOnButton.UseVisualStyleBackColor = true;
            this.allOnButton.Click += new System.EventHandler(this.AllOnButton_Click);
            // 
            // allOffButton
            // 
            resources.ApplyResources(this.allOffButton, "allOffButton");
            this.allOffButton.Name = "allOffButton";
            this.allOffButton.UseVisualStyleBackColor = true;
            this.allOffButton.Click += new System.EventHandler(this.AllOffButton_Click);
            // 
            // labelCaption
            // 
            resources.ApplyResources(this.labelCaption, "labelCaption");
            this.labelCaption.Name = "labelCaption";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.labelCaption);
            this.Controls.Add(this.allOnButton);
            this.Controls.Add(this.allOffButton);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectLayoutsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectLayoutsDialog_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SelectLayoutsDialog_FormClosed);
            this.Load += new System.EventHandler(this.SelectLayoutsDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public LayoutInfos LayoutInfos
        {
            set
            {
                // Replaces all rows, so earlier checks are lost. Cell 0 starts as false so the
                // (bool) casts elsewhere always find a bool.
                this.dataGridView.Rows.Clear();
                for (int i = 0; i < value.Count; ++i)
                {
                    int index = this.dataGridView.Rows.Add();
                    this.dataGridView.Rows[index].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                    this.dataGridView.Rows[index].Cells[0].Value = false;
                    // The LayoutInfo object itself is stored in cell 1; CellPainting draws its
                    // image and SelectedLayoutInfos reads it back.
                    this.dataGridView.Rows[index].Cells[1].Value = value[i];
                    this.dataGridView.Rows[index].Cells[1].ReadOnly = true;
                    string str1 = value[i].Name;
                    SizeF size = value[i].Size;
                    string str2 = "\r\n";
                    // For example, Name "L1" with ViewportNames "Top" gives "L1", the paper name
                    // and "Top" on three lines. Wrap mode is on, so the line breaks show.
                    string str3 = str1 + str2 + ValleLia.Drawing.Layout.SizeToPaperFullName(size);
                    if (!string.IsNullOrEmpty(value[i].ViewportNames))
                    {
                        string str4 = value[i].ViewportNames;
                        str3 = str3 + "\r\n" + str4;
                    }
                    this.dataGridView.Rows[index].Cells[2].Value = str3;
                    this.dataGridView.Rows[index].Cells[2].ReadOnly = true;
                }
                GC.KeepAlive(this);
            }
        }


        public LayoutInfos SelectedLayoutInfos
        {
            get
            {
                // Returns a new collection of the layouts whose checkbox is set, in grid row
                // order. It is empty when nothing is checked.
                LayoutInfos layoutInfos = new LayoutInfos();
                for (int index = 0; index < this.dataGridView.RowCount; ++index)
                {
                    if ((bool) this.dataGridView.Rows[index].Cells[0].Value)
                        layoutInfos.Add((LayoutInfo) this.dataGridView.Rows[index].Cells[1].Value);
                }
                GC.KeepAlive(this);
                return layoutInfos;
            }
            set
            {
                // Rows are matched by Name. Each row is first cleared, then checked if any given
                // layout has the same name. Only the first matching row is scrolled into view and
                // selected. An empty value leaves every row unchecked.
                bool isFirstMatch = true;
                for (int index1 = 0; index1 < this.dataGridView.RowCount; ++index1)
                {
                    this.dataGridView.Rows[index1].Cells[0].Value = false;
                    for (int index2 = 0; index2 < value.Count; ++index2)
                    {
                        string name = ((LayoutInfo) this.dataGridView.Rows[index1].Cells[1].Value).Name;
                        if (value[index2].Name == name)
                        {
                            this.dataGridView.Rows[index1].Cells[0].Value = true;
                            if (isFirstMatch)
                            {
                                this.dataGridView.FirstDisplayedScrollingRowIndex = index1;
                                this.dataGridView.Rows[index1].Selected = true;
                                isFirstMatch = false;
                            }
                            break;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        public bool Overwrite
        {
            get
            {
                // Only the overwrite radio is read; unchecked means rename.
                bool isChecked = this.importOverwriteRadio.Checked;
                GC.KeepAlive(this);
                return isChecked;
            }
            set
            {
                // Both radios are set explicitly so exactly one is checked.
                this.importOverwriteRadio.Checked = value;
                this.importRenameRadio.Checked = !value;
                GC.KeepAlive(this);
            }
        }

        private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only thumbnail cells in data rows are custom painted; RowIndex -1 is the header row.
            if (e.ColumnIndex == 1 && e.RowIndex >= 0)
            {
                bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
                Rectangle cellBounds = e.CellBounds;
                e.PaintBackground(cellBounds, selected);
                LayoutInfo layoutInfo = (LayoutInfo) e.Value;
                Image image = layoutInfo.Image;
                Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
                Color backColor = selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;
                Forms.ControlPaint.DrawImageItem(e.Graphics, image, null, e.CellStyle.Font, cellBounds, foreColor, backColor);
                // Marking the event handled stops the grid's default painting of the cell value
                // over the image.
                e.Handled = true;
            }
            GC.KeepAlive(this);
        }

        private void AllOnButton_Click(object sender, EventArgs e)
        {
            for ( int i = 0; i < this.dataGridView.RowCount; ++i)
            {
                this.dataGridView.Rows[i].Cells[0].Value = true;
            }
            GC.KeepAlive(this);
        }

        private void AllOffButton_Click(object sender, EventArgs e)
        {
            for ( int i = 0; i < this.dataGridView.RowCount; ++i)
            {
                this.dataGridView.Rows[i].Cells[0].Value = false;
            }
            GC.KeepAlive(this);
        }

        private void SelectLayoutsDialog_Load(object sender, EventArgs e)
        {
            if (this.importDialog)
            {
                string key = "SelectLayoutsDialog.Overwrite" ;
                // The default is true, so overwrite is preselected the first time.
                Overwrite = Application.Settings.GetBoolean(key, true);
            }
            GC.KeepAlive(this);
        }

        private void SelectLayoutsDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The choice is stored however the dialog closed, Cancel included.
            if ( importDialog)
            {
                string key = "SelectLayoutsDialog.Overwrite";
                Application.Settings.set_Boolean(key, Overwrite);
            }
            GC.KeepAlive(this);
        }

        private void SelectLayoutsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close keeps the dialog open, so the user can fix the selection. The
            // mode picks the wording of the error.
            if ( DialogResult == DialogResult.OK)
            {
                if ( SelectedLayoutInfos.Count == 0)
                {
                    if ( importDialog)
                        Application.MessageBox.ShowError("読み込むレイアウトがありません。", this.Text);
                    else
                        Application.MessageBox.ShowError("保存するレイアウトがありません。", this.Text);
                    e.Cancel = true;
                    GC.KeepAlive(this);
                }
                else
                {
                    if (!this.importDialog)
                    {
                        // If the save dialog is not confirmed, the close is cancelled and the user
                        // returns to the layout list.
                        DialogResult dialogResult = Application.ModalDialog.Show(SaveFileDialog);
                        if (dialogResult != DialogResult.OK)
                            e.Cancel = true;
                    }
                    GC.KeepAlive(this);
                }
            }
            else
                GC.KeepAlive(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure base disposal still runs even if disposing the
                // components throws.
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            System.ComponentModel.Container components = this.components;
            components?.Dispose();
            GC.KeepAlive(this);
        }
    }
}
