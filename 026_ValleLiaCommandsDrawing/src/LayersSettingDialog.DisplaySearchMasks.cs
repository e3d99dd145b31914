/*
 * Computes a state code for the display and search flags of layers and folders under a hierarchy
 * of masks: one all mask, layout tab group masks, layout masks whose Parent is a group, and view
 * masks whose Parent is a layout. A layer yields 0 when its flag is cleared, 2 when set, 1 when
 * the mask's descendant masks disagree with it, and 3 when the all mask or the parent mask clears
 * it. Folders combine the codes of their children, or read the external group mask for an external
 * root with no deeper folders. The single-argument overloads then merge the codes across every
 * mask in selectedMasks. The Display and Search families mirror each other, one reading
 * get_Display and the other get_Search.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Commands.IFCdirect;
using ValleLia.Commands.DWGdirect;
using ValleLia.Forms.Controls;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    public partial class LayersSettingDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        #region Methods

        /// <summary>
        /// Recursive: layers are resolved against the masks directly, and folders call back into
        /// this method for each counted child and merge the results.
        /// </summary>
        public int Display(Item item, MaskItem currentMask)
        {
            if (item.IsLayer)
            {
                // With no mask to read, a layer reports as set.
                if (currentMask == null)
                {
                    return 2;
                }
                // The all mask acts as a master switch: a layer it hides reports 3 under any other
                // mask, whatever that mask's own flag says.
                if (!this.IsAllMask(currentMask) && !this.allMask.GetMask(item.ExternalID).get_Display(item.ID))
                {
                    return 3;
                }
                // GetMask picks the flag set for the layer's external source, and the layer ID
                // indexes into it; true maps to 2 and false to 0.
                int state = (currentMask.GetMask(item.ExternalID).get_Display(item.ID) ? 2 : 0);
                // For every mask except a view mask, a cleared flag returns 0 at once, so a
                // cleared all, group or layout mask never reports 1 even if its descendants
                // differ.
                if (!this.IsViewMask(currentMask) && state == 0)
                {
                    return 0;
                }
                // The all mask is set here, and it reports 1 as soon as any group, layout or view
                // mask holds a different value. For example, all = 2 and one view = 0 gives 1.
                if (this.IsAllMask(currentMask))
                {
                    foreach (MaskItem maskItem in this.layoutTabGroupMasks)
                    {
                        if (state != (maskItem.GetMask(item.ExternalID).get_Display(item.ID) ? 2 : 0))
                        {
                            return 1;
                        }
                    }
                    foreach (MaskItem maskItem in this.layoutMasks)
                    {
                        if (state != (maskItem.GetMask(item.ExternalID).get_Display(item.ID) ? 2 : 0))
                        {
                            return 1;
                        }
                    }
                    foreach (MaskItem maskItem in this.viewMasks)
                    {
                        if (state != (maskItem.GetMask(item.ExternalID).get_Display(item.ID) ? 2 : 0))
                        {
                            return 1;
                        }
                    }
                    return state;
                }
                // Finds the matching group, then compares its child layouts and each of their
                // child views with the group's value.
                if (this.IsLayoutTabGroupMask(currentMask))
                {
                    foreach (MaskItem groupMask in this.layoutTabGroupMasks)
                    {
                        if (currentMask != groupMask)
                        {
                            continue;
                        }
                        // A layout that differs returns 1 before its views are checked.
                        foreach (MaskItem layoutMask in this.layoutMasks)
                        {
                            if (layoutMask.Parent != groupMask)
                            {
                                continue;
                            }
                            if (state != (layoutMask.GetMask(item.ExternalID).get_Display(item.ID) ? 2 : 0))
                            {
                                return 1;
                            }
                            foreach (MaskItem viewMask in this.viewMasks)
                            {
                                if (viewMask.Parent == layoutMask && state != (viewMask.GetMask(item.ExternalID).get_Display(item.ID) ? 2 : 0))
                                {
                                    return 1;
                                }
                            }
                        }
                        // Only one entry can equal currentMask, so the scan stops after it. If
                        // none matches, the group's own state is returned unchanged.
                        break;
                    }
                    return state;
                }
                // A layout mask is compared only with the view masks whose Parent is that layout.
                if (this.IsLayoutMask(currentMask))
                {
                    foreach (MaskItem layoutMask in this.layoutMasks)
                    {
                        if (currentMask != layoutMask)
                        {
                            continue;
                        }
                        foreach (MaskItem viewMask in this.viewMasks)
                        {
                            if (viewMask.Parent == layoutMask && state != (viewMask.GetMask(item.ExternalID).get_Display(item.ID) ? 2 : 0))
                            {
                                return 1;
                            }
                        }
                        break;
                    }
                    return state;
                }
                // Remaining masks, view masks in practice, defer to their Parent. A parent that
                // clears the flag gives 3 even when the view's own flag is set, so Parent must be
                // non-null here.
                if (currentMask.Parent.GetMask(item.ExternalID).get_Display(item.ID))
                {
                    return state;
                }
                return 3;
            }
            // Items that are neither layers nor folders contribute 0.
            FolderItem folderItem = item as FolderItem;
            if (folderItem == null)
            {
                return 0;
            }
            // An all-external root folder with no layers is read from the external group mask
            // instead of its children, but only when none of its subfolders has children as judged
            // by HaveFolderChild.
            bool isAllExternalRoot = this.CurrentTabSetting.AllExternal && folderItem.ExternalID == 0;
            bool hasNoLayers = folderItem.Layers.Count == 0;
            if (isAllExternalRoot && hasNoLayers)
            {
                bool hasChild = false;
                foreach (FolderItem folderItem2 in folderItem.Folders)
                {
                    if (this.HaveFolderChild(folderItem2))
                    {
                        hasChild = true;
                        break;
                    }
                }
                if (!hasChild)
                {
                    return this.DisplayGroup(folderItem, currentMask);
                }
            }
            // -1 marks "no child counted yet". The first counted child fixes the value, and any
            // later child that differs returns 1 at once.
            int result = -1;
            for (int i = 0; i < folderItem.Layers.Count; i++)
            {
                // Layers for which CanOutputExcel(true) is false are skipped entirely and do not
                // affect the folder's state.
                if (folderItem.Layers[i].CanOutputExcel(true))
                {
                    int childState = this.Display(folderItem.Layers[i], currentMask);
                    if (result == -1)
                    {
                        result = childState;
                    }
                    else if (childState != result)
                    {
                        return 1;
                    }
                }
            }
            for (int i = 0; i < folderItem.Folders.Count; i++)
            {
                // In all-external mode, subfolders without children are left out of the merge.
                if (!this.CurrentTabSetting.AllExternal || this.HaveFolderChild(folderItem.Folders[i]))
                {
                    int childState = this.Display(folderItem.Folders[i], currentMask);
                    if (result == -1)
                    {
                        result = childState;
                    }
                    else if (childState != result)
                    {
                        return 1;
                    }
                }
            }
            // A folder with no counted children reports 2, the same as a set flag.
            return ((result != -1) ? result : 2);
        }

        /// <summary>
        /// Group counterpart of the layer logic, keyed by folder ID in ExternalGroupMask rather
        /// than by external source and layer ID.
        /// </summary>
        private int DisplayGroup(FolderItem folderItem, MaskItem currentMask)
        {
            if (currentMask == null)
            {
                return 2;
            }
            // For a non-all mask, 3 comes from the all mask clearing the group, or from a view
            // mask's parent layout clearing it. Group and layout masks are not checked against
            // their parents here.
            if (!this.IsAllMask(currentMask))
            {
                if (!this.allMask.ExternalGroupMask.get_Display(folderItem.ID))
                {
                    return 3;
                }
                if (this.IsViewMask(currentMask) && !currentMask.Parent.ExternalGroupMask.get_Display(folderItem.ID))
                {
                    return 3;
                }
            }
            // Unlike the layer case, a cleared flag does not return early, so a cleared mask can
            // still report 1 when its descendants are set.
            int state = (currentMask.ExternalGroupMask.get_Display(folderItem.ID) ? 2 : 0);
            // The all mask is compared with layout and view masks but not with group masks.
            if (this.IsAllMask(currentMask))
            {
                foreach (MaskItem maskItem in this.layoutMasks)
                {
                    if (state != (maskItem.ExternalGroupMask.get_Display(folderItem.ID) ? 2 : 0))
                    {
                        return 1;
                    }
                }
                foreach (MaskItem maskItem in this.viewMasks)
                {
                    if (state != (maskItem.ExternalGroupMask.get_Display(folderItem.ID) ? 2 : 0))
                    {
                        return 1;
                    }
                }
                return state;
            }
            // Each layout whose Parent is this group is compared first, then that layout's views.
            if (this.IsLayoutTabGroupMask(currentMask))
            {
                foreach (MaskItem layoutMask in this.layoutMasks)
                {
                    if (layoutMask.Parent != currentMask)
                    {
                        continue;
                    }
                    if (state != (layoutMask.ExternalGroupMask.get_Display(folderItem.ID) ? 2 : 0))
                    {
                        return 1;
                    }
                    foreach (MaskItem viewMask in this.viewMasks)
                    {
                        if (viewMask.Parent == layoutMask && state != (viewMask.ExternalGroupMask.get_Display(folderItem.ID) ? 2 : 0))
                        {
                            return 1;
                        }
                    }
                }
                return state;
            }
            // A view mask falls past this block and returns its own state after passing the parent
            // check above.
            if (this.IsLayoutMask(currentMask))
            {
                foreach (MaskItem viewMask in this.viewMasks)
                {
                    if (viewMask.Parent == currentMask && state != (viewMask.ExternalGroupMask.get_Display(folderItem.ID) ? 2 : 0))
                    {
                        return 1;
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// Merges the per-mask codes over selectedMasks. For example, codes 2, 2, 0 give 1, codes
        /// 3, 3 give 3, and an empty selection gives 0.
        /// </summary>
        public int Display(Item item)
        {
            int state = 0;
            bool isFirst = true;
            using (List<MaskItem>.Enumerator enumerator = this.selectedMasks.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    MaskItem maskItem = enumerator.Current;
                    // Once the merge is mixed, no later mask can change it, so the loop stops.
                    // This also covers a first mask that itself returns 1.
                    if (state == 1)
                    {
                        break;
                    }
                    int maskState = this.Display(item, maskItem);
                    if (isFirst)
                    {
                        state = maskState;
                        isFirst = false;
                    }
                    else
                    {
                        // Any disagreement with the value carried so far collapses the result to
                        // 1, including a 3 against a 2.
                        state = ((maskState == state) ? state : 1);
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// Same structure as the Display overload with two arguments, but it reads the search flag.
        /// Folders recurse into this method, not Display.
        /// </summary>
        public int Search(Item item, MaskItem currentMask)
        {
            if (item.IsLayer)
            {
                if (currentMask == null)
                {
                    return 2;
                }
                // A layer whose search flag the all mask clears reports 3 under every other mask.
                if (!this.IsAllMask(currentMask) && !this.allMask.GetMask(item.ExternalID).get_Search(item.ID))
                {
                    return 3;
                }
                int state = (currentMask.GetMask(item.ExternalID).get_Search(item.ID) ? 2 : 0);
                if (!this.IsViewMask(currentMask) && state == 0)
                {
                    return 0;
                }
                // For the search flag the all mask is compared only with layout and view masks;
                // group masks are not consulted, unlike the display case.
                if (this.IsAllMask(currentMask))
                {
                    foreach (MaskItem maskItem in this.layoutMasks)
                    {
                        if (state != (maskItem.GetMask(item.ExternalID).get_Search(item.ID) ? 2 : 0))
                        {
                            return 1;
                        }
                    }
                    foreach (MaskItem maskItem in this.viewMasks)
                    {
                        if (state != (maskItem.GetMask(item.ExternalID).get_Search(item.ID) ? 2 : 0))
                        {
                            return 1;
                        }
                    }
                    return state;
                }
                // Compares the matching group with its child layouts and each of their child
                // views, returning 1 on the first difference.
                if (this.IsLayoutTabGroupMask(currentMask))
                {
                    foreach (MaskItem groupMask in this.layoutTabGroupMasks)
                    {
                        if (currentMask != groupMask)
                        {
                            continue;
                        }
                        foreach (MaskItem layoutMask in this.layoutMasks)
                        {
                            if (layoutMask.Parent != groupMask)
                            {
                                continue;
                            }
                            if (state != (layoutMask.GetMask(item.ExternalID).get_Search(item.ID) ? 2 : 0))
                            {
                                return 1;
                            }
                            foreach (MaskItem viewMask in this.viewMasks)
                            {
                                if (viewMask.Parent == layoutMask && state != (viewMask.GetMask(item.ExternalID).get_Search(item.ID) ? 2 : 0))
                                {
                                    return 1;
                                }
                            }
                        }
                        break;
                    }
                    return state;
                }
                if (this.IsLayoutMask(currentMask))
                {
                    foreach (MaskItem layoutMask in this.layoutMasks)
                    {
                        if (currentMask != layoutMask)
                        {
                            continue;
                        }
                        foreach (MaskItem viewMask in this.viewMasks)
                        {
                            if (viewMask.Parent == layoutMask && state != (viewMask.GetMask(item.ExternalID).get_Search(item.ID) ? 2 : 0))
                            {
                                return 1;
                            }
                        }
                        break;
                    }
                    return state;
                }
                // View-level masks report 3 when their Parent clears the search flag, otherwise
                // their own state.
                if (currentMask.Parent.GetMask(item.ExternalID).get_Search(item.ID))
                {
                    return state;
                }
                return 3;
            }
            // Folder handling repeats Display: the external root shortcut, then a merge over the
            // counted layers and subfolders.
            FolderItem folderItem = item as FolderItem;
            if (folderItem == null)
            {
                return 0;
            }
            // The all-external root without layers or deeper folders reads ExternalGroupMask
            // through SearchGroup.
            bool isAllExternalRoot = this.CurrentTabSetting.AllExternal && folderItem.ExternalID == 0;
            bool hasNoLayers = folderItem.Layers.Count == 0;
            if (isAllExternalRoot && hasNoLayers)
            {
                bool hasChild = false;
                foreach (FolderItem folderItem2 in folderItem.Folders)
                {
                    if (this.HaveFolderChild(folderItem2))
                    {
                        hasChild = true;
                        break;
                    }
                }
                if (!hasChild)
                {
                    return this.SearchGroup(folderItem, currentMask);
                }
            }
            // The -1 sentinel works as in Display: mismatched children give 1, and no counted
            // children gives 2.
            int result = -1;
            for (int i = 0; i < folderItem.Layers.Count; i++)
            {
                if (folderItem.Layers[i].CanOutputExcel(true))
                {
                    int childState = this.Search(folderItem.Layers[i], currentMask);
                    if (result == -1)
                    {
                        result = childState;
                    }
                    else if (childState != result)
                    {
                        return 1;
                    }
                }
            }
            // Subfolders are filtered by HaveFolderChild only when AllExternal is on.
            for (int i = 0; i < folderItem.Folders.Count; i++)
            {
                if (!this.CurrentTabSetting.AllExternal || this.HaveFolderChild(folderItem.Folders[i]))
                {
                    int childState = this.Search(folderItem.Folders[i], currentMask);
                    if (result == -1)
                    {
                        result = childState;
                    }
                    else if (childState != result)
                    {
                        return 1;
                    }
                }
            }
            return ((result != -1) ? result : 2);
        }

        /// <summary>
        /// Mirror of DisplayGroup for the search flag, indexed by folder ID.
        /// </summary>
        private int SearchGroup(FolderItem folderItem, MaskItem currentMask)
        {
            if (currentMask == null)
            {
                return 2;
            }
            // The all mask, or a view mask's parent, clearing the group's search flag yields 3.
            if (!this.IsAllMask(currentMask))
            {
                if (!this.allMask.ExternalGroupMask.get_Search(folderItem.ID))
                {
                    return 3;
                }
                if (this.IsViewMask(currentMask) && !currentMask.Parent.ExternalGroupMask.get_Search(folderItem.ID))
                {
                    return 3;
                }
            }
            // No early return for a cleared flag, so descendants that differ still produce 1.
            int state = (currentMask.ExternalGroupMask.get_Search(folderItem.ID) ? 2 : 0);
            // The all mask is compared with layout and view masks only.
            if (this.IsAllMask(currentMask))
            {
                foreach (MaskItem maskItem in this.layoutMasks)
                {
                    if (state != (maskItem.ExternalGroupMask.get_Search(folderItem.ID) ? 2 : 0))
                    {
                        return 1;
                    }
                }
                foreach (MaskItem maskItem in this.viewMasks)
                {
                    if (state != (maskItem.ExternalGroupMask.get_Search(folderItem.ID) ? 2 : 0))
                    {
                        return 1;
                    }
                }
                return state;
            }
            if (this.IsLayoutTabGroupMask(currentMask))
            {
                foreach (MaskItem layoutMask in this.layoutMasks)
                {
                    if (layoutMask.Parent != currentMask)
                    {
                        continue;
                    }
                    if (state != (layoutMask.ExternalGroupMask.get_Search(folderItem.ID) ? 2 : 0))
                    {
                        return 1;
                    }
                    foreach (MaskItem viewMask in this.viewMasks)
                    {
                        if (viewMask.Parent == layoutMask && state != (viewMask.ExternalGroupMask.get_Search(folderItem.ID) ? 2 : 0))
                        {
                            return 1;
                        }
                    }
                }
                return state;
            }
            if (this.IsLayoutMask(currentMask))
            {
                foreach (MaskItem viewMask in this.viewMasks)
                {
                    if (viewMask.Parent == currentMask && state != (viewMask.ExternalGroupMask.get_Search(folderItem.ID) ? 2 : 0))
                    {
                        return 1;
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// Merges the Search codes across selectedMasks, starting from 0 so that an empty selection
        /// yields 0.
        /// </summary>
        public int Search(Item item)
        {
            int state = 0;
            bool isFirst = true;
            using (List<MaskItem>.Enumerator enumerator = this.selectedMasks.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    MaskItem maskItem = enumerator.Current;
                    // Mixed is final, so the remaining masks are not evaluated.
                    if (state == 1)
                    {
                        break;
                    }
                    int maskState = this.Search(item, maskItem);
                    if (isFirst)
                    {
                        state = maskState;
                        isFirst = false;
                    }
                    else
                    {
                        // Equal codes carry forward; any mismatch sets 1, for example 2 then 3
                        // gives 1.
                        state = ((maskState == state) ? state : 1);
                    }
                }
            }
            return state;
        }

        #endregion
    }
}
