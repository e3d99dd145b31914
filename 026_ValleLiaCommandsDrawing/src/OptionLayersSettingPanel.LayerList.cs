/*
 * Lists layer settings in a DataGridView whose rows form a tree of folder rows and layer rows,
 * with layers grouped into folders by a chosen parameter and the user able to create and delete
 * layers. Per-index accessors read and copy LayerInfos and LayerGroups for the items in
 * layerCreateItems. Seven radio buttons select the active tab, and that tab's TabSetting supplies
 * the sort keys, categories and external or group flags that steer the rest of the code.
 * InitDataGridView rebuilds the folder tree from layerItems and refills the grid.
 * UpdateDataGridHide reapplies each item's Hide state and restores the selection, the current cell
 * and the scroll position. Create and delete run only after parentDialog.EnterEditMode succeeds;
 * they then change layerItems and rebuild the grid, saving the folder expansion state before the
 * rebuild and reloading it afterwards.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Drawing;
using Cursors = System.Windows.Forms.Cursors;
using DataGridViewColumnCollection = System.Windows.Forms.DataGridViewColumnCollection;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing {
    public partial class OptionLayersSettingPanel : UserControl, ILocalSettingsLayerCreateItemsPanel, ISharingSettingsPanel {
        /// <summary>
        /// Copies into the item's existing LayerInfos instead of replacing the reference, and
        /// creates an empty one first when the slot is null. An index at or past the item count is
        /// ignored.
        /// </summary>
        public void set_LayerInfos(int index, LayerInfos infos) {
            if (layerCreateItems.Items.Count > index) {
                if (layerCreateItems.Items[index].LayerInfos == null)
                    layerCreateItems.Items[index].LayerInfos = new LayerInfos();
                layerCreateItems.Items[index].LayerInfos.Copy(infos);
            }
        }
        /// <summary>
        /// Returns the stored LayerGroups reference itself, unlike set_LayerGroups, which copies.
        /// Gives null when the index is at or past the item count.
        /// </summary>
        public LayerGroups get_LayerGroups(int index) {
            {
                if (layerCreateItems.Items.Count <= index) return null;
                return layerCreateItems.Items[index].LayerGroups;
            }
        }
        /// <summary>
        /// Like set_LayerInfos: an out-of-range index is ignored, a null slot is given a new
        /// LayerGroups, and the value's contents are copied in.
        /// </summary>
        public void set_LayerGroups(int index, LayerGroups value) {
            {
                if (layerCreateItems.Items.Count > index) {
                    if (layerCreateItems.Items[index].LayerGroups == null)
                        layerCreateItems.Items[index].LayerGroups = new LayerGroups();
                    layerCreateItems.Items[index].LayerGroups.Copy(value);
                }
            }
        }
        /// <summary>
        /// Exposes the panel's own collection instance, so callers read and change the same object
        /// the panel holds.
        /// </summary>
        public UInt32Collection DeleteIDs {
            get { return deleteIDs; }
        }
        public UInt32Collection UpdatePurposeIDs {
            get { return updatePurposeIDs; }
        }
        public Color MaskBackColor {
            get { return activeMask.BackColor; }
        }
        public bool UpdateDrawEntity {
            get { return updateDrawEntity; }
        }
        /// <summary>
        /// Maps the radio buttons to tab numbers 0 to 6 in a fixed order; the first checked button
        /// found wins, and -1 means none is checked.
        /// </summary>
        public int TabIndex {
            get {
                if (radioButtonGeneral.Checked)
                    return 0;
                if (radioButtonArchitecture.Checked)
                    return 1;
                if (radioButtonFacility.Checked)
                    return 2;
                if (radioButtonGroup.Checked)
                    return 3;
                if (radioButtonAir.Checked)
                    return 4;
                if (radioButtonSanitary.Checked)
                    return 5;
                if (radioButtonElectric.Checked)
                    return 6;

                return -1;
            }

            // Values outside 0 to 6 leave the radio buttons unchanged.
            set {
                switch (value) {
                    case 0:
                        radioButtonGeneral.Checked = true;
                        break;
                    case 1:
                        radioButtonArchitecture.Checked = true;
                        break;
                    case 2:
                        radioButtonFacility.Checked = true;
                        break;
                    case 3:
                        radioButtonGroup.Checked = true;
                        break;
                    case 4:
                        radioButtonAir.Checked = true;
                        break;
                    case 5:
                        radioButtonSanitary.Checked = true;
                        break;
                    case 6:
                        radioButtonElectric.Checked = true;
                        break;
                }
            }
        }
        /// <summary>
        /// Fixed at 7 to match the seven radio buttons handled by TabIndex.
        /// </summary>
        public int TabCount {
            get {
                return 7;
            }
        }
        /// <summary>
        /// Indexes tabSettings with TabIndex, so one of the radio buttons must be checked; with
        /// none checked the index would be -1.
        /// </summary>
        public TabSetting CurrentTabSetting {
            get {
                return tabSettings[TabIndex];
            }
        }
        public List<string> SortKeys {
            get {
                return CurrentTabSetting.SortKeys;
            }
        }
        public bool SortReverse {
            get {
                return CurrentTabSetting.SortReverse;
            }
        }
        /// <summary>
        /// Resets the per-session collections. folderKey1 starts non-empty, so the first
        /// InitDataGridView groups layers into folders instead of showing a flat list.
        /// </summary>
        public void InitializeMember() {
            externalItems = new Dictionary<uint, ExternalItem>();
            allMask = new MaskItem();
            layoutMasks = new List<MaskItem>();
            viewMasks = new List<MaskItem>();
            updatePurposeIDs = new UInt32Collection();
            columnMaxWidths = new Dictionary<int, int>();
            folderKey1 = "ファイル名";
            copyMask = null;
        }
        public LayerGroups GetLayerGroups() {
            return CurrentLayerGroups;
        }
        /// <summary>
        /// Skips invisible rows, such as rows inside collapsed folders, so only rows the user can
        /// see contribute IDs. Rows are tagged with either folders or layers, and GetLayerIDs
        /// resolves each item to IDs. The IDs are appended in selection order without removing
        /// duplicates. With no selection the result is an empty collection, not null.
        /// </summary>
        public UInt32Collection GetSelectedLayerIDs() {
            UInt32Collection ids = null;
            UInt32Collection items = new UInt32Collection();
            foreach (DataGridViewRow row in dataGridView.SelectedRows) {
                if (!row.Visible) continue;
                Item item = row.Tag as Item;
                if (item != null) {
                    ids = GetLayerIDs(item);
                    if (ids != null && ids.Count > 0) {
                        items.AddRange(ids);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Returns a new PrintDesign filled in by the active mask's PrintDesignItem, or null when
        /// there is no active mask or it has no print design item.
        /// </summary>
        public PrintDesign GetPrintDesign(Item item) {
            MaskItem mask = activeMask;
            if (mask != null && mask.PrintDesignItem != null) {
                PrintDesign pv = new PrintDesign();
                activeMask.PrintDesignItem.GetPrintDesign(item, pv);
                return pv;
            }
            return null;
        }

        /// <summary>
        /// Applies the current tab's column layout before the sort glyph is drawn on it.
        /// initializing is raised around UpdateTab so that AddLayerItem skips UpdateDivision while
        /// the rows load. Rows are loaded only when the grid is empty, so showing the panel again
        /// keeps its existing rows.
        /// </summary>
        protected void OnShown() {
            UpdateGroupNames();
            DataGridViewColumnCollection columns = dataGridView.Columns;
            tabSettings[TabIndex].Apply(ref columns);
            SetColumnSortGlyph();

            initializing = true;
            if (dataGridView.RowCount == 0) {
                UpdateTab();
            }
            initializing = false;

            // Selects the first row only when nothing is selected and the saved tree state is in
            // use.
            if (!NotSaveLoadTreeState && dataGridView.SelectedRows.Count == 0 && dataGridView.RowCount > 0) {
                dataGridView.Rows[0].Selected = true;
            }
            dataGridView.Invalidate();
        }
        /// <summary>
        /// Fills the grid depth-first. Each folder's row comes first, then its sorted sub-folders,
        /// then its sorted layers, so each folder row sits directly above its contents. The root
        /// folder has no parent and gets no row. When the tab is all-external, only folder rows are
        /// added.
        /// </summary>
        void InitDataGridView(FolderItem folder) {
            if (folder != null) {
                if (folder.Parent != null) {
                    // 親がノード
                    int index = dataGridView.Rows.Add(folder.Name);
                    folder.DataGridRow = dataGridView.Rows[index];
                    dataGridView.Rows[index].Tag = folder;
                }
                folder.Folders.Sort();
                foreach (FolderItem su in folder.Folders) {
                    InitDataGridView(su);
                }
                if (!CurrentTabSetting.AllExternal) {
                    folder.Layers.Sort();
                    // Layer rows are built into an array and added with one AddRange call. Each
                    // item keeps its row in DataGridRow so other methods can find it later.
                    DataGridViewRow[] rows = new DataGridViewRow[folder.Layers.Count];
                    int i = 0;
                    if (i < folder.Layers.Count) {
                        do {
                            LayerItem item = folder.Layers[i];
                            DataGridViewRow dgRow = new DataGridViewRow();
                            dgRow.Tag = item;
                            // A hidden item, for example one inside a collapsed folder, gets an
                            // invisible row.
                            dgRow.Visible = !item.Hide ? true : false;
                            dgRow.CreateCells(dataGridView, new object[] { item.Name });
                            item.DataGridRow = dgRow;
                            rows[i] = dgRow;
                            i = i + 1;
                        } while (i < folder.Layers.Count);
                    }
                    dataGridView.Rows.AddRange(rows);
                }
            }
        }
        /// <summary>
        /// Does nothing without a current layer create item. Selections are saved as strings before
        /// the rows are cleared and are restored after the rebuild, because the row objects are
        /// recreated.
        /// </summary>
        void InitDataGridView() {
            if (CurrentLayerCreateItem != null) {
                Application.Windows.SuspendDrawing(this);
                this.SuspendLayout();

                Cursor current = Cursor;
                Cursor = Cursors.WaitCursor;

                StringCollection selections = GetSelections();
                dataGridView.Rows.Clear();
                SetCulumnMinWidths();

                // rootFolder is reused on each rebuild, so its children are cleared. layerItems
                // stays the master list that the tree is rebuilt from.
                rootFolder.Layers.Clear();
                rootFolder.Folders.Clear();
                //	folderKey1 == ""	Layer
                if (string.IsNullOrEmpty(folderKey1)) {
                    int i = 0;
                    if (i < layerItems.Count) {
                        do {
                            // On a non-external tab, external layers (ExternalID not 0) are left
                            // out, and their DataGridRow is cleared so no old row reference
                            // survives.
                            if (!CurrentTabSetting.IsExternal() && layerItems[i].ExternalID != 0) {
                                layerItems[i].DataGridRow = null;
                            }
                            else {
                                rootFolder.Layers.Add(layerItems[i]);
                                layerItems[i].Parent = rootFolder;
                            }
                            i = i + 1;
                        } while (i < layerItems.Count);
                    }
                    rootFolder.Layers.Sort();
                }
                else {
                    // Creates one folder per distinct parameter value, in order of first
                    // appearance. For example, layers whose values are A, B, A give folder A with
                    // two layers and folder B with one; InitDataGridView(FolderItem) sorts them
                    // later. A folder's ExternalID comes from the first layer that created it.
                    Dictionary<string, FolderItem> folders = new Dictionary<string, FolderItem>();
                    string key1 = folderKey1;
                    int i = 0;
                    if (i < layerItems.Count) {
                        do {
                            string name = layerItems[i].GetParameter(key1);
                            if (!folders.ContainsKey(name)) {
                                folders[name] = new FolderItem(this);
                                folders[name].Name = name;
                                rootFolder.Folders.Add(folders[name]);
                                folders[name].Parent = rootFolder;
                                folders[name].ExternalID = layerItems[i].ExternalID;
                            }
                            folders[name].Layers.Add(layerItems[i]);
                            layerItems[i].Parent = folders[name];
                            i = i + 1;
                        } while (i < layerItems.Count);
                    }

                    // When grouping by the group key on a non-external tab, adds a folder for
                    // every group that has no layers, so empty groups still show as rows.
                    if (CurrentLayerGroups != null) {
                        if (folderKey1 == "グループ"
                            && !CurrentTabSetting.IsExternal()) {
                            foreach (LayerGroup group in CurrentLayerGroups) {
                                if (!folders.ContainsKey(group.Name)) {
                                    folders[group.Name] = new FolderItem(this);
                                    folders[group.Name].Name = group.Name;
                                    rootFolder.Folders.Add(folders[group.Name]);
                                    folders[group.Name].Parent = rootFolder;
                                }
                            }
                        }
                    }
                }
                // Builds the grid from the rebuilt tree before the saved selection is reapplied,
                // since SetSelections needs the new rows.
                InitDataGridView(rootFolder);

                SetSelections(selections, true);
                UpdateDataGridHide();

                // Restores the cursor, layout and drawing in the reverse of the order they were
                // suspended.
                Cursor = current;
                this.ResumeLayout(false);
                this.PerformLayout();
                Application.Windows.ResumeDrawing(this, false);
            }
        }

        /// <summary>
        /// Only sets the flag; UpdateDataGridHide then works out every row's visibility again from
        /// each item's Hide state.
        /// </summary>
        private void Expand(FolderItem folder) {
            if (folder != null) {
                folder.Expand = true;
                UpdateDataGridHide();
            }
        }
        private void Collapse(FolderItem folder) {
            folder.Expand = false;
            UpdateDataGridHide();
        }
        /// <summary>
        /// Runs only when the parent dialog enters edit mode. The names of non-external layers are
        /// passed to the dialog as UsedNames.
        /// </summary>
        private void CreateLayer() {
            if (parentDialog.EnterEditMode()) {
                StringCollection strings = new StringCollection();
                foreach (LayerItem layerItem in layerItems) {
                    if (layerItem.ExternalID == 0) {
                        strings.Add(layerItem.Name);
                    }
                }
                OptionLayerSettingDialog dialog = new OptionLayerSettingDialog(sheets);
                dialog.Colors = Colors;
                dialog.Widths = Widths;
                dialog.Patterns = Patterns;
                dialog.SetPurposes(purposeInfos, purposeOrder);
                dialog.PartsSubSetInfos = partsSubSetInfos;
                dialog.GroupNames = CurrentLayerGroups.GetGroupNameList();
                dialog.UsedNames = strings;

                dialog.NonSearchColors = Colors;
                dialog.SetPartsSubSetSorter(new Entities.Facility.PartsSubSet.TreeComboBoxSorter(partsSubSetOrder));
                // The new layer takes the tab's first category, except on group or external tabs
                // or when the tab has no categories, where it falls back to the plain layer
                // category.
                if (!CurrentTabSetting.IsGroup() && !CurrentTabSetting.IsExternal() && CurrentTabSetting.Categories != null && CurrentTabSetting.Categories.Count > 0) {
                    dialog.Category = CurrentTabSetting.Categories[0];
                }
                else {
                    dialog.Category = LayerInfo.LayerCategory.Layer;	// Layer
                }
                // The first selected layer row whose item has OutputExcel set becomes the template
                // for the dialog's values; folder rows are skipped.
                LayerItem layout = null;
                foreach (DataGridViewRow row in dataGridView.SelectedRows) {
                    LayerItem i = row.Tag as LayerItem;
                    if (i == null) continue;
                    if (i.OutputExcel) {
                        layout = i;
                        break;
                    }
                }
                // With no template, fixed pen defaults and the static non-search color settings
                // are used, and a default name is generated. With a template, the name is derived
                // from the template's name.
                if (layout == null) {	// 最初の作成
                    dialog.PenColor = 7;
                    dialog.PenWidth = 1;
                    dialog.PenPattern = 1;
                    dialog.SinglePenWidth = 1;
                    dialog.SinglePenPattern = 1;
                    dialog.PurposeName = "";
                    dialog.PartsSubSetName = "";
                    dialog.IsUseNonSearchColor = StaticSettings.IsUseNonSearchColor;
                    dialog.NonSearchColor = StaticSettings.NonSearchColor;
                    dialog.SetDefaultName();
                }
                else {
                    dialog.PurposeName = layout.PurposeName;
                    dialog.PartsSubSetName = layout.PartsSubSetName;
                    dialog.PenColor = layout.PenColor;
                    dialog.PenPattern = layout.PenPattern;
                    dialog.PenWidth = layout.PenWidth;
                    dialog.CGColor = layout.CGColor;
                    dialog.GroupName = layout.GroupName;
                    dialog.Category = layout.Category;
                    dialog.SinglePenPattern = layout.SinglePenPattern;
                    dialog.SinglePenWidth = layout.SinglePenWidth;
                    dialog.SearchPoint = layout.SearchPoint;
                    dialog.IsUseNonSearchColor = layout.UseNotSearchColor;
                    dialog.NonSearchColor = layout.NotSearchColor;
                    dialog.SetDefaultName(layout.Name);
                }
                // On OK, the new item is built with external ID 0, ID 0, entity count 0 and an
                // empty file name and division, marked New, and appended to layerItems.
                if (ModalDialog.Show(dialog, this) == DialogResult.OK) {
                    string filename = "";
                    string division = "";
                    LayerItem item = AddLayerItem(0, 0, dialog.LayerName,
                        dialog.PenColor, dialog.PenWidth, dialog.PenPattern, dialog.SinglePenWidth, dialog.SinglePenPattern, dialog.CGColor,
                        dialog.PurposeName, dialog.PartsSubSetName, dialog.GroupName, 0, dialog.Category, filename, division,
                        dialog.SearchPoint, dialog.HideOfCreateLayout, dialog.IsUseNonSearchColor, dialog.NonSearchColor);
                    item.New = true;
                    layerItems.Add(item);

                    UpdateGroupNames();
                    // Saving and reloading the expansion state around the rebuild keeps the user's
                    // open folders. The new item is expanded and hiding is reapplied so its row
                    // can be shown.
                    SaveExpandFolder(TabIndex);
                    InitDataGridView();
                    LoadExpandFolder(TabIndex);
                    item.Expand();
                    UpdateDataGridHide();
                    // The new row is selected on its own, and the grid scrolls to it only when the
                    // row is visible.
                    if (item.DataGridRow != null) {
                        if (dataGridView.SelectedRows != null && dataGridView.SelectedRows.Count > 0) {
                            dataGridView.ClearSelection();
                        }
                        item.DataGridRow.Selected = true;
                        if (item.DataGridRow.Visible) {
                            dataGridView.FirstDisplayedScrollingRowIndex = item.DataGridRow.Index;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs only on a non-external tab, with the delete button enabled and edit mode entered.
        /// The selected rows are copied to an array because removing rows changes SelectedRows
        /// during the loops.
        /// </summary>
        private void DeleteSelectedItem() {
            if (!CurrentTabSetting.IsExternal()) {
                if (flatButtonDel.Enabled) {
                    if (parentDialog.EnterEditMode()) {
                        DataGridViewRow[] rows = new DataGridViewRow[dataGridView.SelectedRows.Count];
                        dataGridView.SelectedRows.CopyTo(rows, 0);
                        bool specifiedGroup = false;
                        // First pass: finds out whether any visible group folder other than the
                        // unset group is selected on the group tab. Only then is the user asked
                        // whether that group's layers should be deleted too, and cancelling that
                        // question stops the whole delete.
                        for (int i = 0; i < rows.Length; i++) {
                            if (rows[i].Visible) {
                                Item item = rows[i].Tag as Item;
                                if (item != null) {
                                    if (CurrentTabSetting.IsGroup() && item.IsFolder) {
                                        string unsetGroup = "Unset group";
                                        if (item.Name == unsetGroup) {
                                            continue;
                                        }
                                    }
                                    if (CurrentTabSetting.IsGroup()) {
                                        if (item.IsFolder) specifiedGroup = true;
                                    }
                                }
                            }
                        }
                        bool deleteLayer = false;
                        if (specifiedGroup) {
                            LayersSettingGroupDeleteDialog dialog = new LayersSettingGroupDeleteDialog();
                            if (ModalDialog.Show(dialog, this) == DialogResult.OK) {
                                deleteLayer = dialog.IsDeleteLayer;
                            }
                            else {
                                return;
                            }
                        }

                        // Remembers the row index only for a single selection, so that a nearby
                        // row can be selected after the delete.
                        int index = -1;
                        if (dataGridView.SelectedRows != null && dataGridView.SelectedRows.Count == 1) {
                            index = dataGridView.SelectedRows[0].Index;
                        }

                        for (int i = 0; i < rows.Length; i++) {
                            if (rows[i].Visible) {
                                Item item = rows[i].Tag as Item;
                                if (item != null) {
                                    if (item.IsLayer) {
                                        DeleteLayer((LayerItem)item);
                                    }
                                    else if (item.IsFolder) {
                                        FolderItem folder = (FolderItem)item;
                                        if (CurrentTabSetting.IsGroup()) {
                                            if (deleteLayer) {
                                                // DeleteLayer removes the layer from folder.Layers,
                                                // so j steps back to reread the same slot. For
                                                // example, with layers [a, b] both marked
                                                // OutputExcel: j=0 deletes a, j goes to -1 and then
                                                // 0, and b, now at 0, is deleted next. Layers
                                                // without OutputExcel stay.
                                                for (int j = 0; j < folder.Layers.Count; j++) {
                                                    if (folder.Layers[j].OutputExcel) {
                                                        DeleteLayer(folder.Layers[j]);
                                                        j = j - 1;
                                                    }
                                                }
                                            }
                                            // The unset group folder is never removed; other
                                            // groups are removed through DeleteGroup, along with
                                            // their folder row.
                                            string unsetGroup = "Unset group";
                                            if (folder.Name != unsetGroup) {
                                                DeleteGroup(folder.Name);
                                                DataGridViewRow row = folder.DataGridRow;
                                                dataGridView.Rows.Remove(row);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Clamps the remembered index to the last row, then selects the first
                        // visible row at or after it, or failing that the nearest visible row
                        // before it. For example, with 4 rows left and a remembered index of 4,
                        // the search starts at 3.
                        if (index >= 0 && dataGridView.RowCount >= 1) {
                            if (index >= dataGridView.RowCount) {
                                index = dataGridView.RowCount - 1;
                            }
                            bool selected = false;
                            for (int i = index; i < dataGridView.RowCount; i++) {
                                if (dataGridView.Rows[i].Visible) {
                                    dataGridView.Rows[i].Selected = true;
                                    selected = true;
                                    break;
                                }
                            }
                            if (!selected) {
                                for (int i = index; i >= 0; i--) {
                                    if (dataGridView.Rows[i].Visible) {
                                        dataGridView.Rows[i].Selected = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // The scroll position is taken before the rebuild and reapplied after it,
                        // so the view does not jump back to the top.
                        int firstindex = dataGridView.FirstDisplayedScrollingRowIndex;
                        SaveExpandFolder(TabIndex);
                        InitDataGridView();
                        LoadExpandFolder(TabIndex);
                        SetFirstDisplayedScrollingRowIndex(firstindex);
                        SetButtonEnable();
                    }
                }
            }
        }
        /// <summary>
        /// Removes the layer's row if it is still in the grid, then removes the layer from its
        /// parent folder and from the master list. Parent must be set, as InitDataGridView does.
        /// </summary>
        void DeleteLayer(LayerItem layerItem) {
            DataGridViewRow row = layerItem.DataGridRow;
            if (row != null && dataGridView.Rows.Contains(row)) {
                dataGridView.Rows.Remove(layerItem.DataGridRow);
            }
            layerItem.Parent.Layers.Remove(layerItem);
            layerItems.Remove(layerItem);
        }

        /// <summary>
        /// Builds a LayerItem from the given values without adding it to any list; callers add it
        /// to layerItems themselves.
        /// </summary>
        LayerItem AddLayerItem(UInt32 externalID, UInt32 id, string name,
            Int16 penColor, Int16 penWidth, Int16 penPattern, Int16 singlePenWidth, Int16 singlePenPattern, UInt32 cgColor,
            string purposeName, string partsSubSetName, string groupName, int entityCount, LayerInfo.LayerCategory category, string filename, string division,
            bool searchPoint, bool hideOfCreateLayout, bool useNotSearchColor, Int16 notSearchColor) {
            if (externalID != 0) {
                if (externalItems != null && externalItems.ContainsKey(externalID)) {
                    ExternalItem externalItem = externalItems[externalID];
                }
            }
            LayerItem layerItem = new LayerItem(this);
            layerItem.ExternalID = externalID;
            layerItem.ID = id;
            layerItem.Name = name;
            layerItem.PenColor = penColor;
            layerItem.PenWidth = penWidth;
            layerItem.PenPattern = penPattern;
            layerItem.SinglePenWidth = singlePenWidth;
            layerItem.SinglePenPattern = singlePenPattern;
            layerItem.CGColor = cgColor;
            layerItem.EntityCount = entityCount;
            layerItem.PurposeName = purposeName;
            layerItem.PartsSubSetName = partsSubSetName;
            layerItem.Category = category;
            layerItem.GroupName = groupName;
            layerItem.Division = division;
            layerItem.SearchPoint = searchPoint;
            layerItem.HideOfCreateLayout = hideOfCreateLayout;

            layerItem.UseNotSearchColor = useNotSearchColor;
            layerItem.NotSearchColor = notSearchColor;

            // UpdateDivision is skipped while initializing is raised, as OnShown does around
            // loading.
            if (!initializing) {
                UpdateDivision(layerItem);
            }
            // An empty group name becomes "Unset group", the same name the delete logic refuses to
            // remove.
            if (string.IsNullOrEmpty(layerItem.GroupName)) {
                layerItem.GroupName = "Unset group";
            }

            // An empty purpose name gives index 0; otherwise the index is the name's position in
            // purposeOrder.
            if (string.IsNullOrEmpty(purposeName)) {
                layerItem.PurposeIndex = 0;
            }
            else {
                layerItem.PurposeIndex = -1;
                layerItem.PurposeIndex = purposeOrder.IndexOf(layerItem.PurposeName);
            }
            // An empty parts sub-set name gives -1, unlike the purpose index, which gets 0 for an
            // empty name.
            if (string.IsNullOrEmpty(layerItem.PartsSubSetName)) {
                layerItem.PartsSubSetIndex = -1;
            }
            else {
                layerItem.PartsSubSetIndex = -1;
                layerItem.PartsSubSetIndex = partsSubSetOrder.IndexOf(layerItem.PartsSubSetName);
            }
            return layerItem;
        }

        /// <summary>
        /// Detaches all rows, sets each row's Visible from its item's Hide state, and adds them
        /// back in one AddRange. noSelectionEvent is raised while this runs and then set back to
        /// its earlier value, so a call made inside another keeps the outer state.
        /// </summary>
        private void UpdateDataGridHide() {
            int horizontalOffset = dataGridView.HorizontalScrollingOffset;
            int firstIndex = dataGridView.FirstDisplayedScrollingRowIndex;

            bool status = noSelectionEvent;
            noSelectionEvent = true;
            DataGridViewRow[] rows = new DataGridViewRow[dataGridView.RowCount];
            dataGridView.Rows.CopyTo(rows, 0);
            // Only visible selected rows are remembered; selection on hidden rows is dropped.
            List<DataGridViewRow> selections = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in dataGridView.SelectedRows) {
                if (row.Visible) selections.Add(row);
            }
            DataGridViewCell current = dataGridView.CurrentCell;
            dataGridView.Rows.Clear();
            for (int i = 0; i < rows.Length; i++) {
                Item item = rows[i].Tag as Item;
                if (item != null) {
                    // Visible is written only when it differs from what Hide requires.
                    int visible = (!item.Hide ? 1 : 0);
                    if ((rows[i].Visible ? 1 : 0) != visible) {
                        rows[i].Visible = !item.Hide ? true : false;
                    }
                }
            }
            dataGridView.Rows.AddRange(rows);
            dataGridView.ClearSelection();
            // Keeps the current cell if it is still visible and in a remembered selected row;
            // otherwise it moves to the first cell of the first visible remembered row.
            if (current != null && current.Visible && selections.Contains(current.OwningRow)) {
                dataGridView.CurrentCell = current;
            }
            else if (selections.Count >= 1) {
                for (int i = 0; i < selections.Count; i++) {
                    if (selections[i].Visible) {
                        dataGridView.CurrentCell = selections[i].Cells[0];
                        break;
                    }
                }
            }
            for (int i = 0; i < selections.Count; i++) {
                selections[i].Selected = true;
            }
            // The first displayed row is restored only if that index is still in range and the row
            // is visible.
            dataGridView.HorizontalScrollingOffset = horizontalOffset;
            if (firstIndex >= 0 && firstIndex < dataGridView.RowCount && dataGridView.Rows[firstIndex].Visible) {
                dataGridView.FirstDisplayedScrollingRowIndex = firstIndex;
            }
            noSelectionEvent = status;
        }

        /// <summary>
        /// 選択した行の以下の行を含め設定リストのIDを取得
        /// </summary>
        void GetLayerIDs(FolderItem folderItem, UInt32Collection ids) {
            // Reads only the folder's own Layers list, without visiting sub-folders, and skips IDs
            // already in the collection, so repeated calls on the same collection add no
            // duplicates.
            foreach (LayerItem layer in folderItem.Layers) {
                if (!ids.Contains(layer.ID)) {
                    ids.Add(layer.ID);
                }
            }
        }
    }
}
