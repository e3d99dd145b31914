/*
 * Builds the layer grid for the selected tab. Layers are grouped into folders by the tab's folder
 * key, and rows are added folder first, then subfolders, then sorted layers. Each row's Tag and
 * the item's DataGridRow point at each other. UpdateTab and RefreshDataGridView share one order:
 * save the folders' expand state, rebuild, restore it, then update which rows are hidden. The
 * other methods read the visible selection, enable buttons to match it, keep group names and
 * divisions in step with the layers, collect checked mask items, and draw cell borders on a sheet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    // Filling the layer grid for the current tab, and the small helpers around the selection
    // that the dialog's other files call.
    public partial class LayersSettingDialog
    {
        // The layers copied in the grid and the IDs their copies got.
        class CopyData
        {
            /// <summary>
            /// The copied items, with LayerIDs mapping each source layer ID to the ID its copy got.
            /// </summary>
            public List<Item> Items = new List<Item>();
            public Dictionary<uint, uint> LayerIDs = new Dictionary<uint, uint>();
        }

        // The tab follows the checked radio button.
        int SelectedTabIndex
        {
            get
            {
                // The radio buttons are checked in this order and the first checked one wins. If
                // none is checked, the tab is 0.
                if (radioButtonArchitecture.Checked) return 1;
                if (radioButtonFacility.Checked) return 2;
                if (radioButtonGroup.Checked) return GroupTabIndex;
                if (radioButtonAir.Checked) return 4;
                if (radioButtonSanitary.Checked) return 5;
                if (radioButtonElectric.Checked) return 6;
                if (radioButtonExternal.Checked) return AllExternalTabIndex;
                return 0;
            }
        }

        public void UpdateTab()
        {
            if (tabSettings == null)
            {
                return;
            }
            // Expand state is saved only for a valid previous tab with rows. This covers the case
            // where no tab was shown yet.
            if (currentTabIndex >= 0 && currentTabIndex < tabSettings.Count && dataGridView.RowCount > 0)
            {
                SaveExpandFolder(currentTabIndex);
            }
            currentTabIndex = SelectedTabIndex;
            // The folder key must be set before InitDataGridView, which groups the layers by it.
            folderKey1 = tabSettings[currentTabIndex].FolderKey;
            InitDataGridView();
            // Restored only after the rows are rebuilt, since the folders it applies to are
            // created there.
            LoadExpandFolder(currentTabIndex);
            UpdateDataGridHide(true);
            SetButtonEnable();
        }

        void InitDataGridView(FolderItem folder)
        {
            if (folder == null)
            {
                return;
            }
            // The root folder gets no row of its own.
            if (folder.Parent != null)
            {
                // The folder's row comes before its subfolders and layers, so the grid reads as a
                // depth-first tree.
                int index = dataGridView.Rows.Add(folder.Name);
                folder.DataGridRow = dataGridView.Rows[index];
                dataGridView.Rows[index].Tag = folder;
            }
            foreach (FolderItem child in folder.Folders)
            {
                InitDataGridView(child);
            }
            // On the all external tab only the folders have rows.
            if (!CurrentTabSetting.AllExternal)
            {
                // Layers are sorted within each folder on every rebuild, which is why SortLayer
                // just rebuilds.
                folder.Layers.Sort();
                foreach (LayerItem item in folder.Layers)
                {
                    int index = dataGridView.Rows.Add(item.Name);
                    item.DataGridRow = dataGridView.Rows[index];
                    dataGridView.Rows[index].Tag = item;
                }
            }
        }

        // Sorts the layers into folders by the tab's folder key and rebuilds the rows.
        void InitDataGridView()
        {
            dataGridView.Rows.Clear();
            rootFolder.Layers.Clear();
            rootFolder.Folders.Clear();
            string key = folderKey1;
            Dictionary<string, FolderItem> folders = new Dictionary<string, FolderItem>();
            foreach (LayerItem layerItem in layerItems)
            {
                // Cleared for every layer first, so layers skipped on this tab keep no row from an
                // earlier tab.
                layerItem.DataGridRow = null;
                if (!CurrentTabSetting.IsExternal() && layerItem.ExternalID != 0)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(key))
                {
                    rootFolder.Layers.Add(layerItem);
                    layerItem.Parent = rootFolder;
                    continue;
                }
                // A missing parameter value groups the layer with the layers whose value is empty.
                string name = layerItem.GetParameter(key) ?? "";
                FolderItem folder;
                if (!folders.TryGetValue(name, out folder))
                {
                    folder = new FolderItem(this);
                    folder.Name = name;
                    folder.Parent = rootFolder;
                    // The folder takes the ExternalID of the first layer that creates it. Folders
                    // appear in the order their first layer does.
                    folder.ExternalID = layerItem.ExternalID;
                    rootFolder.Folders.Add(folder);
                    folders[name] = folder;
                }
                folder.Layers.Add(layerItem);
                layerItem.Parent = folder;
            }
            InitDataGridView(rootFolder);
        }

        void RefreshDataGridView()
        {
            // Same sequence as UpdateTab, but on the current tab, and hiding follows the Thumbnail
            // setting.
            SaveExpandFolder(currentTabIndex);
            InitDataGridView();
            LoadExpandFolder(currentTabIndex);
            UpdateDataGridHide(this.Thumbnail);
        }

        void SortLayer()
        {
            RefreshDataGridView();
        }

        void Expand(FolderItem folder)
        {
            if (folder != null)
            {
                folder.Expand = true;
                // Marks the folder as expanded and updates which rows are hidden so its contents
                // show.
                UpdateDataGridHide(false);
            }
        }

        int GetGroupIndex(string groupName)
        {
            // Returns -1 when there is no group list.
            return layerGroups == null ? -1 : layerGroups.IndexOf(groupName);
        }

        // Registers the group names that local layers use and the group list lacks.
        void UpdateGroupNames()
        {
            if (layerGroups == null || layerItems == null)
            {
                return;
            }
            // Each missing name is collected once, then the names are added in sorted order after
            // the existing groups.
            List<string> missingNames = new List<string>();
            foreach (LayerItem layerItem in layerItems)
            {
                string name = layerItem.GroupName;
                if (layerItem.ExternalID == 0 && !string.IsNullOrEmpty(name) && !layerGroups.Contains(name) && !missingNames.Contains(name))
                {
                    missingNames.Add(name);
                }
            }
            missingNames.Sort();
            foreach (string name in missingNames)
            {
                layerGroups.Add(name, true);
            }
            // Every layer's GroupIndex is recomputed, external ones too, since adding names can
            // change positions.
            foreach (LayerItem layerItem in layerItems)
            {
                layerItem.GroupIndex = GetGroupIndex(layerItem.GroupName);
            }
        }

        // Layers of external references keep the division they were stored with.
        void UpdateDivision(LayerItem layerItem)
        {
            if (layerItem.ExternalID != 0)
            {
                return;
            }
            // Only Architecture and General set a division here; a Facility layer keeps its
            // current one.
            if (layerItem.Category == ValleLia.Drawing.Layer.LayerCategory.Architecture)
            {
                layerItem.Division = "建築";
            }
            else if (layerItem.Category == ValleLia.Drawing.Layer.LayerCategory.General)
            {
                layerItem.Division = "汎用";
            }
        }

        // Create works on the local tabs; delete and edit need a visible selected row there.
        void SetButtonEnable()
        {
            // With no tab setting, the tab counts as local.
            bool external = CurrentTabSetting != null && CurrentTabSetting.IsExternal();
            bool selected = false;
            // A selected row that is hidden by the filter does not count as a selection.
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                if (row.Visible)
                {
                    selected = true;
                    break;
                }
            }
            createLayerButton.Enabled = !external;
            editLayerMenuItem.Enabled = selected;
            deleteMenuItem.Enabled = selected && !external;
            splitFlatButtonDelete.Enabled = selected && !external;
            UpdateDataGridUpperButtons();
        }

        // The all-on/all-off buttons over the grid work on the shown rows.
        void UpdateDataGridUpperButtons()
        {
            bool hasRows = dataGridView.RowCount > 0;
            flatButtonDisplay.Enabled = hasRows;
            flatButtonSearch.Enabled = hasRows;
            flatButtonPrint.Enabled = hasRows;
            flatButtonPaint.Enabled = hasRows;
        }

        // The state images of the column headers are drawn from the items, so a redraw of the
        // header row shows the new states.
        void UpdateDivisionDisplayImage()
        {
            dataGridView.InvalidateColumn(DisplayColumnIndex);
        }

        void UpdateDivisionSearchImage()
        {
            dataGridView.InvalidateColumn(SearchColumnIndex);
        }

        void UpdateDivisionPrintImage()
        {
            dataGridView.InvalidateColumn(PrintColumnIndex);
        }

        void UpdateDivisionPaintImage()
        {
            dataGridView.InvalidateColumn(PaintColumnIndex);
        }

        // With editable set, only local layers (which can be edited together) are returned.
        List<LayerItem> GetSelectedLayerItems(bool editable)
        {
            List<LayerItem> items = new List<LayerItem>();
            // Folder rows are skipped because their Tag is not a LayerItem.
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                if (!row.Visible)
                {
                    continue;
                }
                LayerItem layerItem = row.Tag as LayerItem;
                if (layerItem != null && (!editable || layerItem.ExternalID == 0))
                {
                    items.Add(layerItem);
                }
            }
            return items;
        }

        List<FolderItem> GetSelectedFolderItems()
        {
            List<FolderItem> items = new List<FolderItem>();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                FolderItem folderItem = row.Tag as FolderItem;
                if (row.Visible && folderItem != null)
                {
                    items.Add(folderItem);
                }
            }
            return items;
        }

        // The checked layouts and viewports; a checked group or the all node stands for every
        // layout and viewport under it, each with its own print design.
        List<MaskItem> GetSelectedMaskItemsForPrintDesign()
        {
            List<MaskItem> result = new List<MaskItem>();
            foreach (MaskItem maskItem in GetSelectedMaskItems())
            {
                if (IsLayoutMask(maskItem) || IsViewMask(maskItem))
                {
                    result.Add(maskItem);
                }
                else
                {
                    // Only direct children of the checked group are added, or every layout mask
                    // for the all node.
                    foreach (MaskItem layoutMask in layoutMasks)
                    {
                        if (IsAllMask(maskItem) || layoutMask.Parent == maskItem)
                        {
                            result.Add(layoutMask);
                        }
                    }
                }
            }
            return result;
        }

        List<FloorMaskItem> GetSelectedFloorMaskItems()
        {
            List<FloorMaskItem> result = new List<FloorMaskItem>();
            foreach (TreeNode node in treeViewMask.Nodes)
            {
                GetSelectedFloorMaskItems(node, result);
            }
            return result;
        }

        void GetSelectedFloorMaskItems(TreeNode node, List<FloorMaskItem> result)
        {
            TreeNodeTag tag = node.Tag as TreeNodeTag;
            if (tag == null)
            {
                return;
            }
            // A checked node adds its floor mask, if any, and its children are not searched. A
            // node without a tag stops the search below it too.
            if (tag.Checked)
            {
                if (tag.FloorMask != null)
                {
                    result.Add(tag.FloorMask);
                }
                return;
            }
            foreach (TreeNode child in node.Nodes)
            {
                GetSelectedFloorMaskItems(child, result);
            }
        }

        // Enter moves on from the name filter.
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxFilter, 0);
        }

        // Draws the set sides of each target's style on its cell; false when one could not be drawn.
        bool ApplyBorders(SpreadsheetGear.IWorksheet worksheet, List<BorderStyleTarget> targets)
        {
            bool result = true;
            foreach (BorderStyleTarget target in targets)
            {
                CellStyle style = target.Style;
                if (style == null)
                {
                    continue;
                }
                // &= does not short-circuit, so every side is still drawn after one fails.
                result &= ApplyBorderSide(worksheet, target, SpreadsheetGear.BordersIndex.EdgeTop, style.Top);
                result &= ApplyBorderSide(worksheet, target, SpreadsheetGear.BordersIndex.EdgeBottom, style.Bottom);
                result &= ApplyBorderSide(worksheet, target, SpreadsheetGear.BordersIndex.EdgeLeft, style.Left);
                result &= ApplyBorderSide(worksheet, target, SpreadsheetGear.BordersIndex.EdgeRight, style.Right);
            }
            return result;
        }

        bool ApplyBorderSide(SpreadsheetGear.IWorksheet worksheet, BorderStyleTarget target, SpreadsheetGear.BordersIndex index, BorderStyle side)
        {
            // A side the style leaves unset counts as drawn.
            if (side == null)
            {
                return true;
            }
            return ApplyBorder(worksheet, target.RowIndex, target.ColumnIndex, index, side.LineStyle, side.BorderWeight, side.BorderColor);
        }

        // Text cells edit plain text: the key handling of the grid stays with the grid.
        void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            TextBox textBox = e.Control as TextBox;
            if (textBox != null)
            {
                textBox.Multiline = false;
            }
        }
    }
}
