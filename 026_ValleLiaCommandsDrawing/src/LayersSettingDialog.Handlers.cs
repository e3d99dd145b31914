/*
 * Connects the dialog's buttons, menus, keys, thumbnail list and mask tree to its own operations.
 * Most handlers pick the current or selected items and pass them to methods such as
 * ChangeXxxSelectedItem, DeleteLayer, CopyItems or the Command import and export calls. The grid
 * selection decides what gets deleted, exported, copied or used for entity selection. copyData and
 * copyMask carry items from a copy to a later paste. activeMask and selectedMasks decide which
 * masks the mask menu and the grid work on. After the layer set changes, RefreshDataGridView is
 * followed by SetButtonEnable so that the buttons match the rebuilt rows; after a mask change,
 * only a repaint follows.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    // Handlers of the designer's controls that hand on to the dialog's own methods.
    public partial class LayersSettingDialog
    {
        // A tab radio button turned on shows its tab.
        void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking a button raises the event too, so only the newly checked button switches
            // the tab, and never while Initializing.
            ValleLia.Forms.Controls.FlatRadioButton button = sender as ValleLia.Forms.Controls.FlatRadioButton;
            if (button != null && button.Checked && !Initializing)
            {
                UpdateTab();
            }
        }

        // The buttons over the grid toggle the state of the selected rows, taking the new value
        // from the current row (ChangeXxxSelectedItem reads it from that item).
        Item GetCurrentRowItem()
        {
            // Uses CurrentRow first and otherwise the first selected row. When neither exists,
            // null is returned and passed on unchanged to ChangeXxxSelectedItem.
            DataGridViewRow row = dataGridView.CurrentRow;
            if (row == null && dataGridView.SelectedRows.Count > 0)
            {
                row = dataGridView.SelectedRows[0];
            }
            return row != null ? row.Tag as Item : null;
        }

        void flatButtonDisplay_ButtonClick(object sender, EventArgs e)
        {
            ChangeDisplaySelectedItem(GetCurrentRowItem());
        }

        void flatButtonSearch_ButtonClick(object sender, EventArgs e)
        {
            ChangeSearchSelectedItem(GetCurrentRowItem());
        }

        void flatButtonPrint_ButtonClick(object sender, EventArgs e)
        {
            ChangePrintSelectedItem(GetCurrentRowItem());
        }

        void flatButtonPaint_ButtonClick(object sender, EventArgs e)
        {
            ChangePaintSelectedItem(GetCurrentRowItem());
        }

        void editLayerMenuItem_Click(object sender, EventArgs e)
        {
            EditSelectedLayer();
        }

        void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // While noSelectionEvent is set, selection changes leave the button states as they
            // are.
            if (!noSelectionEvent)
            {
                SetButtonEnable();
            }
        }

        // Switches between the grid and the thumbnail list.
        void thumbnailButton_ButtonClick(object sender, EventArgs e)
        {
            // The list's visibility is the mode flag: the two views are always shown one at a
            // time, and the list is filled again each time it is shown.
            bool thumbnail = !listView.Visible;
            listView.Visible = thumbnail;
            dataGridView.Visible = !thumbnail;
            if (thumbnail)
            {
                InitListView();
            }
        }

        void SetThumbnailSize(ValleLia.Forms.Controls.LayerThumbnailListView.ThumbnailSizeType sizeType)
        {
            listView.SizeType = sizeType;
            // The size is saved under its enum name.
            Parameters.set_String("LayersSettingDialog.ThumbnailSizeType", sizeType.ToString());
            // Existing thumbnails are reset before the list is filled at the new size. A hidden
            // list is only filled when it is next shown.
            ResetThumbnail();
            if (Thumbnail)
            {
                InitListView();
            }
        }

        void thumbnailSmallMenuItem_Click(object sender, EventArgs e)
        {
            SetThumbnailSize(ValleLia.Forms.Controls.LayerThumbnailListView.ThumbnailSizeType.Small);
        }

        void thumbnailMediumMenuItem_Click(object sender, EventArgs e)
        {
            SetThumbnailSize(ValleLia.Forms.Controls.LayerThumbnailListView.ThumbnailSizeType.Medium);
        }

        void thumbnailLargeMenuItem_Click(object sender, EventArgs e)
        {
            SetThumbnailSize(ValleLia.Forms.Controls.LayerThumbnailListView.ThumbnailSizeType.Large);
        }

        // Deletes the selected layers of the current drawing, after asking.
        void DeleteSelectedLayers()
        {
            // Nothing is deleted when there is no tab or the tab is external.
            if (CurrentTabSetting == null || CurrentTabSetting.IsExternal())
            {
                return;
            }
            System.Collections.Generic.List<LayerItem> items = GetSelectedLayerItems(true);
            // No question is asked when nothing is selected.
            if (items.Count == 0)
            {
                return;
            }
            if (ValleLia.Application.MessageBox.ShowWarningYesNo("選択したレイヤーを削除しますか？", "レイヤーの削除") != DialogResult.Yes)
            {
                return;
            }
            foreach (LayerItem item in items)
            {
                DeleteLayer(item);
            }
            // The grid is rebuilt once after all the deletions, and then the buttons are updated
            // to match the new rows.
            RefreshDataGridView();
            SetButtonEnable();
        }

        void deleteMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedLayers();
        }

        void splitFlatButtonDelete_ButtonClick(object sender, EventArgs e)
        {
            DeleteSelectedLayers();
        }

        // Double clicking a folder row opens or closes it; a layer row is edited.
        void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            Item item = dataGridView.Rows[e.RowIndex].Tag as Item;
            FolderItem folder = item as FolderItem;
            if (folder != null)
            {
                // Toggles the folder and then reapplies row hiding with false, whereas the filter
                // and expand-all buttons pass true.
                folder.Expand = !folder.Expand;
                UpdateDataGridHide(false);
            }
            else if (item != null && item.IsLayer)
            {
                EditSelectedLayer();
            }
        }

        void listView_ItemDoubleClick(object sender, ValleLia.Forms.Controls.LayerThumbnailListViewItemEventArgs e)
        {
            LayerItem item = e.Item as LayerItem;
            // Items without a grid row are ignored. Otherwise the grid selection is set to this
            // item's row alone before EditSelectedLayer runs.
            if (item != null && item.DataGridRow != null)
            {
                dataGridView.ClearSelection();
                item.DataGridRow.Selected = true;
                EditSelectedLayer();
            }
        }

        // The mask tree draws its node texts as the system does.
        void treeViewMask_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            e.DrawDefault = true;
        }

        // The drop-down halves of the split buttons open their menus under the button.
        void ShowMenuUnder(Control button, ContextMenuStrip menu)
        {
            if (menu != null)
            {
                // The menu opens at the button's lower-left corner, in the button's coordinates. A
                // null menu shows nothing.
                menu.Show(button, 0, button.Height);
            }
        }

        void thumbnailButton_DropDownButtonClick(object sender, EventArgs e)
        {
            ShowMenuUnder(thumbnailButton, thumbnailContextMenuStrip);
        }

        void splitFlatButtonDelete_DropDownButtonClick(object sender, EventArgs e)
        {
            ShowMenuUnder(splitFlatButtonDelete, contextMenuStripDelete);
        }

        void SplitFlatButtonExcelInOut_DropDownButtonClick(object sender, EventArgs e)
        {
            ShowMenuUnder(splitFlatButtonExcelInOut, contextMenuStripExcelInOut);
        }

        void LayerMaskStatesRestoreButton_DropDownButtonClick(object sender, EventArgs e)
        {
            ShowMenuUnder(layerMaskStatesRestoreButton, layerMaskStatesContextMenuStrip);
        }

        void flatButtonEtc_ButtonClick(object sender, EventArgs e)
        {
            ShowMenuUnder(flatButtonEtc, contextMenuStripEtc);
        }

        // Delete and F2 on the grid delete or edit the selected layers.
        void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Handled keeps the grid from also acting on these keys.
            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelectedLayers();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F2)
            {
                EditSelectedLayer();
                e.Handled = true;
            }
        }

        // Deletes the layers of the current drawing that hold no entities, after asking.
        void toolStripMenuItemDeleteEmptyLayer_Click(object sender, EventArgs e)
        {
            System.Collections.Generic.List<LayerItem> items = new System.Collections.Generic.List<LayerItem>();
            foreach (LayerItem layerItem in layerItems)
            {
                // Only local layers that have EntityCount 0 and are not marked New are counted,
                // and that count is shown in the question.
                if (layerItem.ExternalID == 0 && layerItem.EntityCount == 0 && !layerItem.New)
                {
                    items.Add(layerItem);
                }
            }
            if (items.Count == 0)
            {
                return;
            }
            if (ValleLia.Application.MessageBox.ShowWarningYesNo("要素のないレイヤーを" + items.Count + "個削除しますか？", "レイヤーの削除") != DialogResult.Yes)
            {
                return;
            }
            foreach (LayerItem item in items)
            {
                DeleteLayer(item);
            }
            RefreshDataGridView();
            SetButtonEnable();
        }

        // The mask menu copies the active mask's states and pastes them into the selected masks.
        void MaskContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Copy needs an active mask; paste needs a copied mask and at least one selected mask.
            MaskCopyToolStripMenuItem.Enabled = activeMask != null;
            MaskPasteToolStripMenuItem.Enabled = copyMask != null && selectedMasks.Count > 0;
        }

        void MaskCopyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            copyMask = activeMask;
        }

        void MaskPasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (copyMask == null)
            {
                return;
            }
            foreach (MaskItem maskItem in selectedMasks)
            {
                // The copied mask itself is skipped, so pasting into a selection that includes it
                // leaves that mask unchanged.
                if (maskItem == copyMask)
                {
                    continue;
                }
                // Clearing and then combining with Or leaves Mask and ExternalGroupMask exactly
                // equal to the copied ones. ExternalMask is cleared and then filled by CopyTo.
                maskItem.Mask.Clear();
                maskItem.Mask.Or(copyMask.Mask);
                maskItem.ExternalMask.Clear();
                copyMask.ExternalMask.CopyTo(maskItem.ExternalMask);
                maskItem.ExternalGroupMask.Clear();
                maskItem.ExternalGroupMask.Or(copyMask.ExternalGroupMask);
            }
            dataGridView.Invalidate();
        }

        // Turns every listed layer's display over in the selected masks.
        void MaskDisplayReverseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (MaskItem maskItem in selectedMasks)
            {
                foreach (LayerItem layerItem in layerItems)
                {
                    // GetMask picks the mask for the layer's drawing by its ExternalID, so layers
                    // of other drawings are flipped as well.
                    ValleLia.Drawing.Mask mask = maskItem.GetMask(layerItem.ExternalID);
                    // Each flag is inverted on its own, so layers shown before become hidden and
                    // hidden layers become shown, separately in each selected mask.
                    mask.set_Display(layerItem.ID, !mask.get_Display(layerItem.ID));
                }
            }
            dataGridView.Invalidate();
        }

        // Writes the shown layers of the tab to an Excel file.
        void ExcelOutBtn_ButtonClick(object sender, EventArgs e)
        {
            System.Collections.Generic.List<LayerItem> items = new System.Collections.Generic.List<LayerItem>();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                // Every grid row whose tag is a LayerItem accepted by CanOutputExcel is taken, in
                // grid order. The row's Visible flag is not checked here.
                LayerItem layerItem = row.Tag as LayerItem;
                if (layerItem != null && layerItem.CanOutputExcel())
                {
                    items.Add(layerItem);
                }
            }
            // The list is built before the save dialog opens, so cancelling the dialog simply
            // discards it.
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Excel ファイル (*.xlsx)|*.xlsx";
                dialog.DefaultExt = "xlsx";
                dialog.Title = "レイヤー一覧の出力";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    OutputLayerList(dialog.FileName, items);
                }
            }
        }

        void excelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExcelOutBtn_ButtonClick(sender, e);
        }

        // Reads layers back from an Excel file.
        void ExcelInBtn_ButtonClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Excel ファイル (*.xlsx)|*.xlsx";
                dialog.Title = "レイヤー一覧の読み込み";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    ImportLayersFromExcel(dialog.FileName);
                }
            }
        }

        // The thumbnail list's own buttons toggle the clicked item like the grid's cells; its
        // selection is carried over to the grid.
        void ListView_DisplayClick(object sender, ValleLia.Forms.Controls.LayerThumbnailListViewItemEventArgs e)
        {
            // Uses the clicked thumbnail item directly instead of the grid's current row.
            ChangeDisplaySelectedItem(e.Item as Item);
        }

        void ListView_SearchClick(object sender, ValleLia.Forms.Controls.LayerThumbnailListViewItemEventArgs e)
        {
            ChangeSearchSelectedItem(e.Item as Item);
        }

        void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Both list events bring the grid selection in line with the list.
            UpdateDataGridViewSelectedItem();
        }

        void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateDataGridViewSelectedItem();
        }

        // The IDs of the selected layers of the current drawing.
        UInt32Collection GetSelectedLocalLayerIDs()
        {
            UInt32Collection ids = new UInt32Collection();
            foreach (LayerItem layerItem in GetSelectedLayerItems(false))
            {
                // External layers are left out, and each ID is added only once even if several
                // selected items share it.
                if (layerItem.ExternalID == 0 && !ids.Contains(layerItem.ID))
                {
                    ids.Add(layerItem.ID);
                }
            }
            return ids;
        }

        // Layer set files and the layer master go through the command.
        void importToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Command.Import();
        }

        void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Command.Export(GetSelectedLocalLayerIDs());
        }

        void ToolStripMenuItemLoadMaster_Click(object sender, EventArgs e)
        {
            Command.ImportMaster();
        }

        void ToolStripMenuItemSaveMaster_Click(object sender, EventArgs e)
        {
            Command.ExportMaster(GetSelectedLocalLayerIDs());
        }

        // Closes the dialog so that the command selects the entities of the selected layers.
        void buttonSelectEntity_Click(object sender, EventArgs e)
        {
            // Both collections are replaced on every click, so no earlier result carries over.
            SelectedLayerIDs = new UInt32Collection();
            SelectedExternalLayerIDs = new UInt32CollectionDictionary();
            foreach (LayerItem layerItem in GetSelectedLayerItems(false))
            {
                if (layerItem.ExternalID == 0)
                {
                    SelectedLayerIDs.Add(layerItem.ID);
                    continue;
                }
                UInt32Collection ids;
                // External layers are grouped by ExternalID. For example, layers 3 and 5 of
                // drawing 2 give a single entry, 2 → {3, 5}.
                if (!SelectedExternalLayerIDs.TryGetValue(layerItem.ExternalID, out ids))
                {
                    ids = new UInt32Collection();
                    SelectedExternalLayerIDs[layerItem.ExternalID] = ids;
                }
                ids.Add(layerItem.ID);
            }
            // When nothing is selected, the dialog stays open and selectLayerEntity is left
            // unchanged.
            if (SelectedLayerIDs.Count == 0 && SelectedExternalLayerIDs.Count == 0)
            {
                return;
            }
            // selectLayerEntity is set before DialogResult closes the dialog.
            selectLayerEntity = true;
            DialogResult = DialogResult.OK;
        }

        // Copy keeps the selected rows' items; paste puts copies of their layers into the
        // selected folder (or the folder of the selected layer).
        void CopyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            copyData = new CopyData();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                Item item = row.Tag as Item;
                // Hidden rows are not copied, even when they are selected.
                if (row.Visible && item != null)
                {
                    copyData.Items.Add(item);
                }
            }
        }

        void PastetoolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (copyData == null || copyData.Items.Count == 0 || dataGridView.SelectedRows.Count == 0)
            {
                return;
            }
            // The first selected row decides the target: a folder row is used itself, otherwise
            // the row item's parent. With no folder, nothing is pasted.
            Item target = dataGridView.SelectedRows[0].Tag as Item;
            FolderItem folder = target as FolderItem;
            if (folder == null && target != null)
            {
                folder = target.Parent;
            }
            if (folder != null)
            {
                CopyItems(folder, copyData.Items);
            }
        }

        void thumbnailContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Before the menu opens, exactly the entry matching the list's current size is
            // checked.
            thumbnailSmallMenuItem.Checked = listView.SizeType == ValleLia.Forms.Controls.LayerThumbnailListView.ThumbnailSizeType.Small;
            thumbnailMediumMenuItem.Checked = listView.SizeType == ValleLia.Forms.Controls.LayerThumbnailListView.ThumbnailSizeType.Medium;
            thumbnailLargeMenuItem.Checked = listView.SizeType == ValleLia.Forms.Controls.LayerThumbnailListView.ThumbnailSizeType.Large;
        }

        // The name filter applies what was typed; clearing it shows every row again.
        void FlatButtonFilter_ButtonClick(object sender, EventArgs e)
        {
            string text = textBoxFilter.Text;
            // An empty box sets textFilter to null, so no filter is applied at all.
            textFilter = string.IsNullOrEmpty(text) ? null : new TextFilter(text);
            // Passing true makes the hiding run over every row again with the new filter.
            UpdateDataGridHide(true);
        }

        void FlatButtonClearFilter_ButtonClick(object sender, EventArgs e)
        {
            textBoxFilter.Text = "";
            textFilter = null;
            UpdateDataGridHide(true);
        }

        // Opens or closes every folder of the tab.
        void SetExpandAll(FolderItem folder, bool expand)
        {
            foreach (FolderItem child in folder.Folders)
            {
                // Folders without a name keep their Expand value, but their children are still
                // visited and changed.
                if (!string.IsNullOrEmpty(child.Name))
                {
                    child.Expand = expand;
                }
                SetExpandAll(child, expand);
            }
        }

        void buttonPlus_Click(object sender, EventArgs e)
        {
            SetExpandAll(rootFolder, true);
            UpdateDataGridHide(true);
        }

        void buttonMinus_Click(object sender, EventArgs e)
        {
            SetExpandAll(rootFolder, false);
            UpdateDataGridHide(true);
        }

        /// <summary>
        /// Clears the Checked flag of every node's tag, at every depth of the tree.
        /// </summary>
        void ClearTreeNodeChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                TreeNodeTag tag = node.Tag as TreeNodeTag;
                if (tag != null)
                {
                    tag.Checked = false;
                }
                ClearTreeNodeChecked(node.Nodes);
            }
        }

        // The node chosen in the mask tree is the mask the grid shows and edits.
        void treeViewMask_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNodeTag tag = e.Node != null ? e.Node.Tag as TreeNodeTag : null;
            // Selecting a node without a mask tag changes nothing.
            if (tag == null || tag.Mask == null)
            {
                return;
            }
            // The chosen node alone is checked; the selections are read back from the checks.
            ClearTreeNodeChecked(treeViewMask.Nodes);
            tag.Checked = true;
            // activeMask is set before UpdateTreeViewMaskSelectedItem and the repaints run, so all
            // of them see the new mask.
            activeMask = tag.Mask;
            UpdateTreeViewMaskSelectedItem();
            dataGridView.Invalidate();
            if (Thumbnail)
            {
                listView.Invalidate();
            }
        }
    }
}
