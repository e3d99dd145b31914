/*
 * Lists line-dash patterns in a three-column grid and lets the user add, edit and delete the
 * user-defined ones. SetDataGrid lists the application's built-in patterns first, then the panel's
 * own CustomPatterns collection, and tags each row with a short ID. ImportSettings and
 * SetCustomPatterns copy a collection in and rebuild the grid; ExportSettings copies it back out.
 * UpdatePanel must run before any button is used, because Add, Edit and Delete call the stored
 * dialog's EnterEditMode and do nothing when it returns false. The third column is custom-painted
 * as a dashed sample line, scaled by the imageScale percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Drawing
{
    public class CustomPatternsSettingPanel : UserControl, ILocalSettingsCustomPatternsPanel, ISharingSettingsPanel
    {
        /// <summary>
        /// Percentage that scales the dash sample in the third column; changing it only repaints
        /// the grid.
        /// </summary>
        private ComboBoxWithHeadline imageScale;
        private Button delButton;
        private Button editButton;
        private Button addButton;
        private ValleLia.Forms.Controls.DataGridView patternGridView;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn patternColumn;
        private DataGridViewTextBoxColumn imageColumn;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Built-in patterns, indexed 1 to Count; rows for them are shown read-only.
        /// </summary>
        private Patterns patterns;
        /// <summary>
        /// The panel's working copy of the user patterns; settings are copied into and out of it,
        /// never shared by reference.
        /// </summary>
        private ValleLia.Tools.CustomPatterns customPatterns;
        /// <summary>
        /// Set by UpdatePanel; every editing action goes through its EnterEditMode gate.
        /// </summary>
        private ILocalSettingsDialog parentDialog;

        public CustomPatternsSettingPanel()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            //
            // set Scale
            //
            string	valuesName = "PatternImageScale";
            // If the "PatternImageScale" list is missing, the combo stays empty and no default
            // scale is set.
            ValueList vl = ValleLia.Application.ValueLists[valuesName];
            if (vl != null) {
                this.imageScale.Items.AddRange(vl.GetValueArray());
                this.imageScale.ValueDouble = 100.0;
            }
            // The built-in list is taken from PatternsEx rather than straight from
            // ValleLia.Application.Patterns.
            PatternsEx pe = new PatternsEx(ValleLia.Application.Patterns);
            this.patterns = pe.Patterns;
            this.customPatterns = new ValleLia.Tools.CustomPatterns();
        }

        #region Windows Form component designer support Declaration
        /// <remarks>
        /// This method is required to support the .NET Framework design component. 
        /// Use the code editor to modify this method.
        /// </remarks>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (CustomPatternsSettingPanel));
            this.delButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.imageScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.patternGridView = new ValleLia.Forms.Controls.DataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.patternColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.imageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.patternGridView)).BeginInit();
            this.SuspendLayout();

			//
			// imageScale
			//
			resources.ApplyResources (this.imageScale, "imageScale");
			this.imageScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.imageScale.Name = "imageScale";
			this.imageScale.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.imageScale.SelectedIndexChanged += new System.EventHandler (this.ImageScale_SelectedIndexChanged);
			
			//
			// delButton
			//
			resources.ApplyResources (this.delButton, "delButton");
			this.delButton.Name = "delButton";
			this.delButton.UseVisualStyleBackColor = true;
			this.delButton.Click += new System.EventHandler (this.DelButton_Click);
			
			//
			// editButton
			//
			resources.ApplyResources (this.editButton, "editButton");
			this.editButton.Name = "editButton";
			this.editButton.UseVisualStyleBackColor = true;
			this.editButton.Click += new System.EventHandler (this.EditButton_Click);
			
			//
			// addButton
			//
			resources.ApplyResources (this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler (this.AddButton_Click);
			// 
			// patternGridView
			// 
			resources.ApplyResources (this.patternGridView, "patternGridView");
			this.patternGridView.AllowUserToAddRows = false;
			this.patternGridView.AllowUserToResizeRows = false;
			this.patternGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.patternGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.patternGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.patternGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.nameColumn,
            this.patternColumn,
            this.imageColumn});
			this.patternGridView.MultiSelect = false;
			this.patternGridView.Name = "patternGridView";
			this.patternGridView.NotSelectColumns = null;
			this.patternGridView.RowHeadersVisible = false;
			this.patternGridView.RowsDownButton = null;
			this.patternGridView.RowsUpButton = null;
			this.patternGridView.RowTemplate.Height = 21;
			this.patternGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.patternGridView.CellDoubleClick += new DataGridViewCellEventHandler (this.PatternGridView_CellDoubleClick);
			this.patternGridView.CellPainting += new DataGridViewCellPaintingEventHandler (this.PatternGridView_CellPainting);
			this.patternGridView.SelectionChanged += new System.EventHandler (this.PatternGridView_SelectionChanged);
			// 
			// nameColumn
			// 
			this.nameColumn.FillWeight = 50.76142F;
			resources.ApplyResources (this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.ReadOnly = true;
			this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// patternColumn
			// 
			this.patternColumn.FillWeight = 149.2386F;
			resources.ApplyResources (this.patternColumn, "patternColumn");
			this.patternColumn.Name = "patternColumn";
			this.patternColumn.ReadOnly = true;
			this.patternColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// imageColumn
			// 
			this.imageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources (this.imageColumn, "imageColumn");
			this.imageColumn.Name = "imageColumn";
			this.imageColumn.ReadOnly = true;
			this.imageColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// $this
			// 
			resources.ApplyResources (this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.imageScale);
            this.Controls.Add(this.delButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.patternGridView);
            this.Name = "CustomPatternsSettingPanel";
            ((System.ComponentModel.ISupportInitialize)(this.patternGridView)).EndInit();

            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Rebuilds every row from scratch, so the grid always mirrors patterns plus customPatterns
        /// in that order.
        /// </summary>
        protected void SetDataGrid()
        {
            int                             row;
            short                           i;

            patternGridView.Rows.Clear();

            // Built-in patterns are 1-based; with a Count of 0 the do-while is skipped entirely.
            i = 1;
            if (i <= this.patterns.Count) {
                do {
                    row = this.patternGridView.Rows.Add();
                    // Tags must be boxed shorts, because the handlers unbox them with a (short)
                    // cast, which would fail on a boxed int.
                    this.patternGridView.Rows[row].Tag = i;
                    string patternName = this.patterns[i].Name;
                    this.patternGridView.Rows[row].Cells[0].Value = patternName;
                    float[] patternValues = this.patterns[i].Pattern;
                    // Column 1 shows the dash values as text, while column 2 holds the same array
                    // for PatternGridView_CellPainting to draw.
                    this.patternGridView.Rows[row].Cells[1].Value = StringConvert.ToString(patternValues);
                    float[] imagePattern = this.patterns[i].Pattern;
                    this.patternGridView.Rows[row].Cells[2].Value = imagePattern;
                    Color nameBackColor = Color.AliceBlue;
                    // The AliceBlue background marks built-in rows; custom rows below keep the
                    // default colour.
                    this.patternGridView.Rows[row].Cells[0].Style.BackColor = nameBackColor;
                    Color patternBackColor = Color.AliceBlue;
                    this.patternGridView.Rows[row].Cells[1].Style.BackColor = patternBackColor;
                    Color imageBackColor = Color.AliceBlue;
                    this.patternGridView.Rows[row].Cells[2].Style.BackColor = imageBackColor;
                    i++;
                } while (i <= this.patterns.Count);
            }

            IEnumerator<ValleLia.Tools.CustomPatterns.Item> enumerator = this.customPatterns.Values.GetEnumerator();
            if (enumerator.MoveNext()) {
                do {
                    ValleLia.Tools.CustomPatterns.Item item = enumerator.Current;
                    row = this.patternGridView.Rows.Add();
                    short itemID = item.ID;
                    this.patternGridView.Rows[row].Tag = itemID;
                    string itemName = item.Name;
                    this.patternGridView.Rows[row].Cells[0].Value = itemName;
                    float[] patternValues = item.Pattern;
                    this.patternGridView.Rows[row].Cells[1].Value = StringConvert.ToString(patternValues);
                    float[] imagePattern = item.Pattern;
                    this.patternGridView.Rows[row].Cells[2].Value = imagePattern;
                } while (enumerator.MoveNext());
            }

            // Adding rows can change the selection and enable the buttons, so they are forced off
            // once the grid is rebuilt.
            this.editButton.Enabled = false;
            this.delButton.Enabled = false;
            GC.KeepAlive(this);
        }

        #region ILocalSettingsCustomPatternsPanel Member

        public virtual void ImportSettings(LocalSettingsData data)
        {
            // The incoming collection is copied, so later edits in the panel do not touch data
            // until ExportSettings.
            this.customPatterns.Copy(data.CustomPatterns);
            SetDataGrid();
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            data.CustomPatterns.Copy(this.customPatterns);
            // Flags the custom patterns as exported so the caller knows this part of data was
            // filled.
            status.ExportCustomPatterns = true;
            GC.KeepAlive(this);
        }

        #endregion

        #region ISharingSettingsPanel member

        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            this.parentDialog = dialog;
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        #endregion

        #region PUBLIC method

        public virtual ValleLia.Tools.CustomPatterns GetCustomPatterns()
        {
            // Returns the live working collection, not a copy, so changes made by the caller show
            // up in the panel's state.
            return this.customPatterns;
        }

        public virtual void SetCustomPatterns(ValleLia.Tools.CustomPatterns customPatterns)
        {
            this.customPatterns.Copy(customPatterns);
            SetDataGrid();
        }

        #endregion

        private void AddButton_Click(object sender, EventArgs e)
        {
            // A false result from the dialog cancels the add before any name search or dialog.
            if (!this.parentDialog.EnterEditMode()) {
                GC.KeepAlive(this);
            } else {
                int                     row;
                string                  patternName;
                ValleLia.Tools.CustomPatterns.Item     patternItem;
                {
                    float[] pattern = null;

                    // 
                    // find unused pattern name
                    //
                    patternName = "NewPattern";
                    {
                        int suffixNo = 1;
                        // A name is taken when either collection's Find returns a positive value.
                        // For example, if "NewPattern" and "NewPattern(2)" both exist, the loop
                        // tries "(2)" and then settles on "NewPattern(3)".
                        while (patterns.Find(patternName) > 0 || customPatterns.Find(patternName) > 0) {
                            suffixNo = suffixNo+1;
                            patternName = string.Format("NewPattern({0})", suffixNo);
                        }
                    }

                    //
                    // get default pattern
                    //
                    if (patternGridView.SelectedRows.Count>0) {
                        // The selected row, built-in or custom, supplies the starting dash values
                        // for the new pattern.
                        int row2 = patternGridView.SelectedRows[0].Index;
                        if (row2 >= 0) {
                            short id = (short)patternGridView.Rows[row2].Tag;
                            // Built-in indexes are checked before custom IDs, so a selected
                            // built-in row is read from patterns.
                            if (patterns.IsEnableIndex(id)) {
                                pattern = this.patterns[id].Pattern;
                            } else if (customPatterns.Contains(id)) {
                                pattern = this.customPatterns[id].Pattern;
                            }
                        }
                    }
                    //
                    // Show Dialog
                    //
                    CustomPatternDialog dialog = new CustomPatternDialog ();
                    dialog.Patterns = this.patterns;
                    dialog.CustomPatterns = this.customPatterns;
                    // CurrentID 0 tells the dialog it is creating a pattern rather than editing an
                    // existing ID.
                    dialog.CurrentID = 0;
                    dialog.PatternName = patternName;
                    if (pattern != null) {
                        dialog.Pattern = pattern;
                    }
                    if (ValleLia.Application.ModalDialog.Show (dialog, this) == DialogResult.OK) {
                        // Add hands back the new item's ID, which is used to fetch the stored item
                        // rather than reusing the dialog's values directly.
                        short id = this.customPatterns.Add (dialog.PatternName, dialog.Pattern);
                        patternItem = this.customPatterns[id];
                        //
                        // add row
                        //
                        row = this.patternGridView.Rows.Add ();
                        short itemID = patternItem.ID;
                        this.patternGridView.Rows[row].Tag = itemID;
                        string itemName = patternItem.Name;
                        this.patternGridView.Rows[row].Cells[0].Value = itemName;
                        float[] patternValues = patternItem.Pattern;
                        this.patternGridView.Rows[row].Cells[1].Value = StringConvert.ToString (patternValues);
                        float[] imagePattern = patternItem.Pattern;
                        this.patternGridView.Rows[row].Cells[2].Value = imagePattern;
                        // Selecting the new row raises SelectionChanged, which turns on Edit and
                        // Delete for it.
                        this.patternGridView.Rows[row].Cells[0].Selected = true;
                    }
                }
                GC.KeepAlive(this);
            }
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            int row = -1;
            ValleLia.Tools.CustomPatterns.Item patternItem;
            if (this.patternGridView.SelectedRows.Count>0) {
                row = this.patternGridView.SelectedRows[0].Index;
            }
            if (row < 0) {
                GC.KeepAlive(this);
                return;
            }

            short id = (short)this.patternGridView.Rows[row].Tag;
            // Built-in rows have no custom item, so this relies on the lookup returning null to
            // turn the edit into a no-op.
            patternItem = this.customPatterns[id];
            if (patternItem == null) {
                GC.KeepAlive(this);
            } else if (!this.parentDialog.EnterEditMode()) {
                GC.KeepAlive(this);
            } else {
                //
                // Show Dialog
                //
                CustomPatternDialog dialog = new CustomPatternDialog ();
                dialog.Patterns = this.patterns;
                dialog.CustomPatterns = this.customPatterns;
                dialog.CurrentID = id;
                dialog.PatternName = patternItem.Name;
                dialog.Pattern = patternItem.Pattern;
                if (ValleLia.Application.ModalDialog.Show (dialog, this) == DialogResult.OK) {
                    // The item is changed in place; its ID and the row's Tag stay the same, so
                    // only the cells are refreshed.
                    patternItem.Name = dialog.PatternName;
                    patternItem.Pattern = dialog.Pattern;
                    {
                        string itemName = patternItem.Name;
                        this.patternGridView.Rows[row].Cells[0].Value = itemName;
                        float[] patternValues = patternItem.Pattern;
                        this.patternGridView.Rows[row].Cells[1].Value = StringConvert.ToString (patternValues);
                        float[] imagePattern = patternItem.Pattern;
                        this.patternGridView.Rows[row].Cells[2].Value = imagePattern;
                    }
                }
                GC.KeepAlive(this);
            }
        }

        private void DelButton_Click(object sender, EventArgs e)
        {
            int row = -1;
            if (this.patternGridView.SelectedRows.Count>0) {
                row = this.patternGridView.SelectedRows[0].Index;
            }
            if (row < 0) {
                GC.KeepAlive(this);
                return;
            }

            // Deletion has no confirmation step beyond the edit-mode gate.
            if (!this.parentDialog.EnterEditMode()) {
                GC.KeepAlive(this);
            } else {
                short id = (short)this.patternGridView.Rows[row].Tag;
                // The collection entry and the grid row are removed together to keep row tags and
                // items in step.
                this.customPatterns.Remove(id);
                this.patternGridView.Rows.RemoveAt(row);
                GC.KeepAlive(this);
            }
        }

		private void ImageScale_SelectedIndexChanged (object sender, EventArgs e)
        {
			// Invalidating forces every sample line to be redrawn with the new scale.
			this.patternGridView.Invalidate ();
			GC.KeepAlive (this);
		}

        private void PatternGridView_SelectionChanged(object sender, EventArgs e)
        {
            int row = -1;
            if (this.patternGridView.SelectedRows.Count>0) {
                row = this.patternGridView.SelectedRows[0].Index;
            }
            if (row < 0) {
                GC.KeepAlive(this);
                return;
            }

            // A row without a Tag leaves the buttons as they were.
            if (this.patternGridView.Rows[row].Tag == null) {
                GC.KeepAlive(this);
            } else {
                short id = (short)this.patternGridView.Rows[row].Tag;
                // Only rows whose ID is in the custom collection may be edited or deleted.
                if (this.customPatterns.Contains(id)) {
                    this.editButton.Enabled = true;
                    this.delButton.Enabled = true;
                } else {
                    this.editButton.Enabled = false;
                    this.delButton.Enabled = false;
                }
                GC.KeepAlive(this);
            }
        }

        private void PatternGridView_CellPainting (object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only data cells of the third column are painted here; headers (RowIndex -1) and
            // other columns use default painting.
            if (e.ColumnIndex == 2 && e.RowIndex >= 0) {
                int i, len;

                // Selected is bit 5 (value 32) of DataGridViewElementStates, so this selectedBit is 1
                // exactly when the cell is selected, and the background is painted with the
                // selection colour.
                byte selectedBit = (byte) (((int) e.State >> 5) & 1);
                Rectangle cellBounds = e.CellBounds;
                // Only the background is painted, so the float[] value is never drawn as text.
                e.PaintBackground (cellBounds, selectedBit != 0 ? true : false);
                // Device pixels per millimetre. At 96 DPI this is 96 / 25.4, about 3.78.
                double mm = e.Graphics.DpiX / (double) 25.4f;
                // Pixels per pattern unit. At 96 DPI and 100% scale this is about 3.78; at 50% it
                // is about 1.89.
                float scale = (float) ((float) (this.imageScale.ValueDouble / 100.0) * mm);
                Color foreColor = new Color ();
                if ((e.State & DataGridViewElementStates.Selected) != 0) {
                    foreColor = e.CellStyle.SelectionForeColor;
                } else {
                    foreColor = e.CellStyle.ForeColor;
                }
                Pen pen = new Pen (foreColor);
                float[] pattern = (float[]) e.Value;
                if (pattern != null && pattern.Length > 0) {
                    // A clone is scaled so the array stored in the cell and the pattern item stay
                    // in pattern units.
                    float[] patternCopy = (float[]) pattern.Clone ();
                    for (i = 0; i < patternCopy.Length; i ++) {
                        // Each length is rounded to whole pixels and kept at least 1. For example,
                        // 2.0 × 3.78 + 0.5 = 8.06 becomes 8, and 0.1 × 3.78 + 0.5 = 0.88 becomes
                        // 0, which is raised to 1.
                        len = (int) ((double) pattern[i] * scale + 0.5);
                        len = len > 0 ? len : 1;
                        patternCopy[i] = len;
                    }
                    // With a pen width of 1, DashPattern lengths are in pixels; a null or empty
                    // pattern leaves the pen solid.
                    pen.DashPattern = patternCopy;
                }
                Rectangle bounds = e.CellBounds;
                int lineY = bounds.Y + bounds.Height / 2;
                e.Graphics.DrawLine (pen, bounds.X, lineY, bounds.Right, lineY);
                pen.Dispose ();
                // Setting Handled stops the grid from painting the cell again over the custom
                // line.
                e.Handled = true;
                GC.KeepAlive(this);
            } else {
                GC.KeepAlive(this);
            }
        }

        private void PatternGridView_CellDoubleClick (object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicking reuses the edit path, so it does nothing on built-in rows.
            EditButton_Click(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                try	{
                    // The finally block makes sure the base control is disposed even if disposing
                    // the components throws.
                    DisposeComponents();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            if (components != null) {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

    }
}
