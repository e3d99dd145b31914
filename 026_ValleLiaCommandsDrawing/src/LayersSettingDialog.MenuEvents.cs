/*
 * Handles the mask tree's Ctrl-click multi-selection, the stored layer states, the layer grouping
 * and the menus of the grid and the etc. button. MouseDown sets the shared maskCtrlClick flag,
 * BeforeSelect reads it to cancel the tree's own selection, and MouseUp clears it. Each
 * stored-state snapshot sits in a LayerMaskStatesCollection that GetLayerMaskStatesCollection
 * picks for the current tab or reference, under the key that GetMaskKey derives from the mask.
 * Handlers that change layer groups or file names rebuild the grid in one fixed order:
 * SaveExpandFolder, InitDataGridView, LoadExpandFolder, UpdateDataGridHide. The menu handlers
 * gather the visible selected rows first and then act only on the drawing's own layers, those with
 * ExternalID 0.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    // The mask tree's multi-select, the layer state store, the filter history and the menus of
    // the grid and the etc. button.
    public partial class LayersSettingDialog
    {
        /// <summary>
        /// The group name given to new layers, to layers whose group was deleted in the group
        /// editor, and to layers when the group dialog returns an empty name.
        /// </summary>
        const string NotGroupName = "グループ未設定";

        // A Ctrl click on a node adds or removes its mask from the selection instead of choosing
        // it alone; the selection change that the click would make is cancelled.
        bool maskCtrlClick = false;

        /// <summary>
        /// The flag is worked out again on every mouse down and stays set until MouseUp, so the
        /// BeforeSelect raised by the same click sees it.
        /// </summary>
        void treeViewMask_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode node = treeViewMask.GetNodeAt(e.Location);
            // The flag is true only for a left click on a node with Ctrl held. A right click, or a
            // click on empty space, leaves normal selection in place.
            maskCtrlClick = node != null && e.Button == MouseButtons.Left && (Control.ModifierKeys & Keys.Control) != 0;
            if (!maskCtrlClick)
            {
                return;
            }
            // A node without a mask tag changes nothing, but the flag is still set, so the click
            // does not select that node either.
            TreeNodeTag tag = node.Tag as TreeNodeTag;
            if (tag == null || tag.Mask == null)
            {
                return;
            }
            // Example: if only the layout mask is checked and it is Ctrl-clicked, the count is 1
            // and the click is ignored, because no mask would remain selected.
            if (tag.Checked && GetSelectedMaskItems().Count <= 1)
            {
                // The last selected mask stays selected.
                return;
            }
            // After the check is toggled, UpdateTreeViewMaskSelectedItem runs. The tree, the grid
            // and, when thumbnails are shown, the list are then redrawn so that their shown state
            // follows the new mask selection.
            tag.Checked = !tag.Checked;
            UpdateTreeViewMaskSelectedItem();
            treeViewMask.Invalidate();
            dataGridView.Invalidate();
            if (Thumbnail)
            {
                listView.Invalidate();
            }
        }

        /// <summary>
        /// Cancelling keeps the tree's selected node where it was, so a Ctrl-click changes only the
        /// check marks.
        /// </summary>
        void treeViewMask_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (maskCtrlClick)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Clearing the flag here stops later keyboard or code-driven selections from being
        /// cancelled.
        /// </summary>
        void treeViewMask_MouseUp(object sender, MouseEventArgs e)
        {
            maskCtrlClick = false;
        }

        // The node images and check marks are drawn by the tree, which redraws after a fold.
        void treeViewMask_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            treeViewMask.Invalidate();
        }

        void treeViewMask_AfterExpand(object sender, TreeViewEventArgs e)
        {
            treeViewMask.Invalidate();
        }

        // The stored layer states are kept per tab (per reference on the reference tab), and in
        // each by layout and viewport of the mask.
        LayerMaskStatesCollection GetLayerMaskStatesCollection(bool create)
        {
            // Returns null when no tab is current, and every caller then does nothing.
            TabSetting tab = CurrentTabSetting;
            if (tab == null)
            {
                return null;
            }
            LayerMaskStatesCollection collection = null;
            // A reference tab that shows a single reference is keyed by that reference's
            // ExternalID. The all-references view and the ordinary tabs are keyed by
            // currentTabIndex. Example: with reference 5 chosen the key is 5 in the external
            // dictionary, and after switching to all references the entry for the tab index is
            // used instead.
            if (tab.IsExternal() && !tab.AllExternal)
            {
                if (layerMaskStatesCollectionExternalDictionary == null)
                {
                    layerMaskStatesCollectionExternalDictionary = new Dictionary<uint, LayerMaskStatesCollection>();
                }
                // When create is false a missing entry gives null. This lets restore, delete and
                // clear work without making empty collections.
                if (!layerMaskStatesCollectionExternalDictionary.TryGetValue(tab.ExternalID, out collection) && create)
                {
                    collection = new LayerMaskStatesCollection();
                    layerMaskStatesCollectionExternalDictionary[tab.ExternalID] = collection;
                }
            }
            else
            {
                if (layerMaskStatesCollectionDictionary == null)
                {
                    layerMaskStatesCollectionDictionary = new Dictionary<int, LayerMaskStatesCollection>();
                }
                if (!layerMaskStatesCollectionDictionary.TryGetValue(currentTabIndex, out collection) && create)
                {
                    collection = new LayerMaskStatesCollection();
                    layerMaskStatesCollectionDictionary[currentTabIndex] = collection;
                }
            }
            return collection;
        }

        // A viewport mask is keyed by its layout and itself, a layout mask by itself alone.
        void GetMaskKey(MaskItem maskItem, out uint layoutID, out uint viewportID)
        {
            // Example: viewport 12 in layout 3 gives (3, 12), layout 3 gives (3, 0), and the all
            // mask gives (0, 0). Any other mask, such as a tab-group mask, gives (0, its ID).
            if (IsViewMask(maskItem) && maskItem.Parent != null)
            {
                layoutID = maskItem.Parent.ID;
                viewportID = maskItem.ID;
            }
            else if (IsLayoutMask(maskItem))
            {
                layoutID = maskItem.ID;
                viewportID = 0;
            }
            else
            {
                layoutID = 0;
                viewportID = IsAllMask(maskItem) ? 0u : maskItem.ID;
            }
        }

        // Stores the states of the shown layers under each selected mask.
        void LayerMaskStatesStoreButton_ButtonClick(object sender, EventArgs e)
        {
            // Passing true lets the first store on a tab or reference create that tab's
            // collection.
            LayerMaskStatesCollection collection = GetLayerMaskStatesCollection(true);
            if (collection == null || selectedMasks == null || layerItems == null)
            {
                return;
            }
            foreach (MaskItem maskItem in selectedMasks)
            {
                LayerMaskStates states = new LayerMaskStates();
                foreach (LayerItem layerItem in layerItems)
                {
                    // Only layers that have a grid row on the current tab are recorded. On the
                    // all-references view every layer is recorded, row or not.
                    if (layerItem.DataGridRow == null && !CurrentTabSetting.AllExternal)
                    {
                        continue;
                    }
                    // The mask is looked up by the layer's ExternalID, so drawing layers (0) and
                    // reference layers read from different masks of the same mask item.
                    ValleLia.Drawing.Mask mask = maskItem.GetMask(layerItem.ExternalID);
                    LayerMaskState state = new LayerMaskState();
                    state.Display = mask.get_Display(layerItem.ID);
                    state.Search = mask.get_Search(layerItem.ID);
                    state.Print = mask.get_Print(layerItem.ID);
                    state.Paint = mask.get_Paint(layerItem.ID);
                    states.Add(layerItem.ExternalID, layerItem.ID, state);
                }
                uint layoutID, viewportID;
                GetMaskKey(maskItem, out layoutID, out viewportID);
                // Removing before adding means a second store under the same key replaces the
                // earlier snapshot instead of merging with it.
                collection.Remove(layoutID, viewportID);
                collection.Add(layoutID, viewportID, states);
            }
            // The restore button is enabled here and disabled again only by delete or clear.
            layerMaskStatesRestoreButton.Enabled = true;
        }

        // Puts the stored states back on the selected masks that have some.
        void LayerMaskStatesRestoreButton_ButtonClick(object sender, EventArgs e)
        {
            // Passing false means a tab where nothing was ever stored has no collection, and the
            // method returns at once.
            LayerMaskStatesCollection collection = GetLayerMaskStatesCollection(false);
            if (collection == null || selectedMasks == null || layerItems == null)
            {
                return;
            }
            bool restored = false;
            foreach (MaskItem maskItem in selectedMasks)
            {
                uint layoutID, viewportID;
                GetMaskKey(maskItem, out layoutID, out viewportID);
                LayerMaskStates states = null;
                // A selected mask with no snapshot is skipped, while the other selected masks are
                // still restored.
                if (!collection.TryGetStates(layoutID, viewportID, ref states) || states == null)
                {
                    continue;
                }
                foreach (LayerItem layerItem in layerItems)
                {
                    LayerMaskState state = new LayerMaskState();
                    // A layer missing from the snapshot, such as one that had no grid row when the
                    // states were stored, keeps its current states.
                    if (!states.TryGetState(layerItem.ExternalID, layerItem.ID, ref state))
                    {
                        continue;
                    }
                    ValleLia.Drawing.Mask mask = maskItem.GetMask(layerItem.ExternalID);
                    mask.set_Display(layerItem.ID, state.Display);
                    mask.set_Search(layerItem.ID, state.Search);
                    mask.set_Print(layerItem.ID, state.Print);
                    mask.set_Paint(layerItem.ID, state.Paint);
                    restored = true;
                }
            }
            // The grid, the division image and the thumbnails are redrawn only when at least one
            // layer state was written back.
            if (restored)
            {
                dataGridView.Invalidate();
                UpdateDivisionDisplayImage();
                if (Thumbnail)
                {
                    listView.Invalidate();
                }
            }
        }

        /// <summary>
        /// Removes the snapshots of the selected masks from the current tab's collection only.
        /// </summary>
        void LayerMaskStatesDeleteMenuItem_Click(object sender, EventArgs e)
        {
            LayerMaskStatesCollection collection = GetLayerMaskStatesCollection(false);
            if (collection == null || selectedMasks == null)
            {
                return;
            }
            foreach (MaskItem maskItem in selectedMasks)
            {
                uint layoutID, viewportID;
                GetMaskKey(maskItem, out layoutID, out viewportID);
                collection.Remove(layoutID, viewportID);
            }
            // The restore button stays enabled while any snapshot remains for this tab or
            // reference.
            layerMaskStatesRestoreButton.Enabled = collection.Count > 0;
        }

        /// <summary>
        /// Clear empties only the collection of the current tab or reference, so other tabs keep
        /// theirs. The restore button is disabled even when no collection existed.
        /// </summary>
        void LayerMaskStatesClearMenuItem_Click(object sender, EventArgs e)
        {
            LayerMaskStatesCollection collection = GetLayerMaskStatesCollection(false);
            if (collection != null)
            {
                collection.Clear();
            }
            layerMaskStatesRestoreButton.Enabled = false;
        }

        // The registered layer states of the drawing, applied to the active mask.
        void StateRegisterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LayersSettingStateRegisterListDialog dialog = new LayersSettingStateRegisterListDialog();
            dialog.MainDialog = this;
            dialog.StateInfos = stateInfos;
            // The mask type stays All when there is no active mask or when the active mask is none
            // of the three kinds checked below.
            LayersSettingStateRegisterListDialog.ActiveMaskType maskType = LayersSettingStateRegisterListDialog.ActiveMaskType.All;
            if (activeMask != null)
            {
                if (IsViewMask(activeMask))
                {
                    maskType = LayersSettingStateRegisterListDialog.ActiveMaskType.View;
                }
                else if (IsLayoutMask(activeMask))
                {
                    maskType = LayersSettingStateRegisterListDialog.ActiveMaskType.Layout;
                }
                else if (IsLayoutTabGroupMask(activeMask))
                {
                    maskType = LayersSettingStateRegisterListDialog.ActiveMaskType.LayoutTabGroup;
                }
            }
            dialog.SetMask(maskType, activeMask);
            dialog.SetLayer(layerItems);
            // stateInfos is replaced only on OK, but the grid is refreshed after both OK and
            // cancel.
            if (ModalDialog.Show(dialog, this) == DialogResult.OK)
            {
                stateInfos = dialog.StateInfos;
            }
            RefreshDataGridView();
        }

        // The name filter offers the names used before.
        void TextBoxFilter_DropDown(object sender, EventArgs e)
        {
            // The list is rebuilt from the history each time it drops down. With no history it
            // stays empty.
            textBoxFilter.Items.Clear();
            if (textFilterHistory != null)
            {
                foreach (string text in textFilterHistory.GetItems())
                {
                    textBoxFilter.Items.Add(text);
                }
            }
        }

        /// <summary>
        /// Choosing a history entry runs the same path as clicking the filter button.
        /// </summary>
        void TextBoxFilter_DropDownSelected(object sender, EventArgs e)
        {
            FlatButtonFilter_ButtonClick(sender, e);
        }

        // The reference tab shows the reference chosen in the combo box, or all of them.
        void externalReferenceComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Changes made while the dialog is being filled, or before the tabs exist, are
            // ignored.
            if (tabSettings == null || Initializing)
            {
                return;
            }
            TabSetting external = tabSettings[AllExternalTabIndex];
            external.AllExternal = externalReferenceComboBox.SelectedAllExternal;
            // The reference ID is 0 when all references are chosen. The tab is reloaded only when
            // it is the one shown, and otherwise the new choice waits in its TabSetting.
            external.ExternalID = external.AllExternal ? 0u : externalReferenceComboBox.SelectedExternalID;
            if (SelectedTabIndex == AllExternalTabIndex)
            {
                UpdateTab();
            }
        }

        // Shows or hides the layers that have no entity.
        void checkBoxGroupName_CheckedChanged(object sender, EventArgs e)
        {
            if (!Initializing)
            {
                // Skipped while Initializing; otherwise the rows' hidden state is worked out
                // again.
                UpdateDataGridHide(true);
            }
        }

        // The floor column shows only the floors in use when checked.
        void checkBoxHideNoEntityFloor_CheckedChanged(object sender, EventArgs e)
        {
            // The cached floor check box positions are dropped, because the set of shown floors
            // changes with this box. The floor column is then redrawn.
            floorCellCheckBoxPosList = null;
            dataGridView.InvalidateColumn(FloorColumnIndex);
        }

        string[] ShownFloors
        {
            // Gives the used floors when the box is checked and all floors when it is not. Either
            // one is null until SetFloors has run.
            get { return checkBoxHideNoEntityFloor.Checked ? usedFloors : floors; }
        }

        // Group order, renames and deletions of the drawing's layer groups.
        void buttonEditGroup_Click(object sender, EventArgs e)
        {
            // Group names are brought up to date first, so the editor sees every group the layers
            // currently use.
            UpdateGroupNames();
            LayersSettingGroupEditDialog dialog = new LayersSettingGroupEditDialog();
            dialog.LayerGroups = layerGroups;
            if (ModalDialog.Show(dialog, this) != DialogResult.OK)
            {
                return;
            }
            layerGroups = dialog.LayerGroups;
            // Only the drawing's own layers that have a group are changed. A group found in Dels
            // becomes NotGroupName, and a renamed one takes its new name. Dels is checked first,
            // so a group both renamed and deleted ends up ungrouped.
            foreach (LayerItem item in layerItems)
            {
                if (item.ExternalID != 0 || string.IsNullOrEmpty(item.GroupName))
                {
                    continue;
                }
                if (dialog.Dels.Contains(item.GroupName))
                {
                    item.GroupName = NotGroupName;
                }
                else if (dialog.Renames.ContainsKey(item.GroupName))
                {
                    item.GroupName = dialog.Renames[item.GroupName];
                }
            }
            // The folder expansion of the tab is saved before the grid is rebuilt and loaded
            // after, so folders that were open stay open.
            SaveExpandFolder(currentTabIndex);
            InitDataGridView();
            LoadExpandFolder(currentTabIndex);
            UpdateDataGridHide(true);
        }

        // Puts the selected layers (and on the group tab the layers of the selected groups) into
        // one group.
        void ToolStripMenuItemGroup_Click(object sender, EventArgs e)
        {
            List<LayerItem> layers = new List<LayerItem>();
            List<FolderItem> folders = new List<FolderItem>();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                // Selected rows hidden by a filter are left out.
                if (!row.Visible)
                {
                    continue;
                }
                LayerItem layer = row.Tag as LayerItem;
                FolderItem folder = row.Tag as FolderItem;
                if (layer != null)
                {
                    // Reference layers are never regrouped. The Contains check stops a layer from
                    // being added twice when it is selected both on its own and through its
                    // folder.
                    if (layer.ExternalID == 0 && !layers.Contains(layer))
                    {
                        layers.Add(layer);
                    }
                }
                else if (folder != null && CurrentTabSetting.IsGroup())
                {
                    folders.Add(folder);
                    foreach (LayerItem child in folder.Layers)
                    {
                        if (child.ExternalID == 0 && !layers.Contains(child))
                        {
                            layers.Add(child);
                        }
                    }
                }
            }
            if (layers.Count == 0)
            {
                return;
            }
            // A preset name only when all the layers share it.
            string name = layers[0].GroupName;
            // Example: two layers in group A give A as the preset, while layers in A and B give
            // null and the dialog opens with no name.
            foreach (LayerItem layer in layers)
            {
                if (layer.GroupName != name)
                {
                    name = null;
                    break;
                }
            }
            LayerGroupSettingDialog dialog = new LayerGroupSettingDialog();
            dialog.GroupNames = layerGroups.GetGroupNameList();
            dialog.GroupName = name;
            if (ModalDialog.Show(dialog, this) != DialogResult.OK)
            {
                return;
            }
            // An empty answer puts the layers under NotGroupName rather than an empty group.
            name = string.IsNullOrEmpty(dialog.GroupName) ? NotGroupName : dialog.GroupName;
            foreach (LayerItem layer in layers)
            {
                layer.GroupName = name;
            }
            // Group names are updated before the grid is rebuilt, so the group tab gets a folder
            // for a new group.
            UpdateGroupNames();
            SaveExpandFolder(currentTabIndex);
            InitDataGridView();
            LoadExpandFolder(currentTabIndex);
            UpdateDataGridHide(true);
        }

        // The division items of the grid menu select the layers of that division (Ctrl or Shift
        // keeps the selection); the items stand in the order of Layer.GetDivisionNo.
        void dataGridViewContextMenuStripDivision_Click(object sender, EventArgs e)
        {
            // The array index maps each item to divisionNames. Example: GasToolStripMenuItem is at
            // index 6 and selects the layers of divisionNames[6].
            ToolStripItem[] items = { GeneralToolStripMenuItem, ArchitectrueToolStripMenuItem, AirPipeToolStripMenuItem, AirDuctToolStripMenuItem,
                SanitaryPipeToolStripMenuItem, ExtinctionToolStripMenuItem, GasToolStripMenuItem, ElectricToolStripMenuItem };
            int index = Array.IndexOf(items, sender as ToolStripItem);
            if (index < 0)
            {
                return;
            }
            string division = divisionNames[index];
            // noSelectionEvent stays set for all the bulk selection changes below, and
            // SetButtonEnable runs once at the end.
            noSelectionEvent = true;
            // Without Ctrl or Shift the earlier selection is dropped, so only the division's rows
            // end up selected.
            if ((Control.ModifierKeys & (Keys.Control | Keys.Shift)) == 0)
            {
                dataGridView.ClearSelection();
            }
            DataGridViewRow first = null;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                LayerItem layer = row.Tag as LayerItem;
                if (layer != null && layer.Division == division && row.Visible)
                {
                    row.Selected = true;
                    if (first == null)
                    {
                        first = row;
                    }
                }
            }
            if (first != null)
            {
                // Setting CurrentCell can change the row selection, so a second pass selects every
                // visible row again that was selected or belongs to the division, and leaves
                // hidden rows unselected.
                dataGridView.CurrentCell = first.Cells[NameColumnIndex];
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    LayerItem layer = row.Tag as LayerItem;
                    row.Selected = row.Visible && (row.Selected || (layer != null && layer.Division == division));
                }
            }
            noSelectionEvent = false;
            SetButtonEnable();
        }

        // The menu items follow what the selection allows.
        void dataGridViewContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Counts the visible selected rows by kind. These counts decide which items are
            // enabled below.
            int layerCount = 0;
            int folderCount = 0;
            int externalCount = 0;
            bool topFolder = false;
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                Item item = row.Tag as Item;
                if (!row.Visible || item == null)
                {
                    continue;
                }
                if (item.IsLayer)
                {
                    layerCount++;
                }
                else
                {
                    folderCount++;
                    // A folder directly under a root folder, or with no parent, counts as top
                    // level. Any such folder disables the floor item.
                    if (item.Parent == null || item.Parent == rootFolder || item.Parent == externalRootFolder)
                    {
                        topFolder = true;
                    }
                }
                if (item.ExternalID != 0)
                {
                    externalCount++;
                }
            }
            // With no current tab, or on a reference tab, the editing items are all disabled.
            bool external = CurrentTabSetting == null || CurrentTabSetting.IsExternal();
            // Reference rows may be edited only when the active mask has a PrintDesignItem, which
            // only layout and viewport masks are given. Example: a reference layer with the all
            // mask active keeps the item disabled.
            editLayerMenuItem.Enabled = layerCount + folderCount > 0 && (externalCount == 0 || (activeMask != null && activeMask.PrintDesignItem != null));
            ToolStripMenuItemGroup.Enabled = !external && externalCount == 0 && (layerCount > 0 || (CurrentTabSetting.IsGroup() && folderCount > 0));
            editFileToolStripMenuItem.Enabled = !external && externalCount == 0 && layerCount > 0;
            deleteMenuItem.Enabled = !external && externalCount == 0 && layerCount > 0;
            // Copy needs at least one layer and no folder in the selection.
            CopyToolStripMenuItem.Enabled = !external && externalCount == 0 && folderCount == 0 && layerCount > 0;
            // Paste depends on the copied data, not on what is selected.
            PastetoolStripMenuItem.Enabled = !external && copyData != null && copyData.Items.Count > 0;
            ToolStripMenuItemFloor.Enabled = usedFloors != null && layerCount + folderCount > 0 && !topFolder;
        }

        // Moves the selected layers of the drawing to another layer file name.
        void editFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<LayerItem> items = GetSelectedLayerItems(true);
            if (items.Count == 0)
            {
                return;
            }
            List<string> names = new List<string>();
            foreach (LayerItem layerItem in layerItems)
            {
                if (layerItem.ExternalID == 0 && !string.IsNullOrEmpty(layerItem.Filename) && !names.Contains(layerItem.Filename))
                {
                    names.Add(layerItem.Filename);
                }
            }
            // The dialog opens with the file name the layers share, or empty when they differ.
            string filename = items[0].Filename;
            foreach (LayerItem item in items)
            {
                if (item.Filename != filename)
                {
                    filename = "";
                    break;
                }
            }
            string newName = null;
            // A cancelled dialog, or a null answer, leaves the file names as they were.
            if (NameInputDialog.Show("ファイル名の変更", "ファイル名", filename, new System.Collections.Specialized.StringCollection(), ref newName) != DialogResult.OK || newName == null)
            {
                return;
            }
            foreach (LayerItem item in items)
            {
                item.Filename = newName;
            }
            SaveExpandFolder(currentTabIndex);
            InitDataGridView();
            LoadExpandFolder(currentTabIndex);
            UpdateDataGridHide(true);
        }

        // Toggles each shown floor of the selected rows, as a click on its check box does.
        void ToolStripMenuItemFloor_Click(object sender, EventArgs e)
        {
            string[] shown = ShownFloors;
            // Only the current row's item is changed, and ChangeFloorSelectedItem is called once
            // for each shown floor.
            Item item = GetCurrentRowItem();
            if (shown == null || item == null)
            {
                return;
            }
            foreach (string floor in shown)
            {
                ChangeFloorSelectedItem(item, floor);
            }
            dataGridView.InvalidateColumn(FloorColumnIndex);
        }

        // A new layer of the current tab's category, edited in the layer dialog.
        void createLayerButton_Click(object sender, EventArgs e)
        {
            // Layers can be created only on the drawing's own tabs.
            if (CurrentTabSetting == null || CurrentTabSetting.IsExternal())
            {
                return;
            }
            // The name must be free among the drawing's layers.
            System.Collections.Specialized.StringCollection usedNames = new System.Collections.Specialized.StringCollection();
            // The names passed in are those of the drawing's layers that have no file name.
            foreach (LayerItem layerItem in layerItems)
            {
                if (layerItem.ExternalID == 0 && string.IsNullOrEmpty(layerItem.Filename))
                {
                    usedNames.Add(layerItem.Name);
                }
            }
            string name = null;
            if (NameInputDialog.Show("レイヤーの作成", "レイヤー名", "", usedNames, ref name) != DialogResult.OK || string.IsNullOrEmpty(name))
            {
                return;
            }
            // The layer gets the first category of the tab, and General when the tab lists none.
            // Example: the group tab lists General first, and tab 4 gives Facility.
            ValleLia.Drawing.Layer.LayerCategory category = CurrentTabSetting.Categories.Count > 0 ? CurrentTabSetting.Categories[0] : ValleLia.Drawing.Layer.LayerCategory.General;
            // A fresh Layer supplies the default pen, color, purpose and search settings for the
            // new item.
            ValleLia.Drawing.Layer layer = new ValleLia.Drawing.Layer();
            // Pending edits are written back to the drawing before the new ID is taken from
            // Command.
            UpdateEntities();
            uint id = Command.GetLayerID(name);
            // The new item belongs to the drawing (ExternalID 0), has no entities, no file name,
            // and the NotGroupName group.
            LayerItem newItem = AddLayerItem(0, id, name, layer.PenColor, layer.PenWidth, layer.PenPattern, layer.SinglePenWidth, layer.SinglePenPattern,
                layer.CGColor, layer.PurposeID, layer.PartsSubSetID, NotGroupName, 0, category, "", layer.SearchPoint, layer.HideOfCreateLayout,
                layer.UseNotSearchColor, layer.NotSearchColor);
            newItem.New = true;
            layerItems.Add(newItem);
            UpdateDivision(newItem);
            UpdateGroupNames();
            RefreshDataGridView();
            // The new row alone is selected and opened in the layer dialog.
            if (newItem.DataGridRow != null)
            {
                // The selection is changed under noSelectionEvent so that only the new row ends up
                // selected before the layer dialog opens.
                noSelectionEvent = true;
                dataGridView.ClearSelection();
                newItem.DataGridRow.Selected = true;
                dataGridView.CurrentCell = newItem.DataGridRow.Cells[NameColumnIndex];
                noSelectionEvent = false;
                // The layer dialog opens only when the new layer has a grid row. A filter can
                // leave it without one.
                EditSelectedLayer();
            }
            SetButtonEnable();
        }

        // Import and export work on the current drawing's layers only.
        void contextMenuStripEtc_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Import and loading the master are disabled with no current tab or on a reference
            // tab.
            bool external = CurrentTabSetting == null || CurrentTabSetting.IsExternal();
            importToolStripMenuItem.Enabled = !external;
            ToolStripMenuItemLoadMaster.Enabled = !external;
            // Export needs at least one row in the grid.
            excelToolStripMenuItem.Enabled = dataGridView.RowCount > 0;
        }

        // Hides the floors that no layer of the current tab uses: every floor outside the used
        // ones is turned off for the shown rows of the selected floor masks.
        void setFloorHideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Nothing happens until the floors and the floor mask selection are set.
            if (floors == null || usedFloors == null || selectedFloorMasks == null)
            {
                return;
            }
            List<string> unused = new List<string>();
            foreach (string floor in floors)
            {
                // Example: floors {1F, 2F, 3F} with used {1F, 3F} give unused {2F}, which is then
                // turned off for every shown layer.
                if (Array.IndexOf(usedFloors, floor) < 0)
                {
                    unused.Add(floor);
                }
            }
            foreach (LayerItem layerItem in layerItems)
            {
                // Layers without a grid row on the current tab keep their floor states.
                if (layerItem.DataGridRow == null)
                {
                    continue;
                }
                foreach (FloorMaskItem floorMask in selectedFloorMasks)
                {
                    foreach (string floor in unused)
                    {
                        // Drawing layers use the layer ID alone. Reference layers also need the
                        // reference's ID.
                        if (layerItem.ExternalID == 0)
                        {
                            floorMask.SetDisplayState(layerItem.ID, floor, false);
                        }
                        else
                        {
                            floorMask.SetExternalDisplayState(layerItem.ExternalID, layerItem.ID, floor, false);
                        }
                    }
                }
            }
            dataGridView.InvalidateColumn(FloorColumnIndex);
        }
    }
}
