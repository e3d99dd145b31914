/*
 * Edits the layer list of the layer settings dialog: deleting, renaming and merging layers,
 * building LayerItem rows from raw layer values, and switching the display, search, print and
 * paint flags of the selected rows. Deletion and merging both go through SetDeleteID, which
 * records the removed ID in deleteIDs and strips it from every mask collection the dialog holds.
 * Merges also call SetReplaceID so that the surviving layer takes over the old ID. Renaming a
 * layer or a file touches only local layers (ExternalID 0) and treats null and empty file names as
 * the same file. The four Change*SelectedItem methods share one pattern: a click on an unselected
 * row toggles only that item, and otherwise one new state is derived from the clicked item,
 * applied to every selected folder and layer, and followed by refreshing external groups and
 * header images.
 */
using ValleLia.Forms;
using ValleLia.Web;
using ValleLia.Drawing;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Drawing
{
    public partial class LayersSettingDialog : System.Windows.Forms.Form, ValleLia.Forms.IMoveFocusByEnterKey
    {
        /// <summary>
        /// Marks the layer's ID for deletion and removes the layer from the grid, from its parent
        /// folder and from layerItems.
        /// </summary>
        private void DeleteLayer(LayerItem layerItem)
        {
            // The row is removed only when it still belongs to dataGridView. A layer without a
            // row, or whose row is already gone, is still deleted from the model.
            System.Windows.Forms.DataGridViewRow row = layerItem.DataGridRow;
            if (row != null && dataGridView.Rows.Contains(row))
            {
                dataGridView.Rows.Remove(layerItem.DataGridRow);
            }
            SetDeleteID(layerItem.ID);
            layerItem.Parent.Layers.Remove(layerItem);
            layerItems.Remove(layerItem);
        }

        /// <summary>
        /// Records id once in deleteIDs, so repeated calls from deletes and merges add no
        /// duplicates. It then removes the id from the all-layers mask and from every layout tab
        /// group, layout, view and viewport floor mask, so no mask keeps settings for the removed
        /// layer.
        /// </summary>
        private void SetDeleteID(uint id)
        {
            if (!deleteIDs.Contains(id))
            {
                deleteIDs.Add(id);
            }
            allMask.Mask.Remove(id);
            foreach (MaskItem maskItem in layoutTabGroupMasks)
            {
                maskItem.Mask.Remove(id);
            }
            foreach (MaskItem maskItem in layoutMasks)
            {
                maskItem.Mask.Remove(id);
            }
            foreach (MaskItem maskItem in viewMasks)
            {
                maskItem.Mask.Remove(id);
            }
            foreach (ViewportFloorMaskItem floorMaskItem in viewFloorMasks)
            {
                floorMaskItem.Mask.Remove(id);
            }
        }

        /// <summary>
        /// Decides whether layerItem may be merged into replaceLayerItem. Layers of different
        /// Category are never merged, and an identical PurposeID always allows it. Otherwise both
        /// purposes must be found in PurposesDic and agree on Name and PurposeType, so two distinct
        /// purpose IDs with the same name and type still merge. A missing dictionary or an unknown
        /// ID on either side refuses the merge.
        /// </summary>
        private bool IsReplaceable(LayerItem layerItem, LayerItem replaceLayerItem)
        {
            if (layerItem.Category != replaceLayerItem.Category)
            {
                return false;
            }
            if (layerItem.PurposeID == replaceLayerItem.PurposeID)
            {
                return true;
            }
            if (PurposesDic == null)
            {
                return false;
            }
            Purpose purpose = null;
            Purpose replacePurpose = null;
            PurposesDic.TryGetValue(layerItem.PurposeID, out purpose);
            PurposesDic.TryGetValue(replaceLayerItem.PurposeID, out replacePurpose);
            if (purpose != null && replacePurpose != null)
            {
                if (purpose.Name != replacePurpose.Name)
                {
                    return false;
                }
                if (purpose.PurposeType != replacePurpose.PurposeType)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Renames layerItem to newName, or merges it into a clashing layer. A clash is another
        /// local layer (ExternalID 0, different ID) in the same file that already has that name.
        /// With no clash, the name is set and true is returned. With a clash, the user is asked to
        /// confirm a merge. A No answer returns false, and so do layers that IsReplaceable rejects
        /// (after a warning); in both cases the name is unchanged. On a merge, marged is set so the
        /// caller can tell a merge from a plain rename.
        /// </summary>
        private bool RenameLayer(LayerItem layerItem, string newName, ref bool marged)
        {
            LayerItem sameItem = null;
            foreach (LayerItem other in layerItems)
            {
                if (other.ExternalID == 0u && other.ID != layerItem.ID
                    && (other.Filename == layerItem.Filename || (string.IsNullOrEmpty(other.Filename) && string.IsNullOrEmpty(layerItem.Filename)))
                    && other.Name == newName)
                {
                    sameItem = other;
                    break;
                }
            }
            if (sameItem == null)
            {
                layerItem.Name = newName;
                return true;
            }
            if (ValleLia.Application.MessageBox.ShowWarningYesNo("すでに同じレイヤー名があります。\nレイヤーを統合しますか？", "レイヤー名の変更") == System.Windows.Forms.DialogResult.No)
            {
                return false;
            }
            if (IsReplaceable(layerItem, sameItem))
            {
                // The surviving layer absorbs the entity count, e.g. 5 and 3 become 8. The merged
                // layer's ID is then mapped to the survivor, marked for deletion and dropped from
                // layerItems.
                sameItem.EntityCount = sameItem.EntityCount + layerItem.EntityCount;
                SetReplaceID(layerItem.ID, sameItem.ID);
                SetDeleteID(layerItem.ID);
                layerItems.Remove(layerItem);
                marged = true;
                return true;
            }
            ValleLia.Application.MessageBox.ShowWarning("レイヤー区分、用途名、システム用途が異なるレイヤーの統合は行えません。", "レイヤー名の変更");
            return false;
        }

        /// <summary>
        /// Renames a file for all local layers, or merges into an existing file of that name when
        /// the user agrees. It returns false only when the user declines the merge, and sets marged
        /// only on the merge path.
        /// </summary>
        private bool RenameFile(string currentName, string newName, ref bool marged)
        {
            // A target file exists if any local layer already uses newName, with null and empty
            // names treated as equal.
            bool exists = false;
            foreach (LayerItem item in layerItems)
            {
                if (item.ExternalID == 0u && (item.Filename == newName || (string.IsNullOrEmpty(item.Filename) && string.IsNullOrEmpty(newName))))
                {
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                // With no clash, every local layer whose Filename equals currentName is moved to
                // newName.
                foreach (LayerItem item in layerItems)
                {
                    if (item.ExternalID == 0u && item.Filename == currentName)
                    {
                        item.Filename = newName;
                    }
                }
                return true;
            }

            if (ValleLia.Application.MessageBox.ShowWarningYesNo("すでに同じファイル名があります。\nレイヤーを統合しますか？", "ファイル名の変更") == System.Windows.Forms.DialogResult.No)
            {
                return false;
            }

            // Splits local layers into those in the file being renamed and those already in the
            // target file; external layers are left out of both lists.
            List<LayerItem> currentItems = new List<LayerItem>();
            List<LayerItem> newItems = new List<LayerItem>();
            foreach (LayerItem item in layerItems)
            {
                if (item.ExternalID != 0u)
                {
                    continue;
                }
                if (item.Filename == currentName || (string.IsNullOrEmpty(item.Filename) && string.IsNullOrEmpty(currentName)))
                {
                    currentItems.Add(item);
                }
                else if (item.Filename == newName || (string.IsNullOrEmpty(item.Filename) && string.IsNullOrEmpty(newName)))
                {
                    newItems.Add(item);
                }
            }

            // Each layer of the old file either moves into the target file, possibly under a new
            // name, or merges with a same-named layer there.
            foreach (LayerItem item in currentItems)
            {
                int number = 1;
                string name = item.Name;
                LayerItem replaceItem = null;
                // Searches for a name that is either free in the target file or held by a layer
                // that IsReplaceable accepts. Trace: "Wall" clashes with a non-mergeable "Wall",
                // so "Wall(2)" is tried next, then "Wall(3)", and so on. The counter starts at 1,
                // so the first suffix is (2).
                while (true)
                {
                    replaceItem = null;
                    foreach (LayerItem newItem in newItems)
                    {
                        if (newItem.Name == name)
                        {
                            replaceItem = newItem;
                            break;
                        }
                    }
                    if (replaceItem == null || IsReplaceable(item, replaceItem))
                    {
                        break;
                    }
                    number = number + 1;
                    name = item.Name + "(" + number + ")";
                }

                // No layer in the target file has the chosen name, so the layer moves there under
                // that name, which is its own name when the first try was free.
                if (replaceItem == null)
                {
                    item.Filename = newName;
                    item.Name = name;
                }
                else
                {
                    // Otherwise the found layer is mergeable: counts are added, and the ID is
                    // mapped and deleted as in RenameLayer. Removing from layerItems here does not
                    // disturb the loop, which walks the separate currentItems list.
                    replaceItem.EntityCount = replaceItem.EntityCount + item.EntityCount;
                    SetReplaceID(item.ID, replaceItem.ID);
                    SetDeleteID(item.ID);
                    layerItems.Remove(item);
                }
            }
            marged = true;
            return true;
        }

        /// <summary>
        /// Builds a LayerItem from raw layer values. A nonzero externalID selects the external
        /// reference whose purposes, parts subsets and viewport mask are used in place of the
        /// dialog's own. If that ID is not in externalItems, the local tables are used, as for a
        /// local layer.
        /// </summary>
        private LayerItem AddLayerItem(uint externalID, uint id, string name, short penColor, short penWidth, short penPattern, short singlePenWidth, short singlePenPattern, uint cgColor, uint purposeID, uint partsSubSetID, string groupName, int entityCount, ValleLia.Drawing.Layer.LayerCategory category, string filename, bool searchPoint, bool hideOfCreateLayout, bool useNotSearchColor, short notSearchColor)
        {
            ExternalItem externalItem = null;
            if (externalID != 0u)
            {
                if (externalItems != null && externalItems.ContainsKey(externalID))
                {
                    externalItem = externalItems[externalID];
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
            layerItem.PurposeID = purposeID;
            layerItem.SearchPoint = searchPoint;
            layerItem.HideOfCreateLayout = hideOfCreateLayout;
            layerItem.UseNotSearchColor = useNotSearchColor;
            layerItem.NotSearchColor = notSearchColor;

            // For an external layer, each Disabled flag is the inverse of this layer ID's bit in
            // the reference viewport mask; e.g. a layer hidden in that mask gets DisabledDisplay
            // true.
            if (externalItem != null)
            {
                ValleLia.Drawing.Mask mask = externalItem.ReferenceViewportMask;
                if (mask != null)
                {
                    layerItem.DisabledDisplay = !mask.get_Display(id);
                    layerItem.DisabledSearch = !mask.get_Search(id);
                    layerItem.DisabledPrint = !mask.get_Print(id);
                    layerItem.DisabledPaint = !mask.get_Paint(id);
                }
            }

            // PurposeID 0 means no purpose. Otherwise the purpose comes from the local or the
            // external dictionary, matching externalItem.
            Purpose purpose = null;
            if (purposeID != 0u)
            {
                if (externalItem == null)
                {
                    if (PurposesDic != null && PurposesDic.ContainsKey(purposeID))
                    {
                        purpose = PurposesDic[purposeID];
                    }
                }
                else
                {
                    Dictionary<uint, Purpose> externalPurposesDic = externalItem.PurposesDic;
                    if (externalPurposesDic != null && externalPurposesDic.ContainsKey(purposeID))
                    {
                        purpose = externalPurposesDic[purposeID];
                    }
                }
            }

            if (purpose != null)
            {
                // A zero partsSubSetID falls back to the purpose's SubSetID, and a nonzero one
                // overrides it.
                if (partsSubSetID == 0u)
                {
                    layerItem.PartsSubSetID = purpose.SubSetID;
                }
                else
                {
                    layerItem.PartsSubSetID = partsSubSetID;
                }
                // The division shown is the group name of the purpose's category in the
                // application purpose list.
                PurposeCategory purposeCategory = ValleLia.Application.PurposeList[purpose.Category];
                if (purposeCategory != null)
                {
                    layerItem.Division = purposeCategory.GroupName;
                }
            }
            else
            {
                // Without a resolved purpose, the passed subset ID is kept as is. The division is
                // one fixed label for Architecture layers and another for every other category.
                layerItem.PartsSubSetID = partsSubSetID;
                if (category == ValleLia.Drawing.Layer.LayerCategory.Architecture)
                {
                    layerItem.Division = "建築";
                }
                else
                {
                    layerItem.Division = "汎用";
                }
            }

            layerItem.Category = category;
            // Null file names are stored as empty strings, so later Filename comparisons only ever
            // meet "".
            if (string.IsNullOrEmpty(filename))
            {
                layerItem.Filename = "";
            }
            else
            {
                layerItem.Filename = filename;
            }
            layerItem.GroupName = groupName;
            // An empty or null group name is replaced by a fixed placeholder label.
            if (string.IsNullOrEmpty(groupName))
            {
                layerItem.GroupName = "グループ未設定";
            }

            // PurposeIndex is 0 when there is no purpose. Otherwise it is the purpose's list
            // position plus one, e.g. the third purpose (index 2) gives 3. It stays -1 when the ID
            // is not in the list.
            if (layerItem.PurposeID == 0u)
            {
                layerItem.PurposeIndex = 0;
            }
            else
            {
                layerItem.PurposeIndex = -1;
                List<Purpose> purposes = externalItem == null ? Purposes : externalItem.Purposes;
                for (int index = 0; index < purposes.Count; index++)
                {
                    if (purposes[index].ID == layerItem.PurposeID)
                    {
                        layerItem.PurposeIndex = index + 1;
                        break;
                    }
                }
            }

            // PartsSubSetIndex is -1 unless the subset ID resolves in the dictionary. In that case
            // it is the position of the subset's name in the matching order list.
            layerItem.PartsSubSetIndex = -1;
            if (layerItem.PartsSubSetID != 0u)
            {
                Dictionary<uint, PartsSubSet> partsSubSetDic;
                ValleLia.Tools.PartsSubSetOrder partsSubSetOrder;
                if (externalItem == null)
                {
                    partsSubSetDic = PartsSubSetDic;
                    partsSubSetOrder = PartsSubSetOrder;
                }
                else
                {
                    partsSubSetDic = externalItem.PartsSubSetDic;
                    partsSubSetOrder = externalItem.PartsSubSetOrder;
                }
                if (partsSubSetDic.ContainsKey(layerItem.PartsSubSetID))
                {
                    layerItem.PartsSubSetIndex = partsSubSetOrder.IndexOf(partsSubSetDic[layerItem.PartsSubSetID].Name);
                }
            }
            return layerItem;
        }

        /// <summary>
        /// Fills folders and layers from the visible selected grid rows, skipping rows whose Tag is
        /// not an Item and items with no Parent. Afterwards it drops layers whose parent folder is
        /// also selected, and folders whose direct parent is selected, so a change applied to a
        /// folder is not applied a second time to its own children. Only the direct parent is
        /// checked.
        /// </summary>
        private void CollectSelectedItems(List<Item> folders, List<Item> layers)
        {
            foreach (System.Windows.Forms.DataGridViewRow row in dataGridView.SelectedRows)
            {
                if (!row.Visible)
                {
                    continue;
                }
                Item selected = row.Tag as Item;
                if (selected != null && selected.Parent != null)
                {
                    if (selected.IsFolder)
                    {
                        folders.Add(selected);
                    }
                    else
                    {
                        layers.Add(selected);
                    }
                }
            }
            for (int index = 0; index < layers.Count; index++)
            {
                if (folders.Contains(layers[index].Parent))
                {
                    // Stepping index back keeps the element that shifted into this slot from being
                    // skipped after RemoveAt.
                    layers.RemoveAt(index);
                    index--;
                }
            }
            for (int index = 0; index < folders.Count; index++)
            {
                if (folders[index].Parent != null && folders.Contains(folders[index].Parent))
                {
                    folders.RemoveAt(index);
                    index--;
                }
            }
        }

        /// <summary>
        /// Toggles the display flag. Clicking an unselected row changes only that item; otherwise
        /// one state is computed from the clicked item and applied to the whole selection.
        /// </summary>
        private void ChangeDisplaySelectedItem(Item item)
        {
            if (item != null)
            {
                System.Windows.Forms.DataGridViewRow row = item.DataGridRow;
                if (row != null && !row.Selected)
                {
                    ChangeDisplay(item);
                    return;
                }
            }
            // With nothing selected there is nothing to change.
            if (dataGridView.SelectedRows == null || dataGridView.SelectedRows.Count == 0)
            {
                return;
            }

            List<Item> folders = new List<Item>();
            List<Item> layers = new List<Item>();
            CollectSelectedItems(folders, layers);
            // A null item, or no selected masks to read from, gives no reference for the new
            // state, so the selection is left unchanged.
            if (item == null || selectedMasks.Count == 0)
            {
                return;
            }

            // state becomes true as soon as any selected mask shows the clicked layer as hidden,
            // or as soon as GetToggleDisplay returns true for a folder. False is applied only when
            // every mask gives false.
            bool state = false;
            foreach (MaskItem maskItem in selectedMasks)
            {
                // item is dereferenced here, so reaching this loop requires a non-null item whose
                // row is selected; a null item returns above.
                ValleLia.Drawing.Mask mask = maskItem.GetMask(item.ExternalID);
                if (item.IsLayer)
                {
                    state = !mask.get_Display(item.ID);
                }
                else
                {
                    state = GetToggleDisplay((FolderItem)item);
                }
                if (state)
                {
                    break;
                }
            }

            // shownInformation is cleared before the batch of ChangeDisplayState calls.
            shownInformation = false;
            // Folders are changed before layers, and every item gets the same state.
            foreach (Item folder in folders)
            {
                ChangeDisplayState(folder, state);
            }
            foreach (Item layer in layers)
            {
                ChangeDisplayState(layer, state);
            }
            // On a tab showing all externals, local folders push the state to the external group
            // with their own ID, and external folders refresh the group derived from their
            // ExternalID. A tab for a single external refreshes only that external's group.
            if (CurrentTabSetting.AllExternal)
            {
                foreach (Item folder in folders)
                {
                    if (folder.ExternalID == 0u)
                    {
                        SetExternalGroupDisplay(folder.ID, state);
                    }
                    else
                    {
                        UpdateExternalGroupDisplay(GetExternalGroupID(folder.ExternalID));
                    }
                }
            }
            else if (CurrentTabSetting.IsExternal())
            {
                UpdateExternalGroupDisplay(GetExternalGroupID(CurrentTabSetting.ExternalID));
            }
            // Header images and the buttons above the grid are refreshed last, after all masks
            // have changed.
            UpdateDivisionDisplayImage();
            UpdateDataGridUpperButtons();
        }

        /// <summary>
        /// Follows the same flow as ChangeDisplaySelectedItem for the search flag, using
        /// ChangeSearch, ChangeSearchState and the search group methods.
        /// </summary>
        private void ChangeSearchSelectedItem(Item item)
        {
            if (item != null)
            {
                System.Windows.Forms.DataGridViewRow row = item.DataGridRow;
                if (row != null && !row.Selected)
                {
                    ChangeSearch(item);
                    return;
                }
            }
            if (dataGridView.SelectedRows == null || dataGridView.SelectedRows.Count == 0)
            {
                return;
            }

            List<Item> folders = new List<Item>();
            List<Item> layers = new List<Item>();
            CollectSelectedItems(folders, layers);
            if (item == null || selectedMasks.Count == 0)
            {
                return;
            }

            // For a layer, state is true when search is off in any selected mask; for a folder,
            // GetToggleSearch decides.
            bool state = false;
            foreach (MaskItem maskItem in selectedMasks)
            {
                ValleLia.Drawing.Mask mask = maskItem.GetMask(item.ExternalID);
                if (item.IsLayer)
                {
                    state = !mask.get_Search(item.ID);
                }
                else
                {
                    state = GetToggleSearch((FolderItem)item);
                }
                if (state)
                {
                    break;
                }
            }

            shownInformation = false;
            foreach (Item folder in folders)
            {
                ChangeSearchState(folder, state);
            }
            foreach (Item layer in layers)
            {
                ChangeSearchState(layer, state);
            }
            // External groups follow the search change by the same rules as for display.
            if (CurrentTabSetting.AllExternal)
            {
                foreach (Item folder in folders)
                {
                    if (folder.ExternalID == 0u)
                    {
                        SetExternalGroupSearch(folder.ID, state);
                    }
                    else
                    {
                        UpdateExternalGroupSearch(GetExternalGroupID(folder.ExternalID));
                    }
                }
            }
            else if (CurrentTabSetting.IsExternal())
            {
                UpdateExternalGroupSearch(GetExternalGroupID(CurrentTabSetting.ExternalID));
            }
            UpdateDivisionSearchImage();
            UpdateDataGridUpperButtons();
        }

        /// <summary>
        /// Follows the same flow as ChangeDisplaySelectedItem for the print flag, using
        /// ChangePrint, ChangePrintState and the print group methods.
        /// </summary>
        private void ChangePrintSelectedItem(Item item)
        {
            if (item != null)
            {
                System.Windows.Forms.DataGridViewRow row = item.DataGridRow;
                if (row != null && !row.Selected)
                {
                    ChangePrint(item);
                    return;
                }
            }
            if (dataGridView.SelectedRows == null || dataGridView.SelectedRows.Count == 0)
            {
                return;
            }

            List<Item> folders = new List<Item>();
            List<Item> layers = new List<Item>();
            CollectSelectedItems(folders, layers);
            if (item == null || selectedMasks.Count == 0)
            {
                return;
            }

            // For a layer, state is true when printing is off in any selected mask; for a folder,
            // GetTogglePrint decides.
            bool state = false;
            foreach (MaskItem maskItem in selectedMasks)
            {
                ValleLia.Drawing.Mask mask = maskItem.GetMask(item.ExternalID);
                if (item.IsLayer)
                {
                    state = !mask.get_Print(item.ID);
                }
                else
                {
                    state = GetTogglePrint((FolderItem)item);
                }
                if (state)
                {
                    break;
                }
            }

            shownInformation = false;
            foreach (Item folder in folders)
            {
                ChangePrintState(folder, state);
            }
            foreach (Item layer in layers)
            {
                ChangePrintState(layer, state);
            }
            if (CurrentTabSetting.AllExternal)
            {
                foreach (Item folder in folders)
                {
                    if (folder.ExternalID == 0u)
                    {
                        SetExternalGroupPrint(folder.ID, state);
                    }
                    else
                    {
                        UpdateExternalGroupPrint(GetExternalGroupID(folder.ExternalID));
                    }
                }
            }
            else if (CurrentTabSetting.IsExternal())
            {
                UpdateExternalGroupPrint(GetExternalGroupID(CurrentTabSetting.ExternalID));
            }
            // The print header image is refreshed after the masks and external groups.
            UpdateDivisionPrintImage();
            UpdateDataGridUpperButtons();
        }

        /// <summary>
        /// Follows the same flow as ChangeDisplaySelectedItem for the paint flag, using
        /// ChangePaint, ChangePaintState and the paint group methods.
        /// </summary>
        private void ChangePaintSelectedItem(Item item)
        {
            if (item != null)
            {
                System.Windows.Forms.DataGridViewRow row = item.DataGridRow;
                if (row != null && !row.Selected)
                {
                    ChangePaint(item);
                    return;
                }
            }
            if (dataGridView.SelectedRows == null || dataGridView.SelectedRows.Count == 0)
            {
                return;
            }

            List<Item> folders = new List<Item>();
            List<Item> layers = new List<Item>();
            CollectSelectedItems(folders, layers);
            if (item == null || selectedMasks.Count == 0)
            {
                return;
            }

            // For a layer, state is true when paint is off in any selected mask; for a folder,
            // GetTogglePaint decides.
            bool state = false;
            foreach (MaskItem maskItem in selectedMasks)
            {
                ValleLia.Drawing.Mask mask = maskItem.GetMask(item.ExternalID);
                if (item.IsLayer)
                {
                    state = !mask.get_Paint(item.ID);
                }
                else
                {
                    state = GetTogglePaint((FolderItem)item);
                }
                if (state)
                {
                    break;
                }
            }

            shownInformation = false;
            foreach (Item folder in folders)
            {
                ChangePaintState(folder, state);
            }
            foreach (Item layer in layers)
            {
                ChangePaintState(layer, state);
            }
            if (CurrentTabSetting.AllExternal)
            {
                foreach (Item folder in folders)
                {
                    if (folder.ExternalID == 0u)
                    {
                        SetExternalGroupPaint(folder.ID, state);
                    }
                    else
                    {
                        UpdateExternalGroupPaint(GetExternalGroupID(folder.ExternalID));
                    }
                }
            }
            else if (CurrentTabSetting.IsExternal())
            {
                UpdateExternalGroupPaint(GetExternalGroupID(CurrentTabSetting.ExternalID));
            }
            // The paint header image and upper buttons are refreshed only after every selected
            // item has changed.
            UpdateDivisionPaintImage();
            UpdateDataGridUpperButtons();
        }
    }
}
