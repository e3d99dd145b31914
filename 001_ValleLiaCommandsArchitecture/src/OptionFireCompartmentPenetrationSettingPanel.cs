/*
 * Shows fire compartment penetration items in a read-only grid, one row per item, where each row's
 * Tag holds the item itself. ImportSettings loads the settings from local settings data and fills
 * the grid. The add, copy, edit, delete and up/down buttons change only the rows. ExportSettings
 * rebuilds the item list from the row Tags in grid order and saves it. UpdatePanel must run before
 * add, copy or edit, because those call Clone on the lookup data it stores. Rows are kept grouped
 * by target structure and kind: new or regrouped items go after their group's last row, and moves
 * across a group boundary are held in place.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Architecture
{
    public partial class OptionFireCompartmentPenetrationSettingPanel : UserControl, ILocalSettingsPanel
    {
        /// <summary>
        /// Columns are added in the order Column11, Column10, Column1 to Column9, so SetRow's
        /// column index 0 is Column11, index 1 is Column10 and index 2 is Column1.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private FlatButton addButton;
        private FlatButton copyButton;
        private FlatButton editButton;
        private FlatButton deleteButton;
        /// <summary>
        /// The up and down buttons are wired through the grid's RowsUpButton and RowsDownButton
        /// properties, so they have no click handlers here; their moves pass through
        /// DataGridView_RowsMove.
        /// </summary>
        private FlatButton upButton;
        private FlatButton downButton;
        private System.Windows.Forms.Label label1;
        private FlatButton detailSettingButton;
        private DataGridViewTextBoxColumn Column11;
        private DataGridViewTextBoxColumn Column10;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewTextBoxColumn Column6;
        private DataGridViewTextBoxColumn Column7;
        private DataGridViewTextBoxColumn Column8;
        private DataGridViewTextBoxColumn Column9;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Working copy created by ImportSettings. Export clears its item list and refills it from
        /// the rows, while the detail panel writes CheckDamperDistance straight into it.
        /// </summary>
        private FireCompartmentPenetrationSettings settings;
        /// <summary>
        /// This lookup data and the three fields below are set by UpdatePanel; each add or edit
        /// dialog receives Clone results of them rather than the fields themselves.
        /// </summary>
        private FireCompartmentPartsInfos partsInfos;
        private WallInfos wallInfos;
        private FloorMaterialInfos floorMaterialInfos;
        private FireCompartmentTypes fireCompartmentTypes;
        /// <summary>
        /// Holds the most recently opened drop-down; DetailSettingDlg_DialogClosed reads its value
        /// back through this field.
        /// </summary>
        private OptionFireCompartmentPenetrationSettingDetailPanel detailPanel;

        public OptionFireCompartmentPenetrationSettingPanel()
        {
            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text and layout come from the resource file through ApplyResources. The grid is
        /// read-only with single full-row selection, so every change goes through the buttons,
        /// dialogs and row moves.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFireCompartmentPenetrationSettingPanel));
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.downButton = new FlatButton();
            this.upButton = new FlatButton();
            this.addButton = new FlatButton();
            this.copyButton = new FlatButton();
            this.editButton = new FlatButton();
            this.deleteButton = new FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.detailSettingButton = new FlatButton();
            this.Column11 = new DataGridViewTextBoxColumn();
            this.Column10 = new DataGridViewTextBoxColumn();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewTextBoxColumn();
            this.Column5 = new DataGridViewTextBoxColumn();
            this.Column6 = new DataGridViewTextBoxColumn();
            this.Column7 = new DataGridViewTextBoxColumn();
            this.Column8 = new DataGridViewTextBoxColumn();
            this.Column9 = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = SystemColors.Window;
            this.dataGridView.ColumnHeadersWrapMode = DataGridViewTriState.True;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.Column11,
            this.Column10,
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column6,
            this.Column7,
            this.Column8,
            this.Column9});
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.RowsMove += new DataGridViewRowsMoveEventHandler(this.DataGridView_RowsMove);
            this.dataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
            this.dataGridView.SelectionChanged += new EventHandler(this.DataGridView_SelectionChanged);
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.BackColor = SystemColors.Control;
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            this.downButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.BackColor = SystemColors.Control;
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            this.upButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.BackColor = SystemColors.Control;
            this.addButton.FlatStyle = false;
            this.addButton.Name = "addButton";
            this.addButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.addButton.ButtonClick += new EventHandler(this.AddButton_ButtonClick);
            // 
            // copyButton
            // 
            resources.ApplyResources(this.copyButton, "copyButton");
            this.copyButton.BackColor = SystemColors.Control;
            this.copyButton.FlatStyle = false;
            this.copyButton.Name = "copyButton";
            this.copyButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.copyButton.ButtonClick += new EventHandler(this.CopyButton_ButtonClick);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.BackColor = SystemColors.Control;
            this.editButton.FlatStyle = false;
            this.editButton.Name = "editButton";
            this.editButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.editButton.ButtonClick += new EventHandler(this.EditButton_ButtonClick);
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.BackColor = SystemColors.Control;
            this.deleteButton.FlatStyle = false;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.deleteButton.ButtonClick += new EventHandler(this.DeleteButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // detailSettingButton
            // 
            resources.ApplyResources(this.detailSettingButton, "detailSettingButton");
            this.detailSettingButton.BackColor = SystemColors.Control;
            this.detailSettingButton.FlatStyle = false;
            this.detailSettingButton.Name = "detailSettingButton";
            this.detailSettingButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.detailSettingButton.ButtonClick += new EventHandler(this.DetailSettingButton_ButtonClick);
            // 
            // Column11
            // 
            resources.ApplyResources(this.Column11, "Column11");
            this.Column11.Name = "Column11";
            this.Column11.ReadOnly = true;
            this.Column11.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column10
            // 
            resources.ApplyResources(this.Column10, "Column10");
            this.Column10.Name = "Column10";
            this.Column10.ReadOnly = true;
            this.Column10.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column5
            // 
            this.Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column5.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column6
            // 
            this.Column6.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.Column6, "Column6");
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            this.Column6.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column7
            // 
            this.Column7.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.Column7, "Column7");
            this.Column7.Name = "Column7";
            this.Column7.ReadOnly = true;
            this.Column7.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column8
            // 
            this.Column8.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.Column8, "Column8");
            this.Column8.Name = "Column8";
            this.Column8.ReadOnly = true;
            this.Column8.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column9
            // 
            this.Column9.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column9, "Column9");
            this.Column9.Name = "Column9";
            this.Column9.ReadOnly = true;
            this.Column9.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // OptionFireCompartmentPenetrationSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.detailSettingButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.copyButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.dataGridView);
            this.Name = "OptionFireCompartmentPenetrationSettingPanel";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces settings with a fresh object loaded from data, so any row changes that were not
        /// exported are discarded when the grid is rebuilt.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            settings = new FireCompartmentPenetrationSettings();
            settings.Load(data.LocalSettings);

            SetGridView();
        }
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // The baseline must be loaded before Save below overwrites data.LocalSettings;
            // otherwise the comparison would always find the two equal.
            FireCompartmentPenetrationSettings settings0 = new FireCompartmentPenetrationSettings();
            settings0.Load(data.LocalSettings);

            UpdateFireCompartmentPenetrationSettings();

            settings.Save(data.LocalSettings);

            // all update condition
            if (!settings0.Equals(settings))
            {
                // Any difference, including a changed CheckDamperDistance or a new row order,
                // flags every drawing and every shading for update.
                status.AllDrawingUpdate = true;
                status.AllShadingUpdate = true;
            }
        }
        /// <summary>
        /// Only stores lookup data; the grid is not touched here.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            partsInfos = dialog.GetFireCompartmentPartsInfos();
            wallInfos = dialog.GetWallInfos();
            floorMaterialInfos = dialog.GetFloorMaterialInfos();
            fireCompartmentTypes = dialog.GetFireCompartmentTypes();
        }
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// Rows are inserted at increasing indexes, so grid order matches settings.Items. Each row
        /// gets a Clone, so edits made in the grid leave the loaded items unchanged until export
        /// rebuilds the list.
        /// </summary>
        private void SetGridView()
        {
            dataGridView.Rows.Clear();

            var items = settings.Items;

            if (items == null || items.Count == 0)
            {
                // An empty list returns before the current-cell lines, which would fail on Rows[0]
                // when no rows exist.
                return;
            }

            int row = 0;

            foreach (FireCompartmentPenetrationItem item in items)
            {
                object[] values = new object[] { };
                dataGridView.Rows.Insert(row, values);

                SetRow(row, item.Clone());               

                row++;
            }

            dataGridView.CurrentCell = null;
            // Making the first row's cell current selects that row under full-row selection.
            dataGridView.CurrentCell = dataGridView.Rows[0].Cells[0];
        }

        private void UpdateFireCompartmentPenetrationSettings()
        {
            // The list is rebuilt from scratch in row order, so deleted rows disappear and moved
            // rows keep their new positions. Rows whose Tag is not an item are skipped, and an
            // empty grid leaves an empty list.
            settings.Clear();

            int i = 0;
            if (i < dataGridView.Rows.Count)
            {
                do
                {
                    FireCompartmentPenetrationItem item = dataGridView.Rows[i].Tag as FireCompartmentPenetrationItem;

                    if (item != null)
                    {
                        settings.Add(item);
                    }

                    i++;
                }
                while (i < dataGridView.Rows.Count);
            }
        }

        private static string GetCompartmentTypeName(FireCompartmentPenetrationItem.TargetInfo targetInfo)
        {
            var fireRank = targetInfo.CompartmentType;
            // A null compartment type means the item applies to every type and is shown as All.
            if (fireRank == null)
            {
                return "All";
            }
            return fireRank.Name;
        }

        private static string GetTargetKindName(FireCompartmentPenetrationItem.TargetKinds targetKind)
        {
            // The enum's ToString text is used as the key into the value list; a missing list
            // shows an empty cell.
            var valueList = Application.ValueLists["FireCompartmentPenetrationItemKind"];
            if (valueList != null)
            {
                return valueList.get_NameOfValue(targetKind.ToString());
            }
            return "";
        }

        private static string GetDisplayName(string name)
        {
            // This special name is shown as All. Any other name takes the display name from the
            // first purpose category that contains it, and a name found in no category shows as
            // empty.
            if (name == "すべて")
            {
                return "All";
            }

            foreach (PurposeCategory category in Application.PurposeList)
            {
                var purpose = category[name];
                if (purpose != null)
                {
                    return purpose.DisplayName;
                }
            }
            return "";
        }

        private static string GetTargetMaterialName(FireCompartmentPenetrationItem.TargetMaterials targetMaterial)
        {
            // Same lookup pattern as GetTargetKindName, using the pipe material value list.
            var valueList = Application.ValueLists["FireCompartmentPipeMaterialKind"];
            if (valueList != null)
            {
                return valueList.get_NameOfValue(targetMaterial.ToString());
            }
            return "";
        }

        private static string GetPenetrationMaterialFromPath(string path)
        {
            // Shows the name of the tree item's parent. If the path is not found or has no parent,
            // the literal t1.6 shows as More than t1.5 and any other path is shown as it is.
            var treeItem = Application.SpotPartsTreeSystem.FindTreeItemAll(path);
            if (treeItem != null)
            {
                var parent = treeItem.Parent;

                if (parent != null)
                {
                    return parent.Name;
                }
            }
            if (path == "t1.6")
            {
                return "More than t1.5";
            }
            return path;
        }

        private static string GetTargetStructureName(FireCompartmentPenetrationItem.TargetInfo targetInfo)
        {
            return targetInfo.TargetStructure.ToString();
        }

        /// <summary>
        /// Copies the dialog's values into item, the reverse of the dialog's Initialize.
        /// </summary>
        private static void SetItemFromDialog(FireCompartmentPenetrationItem item, OptionFireCompartmentPenetrationAddDialog dialog)
        {
            item.Target.CompartmentType = dialog.CompartmentType;
            item.Target.TargetStructure = dialog.TargetStructure;
            item.Target.StructureMaterial = dialog.StructureMaterial;
            item.Target.FloorThickness = dialog.FloorThickness;
            item.Target.TargetKind = dialog.TargetKind;
            item.Target.Purpose = dialog.Purpose;
            item.Target.TargetMaterial = dialog.TargetMaterial;
            item.Target.Size = dialog.Size;
            // All three part values are stored together, but SetRow shows only the second one, the
            // parts value.
            item.Penetration.Parts = Tuple.Create(dialog.PartsClassification, dialog.Parts, dialog.PartsCertificationNumber);
            item.Penetration.MaterialPath = dialog.MaterialPath;
            item.Penetration.Length = dialog.Length;
            item.Penetration.Damper = dialog.Damper;
            item.Penetration.DamperLength = dialog.DamperLength;
        }

        /// <summary>
        /// Adds a row for item after the last row of its group (same structure and kind), or at
        /// the end when the group has no row yet, and returns the row's index.
        /// </summary>
        private int AddItem(FireCompartmentPenetrationItem item)
        {
            int row = dataGridView.Rows.Count;
            // Scans from the bottom so the first match is the group's last row. For example, with
            // groups A, A, B, B in rows 0 to 3, a new A item matches at i = 1 and is inserted at
            // row 2. A new C item finds no match and goes at row 4.
            for (int i = dataGridView.Rows.Count - 1; i >= 0; i--)
            {
                var other = dataGridView.Rows[i].Tag as FireCompartmentPenetrationItem;
                if (other != null && other.Target.TargetStructure == item.Target.TargetStructure && other.Target.TargetKind == item.Target.TargetKind)
                {
                    row = i + 1;
                    break;
                }
            }
            dataGridView.Rows.Insert(row, new object[] { });
            SetRow(row, item);
            return row;
        }

        private void SetRow(int rowIndex, FireCompartmentPenetrationItem item)
        {
            dataGridView[0, rowIndex].Value = GetCompartmentTypeName(item.Target);
            dataGridView[1, rowIndex].Value = GetTargetStructureName(item.Target);

            var targetKind = item.Target.TargetKind;
            dataGridView[2, rowIndex].Value = GetTargetKindName(targetKind);

            var purpose = item.Target.Purpose;
            dataGridView[3, rowIndex].Value = GetDisplayName(purpose);

            var targetMaterial = item.Target.TargetMaterial;
            dataGridView[4, rowIndex].Value = GetTargetMaterialName(targetMaterial);

            var size = item.Target.Size;
            dataGridView[5, rowIndex].Value = size;

            var parts = item.Penetration.Parts;
            dataGridView[6, rowIndex].Value = parts.Item2;

            var materialPath = item.Penetration.MaterialPath;
            dataGridView[7, rowIndex].Value = GetPenetrationMaterialFromPath(materialPath);

            var length = item.Penetration.Length;
            dataGridView[8, rowIndex].Value = length;

            var damper = item.Penetration.Damper;
            dataGridView[9, rowIndex].Value = damper;

            var damperLength = item.Penetration.DamperLength;
            dataGridView[10, rowIndex].Value = damperLength;

            // The Tag is what export, edit, copy and the move check read back, so the displayed
            // cells are only derived text.
            dataGridView.Rows[rowIndex].Tag = item;
        }

        /// <summary>
        /// Edits the row's own item object in place; the dialog writes into it only when the result
        /// is OK.
        /// </summary>
        private void Edit()
        {
            if (dataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            var selectedRow = dataGridView.SelectedRows[0];

            int rowIndex = selectedRow.Index;

            if (rowIndex < 0)
            {
                return;
            }

            var item = dataGridView.Rows[rowIndex].Tag as FireCompartmentPenetrationItem;

            var dialog = new OptionFireCompartmentPenetrationAddDialog(true,
                partsInfos.Clone(), wallInfos.Clone(), floorMaterialInfos.Clone(), fireCompartmentTypes.Clone());

            dialog.Initialize(item);

            if (Application.ModalDialog.Show(dialog, "OptionFireCompartmentPenetrationAddDialog.DialogSize") == DialogResult.OK)
            {                
                // These are captured before SetItemFromDialog overwrites them, so a change of
                // group can be detected.
                var targetStructure = item.Target.TargetStructure;
                var targetKind = item.Target.TargetKind;

                SetItemFromDialog(item, dialog);

                if (targetStructure == item.Target.TargetStructure && targetKind == item.Target.TargetKind)
                {
                    SetRow(rowIndex, item);
                }
                else
                {
                    // The row is removed before AddItem runs. Its Tag is the same item, now
                    // carrying the new structure and kind, so otherwise the scan would match the
                    // old row and insert a second row for the item right after it.
                    dataGridView.Rows.RemoveAt(rowIndex);
                    dataGridView.CurrentCell = dataGridView.Rows[AddItem(item)].Cells[0];
                }
            }
        }

        private void AddButton_ButtonClick(object sender, EventArgs e)
        {
            // A dialog started from null creates a brand-new item, placed by AddItem after its
            // group.
            var dialog = new OptionFireCompartmentPenetrationAddDialog(false,
                partsInfos.Clone(), wallInfos.Clone(), floorMaterialInfos.Clone(), fireCompartmentTypes.Clone());

            dialog.Initialize(null);

            if (Application.ModalDialog.Show(dialog, "OptionFireCompartmentPenetrationAddDialog.DialogSize") == DialogResult.OK)
            {
                var item = new FireCompartmentPenetrationItem();

                SetItemFromDialog(item, dialog);

                dataGridView.CurrentCell = dataGridView.Rows[AddItem(item)].Cells[0];

            }
        }

        private void CopyButton_ButtonClick(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            var selectedRow = dataGridView.SelectedRows[0];

            int rowIndex = selectedRow.Index;

            if (rowIndex < 0)
            {
                return;
            }

            var selectedItem = dataGridView.Rows[rowIndex].Tag as FireCompartmentPenetrationItem;

            // The dialog is prefilled from the selected item, but its result goes into a new item,
            // so the original row stays unchanged.
            var dialog = new OptionFireCompartmentPenetrationAddDialog(true,
                partsInfos.Clone(), wallInfos.Clone(), floorMaterialInfos.Clone(), fireCompartmentTypes.Clone());

            dialog.Initialize(selectedItem);

            if (Application.ModalDialog.Show(dialog, "OptionFireCompartmentPenetrationAddDialog.DialogSize") == DialogResult.OK)
            {
                var item = new FireCompartmentPenetrationItem();

                SetItemFromDialog(item, dialog);

                dataGridView.CurrentCell = dataGridView.Rows[AddItem(item)].Cells[0];
            }
        }

        private void EditButton_ButtonClick(object sender, EventArgs e)
        {
            Edit();
        }

        private void DeleteButton_ButtonClick(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            var selectedRow = dataGridView.SelectedRows[0];

            int rowIndex = selectedRow.Index;

            if (rowIndex < 0)
            {
                return;
            }

            // Removes only the row; settings lose the item at the next export.
            dataGridView.Rows.RemoveAt(rowIndex);
        }

        private void DataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            // MultiSelect is off, so only the first moved index is checked.
            int move_from = e.RowIndexes[0];

            // The neighbour in the direction of travel: moving row 3 down checks row 4, and moving
            // it up checks row 2.
            int if_exchange = move_from < e.TargetRowIndex ? move_from + 1 : move_from - 1;

            if (move_from < 0 || if_exchange < 0)
            {
                // A negative index, such as moving row 0 up, cancels the move outright.
                e.RowsMove = false;
                return;
            }

            var item1 = dataGridView.Rows[move_from].Tag as FireCompartmentPenetrationItem;
            var item2 = dataGridView.Rows[if_exchange].Tag as FireCompartmentPenetrationItem;

            if (item1 == null || item2 == null || !item1.IsSameStructure(item2) || !item1.IsSameKind(item2))
            {
                // Moving across a group boundary sets the target back to the source row, so the
                // row stays where it is instead of the move being cancelled.
                e.TargetRowIndex = move_from;
            }
        }

        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Copy, edit and delete all act on SelectedRows[0], so they are enabled only while a
            // row is selected.
            bool selected = dataGridView.SelectedRows.Count > 0;

            copyButton.Enabled = selected;
            editButton.Enabled = selected;
            deleteButton.Enabled = selected;
        }

        private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicking a column header gives a row index of -1 and is ignored.
            if (e.RowIndex < 0)
            {
                return;
            }

            Edit();
        }

        private void DetailSettingButton_ButtonClick(object sender, EventArgs e)
        {
            // A new drop-down is created on each click, seeded from the current settings value.
            detailPanel = new OptionFireCompartmentPenetrationSettingDetailPanel();
            detailPanel.CheckDamperDistance = settings.CheckDamperDistance;
            detailPanel.DialogClosed += DetailSettingDlg_DialogClosed;

            // The button bounds are converted to screen coordinates so the drop-down opens next to
            // the button.
            Rectangle dropDownRectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(detailSettingButton.Bounds), detailPanel.Size);
            detailPanel.Bounds = dropDownRectangle;
            detailPanel.Show(this);

        }

        private void DetailSettingDlg_DialogClosed(object sender, EventArgs e)
        {
            // The value is copied back whenever the panel closes, however it is closed, and it
            // reaches the saved data only at the next export.
            settings.CheckDamperDistance = detailPanel.CheckDamperDistance;
        }

    }
}
