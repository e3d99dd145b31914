/*
 * Transfers layer settings between a list of selected LayerItem objects and a LayerSettingDialog,
 * in both directions. SetLayerSettingDialog folds every selected layer, and every print design
 * reached through the selected masks, into one set of dialog values. Values that differ across the
 * selection are marked with a sentinel: -1, 0, null or an indeterminate check state.
 * GetLayerSettingDialog reads the dialog back and writes only fields that are not at their
 * sentinel, so mixed fields left alone keep each layer's own value. UseSingle and GetPurposeType
 * classify a layer by looking up its purpose, and the remaining methods keep grid and mask-tree
 * selection state in step with the list view and tree view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using SpreadsheetGear.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Web;

namespace ValleLia.Commands.Drawing
{
    public partial class LayersSettingDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Fills dlg from layerItems. Each field gets the value the selection shares, or a mixed
        /// marker when the layers disagree. An empty list returns before dlg is touched. When
        /// isExternal is true, the non-search color fields are neither merged nor set.
        /// </summary>
        private void SetLayerSettingDialog(LayerSettingDialog dlg, List<LayerItem> layerItems, Boolean isExternal)
        {
            if (layerItems.Count <= 0)
            {
                return;
            }

            Boolean multiSet = false;

            // LayerName is only shown for a single layer. With several layers, multiSet is passed
            // to SetEditMode instead.
            if (layerItems.Count == 1)
            {
                dlg.LayerName = layerItems[0].Name;
            }
            else
            {
                multiSet = true;
            }

            // The first item seeds every merged value, and the loop below compares items 1 to n-1
            // against it. external, isElectric and enbledSingle become true as soon as any one
            // item qualifies.
            Boolean external = layerItems[0].ExternalID != 0;
            Boolean notEqualCategory = false;

            Int32 purposeType = this.GetPurposeType(layerItems[0]);
            Boolean isElectric = layerItems[0].Category == Layer.LayerCategory.Facility;
            Boolean enbledSingle = this.UseSingle(layerItems[0]);

            Layer.LayerCategory category = layerItems[0].Category;
            UInt32 purposeID = layerItems[0].PurposeID;
            UInt32 partsSubSetID = layerItems[0].PartsSubSetID;
            Int16 color = layerItems[0].PenColor;
            Int16 width = layerItems[0].PenWidth;
            Int16 pattern = layerItems[0].PenPattern;
            Int16 singleWidth = layerItems[0].SinglePenWidth;
            Int16 singlePattern = layerItems[0].SinglePenPattern;
            String group = layerItems[0].GroupName;
            Boolean CGColorEmpty = false;
            UInt32 CGColor = layerItems[0].CGColor;
            // Check boxes are encoded as 0 unchecked, 2 checked and 1 mixed. useNotSearchColor
            // instead uses 0 unchecked, 1 checked and 2 mixed, which matches the tests near the
            // end.
            Int32 searchPoint = layerItems[0].SearchPoint ? 2 : 0;
            Int32 hideOfCreateLayout = layerItems[0].HideOfCreateLayout ? 2 : 0;
            Int32 useNotSearchColor = layerItems[0].UseNotSearchColor ? 1 : 0;
            Int16 notSearchColor = layerItems[0].NotSearchColor;

            for (Int32 g = 1; g < layerItems.Count; g++)
            {
                if (!external)
                {
                    external = layerItems[g].ExternalID != 0;
                }

                if (!notEqualCategory)
                {
                    notEqualCategory = category != layerItems[g].Category;
                }

                if (layerItems[g].Category == Layer.LayerCategory.Facility)
                {
                    isElectric = true;

                    if (!enbledSingle)
                    {
                        enbledSingle = this.UseSingle(layerItems[g]);
                    }
                }

                // Each numeric field keeps its value while all items match and drops to its marker
                // at the first mismatch: -1 for purpose type and pen values, 0 for IDs. The >= 0
                // or > 0 guard stops further comparisons once a field is marked. Example: pen
                // colors 4, 4, 7 give 4, then 4, then -1.
                if (purposeType >= 0)
                {
                    purposeType = purposeType == this.GetPurposeType(layerItems[g]) ? purposeType : -1;
                }

                if (purposeID > 0)
                {
                    purposeID = purposeID == layerItems[g].PurposeID ? purposeID : 0;
                }

                if (partsSubSetID > 0)
                {
                    partsSubSetID = partsSubSetID == layerItems[g].PartsSubSetID ? partsSubSetID : 0;
                }

                if (color >= 0)
                {
                    color = color == layerItems[g].PenColor ? color : (Int16)(-1);
                }

                if (width >= 0)
                {
                    width = width == layerItems[g].PenWidth ? width : (Int16)(-1);
                }

                if (pattern >= 0)
                {
                    pattern = pattern == layerItems[g].PenPattern ? pattern : (Int16)(-1);
                }

                if (singleWidth >= 0)
                {
                    singleWidth = singleWidth == layerItems[g].SinglePenWidth ? singleWidth : (Int16)(-1);
                }

                if (singlePattern >= 0)
                {
                    singlePattern = singlePattern == layerItems[g].SinglePenPattern ? singlePattern : (Int16)(-1);
                }

                // CGColor has no spare marker value, so a separate flag records a mismatch.
                if (!CGColorEmpty)
                {
                    CGColorEmpty = CGColor != layerItems[g].CGColor;
                }

                // A null group means mixed, and once null it stays null for the rest of the loop.
                if (group != null)
                {
                    if (group != layerItems[g].GroupName)
                    {
                        group = null;
                    }
                }

                // A merged value of 1 never equals ss, which is 0 or 2, so once mixed the state
                // cannot revert.
                Int32 ss = layerItems[g].SearchPoint ? 2 : 0;
                searchPoint = searchPoint == ss ? searchPoint : 1;

                ss = layerItems[g].HideOfCreateLayout ? 2 : 0;
                hideOfCreateLayout = hideOfCreateLayout == ss ? hideOfCreateLayout : 1;

                // Non-search color is only merged when isExternal is false. notSearchColor has no
                // guard, but once it is -1 every later comparison leaves it at -1.
                if (!isExternal)
                {
                    ss = layerItems[g].UseNotSearchColor ? 1 : 0;
                    useNotSearchColor = useNotSearchColor == ss ? useNotSearchColor : 2;

                    notSearchColor = notSearchColor == layerItems[g].NotSearchColor ? notSearchColor : (Int16)(-1);
                }
            }

            // Collects the print design items to merge. A PrintDesignItemEx contributes each item
            // it contains, a plain item contributes itself, and masks without one are skipped.
            List<MaskItem> maskItems = this.GetSelectedMaskItemsForPrintDesign();

            List<PrintDesignItem> printDesignItems = new List<PrintDesignItem>();

            foreach (MaskItem maskItem in maskItems)
            {
                PrintDesignItem pd = maskItem.PrintDesignItem;

                if (pd is PrintDesignItemEx)
                {
                    printDesignItems.AddRange((pd as PrintDesignItemEx).PrintDesignItems);
                }
                else if (pd != null)
                {
                    printDesignItems.Add(pd);
                }
            }

            Boolean isFirst = true;
            // isValid tells SetEditMode whether any print design item was found.
            Boolean isValid = printDesignItems.Count > 0;

            // Pen states: 1 means the print design has its own positive value, 0 means the layer's
            // pen value is used, and -1 means the selection mixes both. Override states use 1 and
            // 0 for true and false, and -1 for mixed. With no print design items, every state and
            // value stays 0.
            Int32 pDColorState = 0;
            Int32 pDWidthState = 0;
            Int32 pDPatternState = 0;
            Int32 pDSingleWidthState = 0;
            Int32 pDSinglePatternState = 0;
            Int32 pDeofColorState = 0;
            Int32 pDeofWidthState = 0;
            Int32 pDeofPatternState = 0;

            Int16 pDColor = 0;
            Int16 pDWidth = 0;
            Int16 pDPattern = 0;
            Int16 pDSingleWidth = 0;
            Int16 pDSinglePattern = 0;

            // Every layer is paired with every print design item. The very first pair seeds the
            // values, and later pairs are compared against them.
            for (Int32 g = 0; g < layerItems.Count; g++)
            {
                foreach (PrintDesignItem pd in printDesignItems)
                {
                    PrintDesign printDesign = new PrintDesign();
                    pd.GetPrintDesign(layerItems[g], printDesign);

                    if (isFirst)
                    {
                        pDColor = printDesign.PenColor;
                        pDColorState = pDColor > 0 ? 1 : 0;

                        pDWidth = printDesign.PenWidth;
                        pDWidthState = pDWidth > 0 ? 1 : 0;

                        pDPattern = printDesign.PenPattern;
                        pDPatternState = pDPattern > 0 ? 1 : 0;

                        pDSingleWidth = printDesign.SinglePenWidth;
                        pDSingleWidthState = pDSingleWidth > 0 ? 1 : 0;

                        pDSinglePattern = printDesign.SinglePenPattern;
                        pDSinglePatternState = pDSinglePattern > 0 ? 1 : 0;

                        pDeofColorState = printDesign.OverrideOfColor ? 1 : 0;
                        pDeofWidthState = printDesign.OverrideOfWidth ? 1 : 0;
                        pDeofPatternState = printDesign.OverrideOfPattern ? 1 : 0;

                        // When that first print design has no positive value, the first layer's
                        // own pen value is shown instead.
                        pDColor = pDColor > 0 ? pDColor : layerItems[0].PenColor;
                        pDWidth = pDWidth > 0 ? pDWidth : layerItems[0].PenWidth;
                        pDPattern = pDPattern > 0 ? pDPattern : layerItems[0].PenPattern;
                        pDSingleWidth = pDSingleWidth > 0 ? pDSingleWidth : layerItems[0].SinglePenWidth;
                        pDSinglePattern = pDSinglePattern > 0 ? pDSinglePattern : layerItems[0].SinglePenPattern;

                        isFirst = false;
                    }
                    else
                    {
                        // A non-positive print value means the layer's own value applies. It is
                        // compared with that layer's pen color and turns a state of 1 into -1,
                        // while a positive value turns a state of 0 into -1. Example: layer A has
                        // no print color and PenColor 3, and B's print color is 5. After A the
                        // state is 0 and the color 3; after B the state is -1 and the color -1.
                        if (printDesign.PenColor <= 0)
                        {
                            pDColorState = pDColorState > 0 ? -1 : pDColorState;
                            pDColor = pDColor == layerItems[g].PenColor ? pDColor : (Int16)(-1);
                        }
                        else
                        {
                            pDColorState = pDColorState == 0 ? -1 : pDColorState;
                            pDColor = pDColor == printDesign.PenColor ? pDColor : (Int16)(-1);
                        }

                        // Width, pattern and the single-pen values follow the same rule as the
                        // color above, and a state of -1 never changes again.
                        if (printDesign.PenWidth <= 0)
                        {
                            pDWidthState = pDWidthState > 0 ? -1 : pDWidthState;
                            pDWidth = pDWidth == layerItems[g].PenWidth ? pDWidth : (Int16)(-1);
                        }
                        else
                        {
                            pDWidthState = pDWidthState == 0 ? -1 : pDWidthState;
                            pDWidth = pDWidth == printDesign.PenWidth ? pDWidth : (Int16)(-1);
                        }

                        if (printDesign.PenPattern <= 0)
                        {
                            pDPatternState = pDPatternState > 0 ? -1 : pDPatternState;
                            pDPattern = pDPattern == layerItems[g].PenPattern ? pDPattern : (Int16)(-1);
                        }
                        else
                        {
                            pDPatternState = pDPatternState == 0 ? -1 : pDPatternState;
                            pDPattern = pDPattern == printDesign.PenPattern ? pDPattern : (Int16)(-1);
                        }

                        if (printDesign.SinglePenWidth <= 0)
                        {
                            pDSingleWidthState = pDSingleWidthState > 0 ? -1 : pDSingleWidthState;
                            pDSingleWidth = pDSingleWidth == layerItems[g].SinglePenWidth ? pDSingleWidth : (Int16)(-1);
                        }
                        else
                        {
                            pDSingleWidthState = pDSingleWidthState == 0 ? -1 : pDSingleWidthState;
                            pDSingleWidth = pDSingleWidth == printDesign.SinglePenWidth ? pDSingleWidth : (Int16)(-1);
                        }

                        if (printDesign.SinglePenPattern <= 0)
                        {
                            pDSinglePatternState = pDSinglePatternState > 0 ? -1 : pDSinglePatternState;
                            pDSinglePattern = pDSinglePattern == layerItems[g].SinglePenPattern ? pDSinglePattern : (Int16)(-1);
                        }
                        else
                        {
                            pDSinglePatternState = pDSinglePatternState == 0 ? -1 : pDSinglePatternState;
                            pDSinglePattern = pDSinglePattern == printDesign.SinglePenPattern ? pDSinglePattern : (Int16)(-1);
                        }

                        // Override flags merge like the check boxes: any disagreement leaves -1
                        // for good.
                        Int32 state = printDesign.OverrideOfColor ? 1 : 0;
                        pDeofColorState = pDeofColorState == state ? pDeofColorState : -1;

                        state = printDesign.OverrideOfWidth ? 1 : 0;
                        pDeofWidthState = pDeofWidthState == state ? pDeofWidthState : -1;

                        state = printDesign.OverrideOfPattern ? 1 : 0;
                        pDeofPatternState = pDeofPatternState == state ? pDeofPatternState : -1;
                    }
                }
            }

            dlg.SetEditMode(external, multiSet, purposeType, isElectric, enbledSingle, isValid);

            // Category is only set when every layer shares it. Purpose and parts subset are only
            // set when the shared purpose type is 2 or more, meaning a resolved pipe, duct or
            // electric purpose; mixed (-1), zone (1) and unresolved (0) leave them unset.
            if (!notEqualCategory)
            {
                dlg.Category = category;

                if (purposeType >= 2)
                {
                    dlg.PurposeID = purposeID;
                    dlg.PartsSubSetID = partsSubSetID;
                }
            }

            // Mixed values are passed on with their markers (null group, -1 pen values).
            // GetLayerSettingDialog treats those same markers as leaving the layer's field
            // unchanged.
            dlg.GroupName = group;

            dlg.PenColor = color;
            dlg.PenWidth = width;
            dlg.PenPattern = pattern;
            dlg.SinglePenWidth = singleWidth;
            dlg.SinglePenPattern = singlePattern;

            // When the colors differ, CGColor is left as it was and only the empty flag is set.
            if (!CGColorEmpty)
            {
                dlg.CGColor = CGColor;
            }
            else
            {
                dlg.CGColorEmpty = CGColorEmpty;
            }

            dlg.PrintDesignPenColor = pDColor;
            dlg.PrintDesignPenWidth = pDWidth;
            dlg.PrintDesignPenPattern = pDPattern;
            dlg.PrintDesignSinglePenWidth = pDSingleWidth;
            dlg.PrintDesignSinglePenPattern = pDSinglePattern;

            dlg.PrintDesignPenColorState = pDColorState;
            dlg.PrintDesignPenWidthState = pDWidthState;
            dlg.PrintDesignPenPatternState = pDPatternState;
            dlg.PrintDesignSinglePenWidthState = pDSingleWidthState;
            dlg.PrintDesignSinglePenPatternState = pDSinglePatternState;

            dlg.PrintDesignOverrideOfColorState = pDeofColorState;
            dlg.PrintDesignOverrideOfWidthState = pDeofWidthState;
            dlg.PrintDesignOverrideOfPatternState = pDeofPatternState;

            // Decodes the 0/1/2 check-box encoding built in the loop.
            if (searchPoint == 1)
            {
                dlg.SearchPointCheckState = CheckState.Indeterminate;
            }
            else if (searchPoint == 2)
            {
                dlg.SearchPointCheckState = CheckState.Checked;
            }
            else
            {
                dlg.SearchPointCheckState = CheckState.Unchecked;
            }

            if (hideOfCreateLayout == 1)
            {
                dlg.HideOfCreateLayoutCheckState = CheckState.Indeterminate;
            }
            else if (hideOfCreateLayout == 2)
            {
                dlg.HideOfCreateLayoutCheckState = CheckState.Checked;
            }
            else
            {
                dlg.HideOfCreateLayoutCheckState = CheckState.Unchecked;
            }

            // This uses the other encoding: 2 is mixed and 1 is checked.
            if (!isExternal)
            {
                if (useNotSearchColor == 2)
                {
                    dlg.IsUseNonSearchColorState = CheckState.Indeterminate;
                }
                else if (useNotSearchColor == 1)
                {
                    dlg.IsUseNonSearchColorState = CheckState.Checked;
                }
                else
                {
                    dlg.IsUseNonSearchColorState = CheckState.Unchecked;
                }

                dlg.NonSearchColor = notSearchColor;
            }
            // GC.KeepAlive(this) keeps the form reachable up to this point, and the other methods
            // end the same way.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the dialog's values to every layer in layerItems and to every print design
        /// reached through the selected masks. A negative number, a null group, an indeterminate
        /// check box or a set CGColorEmpty flag leaves that field of each layer as it was,
        /// mirroring the markers SetLayerSettingDialog produces.
        /// </summary>
        private void GetLayerSettingDialog(LayerSettingDialog dlg, List<LayerItem> layerItems, Boolean isExternal)
        {
            // Uses the same collection rule as SetLayerSettingDialog, so both methods expand
            // PrintDesignItemEx and skip null items alike.
            List<MaskItem> maskItems = this.GetSelectedMaskItemsForPrintDesign();

            List<PrintDesignItem> printDesignItems = new List<PrintDesignItem>();

            foreach (MaskItem maskItem in maskItems)
            {
                PrintDesignItem pd = maskItem.PrintDesignItem;

                if (pd is PrintDesignItemEx)
                {
                    printDesignItems.AddRange((pd as PrintDesignItemEx).PrintDesignItems);
                }
                else if (pd != null)
                {
                    printDesignItems.Add(pd);
                }
            }

            foreach (LayerItem layerItem in layerItems)
            {
                // single is decided from the layer's purpose before this loop changes PurposeID,
                // so the single-pen fields are gated by the purpose the layer had on entry.
                Boolean single = this.UseSingle(layerItem);

                // Layer properties are only written for layers with ExternalID 0. External layers
                // still receive the print design changes below.
                if (layerItem.ExternalID == 0)
                {
                    // Renaming only happens for a single selection, and the grid row's first cell
                    // is refreshed to the new name.
                    if (layerItems.Count == 1)
                    {
                        layerItem.Name = dlg.LayerName;

                        if (layerItem.DataGridRow != null)
                        {
                            layerItem.DataGridRow.Cells[0].Value = layerItems[0].Name;
                        }
                    }

                    if (dlg.PenColor >= 0)
                    {
                        layerItem.PenColor = dlg.PenColor;
                    }

                    if (dlg.PenWidth >= 0)
                    {
                        layerItem.PenWidth = dlg.PenWidth;
                    }

                    if (dlg.PenPattern >= 0)
                    {
                        layerItem.PenPattern = dlg.PenPattern;
                    }

                    if (!dlg.CGColorEmpty)
                    {
                        layerItem.CGColor = dlg.CGColor;
                    }

                    if (single)
                    {
                        if (dlg.SinglePenWidth >= 0)
                        {
                            layerItem.SinglePenWidth = dlg.SinglePenWidth;
                        }

                        if (dlg.SinglePenPattern >= 0)
                        {
                            layerItem.SinglePenPattern = dlg.SinglePenPattern;
                        }
                    }

                    // PurposeIndex is the purpose's position in Purposes plus one, or -1 when the
                    // ID is not found; for example, a match at Purposes[2] gives 3. UpdateDivision
                    // then runs for the changed purpose.
                    if (dlg.PurposeID > 0)
                    {
                        layerItem.PurposeID = dlg.PurposeID;

                        if (dlg.PurposeID == 0)
                        {
                            layerItem.PurposeIndex = 0;
                        }
                        else
                        {
                            layerItem.PurposeIndex = -1;

                            for (Int32 i = 0; i < Purposes.Count; i++)
                            {
                                if (Purposes[i].ID == layerItem.PurposeID)
                                {
                                    layerItem.PurposeIndex = i + 1;
                                    break;
                                }
                            }
                        }

                        this.UpdateDivision(layerItem);
                    }

                    // PartsSubSetIndex is the position of the subset's name in PartsSubSetOrder,
                    // or -1 when PartsSubSetDic lacks the ID.
                    if (dlg.PartsSubSetID > 0)
                    {
                        layerItem.PartsSubSetID = dlg.PartsSubSetID;

                        if (dlg.PartsSubSetID == 0)
                        {
                            layerItem.PartsSubSetIndex = -1;
                        }
                        else
                        {
                            layerItem.PartsSubSetIndex = -1;

                            if (PartsSubSetDic.ContainsKey(layerItem.PartsSubSetID))
                            {
                                layerItem.PartsSubSetIndex = this.PartsSubSetOrder.IndexOf(PartsSubSetDic[layerItem.PartsSubSetID].Name);
                            }
                        }
                    }

                    // A null group means the selection was mixed, so the group is left unchanged.
                    // An empty name is replaced by a fixed default group name before GroupIndex is
                    // looked up.
                    if (dlg.GroupName != null)
                    {
                        if (!String.IsNullOrEmpty(dlg.GroupName))
                        {
                            layerItem.GroupName = dlg.GroupName;
                        }
                        else
                        {
                            layerItem.GroupName = "グループ未設定";
                        }

                        layerItem.GroupIndex = this.GetGroupIndex(layerItem.GroupName);
                    }

                    // An indeterminate box leaves the flag unchanged; otherwise Checked sets it
                    // true and Unchecked sets it false. HideOfCreateLayout below works the same
                    // way.
                    if (dlg.SearchPointCheckState != CheckState.Indeterminate)
                    {
                        Int32 result = dlg.SearchPointCheckState == CheckState.Checked ? 1 : 0;
                        layerItem.SearchPoint = result != 0;        // Int32 to bool
                    }

                    if (dlg.HideOfCreateLayoutCheckState != CheckState.Indeterminate)
                    {
                        Int32 result = dlg.HideOfCreateLayoutCheckState == CheckState.Checked ? 1 : 0;
                        layerItem.HideOfCreateLayout = result != 0;        // Int32 to bool
                    }

                    if (!isExternal)
                    {
                        // The color is only copied when the box is on and a color other than -1
                        // was chosen. Turning the box off keeps the stored color.
                        if (dlg.IsUseNonSearchColorState != CheckState.Indeterminate)
                        {
                            layerItem.UseNotSearchColor = dlg.IsUseNonSearchColor;

                            if (dlg.IsUseNonSearchColor && dlg.NonSearchColor != -1)
                            {
                                layerItem.NotSearchColor = dlg.NonSearchColor;
                            }
                        }
                    }
                }

                // Each print design is read for this layer, its non-negative dialog fields are
                // applied, and it is written back with SetPrintDesign. Fields left at -1 therefore
                // keep each layer's own print value.
                foreach (PrintDesignItem pd in printDesignItems)
                {
                    PrintDesign printDesign = new PrintDesign();
                    pd.GetPrintDesign(layerItem, printDesign);

                    if (dlg.PrintDesignPenColor >= 0)
                    {
                        printDesign.PenColor = dlg.PrintDesignPenColor;
                    }

                    if (dlg.PrintDesignPenWidth >= 0)
                    {
                        printDesign.PenWidth = dlg.PrintDesignPenWidth;
                    }

                    if (dlg.PrintDesignPenPattern >= 0)
                    {
                        printDesign.PenPattern = dlg.PrintDesignPenPattern;
                    }

                    // An override state of -1 (mixed) leaves the flag as it is, 1 sets it true,
                    // and any other non-negative value sets it false.
                    if (dlg.PrintDesignOverrideOfColorState >= 0)
                    {
                        Int32 state = dlg.PrintDesignOverrideOfColorState == 1 ? 1 : 0;
                        printDesign.OverrideOfColor = state != 0;
                    }

                    if (dlg.PrintDesignOverrideOfWidthState >= 0)
                    {
                        Int32 state = dlg.PrintDesignOverrideOfWidthState == 1 ? 1 : 0;
                        printDesign.OverrideOfWidth = state != 0;
                    }

                    if (dlg.PrintDesignOverrideOfPatternState >= 0)
                    {
                        Int32 state = dlg.PrintDesignOverrideOfPatternState == 1 ? 1 : 0;
                        printDesign.OverrideOfPattern = state != 0;
                    }

                    // Single-pen print values pass through the same single gate as the layer
                    // fields.
                    if (single)
                    {
                        if (dlg.PrintDesignSinglePenWidth >= 0)
                        {
                            printDesign.SinglePenWidth = dlg.PrintDesignSinglePenWidth;
                        }

                        if (dlg.PrintDesignSinglePenPattern >= 0)
                        {
                            printDesign.SinglePenPattern = dlg.PrintDesignSinglePenPattern;
                        }
                    }

                    pd.SetPrintDesign(layerItem, printDesign);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true for a Facility layer whose purpose is found, unless that purpose is
        /// electric and neither IsElPipe nor IsElCablePipe. Layers of other categories, or whose
        /// purpose cannot be found, give false. Layers with ExternalID 0 look in PurposesDic;
        /// others look in the PurposesDic of the externalItems entry with their ExternalID.
        /// </summary>
        private Boolean UseSingle(LayerItem layerItem)
        {
            if (layerItem.Category == Layer.LayerCategory.Facility)
            {
                if (layerItem.ExternalID == 0)
                {
                    if (PurposesDic != null && PurposesDic.ContainsKey(layerItem.PurposeID))
                    {
                        Purpose purpose = PurposesDic[layerItem.PurposeID];

                        Boolean result = !(purpose.IsElectric() && !purpose.IsElPipe() && !purpose.IsElCablePipe());

                        GC.KeepAlive(this);
                        return result;
                    }
                }
                else
                {
                    if (externalItems != null && externalItems.ContainsKey(layerItem.ExternalID) && externalItems[layerItem.ExternalID].PurposesDic != null)
                    {
                        if (externalItems[layerItem.ExternalID].PurposesDic.ContainsKey(layerItem.PurposeID))
                        {
                            Purpose purpose = externalItems[layerItem.ExternalID].PurposesDic[layerItem.PurposeID];

                            Boolean result = !(purpose.IsElectric() && !purpose.IsElPipe() && !purpose.IsElCablePipe());

                            GC.KeepAlive(this);
                            return result;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Maps a layer to a type code: 1 for ZoneWhole, 2 for pipe, 3 for duct and 4 to 10 for
        /// electric sub-kinds. It returns 0 for other categories, for purposes not found, or for
        /// Facility purposes matching none of these. The checks run in order and the first match
        /// wins, so a purpose that is both pipe and electric yields 2.
        /// </summary>
        private Int32 GetPurposeType(LayerItem layerItem)
        {
            Int32 type = 0;

            if (layerItem.Category == Layer.LayerCategory.Facility)
            {
                Purpose purpose = null;

                if (layerItem.ExternalID == 0)
                {
                    if (PurposesDic != null && PurposesDic.ContainsKey(layerItem.PurposeID))
                    {
                        purpose = PurposesDic[layerItem.PurposeID];
                    }
                }
                else
                {
                    if (externalItems != null && externalItems.ContainsKey(layerItem.ExternalID) && externalItems[layerItem.ExternalID].PurposesDic != null)
                    {
                        if (externalItems[layerItem.ExternalID].PurposesDic.ContainsKey(layerItem.PurposeID))
                        {
                            purpose = externalItems[layerItem.ExternalID].PurposesDic[layerItem.PurposeID];
                        }
                    }
                }

                if (purpose != null)
                {
                    if (purpose.IsPipe())
                    {
                        type = 2;
                    }
                    else if (purpose.IsDuct())
                    {
                        type = 3;
                    }
                    else if (purpose.IsElectric())
                    {
                        if (purpose.IsElRack())
                        {
                            type = 4;
                        }
                        else if (purpose.IsElDuct())
                        {
                            type = 5;
                        }
                        else if (purpose.IsElLaceway())
                        {
                            type = 6;
                        }
                        else if (purpose.IsElBusduct())
                        {
                            type = 7;
                        }
                        else if (purpose.IsElPipe())
                        {
                            type = 8;
                        }
                        else if (purpose.IsElCablePipe())
                        {
                            type = 9;
                        }
                        else
                        {
                            // 10 covers any electric purpose that matched none of the sub-kinds
                            // above.
                            type = 10;
                        }
                    }
                }
            }
            else if (layerItem.Category == Layer.LayerCategory.ZoneWhole)
            {
                type = 1;
            }

            GC.KeepAlive(this);
            return type;
        }

        /// <summary>
        /// In thumbnail mode, copies each list view item's selection onto the grid row of the Item
        /// in its Tag. Every Tag must be an Item or the cast throws. noSelectionEvent is set only
        /// while the rows change, and SetButtonEnable runs once afterwards.
        /// </summary>
        private void UpdateDataGridViewSelectedItem()
        {
            if (Thumbnail)
            {
                noSelectionEvent = true;

                foreach (ListViewItem listViewItem in listView.Items)
                {
                    Item item = (Item)listViewItem.Tag;
                    if (item.DataGridRow != null)
                    {
                        item.DataGridRow.Selected = listViewItem.Selected;
                    }
                }

                noSelectionEvent = false;

                this.SetButtonEnable();
            }
        }

        /// <summary>
        /// Caches the currently checked masks and floor masks in selectedMasks and
        /// selectedFloorMasks.
        /// </summary>
        private void UpdateTreeViewMaskSelectedItem()
        {
            selectedMasks = this.GetSelectedMaskItems();
            selectedFloorMasks = this.GetSelectedFloorMaskItems();
        }

        /// <summary>
        /// Depth-first walk that adds the mask of each checked node. A checked node stands for its
        /// whole subtree, so its children are not visited, while an unchecked node is searched
        /// further down. A node without a TreeNodeTag is skipped together with its children.
        /// </summary>
        private void GetSelectedMaskItems(TreeNode node, List<MaskItem> masks)
        {
            var tag = node.Tag as TreeNodeTag;

            if (tag == null)
            {
                return;
            }

            if (tag.Checked)
            {
                masks.Add(tag.Mask);
            }
            else
            {
                foreach (TreeNode child in node.Nodes)
                {
                    this.GetSelectedMaskItems(child, masks);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Collects the checked masks from every root of treeViewMask in tree order. An empty tree
        /// gives an empty list.
        /// </summary>
        private List<MaskItem> GetSelectedMaskItems()
        {
            List<MaskItem> masks = new List<MaskItem>();

            foreach (TreeNode node in treeViewMask.Nodes)
            {
                GetSelectedMaskItems(node, masks);
            }
            GC.KeepAlive(this);
            return masks;
        }
    }
}
