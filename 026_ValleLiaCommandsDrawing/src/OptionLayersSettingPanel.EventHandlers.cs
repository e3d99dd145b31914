/*
 * Connects the layer settings panel's grid, context menus, buttons and layer-set menu to the
 * panel's shared routines. Grid events read the Item stored in each row's Tag, treat it as a
 * folder or a layer, and hand it to methods such as ItemDoubleClick, DeleteSelectedItem, CopyItems
 * and SortLayer. Menu states are recalculated from the visible selected rows each time the context
 * menu opens. Copy stores item references in copyData, and paste later sends them to the folder
 * returned by GetPasteFolder. Layer-set handlers add or remove entries in layerCreateItems.Items
 * and the combo box together, and set the initializing flag while they rearrange the combo box so
 * its change handler stays idle.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.Drawing
{
    public partial class OptionLayersSettingPanel : UserControl, ILocalSettingsLayerCreateItemsPanel, ISharingSettingsPanel
    {
        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report a row or column index of -1, so double-clicks on headers are
            // ignored, as are rows whose Tag is not an Item.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            Item item = dataGridView.Rows[e.RowIndex].Tag as Item;
            if (item == null)
                return;
            ItemDoubleClick(item);
        }

        private void editLayerMenuItem_Click(object sender, EventArgs e)
        {
            EditSelectedLayer();
        }

        private void createLayerMenuItem_Click(object sender, EventArgs e)
        {
            CreateLayer();
        }

        private void deleteMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedItem();
        }

        /// <summary>
        /// Recalculates the edit, delete, group, copy and paste items each time the menu opens. It
        /// counts selected folders, layers, items with a nonzero ExternalID (selectCount) and
        /// entity-bearing layers inside selected folders. It also records whether any selected item
        /// is top-level (no Parent) and whether the "Unset group" folder is selected on a group
        /// tab.
        /// </summary>
        private void dataGridViewContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int layerCount = 0;
            int folderCount = 0;
            int selectCount = 0;
            int haveEntityCount = 0;
            bool haveParentFolder = false;
            bool hasNotGroup = false;
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {

                // Rows inside collapsed folders can stay selected while hidden; skipping them
                // keeps the counts limited to what the user can see.
                if (!row.Visible)
                    continue;
                Item item = row.Tag as Item;
                if (item.IsFolder)
                {
                    folderCount++;
                    if (CurrentTabSetting.IsGroup())
                    {
                        string notGroup = "Unset group";
                        if (item.Name == notGroup)
                        {
                            hasNotGroup = true;
                        }
                    }
                    FolderItem folder = item as FolderItem;
                    if (folder != null)
                    {
                        // A folder with ExternalID 0 contributes all of its layers. Any other
                        // folder contributes only layers with EntityCount of at least 1, so an
                        // external folder with three layers, one of them holding entities, adds 1.
                        if (folder.ExternalID == 0)
                        {
                            haveEntityCount += folder.Layers.Count;
                        }
                        else
                        {
                            foreach (var layerItem in folder.Layers)
                            {
                                if (1 <= layerItem.EntityCount)
                                    haveEntityCount++;
                            }
                        }
                    }
                }
                else if (item.IsLayer)
                    layerCount++;
                if (item.ExternalID != 0)
                    selectCount++;
                // Despite its name, haveParentFolder becomes true when an item has no Parent,
                // meaning a top-level item is selected; that blocks delete and grouping below.
                if (item.Parent == null)
                    haveParentFolder = true;
                continue;
            }
            // Edit needs at least one counted layer. When external items are selected, it also
            // needs activeMask with a PrintDesignItem.
            editLayerMenuItem.Enabled = false;
            if (1 <= haveEntityCount + layerCount)
            {
                if (selectCount == 0)
                    editLayerMenuItem.Enabled = true;
                else if (this.activeMask != null && this.activeMask.PrintDesignItem != null)
                    editLayerMenuItem.Enabled = true;
            }
            // Any external item disables delete and grouping. Otherwise delete needs a folder or
            // layer, no top-level item and no "Unset group" folder. Grouping accepts folders and
            // layers on a group tab, but only layers on other tabs.
            if (0 < selectCount)
            {
                deleteMenuItem.Enabled = false;
                ToolStripMenuItemGroup.Enabled = false;
            }
            else
            {
                if (1 <= folderCount + layerCount && !haveParentFolder && !hasNotGroup)
                    deleteMenuItem.Enabled = true;
                else
                    deleteMenuItem.Enabled = false;
                if (CurrentTabSetting.IsGroup())
                {
                    if ((folderCount + layerCount) > 0 && !haveParentFolder)
                        ToolStripMenuItemGroup.Enabled = true;
                    else
                        ToolStripMenuItemGroup.Enabled = false;
                }
                else
                {
                    if ((layerCount > 0) && !haveParentFolder)
                        ToolStripMenuItemGroup.Enabled = true;
                    else
                        ToolStripMenuItemGroup.Enabled = false;
                }
            }

            // This block runs last, so its values win. When no external items and no folders are
            // selected, delete is decided again without the "Unset group" test, and copy is
            // enabled. For example, two layers under a folder enable delete and copy, and paste is
            // enabled only if GetPasteFolder returns a folder and copyData holds items.
            if (selectCount <= 0 && folderCount <= 0)
            {
                if ((folderCount + layerCount) > 0 && !haveParentFolder)
                    deleteMenuItem.Enabled = true;
                else
                    deleteMenuItem.Enabled = false;

                CopyToolStripMenuItem.Enabled = true;
                if (GetPasteFolder() != null)
                {
                    if (copyData != null && copyData.Items.Count != 0)
                    {
                        PastetoolStripMenuItem.Enabled = true;
                    }
                    else
                    {
                        PastetoolStripMenuItem.Enabled = false;
                    }
                }
                else
                {
                    PastetoolStripMenuItem.Enabled = false;
                }

            }
            else
            {
                // Selecting any folder or external item disables both copy and paste.
                CopyToolStripMenuItem.Enabled = false;
                PastetoolStripMenuItem.Enabled = false;
            }

        }


        /// <summary>
        /// not selectColumn のセルをクリックすると + - ボタンで開いた状態、element 単位で開いたり閉じたりする。
        /// </summary>
        private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only left clicks on data rows count. FolderItem rows are passed to HaveFolderChild,
            // and layer rows are ignored.
            if (e.RowIndex < 0 || e.Button != MouseButtons.Left)
                return;
            Item item = dataGridView.Rows[e.RowIndex].Tag as Item;
            if (item == null)
                return;
            FolderItem folder = item as FolderItem;
            if (folder != null)
            {
                HaveFolderChild(folder);
            }
        }

        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // noSelectionEvent lets the panel change the selection in code without recalculating
            // button states on every change.
            if (!noSelectionEvent)
            {
                SetButtonEnable();
            }
        }

        /// <summary>
        /// A left click on a sortable header flips its glyph. Descending becomes Ascending with
        /// SortReverse true, and anything else becomes Descending with SortReverse false. All other
        /// glyphs are cleared. For example, the first click on a column gives Descending with
        /// SortReverse false, and the second gives Ascending with SortReverse true.
        /// </summary>
        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left))
            {
                if (e.ColumnIndex < 0)
                    return;
                if (dataGridView.Columns[e.ColumnIndex].SortMode == DataGridViewColumnSortMode.NotSortable)
                    return;
                if (dataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == SortOrder.Descending)
                {
                    foreach (DataGridViewColumn column in dataGridView.Columns)
                        column.HeaderCell.SortGlyphDirection = SortOrder.None;
                    CurrentTabSetting.SortReverse = true;
                    dataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                }
                else
                {
                    foreach (DataGridViewColumn column in dataGridView.Columns)
                        column.HeaderCell.SortGlyphDirection = SortOrder.None;
                    CurrentTabSetting.SortReverse = false;
                    dataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = SortOrder.Descending;
                }
                // The sort key is the column's Tag text if it has one, otherwise its header text.
                // It becomes the primary key SortKeys[0], is synced into the current tab's sorter,
                // and then SortLayer reorders the rows.
                string key = dataGridView.Columns[e.ColumnIndex].HeaderText;
                if (dataGridView.Columns[e.ColumnIndex].Tag != null)
                    key = dataGridView.Columns[e.ColumnIndex].Tag.ToString();
                SortKeys[0] = key;
                SyncFacilitySorter(currentTabIndex);
                SortLayer();
            }
        }

        private void dataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e)
        {
            if (e.ColumnIndex < 0)
                return;
            // Setting Handled stops the grid's own auto-fit, so the width comes only from
            // GetCulumnMaxWidth.
            e.Handled = true;
            dataGridView.Columns[e.ColumnIndex].Width = GetCulumnMaxWidth(e.ColumnIndex);
        }

        private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count == 0)
                return;
            // copyData is replaced on every copy, so an earlier copy is lost even if every
            // selected row turns out to be hidden. Items are stored by reference and are read
            // again only at paste time.
            copyData = new CopyData();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {

                if (!row.Visible)
                    continue;
                Item item = (Item)row.Tag;
                if (item != null)
                    copyData.Items.Add(item);
            }
        }

        private void PastetoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Paste needs a target folder, a non-empty copyData and a successful EnterEditMode; if
            // any of these fails, nothing changes.
            FolderItem folder = GetPasteFolder();
            if (folder != null)
            {
                if (copyData != null && copyData.Items.Count != 0)
                {
                    if (!parentDialog.EnterEditMode())
                    {
                        return;
                    }
                    CopyItems(folder, copyData.Items);
                }
            }
        }

        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V and Ctrl+C work only with Control alone, and only when CanPaste or CanCopy
            // allows them. They call the menu handlers with null arguments, which those handlers
            // do not read. The Delete key acts whatever modifiers are held, and it is not marked
            // handled.
            if (!(e.Alt) && (e.Control) && !(e.Shift))
            {
                if (e.KeyCode == Keys.V)
                {
                    if (CanPaste())
                    {
                        PastetoolStripMenuItem_Click(this, null);
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.C)
                {
                    if (CanCopy())
                    {
                        CopyToolStripMenuItem_Click(this, null);
                        e.Handled = true;
                    }
                }
            }
            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelectedItem();
            }
        }

        private void dataGridViewContextMenuStripDivision_Click(Object sender, EventArgs e)
        {
            // Indented submenu captions for subdivisions are mapped to the full names used in the
            // "ChangeLayerDialog.Division" value list; any other caption is used as it is.
            // get_ValueOfName turns that name into the value passed to SelectDivisionRows.
            ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
            if (toolStripMenuItem != null)
            {
                string menuText = toolStripMenuItem.Text;
                if (menuText == "      -  Duct")
                    menuText = "Air conditioning - duct";
                else if (menuText == "      -  Fire extinguishing")
                    menuText = "Sanitary - fire extinguishing";
                else if (menuText == "      -  Gas")
                    menuText = "Sanitary - gas";

                string divisionDefinitionName = "ChangeLayerDialog.Division";
                ValueList valueList = Application.ValueLists[divisionDefinitionName];
                SelectDivisionRows(valueList.get_ValueOfName(menuText));
            }
        }

        /// <summary>
        /// Only column 0 (the name) can be edited. Editing is cancelled on external tabs, for rows
        /// without an Item, and for folders unless the tab is a group tab, where a folder name is
        /// the group name.
        /// </summary>
        private void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            int rowCount = this.dataGridView.RowCount;
            if (e.RowIndex >= rowCount || e.ColumnIndex != 0)
                return;
            Item item = dataGridView.Rows[e.RowIndex].Tag as Item;
            if (item != null && !CurrentTabSetting.IsExternal())
            {
                if (item.IsFolder && !CurrentTabSetting.IsGroup())
                    e.Cancel = true;
                else
                    e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Checks the edited name in column 0. An empty name or one containing a backslash is
        /// rejected with a message, and the cell is reset to the item's current name. Otherwise the
        /// code renames a group folder or a layer.
        /// </summary>
        private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            int rowCount = this.dataGridView.RowCount;
            if (e.RowIndex >= rowCount || e.ColumnIndex != 0)
                return;
            string name = "";
            if (dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null)
                name = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            Item selectedItem = dataGridView.Rows[e.RowIndex].Tag as Item;
            if (string.IsNullOrEmpty(name))
            {
                // - check : 名前が空白になっていないかチェック。
                Application.MessageBox.ShowError("Please input name.", "Name change");
                if (selectedItem != null)
                    dataGridView.Rows[e.RowIndex].Cells[0].Value = selectedItem.Name;
                return;
            }
            else if (name.IndexOf('\\') >= 0)
            {
                // - check : 区切り文字がないかチェック
                Application.MessageBox.ShowError("Cannot use \"\\\" for name.", "Name change");
                if (selectedItem != null)
                    dataGridView.Rows[e.RowIndex].Cells[0].Value = selectedItem.Name;
                return;
            }

            // Among rows that are not layers, only folders on a group tab are renamed; any other
            // row ends here with no change to its data.
            var layerItem = this.dataGridView.Rows[e.RowIndex].Tag as LayerItem;
            if (layerItem == null)
            {
                // レイヤに属さないアイテムが編集された。
                var folder = this.dataGridView.Rows[e.RowIndex].Tag as FolderItem;
                if (folder != null && CurrentTabSetting.IsGroup())
                {
                    // group 名編集
                    string oldName = folder.Name;
                    if (oldName == name)
                        return;

                    // - check : 重複していないか。
                    foreach (var itm in layerItems)
                    {
                        if (itm.GroupName == name)
                        {
                            Application.MessageBox.ShowError("There is already the same group name.", "Change of group name");
                            dataGridView.Rows[e.RowIndex].Cells[0].Value = oldName;
                            return;
                        }
                    }

                    folder.Name = name;

                    // group 変更:layerGroups
                    int index = CurrentLayerGroups.IndexOf(oldName);
                    if (0 <= index && index != UInt16.MaxValue) // ドラッグアンドドロップのときに無い場合がある。
                    {
                        if (CurrentLayerGroups.Contains(name))
                        {
                            CurrentLayerGroups.RemoveAt(index);   // 重複になるため削除
                        }
                        else
                        {
                            CurrentLayerGroups[index].Name = name;
                        }
                    }

                    // group 変更:layerItems
                    foreach (var li in layerItems)
                    {
                        // NULL check, 既存filter と好感しないように externalId 確認
                        if (li.ExternalID == 0 && !string.IsNullOrEmpty(li.GroupName) && li.GroupName == oldName)
                            li.GroupName = name;
                    }
                    // Group names, button states and the grid display are refreshed only after
                    // both the group list and the layers have been updated.
                    UpdateGroupNames();
                    SetButtonEnable();

                    this.dataGridView.Invalidate();
                }
                return;
            }
            // A layer rename is refused if another non-external layer already has that name, and
            // the cell goes back to the old name. For example, renaming "A" to "B" while another
            // internal layer "B" exists restores "A".
            string cellName = this.dataGridView.Rows[e.RowIndex].Cells[0].Value.ToString();
            foreach (LayerItem li in layerItems)
            {
                if (layerItem == li)
                    continue;
                if (li.ExternalID == 0 && li.Name == cellName)
                {
                    this.dataGridView.Rows[e.RowIndex].Cells[0].Value = layerItem.Name;
                    Application.MessageBox.ShowError("Layer of the same name already exists.", "Change of layer name");
                    return;  // 重複。
                }
            }

            layerItem.Name = cellName;
        }

        /// <summary>
        /// GroupItem が parentFolder になっている LayerItem.GroupName を変更する
        /// </summary>
        private void ToolStripMenuItemGroup_Click(object sender, EventArgs e)
        {
            EditSelectedLayerGroup();
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both for the button being cleared and for the one being
            // checked. Ignoring the cleared one makes UpdateTab run once per switch. Senders that
            // are not FlatRadioButton always run UpdateTab.
            FlatRadioButton fBtn = sender as FlatRadioButton;
            if (fBtn != null)
            {
                if (fBtn.Checked == false)
                {
                    return;
                }
            }
            UpdateTab();
        }

        private void buttonEditGroup_Click(object sender, EventArgs e)
        {
            EditGroupOrder();

        }

        private void buttonPlus_Click(object sender, EventArgs e)
        {
            // Every folder row is expanded, and then UpdateDataGridHide recalculates which rows
            // are visible.
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                FolderItem folder = row.Tag as FolderItem;
                if (folder == null)
                    continue;
                folder.Expand = true;
            }
            UpdateDataGridHide();
        }

        private void buttonMinus_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                FolderItem folder = row.Tag as FolderItem;
                if (folder == null)
                    continue;
                // Top-level folders stay expanded, so collapsing leaves the first level of
                // children visible.
                if (folder.Parent == null)
                    continue;// level1 の folder
                folder.Expand = false;
            }
            UpdateDataGridHide();
        }

        private void flatButtonDel_ButtonClick(object sender, EventArgs e)
        {
            DeleteSelectedItem();
        }

        private void toolStripMenuItemDeleteEmptyLayer_Click(object sender, EventArgs e)
        {
            DeleteEntityCountZeroLayers();
        }

        private void toolStripMenuItemExportAll_Click(object sender, EventArgs e)
        {
        }

        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control == null)
                return;
            // 最後に追加したイベント削除(-=)のため、デリゲートを+= で確実に登録する
            if (previewKeyDownDelegate == null)
            {
                previewKeyDownDelegate = new System.Windows.Forms.PreviewKeyDownEventHandler(this.dataGridViewEditing_PreviewKeyDown);
            }
            e.Control.PreviewKeyDown -= previewKeyDownDelegate;
            e.Control.PreviewKeyDown += previewKeyDownDelegate;
        }

        private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // When the whole text is selected, Home or End first clears the selection before the
            // text box handles the key.
            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
            {
                DataGridViewTextBoxEditingControl editControl = this.dataGridView.EditingControl as DataGridViewTextBoxEditingControl;
                if (editControl == null)
                    return;
                if (editControl.SelectionLength == editControl.TextLength)
                {
                    editControl.DeselectAll();
                }
            }
        }

        private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // initializing is set by the layer-set handlers while they rebuild the combo box.
            // Otherwise, UpdateLayerInfos and UpdateGroupNames run before
            // SelectChangedLayerSetIndex switches sets.
            if (!initializing)
            {
                UpdateLayerInfos();
                UpdateGroupNames();
                SelectChangedLayerSetIndex();
            }
        }


        /// <summary>
        /// Adds an empty layer set. NameInputDialog receives the existing names from
        /// GetExistSettingNames. The new item is appended to both layerCreateItems.Items and the
        /// combo box, and the last entry is selected.
        /// </summary>
        private void AddSetButton_ButtonClick(object sender, EventArgs e)
        {
            LayerCreateItem item;
            string newName = null;

            if (!parentDialog.EnterEditMode())
            {
                return;
            }
            newName = null;
            StringCollection values = GetExistSettingNames();
            if (NameInputDialog.Show("Addition of layer set", "Set name", "", values, ref newName) == DialogResult.OK)
            {
                item = new LayerCreateItem();
                item.Name = newName;
                item.LayerInfos = new LayerInfos();
                item.LayerGroups = new LayerGroups();
                layerCreateItems.Items.Add(item);
                this.comboBoxWithHeadline1.Items.Add(newName);
                int count = this.comboBoxWithHeadline1.Items.Count;
                this.comboBoxWithHeadline1.SelectedIndex = count - 1;   //末尾選択。選択変更で設定入替
            }
        }

        private void AddSetButton_DropDownButtonClick(object sender, EventArgs e)
        {

            // Delete and sort need at least two sets. The menu opens just below the split button.
            deleteSetToolStripMenuItem.Enabled = this.comboBoxWithHeadline1.Items.Count < 2 ? false : true;

            sortSetToolStripMenuItem.Enabled = this.comboBoxWithHeadline1.Items.Count < 2 ? false : true;

            SplitFlatButton btn = (SplitFlatButton)addSetButton;
            this.layerSetContextMenuStrip.Show(btn, 0, btn.Height);
        }

        private void CopySetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LayerCreateItem item;
            string newName = null;
            if (!parentDialog.EnterEditMode())
            {
                return;
            }
            string initialName = CurrentLayerCreateItem.Name;
            newName = null;
            StringCollection values = GetExistSettingNames();
            // If the current name is already listed, a suffix "(n)" is tried starting at 2 until a
            // free name is found. For example, if "Base" and "Base(2)" exist, the suggestion is
            // "Base(3)".
            int currentValue = 2;
            if (values.Contains(initialName))
            {
                do
                {
                    string closeParen = ")";
                    string openParen = "(";
                    initialName = CurrentLayerCreateItem.Name + openParen + currentValue + closeParen;
                    currentValue++;
                } while (values.Contains(initialName));
            }
            if (NameInputDialog.Show("Copying of layer set", "Set name", initialName, values, ref newName) == DialogResult.OK)
            {
                // UpdateLayerInfos and UpdateGroupNames run before CurrentLayerInfos and
                // CurrentLayerGroups are copied, so the copy reflects those updates. A null source
                // leaves that part of the new set empty.
                UpdateLayerInfos();
                UpdateGroupNames();
                item = new LayerCreateItem();
                item.Name = newName;
                item.LayerInfos = new LayerInfos();
                item.LayerGroups = new LayerGroups();
                if (CurrentLayerInfos != null)
                    item.LayerInfos.Copy(CurrentLayerInfos);
                if (CurrentLayerGroups != null)
                    item.LayerGroups.Copy(CurrentLayerGroups);
                layerCreateItems.Items.Add(item);
                this.comboBoxWithHeadline1.Items.Add(newName);
                int count = this.comboBoxWithHeadline1.Items.Count;
                this.comboBoxWithHeadline1.SelectedIndex = count - 1;   //末尾選択。選択変更で設定入替
                // SelectChangedLayerSetIndex is called directly after changing the combo box
                // selection.
                SelectChangedLayerSetIndex();
            }
            return;
        }

        private void EditSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string newName = null;
            if (!parentDialog.EnterEditMode())
            {
                return;
            }
            string currentLayersetName = CurrentLayerCreateItem.Name;
            newName = null;
            StringCollection values = GetExistSettingNames();
            // The current name is removed from the forbidden names, so confirming the dialog
            // without changing the name is accepted.
            values.Remove(currentLayersetName);
            if (NameInputDialog.Show("Change of layer set name", "Set name", currentLayersetName, values, ref newName) == DialogResult.OK)
            {
                CurrentLayerCreateItem.Name = newName;
                // initializing keeps the combo box change handler idle while the entry is removed
                // and reinserted at the same index; SelectChangedLayerSetIndex is then called
                // directly.
                initializing = true;
                int selectIndex = this.comboBoxWithHeadline1.SelectedIndex;
                this.comboBoxWithHeadline1.Items.RemoveAt(this.comboBoxWithHeadline1.SelectedIndex);
                this.comboBoxWithHeadline1.Items.Insert(selectIndex, newName);
                this.comboBoxWithHeadline1.SelectedIndex = selectIndex;
                SelectChangedLayerSetIndex();
                initializing = false;
            }
        }

        private void DeleteSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // At least one layer set must always remain.
            if (this.layerCreateItems.Items.Count <= 1)
                return;
            if (!parentDialog.EnterEditMode())
            {
                return;
            }
            if (Application.MessageBox.ShowInformationYesNo("Delete current layer set.  Is it OK?", "Deletion of layer set") != DialogResult.Yes)
                return;
            // The combo box entry and the layerCreateItems entry are both removed, then the first
            // remaining set is selected and loaded while initializing is set.
            initializing = true;
            this.comboBoxWithHeadline1.Items.RemoveAt(this.comboBoxWithHeadline1.SelectedIndex);
            this.layerCreateItems.Items.RemoveAt(SelectedLayerSetIndex);
            if (this.comboBoxWithHeadline1.Items.Count > 0)
                this.comboBoxWithHeadline1.SelectedIndex = 0;
            SelectChangedLayerSetIndex();
            initializing = false;
        }


        private void LoadSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Loading uses EnterEditMode(false), unlike the other layer-set actions, which call it
            // without arguments.
            if (!parentDialog.EnterEditMode(false))
            {
                return;
            }
            OpenFileDialog dlg = new OpenFileDialog();
            // The dialog starts in the folder stored under LayersSetting.SaveFolder. That setting
            // is updated only after an import succeeds.
            dlg.InitialDirectory = Application.Parameters.GetDirectory("LayersSetting.SaveFolder");
            dlg.Filter = "Layer set file (*.RebroLayerSet)|*.RebroLayerSet";
            dlg.RestoreDirectory = true;
            dlg.Multiselect = false;
            dlg.Title = "Reading of layer set";
            if (Application.ModalDialog.Show(dlg) != DialogResult.OK)
                return;

            SectionFileReader reader = new SectionFileReader();
            try
            {
                reader.Open(dlg.FileName);
                // The set name is the file name without its directory and its last extension; for
                // example, sets\Plan.A.ext gives "Plan.A".
                string name = dlg.FileName;
                int index = name.LastIndexOf('\\');
                if (0 <= index)
                {
                    name = name.Substring(index + 1);
                }
                index = name.LastIndexOf('.');
                if (0 <= index)
                {
                    name = name.Remove(index);
                }
                ImportLayerSetFile(reader, name);
                Application.Parameters.set_String("LayersSetting.SaveFolder", System.IO.Path.GetDirectoryName(dlg.FileName));
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                if (reader.Stream != null)
                    reader.Close();
            }

            SelectChangedLayerSetIndex();
        }
    }
}
