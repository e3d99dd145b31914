/*
 * Edits a list of fire compartment penetration treatment entries in a two-column grid where each
 * grouping row (Tag null) shows a type name and each entry row (Tag holding a
 * FireCompartmentPartsInfo) belongs to the nearest grouping row above it. The field
 * fireCompartmentPartsInfos is a snapshot that ImportSettings loads and turns into grid rows.
 * UpdateFireCompartmentPartsInfos rebuilds that snapshot from row order before export, cloning and
 * duplicate checks. Add, edit, delete, up/down, drag-drop and CSV load all change the grid rows
 * directly. After rows move, SetPartsType rewrites each entry's PartsType from its group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;

namespace ValleLia.Commands.Architecture
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using ValleLia.Entities;
    using ValleLia.Entities.Architecture;
    using ValleLia.Entities.General;
    using ValleLia.Forms;
    using ValleLia.Tools;
    using Application = ValleLia.Application;
    using Rectangle = System.Drawing.Rectangle;
    using StringCollection = System.Collections.Specialized.StringCollection;

    public class OptionFireCompartmentPartsInfosPanel : UserControl, ILocalSettingFireCompartmentPartsInfos
    {
        private Button delButton;
        private Forms.Controls.FlatButton downButton;
        private Button addButton;
        private Forms.Controls.FlatButton upButton;
        private Button editButton;
        /// <summary>
        /// Row order encodes the grouping. A row with a null Tag is a group header whose cell 0
        /// holds the type name. A row whose Tag is a FireCompartmentPartsInfo is an entry of the
        /// last header above it. Code that inserts or moves rows must keep an entry from ever
        /// standing above the first header.
        /// </summary>
        private Forms.Controls.DataGridView dataGridView;
        private Button buttonCsvLoad;
        private Button buttonCsvSave;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn certificationNumberColumn;
        private IContainer components;
        /// <summary>
        /// Not kept live while the user edits. It is refilled from the grid by
        /// UpdateFireCompartmentPartsInfos, and replaced by ImportSettings.
        /// </summary>
        private FireCompartmentPartsInfos fireCompartmentPartsInfos;
        private bool prgSelectedIndexChange;
        private ILocalSettingsDialog parentDialog;

        /// <summary>
        /// Builds the controls and starts with an empty collection so the grid methods have a
        /// target before ImportSettings runs.
        /// </summary>
        public OptionFireCompartmentPartsInfosPanel()
        {
            // Becomes true only after every step has run. If any step throws, the finally block
            // disposes the base control before the exception leaves the constructor.
            bool disposeIt = false;

            try
            {
                this.InitializeComponent();

                // Applies the DPI-aware default font after the designer layout, so it overrides
                // the font set from resources.
                Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "Treatment material for fire protection compartment penetration";

                this.fireCompartmentPartsInfos = new FireCompartmentPartsInfos();
                // Keeps long column header text on one line, and the header row height still
                // auto-sizes.
                this.dataGridView.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

                // GC.KeepAlive(this) here and in the other methods only keeps this instance
                // reachable up to that point. It does not change any result.
                GC.KeepAlive(this);
                disposeIt = true;
            }
            finally
            {
                if (!disposeIt)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Designer-style setup. The button Click events go to their handlers. The grid allows one
        /// full-row selection, does not let the user add rows, and makes both columns read-only and
        /// not sortable, because sorting would break the header/entry grouping. RowsMove can veto a
        /// drag, RowsMoveInsert widens a dragged header to its whole group, and RowsMoveInserted
        /// re-derives types after the drop.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionFireCompartmentPartsInfosPanel));
            this.delButton = new System.Windows.Forms.Button();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.addButton = new System.Windows.Forms.Button();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.editButton = new System.Windows.Forms.Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.buttonCsvLoad = new System.Windows.Forms.Button();
            this.buttonCsvSave = new System.Windows.Forms.Button();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.certificationNumberColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();

            resources.ApplyResources(this.delButton, "delButton");
            this.delButton.Name = "delButton";
            this.delButton.UseVisualStyleBackColor = true;
            this.delButton.Click += new System.EventHandler(this.DelButton_Click);

            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            this.downButton.ButtonClick += new System.EventHandler(this.DownButton_Click);

            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);

            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            this.upButton.ButtonClick += new System.EventHandler(this.UpButton_Click);

            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.EditButton_Click);

            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.certificationNumberColumn});
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
            this.dataGridView.RowsMoveInsert += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInsert);
            this.dataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.DataGridView_RowsMove);
            this.dataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
            this.dataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);

            resources.ApplyResources(this.buttonCsvLoad, "buttonCsvLoad");
            this.buttonCsvLoad.Name = "buttonCsvLoad";
            this.buttonCsvLoad.UseVisualStyleBackColor = true;
            this.buttonCsvLoad.Click += new System.EventHandler(this.ButtonCsvLoad_Click);

            resources.ApplyResources(this.buttonCsvSave, "buttonCsvSave");
            this.buttonCsvSave.Name = "buttonCsvSave";
            this.buttonCsvSave.UseVisualStyleBackColor = true;
            this.buttonCsvSave.Click += new System.EventHandler(this.ButtonCsvSave_Click);

            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.nameColumn.FillWeight = 170F;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

            this.certificationNumberColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.certificationNumberColumn, "certificationNumberColumn");
            this.certificationNumberColumn.Name = "certificationNumberColumn";
            this.certificationNumberColumn.ReadOnly = true;
            this.certificationNumberColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonCsvSave);
            this.Controls.Add(this.buttonCsvLoad);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.delButton);
            this.Name = "OptionFireCompartmentPartsInfosPanel";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Disposes the designer components first. Base disposal sits in a finally block so it
        /// still runs if component disposal throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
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

        /// <summary>
        /// Replaces the collection instead of clearing it, so nothing from an earlier import is
        /// merged in, then rebuilds all rows from it.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            this.fireCompartmentPartsInfos = new FireCompartmentPartsInfos();
            this.fireCompartmentPartsInfos.Load(data.LocalSettings);

            this.SetGridView();
        }

        /// <summary>
        /// The grid is the current state, so the snapshot is rebuilt from the rows before it is
        /// written back into the settings.
        /// </summary>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            this.UpdateFireCompartmentPartsInfos();
            this.fireCompartmentPartsInfos.Save(data.LocalSettings);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes each entry row's Tag values back into its two cells again, so the text shown
        /// matches the attached objects. Header rows are left as they are.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            int rowIndex;

            this.parentDialog = dialog;

            for (rowIndex = 0; rowIndex < this.dataGridView.Rows.Count; ++rowIndex)
            {
                if (this.dataGridView.Rows[rowIndex].Tag != null)
                {
                    this.ResetItem(rowIndex, this.dataGridView.Rows[rowIndex].Tag as FireCompartmentPartsInfo);
                }
            }

            GC.KeepAlive(this);
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// Syncs the snapshot from the grid and returns a clone. Callers such as the edit dialog
        /// and IsDuplicateAfterRowsMove can change it without touching the panel's field.
        /// </summary>
        public virtual FireCompartmentPartsInfos GetFireCompartmentPartsInfos()
        {
            FireCompartmentPartsInfos ret;

            this.UpdateFireCompartmentPartsInfos();

            // The sync in UpdateFireCompartmentPartsInfos also rewrites PartsType on every row
            // Tag. Any caller of this method therefore refreshes those types as a side effect.
            ret = this.fireCompartmentPartsInfos.Clone();

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Inserts an entry at the end of its type's group and returns the row index.
        /// GetItemInsertIndex may append a new header first, so the returned index is always read
        /// after that call.
        /// </summary>
        private int AddItem(FireCompartmentPartsInfo info)
        {
            int index;

            // Example: for rows [H:A, a1, H:B] and type A, the result is 2, so the new row lands
            // between a1 and H:B.
            index = this.GetItemInsertIndex(info.PartsType);
            this.dataGridView.Rows.Insert(index, new object[] { "" });

            this.ResetItem(index, info);

            return index;
        }

        /// <summary>
        /// Setting the Tag is what makes a row an entry row. CellPainting draws column 0 of an
        /// entry from Tag.PartsName, not from the cell value written here.
        /// </summary>
        private void ResetItem(int index, FireCompartmentPartsInfo info)
        {
            this.dataGridView.Rows[index].Tag = info;
            this.dataGridView.Rows[index].Cells[0].Value = info.PartsName;
            this.dataGridView.Rows[index].Cells[1].Value = info.CertificationNumber;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a header row at the very end of the grid. An empty or null type becomes "Unset",
        /// and column 1 is set to an empty string so CellPainting has a value to draw.
        /// </summary>
        private void AddType(string type)
        {
            if (String.IsNullOrEmpty(type))
            {
                type = "Unset";
            }

            this.dataGridView.Rows.Add(new object[] { type, "" });

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the row index just past the last entry of the given type's group. Only header
        /// rows are looked at. After the matching header, the next header's index is the answer. If
        /// no header follows, the answer is Rows.Count. If no header matches, one is appended, and
        /// the answer is the new Count, just after it.
        /// </summary>
        private int GetItemInsertIndex(string type)
        {
            int rowIndex;
            int position = -1;
            bool match = false;

            // Example for rows [H:A, a1, H:B, b1]. Type A matches at 0 and stops at the header at
            // 2, giving 2. Type B matches at 2 with no header after it, giving 4. Type C finds no
            // match, so H:C is appended at 4 and the result is 5.
            for (rowIndex = 0; rowIndex < this.dataGridView.Rows.Count; ++rowIndex)
            {
                if (this.dataGridView.Rows[rowIndex].Tag != null)
                {
                    continue;
                }
                if (match)
                {
                    position = rowIndex;
                    break;
                }
                // The match flag is set here and only checked on the next header row. That is why
                // the break happens one header after the matching one.
                match = this.dataGridView.Rows[rowIndex].Cells[0].Value.ToString() == type;
            }

            if (!match)
            {
                this.AddType(type);
            }

            if (position < 0)
            {
                position = this.dataGridView.Rows.Count;
            }

            GC.KeepAlive(this);
            return position;
        }

        /// <summary>
        /// All five buttons, CSV save included, are enabled or disabled together, depending only on
        /// whether a row is selected. The row's kind does not matter.
        /// </summary>
        private void UpdateButtonState()
        {
            if (this.dataGridView.SelectedRows.Count > 0
                 && this.dataGridView.SelectedRows[0].Index >= 0)
            {
                this.editButton.Enabled = true;
                this.delButton.Enabled = true;
                this.upButton.Enabled = true;
                this.downButton.Enabled = true;
                this.buttonCsvSave.Enabled = true;
            }
            else
            {
                this.editButton.Enabled = false;
                this.delButton.Enabled = false;
                this.upButton.Enabled = false;
                this.downButton.Enabled = false;
                this.buttonCsvSave.Enabled = false;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the snapshot in row order. Each header row sets the current type name. Each
        /// entry row's Tag gets that type written into it in place, and a clone is added to the
        /// collection.
        /// </summary>
        private void UpdateFireCompartmentPartsInfos()
        {
            int rowIndex;
            string name = null;
            FireCompartmentPartsInfo info;

            // Clearing first means the collection's order and content follow the grid exactly.
            // Entries that were deleted from the grid drop out.
            this.fireCompartmentPartsInfos.PartsInfos.Clear();

            for (rowIndex = 0; rowIndex < this.dataGridView.Rows.Count; ++rowIndex)
            {
                // An entry row above every header would take the initial null name. The insert and
                // move paths keep entries below the first header.
                if (this.dataGridView.Rows[rowIndex].Tag == null)
                {
                    name = this.dataGridView.Rows[rowIndex].Cells[0].Value.ToString();
                }
                else
                {
                    info = (FireCompartmentPartsInfo)this.dataGridView.Rows[rowIndex].Tag;
                    info.PartsType = name;

                    // A clone is stored so later edits to row Tags do not reach the collection
                    // until the next sync.
                    this.fireCompartmentPartsInfos.PartsInfos.Add(info.Clone());
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds all rows from the collection. Each entry goes through AddItem, so entries of
        /// one type end up together even if they are interleaved in the collection, and headers
        /// appear in the order their types first occur.
        /// </summary>
        private void SetGridView()
        {
            this.dataGridView.Rows.Clear();

            foreach (FireCompartmentPartsInfo info in this.fireCompartmentPartsInfos.PartsInfos)
            {
                // Cloning keeps row Tags separate from the objects held in the collection.
                this.AddItem(info.Clone());
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same walk as UpdateFireCompartmentPartsInfos, but it only rewrites each entry Tag's
        /// PartsType from the header above it. The collection is not touched. It runs after moves,
        /// because a row may have crossed into another group.
        /// </summary>
        private void SetPartsType()
        {
            int rowIndex;
            string name = null;

            for (rowIndex = 0; rowIndex < this.dataGridView.Rows.Count; ++rowIndex)
            {
                if (this.dataGridView.Rows[rowIndex].Tag == null)
                {
                    name = this.dataGridView.Rows[rowIndex].Cells[0].Value.ToString();
                }
                else
                {
                    ((FireCompartmentPartsInfo)this.dataGridView.Rows[rowIndex].Tag).PartsType = name;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true when putting the entry at srcIndex into the group of the row at dstIndex
        /// would clash with an existing entry. Callers pass only entry rows as srcIndex, because a
        /// null Tag would make the Clone call fail.
        /// </summary>
        private bool IsDuplicateAfterRowsMove(int srcIndex, int dstIndex)
        {
            FireCompartmentPartsInfo srcInfo, newInfo;
            string name;
            FireCompartmentPartsInfos fireCompartmentPartsInfos;
            FireCompartmentPartsInfo dstInfo;

            // A fresh snapshot, so the check sees the current grid. Taking it also resyncs every
            // Tag's PartsType.
            fireCompartmentPartsInfos = this.GetFireCompartmentPartsInfos();
            srcInfo = this.dataGridView.Rows[srcIndex].Tag as FireCompartmentPartsInfo;
            dstInfo = this.dataGridView.Rows[dstIndex].Tag as FireCompartmentPartsInfo;
            newInfo = srcInfo.Clone();
            // Removes the moving entry from the snapshot before the Exists check, then gives its
            // copy the destination type.
            fireCompartmentPartsInfos.RemovePartsInfo(newInfo);

            // The destination type is the destination row's PartsType if that row is an entry, or
            // its own text if it is a header.
            if (dstInfo != null)
            {
                name = dstInfo.PartsType;
            }
            else
            {
                name = this.dataGridView.Rows[dstIndex].Cells[0].Value.ToString();
            }

            newInfo.PartsType = name;
            var ret = fireCompartmentPartsInfos.Exists(newInfo);

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Opens the edit dialog for a new entry, prefilled from the selection. On OK the entry
        /// goes below the selected row when it stays in that row's type, and otherwise to the end
        /// of its type's group.
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            FireCompartmentPartsInfos fireCompartmentPartsInfos;
            int index;
            FireCompartmentPartsInfo info;
            OptionFireCompartmentPartsInfosEditDialog dialog;
            string partsType, partsName;
            FireCompartmentPartsInfo si;

            // The snapshot is handed to the dialog. Taking it also resyncs PartsType on row Tags,
            // so the si.PartsType read below is current.
            fireCompartmentPartsInfos = this.GetFireCompartmentPartsInfos();

            partsType = "";
            partsName = "";
            index = -1;

            if (this.dataGridView.SelectedRows.Count > 0
                 && this.dataGridView.SelectedRows[0].Index >= 0)
            {
                index = this.dataGridView.SelectedRows[0].Index;

                // A selected header prefills only the type. A selected entry prefills both its
                // type and its name.
                if (this.dataGridView.Rows[index].Tag == null)
                {
                    partsType = this.dataGridView.Rows[index].Cells[0].Value.ToString();
                    partsName = "";
                }
                else
                {
                    si = (FireCompartmentPartsInfo)this.dataGridView.Rows[index].Tag;
                    if (si != null)
                    {
                        partsType = si.PartsType;
                        partsName = si.PartsName;
                    }
                }
            }

            dialog = new OptionFireCompartmentPartsInfosEditDialog(fireCompartmentPartsInfos, false);
            dialog.PartsType = partsType;
            dialog.PartsName = partsName;

            if (Application.ModalDialog.Show(dialog, "Cmd.Architecture.OptionFireCompartmentPartsInfosEditDialog.Size") == DialogResult.OK)
            {
                info = new FireCompartmentPartsInfo();
                if (String.IsNullOrEmpty(dialog.PartsType))
                {
                    info.PartsType = "Unset";
                }
                else
                {
                    info.PartsType = dialog.PartsType;
                }
                info.PartsName = dialog.PartsName;
                info.CertificationNumber = dialog.CertificationNumber;

                // Example: with header "A" selected at row 0 and type A kept, the new row is
                // inserted at 1, the top of the group. If the dialog's type differs from the
                // selection's, AddItem puts the row at the end of that type's group and creates
                // the header if needed.
                if (index >= 0 && !String.IsNullOrEmpty(partsType) && partsType == info.PartsType)
                {
                    ++index;
                    this.dataGridView.Rows.Insert(index, new object[] { "" });
                    this.ResetItem(index, info);
                }
                else
                {
                    index = this.AddItem(info);
                }
                this.dataGridView.Rows[index].Selected = true;

                if (!this.dataGridView.Rows[index].Displayed)
                {
                    this.dataGridView.FirstDisplayedScrollingRowIndex = index;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Header rows are renamed through a name prompt. Entry rows are re-edited in the entry
        /// dialog. A changed type moves the entry into the other group.
        /// </summary>
        private void EditButton_Click(object sender, EventArgs e)
        {
            OptionFireCompartmentPartsInfosEditDialog dialog;
            string name = null;
            int index;
            FireCompartmentPartsInfo info, newInfo;
            int newIndex;

            if (this.dataGridView.SelectedRows.Count > 0)
            {
                index = this.dataGridView.SelectedRows[0].Index;

                if (index >= 0)
                {
                    // Renaming a header only changes its cell. Entries under it pick up the new
                    // name the next time SetPartsType or UpdateFireCompartmentPartsInfos runs.
                    if (this.dataGridView.Rows[index].Tag == null)
                    {
                        string type;
                        StringCollection keeps;

                        type = this.dataGridView.Rows[index].Cells[0].Value.ToString();
                        keeps = new StringCollection();

                        // Collects every other header's name and passes the list to
                        // NameInputDialog. The current name itself is left out.
                        for (int i = 0; i < this.dataGridView.Rows.Count; ++i)
                        {
                            if (this.dataGridView.Rows[i].Tag == null)
                            {
                                string s = this.dataGridView.Rows[i].Cells[0].Value.ToString();
                                if (type != s)
                                {
                                    keeps.Add(s);
                                }
                            }
                        }

                        name = null;
                        if (NameInputDialog.Show("Editing of processing materials", "Treatment material", type, keeps, ref name) == DialogResult.OK)
                        {
                            this.dataGridView.Rows[index].Cells[0].Value = name;
                            this.dataGridView.InvalidateRow(index);
                        }
                    }
                    else
                    {
                        // The dialog gets a snapshot of all entries, the edit flag set to true,
                        // and the original entry in BfEditPartsInfo.
                        FireCompartmentPartsInfos currentInfos = this.GetFireCompartmentPartsInfos();
                        info = (FireCompartmentPartsInfo)this.dataGridView.Rows[index].Tag;
                        dialog = new OptionFireCompartmentPartsInfosEditDialog(currentInfos, true);
                        dialog.PartsType = info.PartsType;
                        dialog.PartsName = info.PartsName;
                        dialog.CertificationNumber = info.CertificationNumber;
                        dialog.BfEditPartsInfo = info;

                        if (Application.ModalDialog.Show(dialog, "Cmd.Architecture.OptionFireCompartmentPartsInfosEditDialog.Size") ==
                             DialogResult.OK)
                        {
                            newInfo = new FireCompartmentPartsInfo();
                            if (String.IsNullOrEmpty(dialog.PartsType))
                            {
                                newInfo.PartsType = "Unset";
                            }
                            else
                            {
                                newInfo.PartsType = dialog.PartsType;
                            }
                            newInfo.PartsName = dialog.PartsName;
                            newInfo.CertificationNumber = dialog.CertificationNumber;

                            // If the type is unchanged, the row is refilled in place and keeps its
                            // position.
                            if (newInfo.PartsType == info.PartsType)
                            {
                                this.ResetItem(index, newInfo);
                                this.dataGridView.InvalidateRow(index);
                            }
                            else
                            {
                                // If the type changed, the row is removed and re-added at the end
                                // of the new type's group, with a new header if none exists. The
                                // moved row becomes selected.
                                this.dataGridView.Rows.RemoveAt(index);
                                newIndex = this.AddItem(newInfo);
                                this.dataGridView.Rows[newIndex].Selected = true;
                                this.dataGridView.InvalidateRow(newIndex);
                            }
                        }
                    }
                    GC.KeepAlive(this);
                    return;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Deletes the selected row. Deleting an entry just removes it. Deleting a header moves
        /// that group's entries into the "Unset" group, after confirmation, and an "Unset" header
        /// with entries is refused.
        /// </summary>
        private void DelButton_Click(object sender, EventArgs e)
        {
            int index;
            List<DataGridViewRow> rowStack;
            int position;

            if (this.dataGridView.SelectedRows.Count > 0)
            {
                index = this.dataGridView.SelectedRows[0].Index;

                if (index >= 0)
                {
                    // A header with no entries after it, because the next row is a header or there
                    // is no next row, is deleted with no prompt. This includes an empty "Unset"
                    // header.
                    if (this.dataGridView.Rows[index].Tag == null)
                    {
                        if (index < this.dataGridView.Rows.Count - 1)
                        {
                            if (this.dataGridView.Rows[index + 1].Tag != null)
                            {
                                // Refused because the entries would have to move into the very
                                // group being deleted.
                                if (this.dataGridView.Rows[index].Cells[0].Value.ToString() == "Unset")
                                {
                                    Application.MessageBox.ShowWarning("Unset processing materials cannot be deleted. Please move to another processing material and then delete it.", "Deletion of processing material");

                                    GC.KeepAlive(this);
                                    return;
                                }
                                if (Application.MessageBox.Show("The name belonging to the specified processing material will be the unset processing material.", "Deletion of processing material", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
                                {
                                    GC.KeepAlive(this);
                                    return;
                                }
                            }
                        }

                        // After the header is removed, its entry rows slide up to the same index.
                        // They are taken off one by one until a header or the end of the grid is
                        // reached.
                        rowStack = new List<DataGridViewRow>();

                        this.dataGridView.Rows.RemoveAt(index);

                        if (index < this.dataGridView.Rows.Count)
                        {
                            while (this.dataGridView.Rows[index].Tag != null)
                            {
                                rowStack.Add(this.dataGridView.Rows[index]);
                                this.dataGridView.Rows.RemoveAt(index);

                                if (index >= this.dataGridView.Rows.Count)
                                {
                                    break;
                                }
                            }
                        }

                        if (rowStack.Count > 0)
                        {
                            // May append an "Unset" header if none is left. The collected rows are
                            // then inserted in their original order at the end of that group.
                            position = this.GetItemInsertIndex("Unset");

                            for (index = 0; index < rowStack.Count; ++index)
                            {
                                // Example: [H:A, a1, a2, H:Unset, u1] with H:A deleted leaves
                                // [H:Unset, u1]. The position is 2, so the result is [H:Unset, u1,
                                // a1, a2]. The moved Tags keep their old PartsType until the next
                                // sync.
                                this.dataGridView.Rows.Insert(index + position, rowStack[index]);
                                rowStack[index].Visible = true;
                            }
                        }
                    }
                    else
                    {
                        this.dataGridView.Rows.RemoveAt(index);
                    }

                    GC.KeepAlive(this);
                    return;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Moves the selected row up. A header swaps its whole group with the group above. An entry
        /// moves up one row and may join the previous group.
        /// </summary>
        private void UpButton_Click(object sender, EventArgs e)
        {
            int index;
            int it_end, it_top;
            int selectedSize;
            System.Windows.Forms.DataGridViewRow row;
            int backUpIndex;

            if (this.dataGridView.SelectedRows.Count > 0)
            {
                index = this.dataGridView.SelectedRows[0].Index;

                if (index > 0)
                {
                    if (this.dataGridView.Rows[index].Tag == null)
                    {
                        it_end = -1;
                        it_top = -1;
                        int it_next = -1;

                        // Scans header rows from the top. it_top is the last header before the
                        // selected one, it_end is the selected header, and it_next is the next
                        // header after it, or the row count. If the first header is the one
                        // selected, the scan stops with nothing to move.
                        for (index = 0; index < this.dataGridView.Rows.Count; ++index)
                        {
                            if (this.dataGridView.Rows[index].Tag == null)
                            {
                                if (this.dataGridView.Rows[index].Selected)
                                {
                                    if (it_top < 0)
                                    {
                                        break;
                                    }
                                    it_end = index;
                                }
                                else
                                {
                                    if (it_end >= 0)
                                    {
                                        it_next = index;
                                        break;
                                    }
                                    it_top = index;
                                }
                            }
                        }

                        if (it_end >= 0 && it_top >= 0)
                        {
                            if (it_next < 0)
                            {
                                it_next = this.dataGridView.Rows.Count;
                            }

                            // selectedSize is the row count of the previous group, header
                            // included. Moving its first row to just before it_next that many
                            // times rotates that group below the selected group.
                            selectedSize = it_end - it_top;

                            // Example: [H:A, a1, H:B, b1, b2, H:C] with B selected gives top 0,
                            // end 2, next 5 and size 2. The result is [H:B, b1, b2, H:A, a1, H:C].
                            // Entries keep their Tags, so no type changes.
                            for (int rotate = selectedSize; rotate > 0; --rotate)
                            {
                                row = this.dataGridView.Rows[it_top];
                                this.dataGridView.Rows.RemoveAt(it_top);
                                this.dataGridView.Rows.Insert(it_next - 1, row);
                            }
                        }
                    }
                    else if (index > 1 && (index <= 2 || !this.IsDuplicateAfterRowsMove(index, index - 2)))
                    {
                        // Swaps the selected entry with the row above it. Index must be above 1 so
                        // an entry never rises above the first header. When the row above is a
                        // header, the entry takes the type of row index-2, which is what the
                        // duplicate check is run against when the index is above 2.
                        backUpIndex = index - 1;

                        row = this.dataGridView.Rows[backUpIndex];
                        this.dataGridView.Rows.RemoveAt(backUpIndex);
                        this.dataGridView.Rows.Insert(index, row);

                        this.SetPartsType();
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Moves the selected row down. A header swaps its whole group with the group below. An
        /// entry moves down one row and may join the next group.
        /// </summary>
        private void DownButton_Click(object sender, EventArgs e)
        {
            int index;
            int it_end, it_top;
            int selectedSize;
            System.Windows.Forms.DataGridViewRow row;
            int backUpIndex;

            if (this.dataGridView.SelectedRows.Count > 0)
            {
                index = this.dataGridView.SelectedRows[0].Index;

                if (index >= 0 && index < this.dataGridView.Rows.Count - 1)
                {
                    if (this.dataGridView.Rows[index].Tag == null)
                    {
                        // Scans from the bottom. Each unselected header shifts it_top into it_end
                        // and sets it_top to the row just above that header. At the selected
                        // header, it_top is the last row of the selected group and it_end is the
                        // last row of the group below.
                        it_end = -1;
                        it_top = this.dataGridView.Rows.Count - 1;
                        for (index = this.dataGridView.Rows.Count - 1; index >= 0; --index)
                        {
                            if (this.dataGridView.Rows[index].Tag == null)
                            {
                                if (this.dataGridView.Rows[index].Selected)
                                {
                                    break;
                                }
                                it_end = it_top;
                                it_top = index - 1;
                            }
                        }

                        // Example: [H:A, a1, H:B, b1, H:C] with A selected gives index 0, it_top
                        // 1, it_end 3 and size 2. Moving row 3 to 0 twice gives [H:B, b1, H:A, a1,
                        // H:C]. For the last header, it_end stays -1 and nothing moves.
                        if (index >= 0 && it_end >= 0 && it_top >= 0)
                        {
                            selectedSize = it_end - it_top;

                            for (int rotate = selectedSize; rotate > 0; --rotate)
                            {
                                row = this.dataGridView.Rows[it_end];
                                this.dataGridView.Rows.RemoveAt(it_end);
                                this.dataGridView.Rows.Insert(index, row);
                            }
                        }
                    }
                    else
                    {
                        // The row below is moved above the selected entry. If that row is a
                        // header, the entry enters its group, so the check uses the header's name.
                        backUpIndex = index + 1;
                        if (!this.IsDuplicateAfterRowsMove(index, backUpIndex))
                        {
                            row = this.dataGridView.Rows[backUpIndex];
                            this.dataGridView.Rows.RemoveAt(backUpIndex);
                            this.dataGridView.Rows.Insert(index, row);

                            this.SetPartsType();
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            this.UpdateButtonState();
        }

        /// <summary>
        /// Header cells (RowIndex -1) are ignored. A double-click on any grid row opens the same
        /// edit path as the Edit button.
        /// </summary>
        private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                this.EditButton_Click(sender, e);
                return;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Custom-draws header rows and the name column of entry rows. Column 1 of entry rows keeps
        /// default painting.
        /// </summary>
        private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            Forms.Controls.DataGridView gridView = this.dataGridView;

            if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                Rectangle r;
                bool selected;

                if (e.RowIndex < gridView.Rows.Count)
                {
                    r = e.CellBounds;
                    selected = (e.State & DataGridViewElementStates.Selected) != 0;

                    // Header rows are filled AliceBlue unless selected, and their cell value text
                    // is indented 5 device pixels. This happens in both columns, and column 1 of a
                    // header holds an empty string.
                    if (this.dataGridView.Rows[e.RowIndex].Tag == null)
                    {
                        if (selected)
                        {
                            e.PaintBackground(r, selected);
                        }
                        else
                        {
                            Forms.ControlPaint.FillRectangle(e.Graphics, r, Color.AliceBlue);
                            e.Paint(r, DataGridViewPaintParts.Border);
                        }
                        r.X += Application.DpiHelper.ToDevice(5);
                        r.Width -= Application.DpiHelper.ToDevice(5);

                        if (selected)
                        {
                            Forms.ControlPaint.DrawTextItem(e.Graphics, e.Value.ToString(), e.CellStyle.Font, r, e.CellStyle.SelectionForeColor);
                        }
                        else
                        {
                            Forms.ControlPaint.DrawTextItem(e.Graphics, e.Value.ToString(), e.CellStyle.Font, r, e.CellStyle.ForeColor);
                        }

                        e.Handled = true;
                    }
                    else if (e.ColumnIndex == 0)
                    {
                        // Entry names are indented 27 device pixels, more than the 5 used for
                        // headers, so entries appear nested under their header. The name comes
                        // from the Tag.
                        FireCompartmentPartsInfo info;

                        info = (FireCompartmentPartsInfo)this.dataGridView.Rows[e.RowIndex].Tag;
                        e.PaintBackground(r, selected);

                        r.X += Application.DpiHelper.ToDevice(27);
                        r.Width -= Application.DpiHelper.ToDevice(27);

                        if (selected)
                        {
                            Forms.ControlPaint.DrawTextItem(e.Graphics, info.PartsName, e.CellStyle.Font, r, e.CellStyle.SelectionForeColor);
                        }
                        else
                        {
                            Forms.ControlPaint.DrawTextItem(e.Graphics, info.PartsName, e.CellStyle.Font, r, e.CellStyle.ForeColor);
                        }

                        r = e.CellBounds;
                        e.Paint(r, DataGridViewPaintParts.Border);
                        e.Handled = true;
                    }

                    GC.KeepAlive(this);
                    return;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Can veto a drag-drop move by setting RowsMove to false. Only RowIndexes[0], the first
        /// dragged row, decides the outcome.
        /// </summary>
        private void DataGridView_RowsMove(object sender, Forms.Controls.DataGridViewRowsMoveEventArgs e)
        {
            DataGridViewRow targetRow, indexRow;
            int index;
            int rowCount;
            int lastIndex;

            index = e.RowIndexes[0];
            indexRow = this.dataGridView.Rows[index];
            rowCount = this.dataGridView.RowCount;

            // Dropping past the last row is allowed for a header. For an entry, it is allowed only
            // if joining the group of the current last row creates no duplicate.
            if (e.TargetRowIndex >= rowCount)
            {
                if (indexRow.Tag != null)
                {
                    lastIndex = e.TargetRowIndex - 1;

                    if (this.IsDuplicateAfterRowsMove(e.RowIndexes[0], lastIndex))
                    {
                        e.RowsMove = false;
                    }
                }

                GC.KeepAlive(this);
                return;
            }

            targetRow = this.dataGridView.Rows[e.TargetRowIndex];

            // A dragged header may only land on another header row, so it never splits an existing
            // group.
            if (indexRow.Tag == null)
            {
                if (targetRow.Tag != null)
                {
                    e.RowsMove = false;
                }
            }
            else if (targetRow.Index == 0)
            {
                // No entry may be dropped at row 0, where it would stand above every header and
                // have no type.
                e.RowsMove = false;
            }
            else
            {
                // The check uses the row just above the target index, whose group the entry would
                // join.
                lastIndex = e.TargetRowIndex - 1;
                if (this.IsDuplicateAfterRowsMove(e.RowIndexes[0], lastIndex))
                {
                    e.RowsMove = false;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// When the dragged row is a header, RowIndexes is widened to the header plus all entry
        /// rows directly under it, so the group moves as one block.
        /// </summary>
        private void DataGridView_RowsMoveInsert(object sender, Forms.Controls.DataGridViewRowsMoveInsertEventArgs e)
        {
            int index, count;
            int position;
            int i;
            int[] it;

            index = e.RowIndexes[0];
            if (this.dataGridView.Rows[index].Tag == null)
            {
                position = 0;
                i = index + 1;
                if (i < this.dataGridView.Rows.Count)
                {
                    while (this.dataGridView.Rows[i].Tag != null)
                    {
                        ++position;
                        ++i;
                        if (i >= this.dataGridView.Rows.Count)
                        {
                            break;
                        }
                    }

                    // Example: a header at 3 with entries at 4 and 5 gives position 2 and count 3,
                    // so RowIndexes becomes [3, 4, 5]. A header with no entries is left as a
                    // single index.
                    if (position > 0)
                    {
                        count = position + 1;
                        it = new int[count];
                        for (i = 0; i < count; ++i)
                        {
                            it[i] = i + index;
                        }
                        e.RowIndexes = it;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// After a drop, every entry's type is derived again from its new group.
        /// </summary>
        private void DataGridView_RowsMoveInserted(object sender, Forms.Controls.DataGridViewRowsMoveInsertEventArgs e)
        {
            this.SetPartsType();
        }

        /// <summary>
        /// Imports entries from a CSV file, replacing the grid or appending to it, as chosen in the
        /// load dialog. Entries already present, or repeated earlier in the file, are skipped.
        /// </summary>
        private void ButtonCsvLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog;
            FireCompartmentPartsInfo info;
            List<string> line;
            int index;
            CSVDocument csv;

            OptionFireCompartmentPartsInfosCSVLoadDialog loadDlg = new OptionFireCompartmentPartsInfosCSVLoadDialog();

            if (Application.ModalDialog.Show(loadDlg) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Application.Parameters.GetDirectory("OptionFireCompartmentPartsInfosCSVLoadDialog.SaveFolder");
            openFileDialog.Filter = "CSV(Comma Separated Value) (*.csv)|*.csv";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "CSV reading";
            if (Application.ModalDialog.Show(openFileDialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            // Saves the chosen folder under the same key the save dialog uses, so loading and
            // saving start in one shared folder.
            Application.Parameters.set_String("OptionFireCompartmentPartsInfosCSVLoadDialog.SaveFolder", Path.GetDirectoryName(openFileDialog.FileName));

            csv = new CSVDocument();
            // The file is read as Shift_JIS, matching the encoding ButtonCsvSave_Click writes.
            if (!csv.Load(openFileDialog.FileName, false, Encoding.GetEncoding("shift_jis")))
            {
                Application.MessageBox.ShowWarning("Failed in the reading of the CSV file.", "CSV reading");
                GC.KeepAlive(this);
                return;
            }

            // In replace mode the grid is cleared after the file has loaded, so a failed read
            // leaves the existing rows untouched.
            if (!loadDlg.IsAdd)
            {
                this.dataGridView.Rows.Clear();
            }

            for (index = 1; index < csv.LineCount; ++index)
            {
                line = csv[index];
                if (line == null || line.Count < 3)
                {
                    continue;
                }
                info = new FireCompartmentPartsInfo();
                if (String.IsNullOrEmpty(line[0]))
                {
                    info.PartsType = "Unset";
                }
                else
                {
                    // Backslashes in all three fields become spaces. An empty type becomes
                    // "Unset".
                    info.PartsType = line[0].Replace("\\", " ");
                }
                info.PartsName = line[1].Replace("\\", " ");
                info.CertificationNumber = line[2].Replace("\\", " ");

                // The snapshot is resynced for each line, so rows added for earlier lines take
                // part in the Exists check. This also leaves the field matching the grid once
                // loading ends.
                this.UpdateFireCompartmentPartsInfos();
                if (!this.fireCompartmentPartsInfos.Exists(info))
                {
                    this.AddItem(info);
                }
            }
        }

        /// <summary>
        /// Writes every entry row to a CSV file, in grid order, as type, name and certification
        /// number, using the type of the header above each entry.
        /// </summary>
        private void ButtonCsvSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog;
            int index;
            string[] line;
            CSVDocument csv;
            string type;

            saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory("OptionFireCompartmentPartsInfosCSVLoadDialog.SaveFolder");
            saveFileDialog.Filter = "CSV(Comma Separated Value) (*.csv)|*.csv";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.DefaultExt = "csv";
            // Example default name: the fixed title, " - ", then today's date as MMddyyyy.
            // GetUniqueFileName then adjusts the name against the files in the starting folder.
            saveFileDialog.FileName = "Setting of treatment material for fire protection compartment penetration" + " - " + DateTime.Today.ToString("MMddyyyy");
            saveFileDialog.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
            saveFileDialog.Title = "Save it into CSV";
            if (Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            Application.Parameters.set_String("OptionFireCompartmentPartsInfosCSVLoadDialog.SaveFolder", Path.GetDirectoryName(saveFileDialog.FileName));

            csv = new CSVDocument();

            // This caption line is the line that ButtonCsvLoad_Click skips.
            line = new string[3];
            line[0] = "Classification";
            line[1] = "Treatment material";
            line[2] = "Certification number";
            csv.AddLine(line);

            type = null;

            // Header rows only set the current type. Entry rows take their name and certification
            // number from the cell values written by ResetItem.
            for (index = 0; index < this.dataGridView.Rows.Count; ++index)
            {
                if (this.dataGridView.Rows[index].Tag == null)
                {
                    type = this.dataGridView.Rows[index].Cells[0].Value.ToString();
                    continue;
                }

                line = new string[3];
                line[0] = type;
                line[1] = this.dataGridView.Rows[index].Cells[0].Value.ToString();
                line[2] = this.dataGridView.Rows[index].Cells[1].Value.ToString();
                csv.AddLine(line);
            }
            // Shift_JIS, the same encoding ButtonCsvLoad_Click reads.
            csv.Save(saveFileDialog.FileName, Encoding.GetEncoding("shift_jis"));

            GC.KeepAlive(this);
        }
    }
}
