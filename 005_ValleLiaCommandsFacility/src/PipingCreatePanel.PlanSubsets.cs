/*
 * Keeps the parts-subset combo box, the lower "指定" plan-subset combo, the wiring material box and
 * the refrigerant nominal-size combo in step with each other. Parts subsets are stored in
 * partsSubSetComboBox.Items under backslash-separated path keys. The second segment of a path is
 * used as the display name of the matching plan item, so setting the plan combo's Text to it
 * selects that item. SetPlanSubset rebuilds the plan list, and the SetPlan…/SetParts… methods copy
 * a selection from one combo to the other. SetPlanRefrigerantPipeSubset writes a chosen
 * refrigerant size into the size boxes, raising the notEventSizeTextChanged flag so that
 * Size1ComboBox_TextChanged skips the intermediate writes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using FacilitySize = ValleLia.Entities.FacilityItems.Size;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管情報表示パネルクラス
    /// </summary>
    public partial class PipingCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        #region サイズ，指定のパス取得

        /// <summary>
        /// 指定したIDの資材サブセットのパスを取得します．見つからないときは空文字を返します．
        /// </summary>
        /// <param name="partsSubSetID">資材サブセットのID</param>
        string GetPartsSubSetPath(uint partsSubSetID)
        {
            // Scans the paths in sort order and returns the first one whose item is a PartsSubSet
            // with the given ID. If two paths hold the same ID, the earlier one wins. Callers
            // treat the empty string returned on no match as "not found" via IsNullOrEmpty.
            if (this.partsSubSetComboBox.Items != null)
            {
                foreach (var key in this.partsSubSetComboBox.GetSortPaths())
                {
                    PartsSubSet subSet = this.partsSubSetComboBox.Items[key] as PartsSubSet;
                    if (subSet != null && subSet.ID == partsSubSetID)
                    {
                        return key;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 指定したサイズカテゴリから，資材サブセットのパスを取得します．
        /// </summary>
        /// <param name="sizeCategory"></param>
        string GetPartsSubSetPathbySizeCategory(string sizeCategory)
        {
            // Returns null, not the empty string, when Items is null, the category is empty, the
            // category is outside the duct, EL and refrigerant families, or no candidate is found.
            // Callers test the result with IsNullOrEmpty.
            if (this.partsSubSetComboBox.Items != null)
            {
                if (!string.IsNullOrEmpty(sizeCategory))
                {
                    // Only these three families are searched; any other category falls straight
                    // through to the null at the end.
                    if (FacilitySize.IsDuctCategory(sizeCategory) || FacilitySize.IsElCategory(sizeCategory) || FacilitySize.IsRefrigerantPipeCategory(sizeCategory))
                    {
                        //現在の分類が指定の分類と同じ場合はそのまま変更せず戻す．
                        if (GetSelectPartsSubSetSizeCategory() == sizeCategory)
                        {
                            // Keeps the current selection when it already has the requested
                            // category, so the user's chosen subset is not replaced. For
                            // refrigerant categories this return happens before selectID is
                            // considered, so a selected pair or triple subset is kept even if it
                            // is not the preferred folder.
                            string partsPath = partsSubSetComboBox.SelectedPath;
                            return partsPath;
                        }

                        // Stays empty unless the category is refrigerant pair or triple and the
                        // current PartsSubSet is not null. While it is empty, the exact folder
                        // match below can never hit, and the first subset with an equal category
                        // is used instead.
                        string selectID = "";
                        if (FacilitySize.IsRefrigerantPipeCategory(sizeCategory))
                        {
                            var partsSubSet = PartsSubSet;
                            if (partsSubSet != null)
                            {
                                if (FacilitySize.IsRefrigerantPipe2Category(sizeCategory))
                                {
                                    selectID = partsSubSet.GetRefrigerantPipe2FolderFullID();
                                }
                                else if (FacilitySize.IsRefrigerantPipe3Category(sizeCategory))
                                {
                                    selectID = partsSubSet.GetRefrigerantPipe3FolderFullID();
                                }
                            }
                        }

                        //現在の分類が指定の分類でなければ，一致するサブセットを探す．
                        var defaultSpirPath = "";
                        // Two fallback paths, each taken from the first qualifying subset in sort
                        // order; which shape fills which depends on the requested category. At the
                        // end defaultSpirPath beats defaultCirclePath. Example: spiral is
                        // requested and the list is [circle A, flexible B] with no spiral, so
                        // defaultSpirPath is B, defaultCirclePath is A, and B is returned.
                        var defaultCirclePath = "";
                        foreach (var key in this.partsSubSetComboBox.GetSortPaths())
                        {
                            string category = null;
                            PartsSubSet subSet = this.partsSubSetComboBox.Items[key] as PartsSubSet;
                            // The category is read only from the first pipe. Subsets with no
                            // pipes, or whose GetSizeCategory returns false, are skipped and can't
                            // become fallbacks either.
                            if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0)
                            {
                                if (subSet.Pipes[0].GetSizeCategory(ref category))
                                {
                                    //スパイラルの場合は，スパイラルが存在したら，即，切り替える．
                                    if (FacilitySize.IsSpiralDuctCategory(sizeCategory))
                                    {
                                        // The spiral, circle and flexible tests check the subset's
                                        // shape, not the category string, so for spiral and circle
                                        // requests the category read above is not compared.
                                        if (subSet.IsSpiraDuct())
                                        {
                                            return key;
                                        }
                                        if (string.IsNullOrEmpty(defaultSpirPath) && subSet.IsShapeFlexible())
                                        {
                                            defaultSpirPath = key;
                                        }
                                        if (string.IsNullOrEmpty(defaultCirclePath) && subSet.IsCircleDuct())
                                        {
                                            defaultCirclePath = key;
                                        }
                                    }
                                    //丸ダクトの場合は，丸ダクトが存在したら，即，切り替える．
                                    else if (FacilitySize.IsCircleDuctCategory(sizeCategory))
                                    {
                                        if (subSet.IsCircleDuct())
                                        {
                                            return key;
                                        }
                                        if (string.IsNullOrEmpty(defaultSpirPath) && subSet.IsSpiraDuct())
                                        {
                                            defaultSpirPath = key;
                                        }
                                        if (string.IsNullOrEmpty(defaultCirclePath) && subSet.IsShapeFlexible())
                                        {
                                            defaultCirclePath = key;
                                        }
                                    }
                                    else if (FacilitySize.IsRefrigerantPipeCategory(sizeCategory))
                                    {
                                        // For refrigerant requests an equal category is the
                                        // minimum condition. Example: with selectID set to the
                                        // triple folder and subsets [triple X in another folder,
                                        // triple Y in that folder], X becomes the fallback and Y
                                        // is returned.
                                        if (sizeCategory == category)
                                        {
                                            //分類が一致することを最低条件とし，
                                            //デフォルトでは最初の管、
                                            //ペア管、トリプル管のどちらかに応じた分類に一致する配管が存在する場合、その管に切り替える
                                            if (string.IsNullOrEmpty(defaultSpirPath))
                                            {
                                                defaultSpirPath = key;
                                            }
                                            if (!string.IsNullOrEmpty(selectID) && subSet.Pipes[0].AssemblyPath == selectID)
                                            {
                                                return key;
                                            }
                                        }
                                    }
                                    else if (sizeCategory == category)
                                    {
                                        return key;
                                    }
                                }
                            }
                        }

                        // Reached only when nothing matched exactly inside the loop.
                        if (!string.IsNullOrEmpty(defaultSpirPath))
                        {
                            return defaultSpirPath;
                        }
                        else if (!string.IsNullOrEmpty(defaultCirclePath))
                        {
                            return defaultCirclePath;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 指定の資材サブセットのサイズ分類を取得します．
        /// </summary>
        /// <returns></returns>
        string GetSelectPartsSubSetSizeCategory()
        {
            // Returns "" when nothing is selected or the first pipe yields no category. Callers
            // compare the result with equality, so "" never matches a non-empty target category.
            if (partsSubSetComboBox.SelectedObject == null)
            {
                return "";
            }

            PartsSubSet subSet = partsSubSetComboBox.SelectedObject as PartsSubSet;
            if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                string category = null;
                if (subSet.Pipes[0].GetSizeCategory(ref category))
                {
                    return category;
                }
            }

            return "";
        }
        #endregion

        #region プラン用画面 再構築

        /// <summary>
        /// 指定の値にもっとも近い値の「呼び径」として設定されている値を取得する
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private double FindNearSize(ValueBox comboBox, double size)
        {
            double targetSize = size;
            double difSize = -1;
            foreach (string sizeText in comboBox.Items)
            {
                if (sizeText == "メイン管と同じ")
                {
                    continue;
                }

                double itemsize = StringConvert.ToDouble(sizeText);
                if (difSize < 0)
                {
                    difSize = System.Math.Abs(itemsize - size);
                    targetSize = itemsize;
                }
                else
                {
                    double itemDifSize = System.Math.Abs(itemsize - size);
                    if (itemDifSize < difSize)
                    {
                        difSize = itemDifSize;
                        targetSize = itemsize;
                    }
                }
            }

            return targetSize;
        }

        /// <summary>
        /// 資材サブセットのコンボボックスから選択されているパスに応じて，下側の「指定」コンボボックスの選択パスを変更する．
        /// </summary>
        private void SetPlanSubsetByPartsSubSet()
        {
            // Does nothing while the plan combo is hidden or no parts subset is selected.
            if (comboBoxWithHeadlinePlanSubset.Visible)
            {
                if (partsSubSetComboBox.SelectedObject != null)
                {
                    var parts = partsSubSetComboBox.SelectedPath.Split('\\');

                    var subSet = this.partsSubSetComboBox.Items[partsSubSetComboBox.SelectedPath] as PartsSubSet;
                    // && binds tighter than ||, so this reads as (rect cardboard and a rect metal
                    // item exists) or (polygon cardboard and a spiral item exists). Each
                    // SetPlanSubSet… call runs only when its shape test passes, and it changes the
                    // plan combo's Text as it runs. On success the path segment below is not used.
                    if (subSet != null && (subSet.IsRectCardboardDuct() && SetPlanSubSetRectMetalDuct()
                        || subSet.IsPolygonCardboardDuct() && SetPlanSubSetSpiraDuct()))
                    {
                        return;
                    }

                    // A path with a single segment leaves the plan combo unchanged; otherwise its
                    // second segment selects the plan item of the same name.
                    if (parts != null && parts.Length > 1)
                    {
                        comboBoxWithHeadlinePlanSubset.Text = parts[1];
                    }
                }
            }
        }

        /// <summary>
        /// 資材サブセットのコンボボックスから選択されているパスに応じて，下側の「資材」コンボボックスの選択パスを変更する．
        /// </summary>
        private void SetWiringMaterialByPartsSubSet()
        {
            // Runs only when the material box is visible and a parts subset is selected. The box
            // text is left as it was when the subset has no wiring material.
            if (wiringMaterialValueBox.Visible)
            {
                if (partsSubSetComboBox.SelectedObject != null)
                {
                    WiringMaterialInfo material = null;
                    var parts = partsSubSetComboBox.SelectedPath.Split('\\');
                    var subSet = this.partsSubSetComboBox.Items[partsSubSetComboBox.SelectedPath] as PartsSubSet;

                    if (subSet != null)
                    {
                        material = subSet.GetWiringMaterial();
                    }

                    if (material != null)
                    {
                        wiringMaterialValueBox.Text = material.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// 下側の「指定」コンボボックスから選択されているパスに応じて，資材サブセットのコンボボックスの選択パスを変更する．
        /// </summary>
        private void SetPartsSubSetByPlanSubSet()
        {
            // Maps the plan item's subset ID back to its path in the parts combo. Items.Count is
            // checked against SelectedIndex before indexing. An empty path means the subset is no
            // longer listed, and the parts selection stays as it was.
            if (comboBoxWithHeadlinePlanSubset.Items != null && comboBoxWithHeadlinePlanSubset.SelectedIndex >= 0)
            {
                var items = comboBoxWithHeadlinePlanSubset.Items;
                var n = comboBoxWithHeadlinePlanSubset.SelectedIndex;
                if (items.Count > n)
                {
                    var selectedObject = this.comboBoxWithHeadlinePlanSubset.Items[comboBoxWithHeadlinePlanSubset.SelectedIndex] as SubsetItem;
                    if (selectedObject != null)
                    {
                        var subSet = selectedObject.Subset;
                        if (subSet != null)
                        {
                            var path = GetPartsSubSetPath(subSet.ID);
                            if (!string.IsNullOrEmpty(path))
                            {
                                partsSubSetComboBox.SelectedPath = path;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 下側の「指定」コンボボックスで矩形金属ダクトの項目を選択する．
        /// </summary>
        /// <returns></returns>
        private bool SetPlanSubSetRectMetalDuct()
        {
            // Selects, by Name, the first plan item whose subset is a rect metal duct. The test is
            // made on item.Subset itself, while SetPlanSubset chose items by their first pipe.
            // Returns false when no item qualifies, so the caller can fall back to the path
            // segment.
            if (comboBoxWithHeadlinePlanSubset.Items != null)
            {
                for (int i = 0; i < this.comboBoxWithHeadlinePlanSubset.Items.Count; i++)
                {
                    var item = this.comboBoxWithHeadlinePlanSubset.Items[i] as SubsetItem;
                    if (item != null)
                    {
                        if (item.Subset != null)
                        {
                            if (item.Subset.IsRectMetalDuct())
                            {
                                comboBoxWithHeadlinePlanSubset.Text = item.Name;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 下側の「指定」コンボボックスでスパイラルダクトの項目を選択する．
        /// </summary>
        /// <returns></returns>
        private bool SetPlanSubSetSpiraDuct()
        {
            // Same search as SetPlanSubSetRectMetalDuct, but for a spiral-duct subset. False means
            // no plan item qualifies and the plan combo's Text was not changed.
            if (comboBoxWithHeadlinePlanSubset.Items != null)
            {
                for (int i = 0; i < this.comboBoxWithHeadlinePlanSubset.Items.Count; i++)
                {
                    var item = this.comboBoxWithHeadlinePlanSubset.Items[i] as SubsetItem;
                    if (item != null)
                    {
                        if (item.Subset != null)
                        {
                            if (item.Subset.IsSpiraDuct())
                            {
                                comboBoxWithHeadlinePlanSubset.Text = item.Name;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 指定の冷媒管の種類から削除すべき項目のインデックスを取得します．
        /// </summary>
        /// <returns></returns>
        int GetRemoveRefrigerantSizeIndex()
        {
            // Returns the index of the first entry that has size info but fails
            // ContainsRefrigerantSize, which means its Name starts with a space. Only one index
            // comes back per call, and -1 means there is no such entry or the list is empty.
            if (this.sizeRefrigerantPipeComboBox.Items != null && this.sizeRefrigerantPipeComboBox.Items.Count > 0)
            {
                var items = sizeRefrigerantPipeComboBox.Items;
                for (int i = 0; i < this.sizeRefrigerantPipeComboBox.Items.Count; i++)
                {
                    var item = this.sizeRefrigerantPipeComboBox.Items[i] as RefrigerantSizeItem;
                    if (item.RefrigerantSizeInfo != null && !ContainsRefrigerantSize(item))
                    {
                        return i;
                    }
                }
                return -1;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// 冷媒管コンボボックスから指定された呼び径情報アイテムを取得する．
        /// </summary>
        /// <returns></returns>
        private RefrigerantSizeItem GetSelectRefrigerantSizeItem()
        {
            // Checking Count against SelectedIndex guards against a stale index after the items
            // change. Returns null when nothing is selected or the entry is not a
            // RefrigerantSizeItem.
            if (this.sizeRefrigerantPipeComboBox.SelectedIndex >= 0 && this.sizeRefrigerantPipeComboBox.Items != null)
            {
                var items = sizeRefrigerantPipeComboBox.Items;
                var n = this.sizeRefrigerantPipeComboBox.SelectedIndex;
                if (items.Count > n)
                {
                    return this.sizeRefrigerantPipeComboBox.Items[this.sizeRefrigerantPipeComboBox.SelectedIndex] as RefrigerantSizeItem;
                }
            }
            return null;
        }

        /// <summary>
        /// 呼び径情報アイテムが有効な呼び径を持つかどうかを取得する．
        /// </summary>
        /// <returns></returns>
        private bool ContainsRefrigerantSize(RefrigerantSizeItem item)
        {
            // A Name starting with a space marks an entry with no valid nominal size even when
            // size info is present. A null item or null info also gives false.
            if (item != null && item.RefrigerantSizeInfo != null)
            {
                if (!item.Name.StartsWith(" "))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 冷媒管呼び径コンボボックスの選択に応じて，サイズと資材サブセットのコンボボックスの選択パスを変更する．
        /// </summary>
        private bool SetPlanRefrigerantPipeSubset()
        {
            // Becomes false only when the requested family (pair or triple) has no subset and
            // sizeType is flipped to the other family. This tells the caller that the family
            // changed.
            bool result = true;

            //冷媒管呼び径設定コンボボックスから呼び径を取得する．
            var refrigerantSizeItem = GetSelectRefrigerantSizeItem();
            if (refrigerantSizeItem != null)
            {
                // The tooltip is refreshed from the selected item on every call, before any size
                // handling.
                ValleLia.Application.ToolTip.Set(sizeRefrigerantPipeComboBox, "", refrigerantSizeItem.ToolTip, 0);

                //冷媒管の場合，かつ一致するサイズ情報がある場合
                if (refrigerantSizeItem.RefrigerantSizeInfo != null)
                {
                    //冷媒管トリプル管の場合
                    if (FacilitySize.IsRefrigerantPipe3Category(sizeType))
                    {
                        //冷媒トリプルのコンボボックス選択項目を呼び径に合わせて切り替える．
                        var path = GetPartsSubSetPathbySizeCategory("冷媒トリプル管系");
                        // A triple subset exists: the plan size parameters are updated with
                        // in-gas, out-gas and liquid sizes, in that order.
                        if (!string.IsNullOrEmpty(path))
                        {
                            UpdateSizeParametersByPlanSize("冷媒トリプル管系"
                                , refrigerantSizeItem.RefrigerantSizeInfo.InGasSize
                                , refrigerantSizeItem.RefrigerantSizeInfo.OutGasSize
                                , refrigerantSizeItem.RefrigerantSizeInfo.LiquidSize);

                            // All but one size are written while notEventSizeTextChanged is true,
                            // so Size1ComboBox_TextChanged skips its work for them. The flag is
                            // cleared before the last text write, so the change handling for that
                            // box runs once for the whole update. When SameAsMainControl is 3,
                            // that box is Size3; otherwise it is Size1.
                            if (SameAsMainControl == 3)
                            {
                                notEventSizeTextChanged = true;
                                this.Size1 = refrigerantSizeItem.RefrigerantSizeInfo.InGasSize;
                                this.Size2 = refrigerantSizeItem.RefrigerantSizeInfo.OutGasSize;
                                notEventSizeTextChanged = false;
                                this.Size3Text = refrigerantSizeItem.RefrigerantSizeInfo.LiquidSize.ToString();
                            }
                            else
                            {
                                notEventSizeTextChanged = true;
                                this.Size2 = refrigerantSizeItem.RefrigerantSizeInfo.OutGasSize;
                                this.Size3 = refrigerantSizeItem.RefrigerantSizeInfo.LiquidSize;
                                notEventSizeTextChanged = false;
                                this.Size1Text = refrigerantSizeItem.RefrigerantSizeInfo.InGasSize.ToString();
                            }

                            // Switches the parts subset only when the current selection is not
                            // already triple, which keeps the user's chosen triple subset.
                            if (GetSelectPartsSubSetSizeCategory() != "冷媒トリプル管系")
                            {
                                SetPartsSubSetPath(path);
                            }
                        }
                        else
                        {
                            //トリプル管配管設定がない場合はペア管に切り替え．
                            sizeType = "冷媒ペア管系";
                            // With sizeType flipped to pair, SetRefrigerantPipSize(false) rebuilds
                            // for that family.
                            SetRefrigerantPipSize(false);
                            result = false;
                        }
                    }
                    //冷媒管ペア管の場合
                    else
                    {
                        //対応する呼び径を持った資材サブセットを一つ見つける．
                        var path = GetPartsSubSetPathbySizeCategory("冷媒ペア管系");
                        // A pair subset exists: the plan size parameters are updated with gas and
                        // liquid sizes, and the third size is 0.
                        if (!string.IsNullOrEmpty(path))
                        {
                            UpdateSizeParametersByPlanSize("冷媒ペア管系"
                                , refrigerantSizeItem.RefrigerantSizeInfo.GasSize
                                , refrigerantSizeItem.RefrigerantSizeInfo.LiquidSize
                                , 0
                            );

                            // Same pattern as the triple case with two sizes. The box that does
                            // not match SameAsMainControl is written silently first, then the
                            // other one with events enabled.
                            if (SameAsMainControl == 2)
                            {
                                notEventSizeTextChanged = true;
                                this.Size1 = refrigerantSizeItem.RefrigerantSizeInfo.GasSize;
                                notEventSizeTextChanged = false;
                                this.Size2Text = refrigerantSizeItem.RefrigerantSizeInfo.LiquidSize.ToString();
                            }
                            else
                            {
                                notEventSizeTextChanged = true;
                                this.Size2 = refrigerantSizeItem.RefrigerantSizeInfo.LiquidSize;
                                notEventSizeTextChanged = false;
                                this.Size1Text = refrigerantSizeItem.RefrigerantSizeInfo.GasSize.ToString();
                            }

                            // As in the triple case, the parts selection changes only when it is
                            // not already pair.
                            if (GetSelectPartsSubSetSizeCategory() != "冷媒ペア管系")
                            {
                                SetPartsSubSetPath(path);
                            }
                        }
                        else
                        {
                            //ペア配管項目がない場合は，トリプルに切り替え．
                            sizeType = "冷媒トリプル管系";
                            // With sizeType flipped to triple, SetRefrigerantPipSize(false)
                            // rebuilds for that family.
                            SetRefrigerantPipSize(false);
                            result = false;
                        }
                    }
                }
                else
                {
                    // 対応する配管項目がない場合，「メイン管と同じ」を設定する．
                    if (this.SameAsMainControl == 1)
                    {
                        // With no size info, the box numbered by SameAsMainControl (1 to 3) shows
                        // "メイン管と同じ". Any other value leaves all three boxes untouched.
                        size1ComboBox.Text = "メイン管と同じ";
                    }
                    if (this.SameAsMainControl == 2)
                    {
                        size2ComboBox.Text = "メイン管と同じ";
                    }
                    if (this.SameAsMainControl == 3)
                    {
                        size3ComboBox.Text = "メイン管と同じ";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 下側の「指定」コンボボックスに表示するべき配管サブセット名のリストビルダーを作成する．
        /// </summary>
        private void SetPlanSubset()
        {
            // Rebuilds the plan list only while it is visible and the parts combo has items.
            if (!this.comboBoxWithHeadlinePlanSubset.Visible)
            {
                return;
            }
            if (this.partsSubSetComboBox.Items == null)
            {
                return;
            }

            var paths = this.partsSubSetComboBox.GetSortPaths();
            // When no sorted paths exist, the first rect-duct subset in Items.Keys order is
            // selected and the paths are read again after that selection. If paths are still
            // empty, the old plan items are kept, because the Clear below is skipped.
            if (paths == null || paths.Count == 0)
            {
                foreach (var key in this.partsSubSetComboBox.Items.Keys)
                {
                    var subSet = this.partsSubSetComboBox.Items[key] as PartsSubSet;
                    if (subSet != null)
                    {
                        if (subSet.Pipes != null && subSet.Pipes.Count > 0 && (subSet.Pipes[0].IsRectDuct()))
                        {
                            partsSubSetComboBox.SelectedPath = key;

                            paths = this.partsSubSetComboBox.GetSortPaths();
                            break;
                        }
                    }
                }
            }

            //パスが空なら管理区分に適合する項目なし．
            if (paths != null && paths.Count != 0)
            {
                //既存の値をリセットする．
                this.comboBoxWithHeadlinePlanSubset.Items.Clear();

                // パスリストから矩形ダクトの項目を一つ拾ってくる．
                var rectItem = GetRectDuctPartsSubSet(paths);
                // The order of the list is fixed: rect metal, spiral, flexible, circle, then pipe.
                // Each kind adds at most one item, the first match in sort order, and kinds with
                // no match are left out.
                if (rectItem != null)
                {
                    //リストに追加する．
                    comboBoxWithHeadlinePlanSubset.Items.Add(rectItem);
                }

                // パスリストからスパイラルダクトの項目を一つ拾ってくる．
                var spItem = GetSpDuctPartsSubSet(paths);
                if (spItem != null)
                {
                    //リストに追加する．
                    comboBoxWithHeadlinePlanSubset.Items.Add(spItem);
                }

                // パスリストからフレキシブルダクトの項目を一つ拾ってくる．
                var flxItem = GetFlxDuctPartsSubSet(paths);
                if (flxItem != null)
                {
                    //リストに追加する．
                    comboBoxWithHeadlinePlanSubset.Items.Add(flxItem);
                }

                // パスリストから丸ダクトの項目を一つ拾ってくる．
                var cirItem = GetCircleDuctPartsSubSet(paths);
                if (cirItem != null)
                {
                    //リストに追加する．
                    comboBoxWithHeadlinePlanSubset.Items.Add(cirItem);
                }

                // パスリストから配管ダクトの項目を一つ拾ってくる．
                var pipeItem = GetPipeDuctPartsSubSet(paths);
                if (pipeItem != null)
                {
                    //リストに追加する．
                    comboBoxWithHeadlinePlanSubset.Items.Add(pipeItem);
                }
            }
        }

        /// <summary>
        /// パスリストから矩形ダクトの項目を一つ拾ってくる．
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        private SubsetItem GetRectDuctPartsSubSet(List<string> paths)
        {
            // The item name is the second backslash segment of the path. For example, "A\B\C"
            // gives "B", which is what SetPlanSubsetByPartsSubSet writes into the plan combo's
            // Text. Paths with one segment are skipped, and the search continues.
            foreach (var key in paths)
            {
                var subSet = this.partsSubSetComboBox.Items[key] as PartsSubSet;
                if (subSet != null)
                {
                    if (subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsRectMetalDuct())
                    {
                        string[] parts = key.Split('\\');
                        if (parts != null && parts.Length > 1)
                        {
                            return new SubsetItem(parts[1], key, subSet);
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// パスリストからスパイラルダクトの項目を一つ拾ってくる．
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        private SubsetItem GetSpDuctPartsSubSet(List<string> paths)
        {
            // Same as the rect search, tested by whether the first pipe is a spiral duct.
            foreach (var key in paths)
            {
                var subSet = this.partsSubSetComboBox.Items[key] as PartsSubSet;
                if (subSet != null)
                {
                    if (subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsSpiraDuct())
                    {
                        string[] parts = key.Split('\\');
                        if (parts != null && parts.Length > 1)
                        {
                            return new SubsetItem(parts[1], key, subSet);
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// パスリストからフレキシブルダクトの項目を一つ拾ってくる．
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        private SubsetItem GetFlxDuctPartsSubSet(List<string> paths)
        {
            // Same as the rect search, tested by whether the first pipe has a flexible shape.
            foreach (var key in paths)
            {
                var subSet = this.partsSubSetComboBox.Items[key] as PartsSubSet;
                if (subSet != null)
                {
                    if (subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsShapeFlexible())
                    {
                        string[] parts = key.Split('\\');
                        if (parts != null && parts.Length > 1)
                        {
                            return new SubsetItem(parts[1], key, subSet);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// パスリストから配管ダクトの項目を一つ拾ってくる．
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        private SubsetItem GetPipeDuctPartsSubSet(List<string> paths)
        {
            // Same as the rect search, tested by whether the first pipe is a pipe duct.
            foreach (var key in paths)
            {
                var subSet = this.partsSubSetComboBox.Items[key] as PartsSubSet;
                if (subSet != null)
                {
                    if (subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsPipeDuct())
                    {
                        string[] parts = key.Split('\\');
                        if (parts != null && parts.Length > 1)
                        {
                            return new SubsetItem(parts[1], key, subSet);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// パスリストから丸ダクトの項目を一つ拾ってくる．
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        private SubsetItem GetCircleDuctPartsSubSet(List<string> paths)
        {
            // Same as the rect search, tested by whether the first pipe is a circle duct.
            foreach (var key in paths)
            {
                var subSet = this.partsSubSetComboBox.Items[key] as PartsSubSet;
                if (subSet != null)
                {
                    if (subSet.Pipes != null && subSet.Pipes.Count > 0 && subSet.Pipes[0].IsCircleDuct())
                    {
                        string[] parts = key.Split('\\');
                        if (parts != null && parts.Length > 1)
                        {
                            return new SubsetItem(parts[1], key, subSet);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// ケーブル本数の表示とケーブル敷設ボタンの有効状態を更新する．
        /// </summary>
        private void UpdateCables()
        {
            var list = cables;
            // With no list the label is not updated and keeps its previous count; only the button
            // is disabled.
            if (list == null)
            {
                this.flatButtonCableCalc.Enabled = false;
                return;
            }

            var format = "ケーブル(敷設)  {0}本";
            // Example: three cables give "ケーブル(敷設)  3本".
            this.labelCable.Text = string.Format(format, list.Count);

            if (cables.Count == 0)
            {
                this.flatButtonCableCalc.Enabled = false;
                return;
            }

            // The button stays disabled when no subset is selected or the subset has no pipes;
            // only the first pipe decides the flexible-conduit case below.
            var subSet = PartsSubSet;
            if (subSet == null || subSet.Pipes.Count == 0)
            {
                this.flatButtonCableCalc.Enabled = false;
                return;
            }

            var frPipe = subSet.Pipes[0];
            if (!frPipe.IsElFlexibleFreeSizePipe()) //可とう管ではケーブル敷設ボタンを有効にしない．
            {
                this.flatButtonCableCalc.Enabled = true;
            }
            else
            {
                this.flatButtonCableCalc.Enabled = false;
            }
        }

        #endregion

        #region Eventフック

        /// <summary>
        /// 接続部サイズ設定実行後のイベントフック
        /// </summary>
        private void OnConnectSizeSelected()
        {
            // Raises ConnectSizeSelected with this panel as the sender; it is called directly or
            // through BeginInvoke from Size1ComboBox_TextChanged.
            raise_ConnectSizeSelected(this, EventArgs.Empty);
        }

        private void Size1ComboBox_TextChanged(object sender, EventArgs e)
        {
            // The whole handler is skipped while notEventSizeTextChanged is set, which is how
            // grouped size writes avoid reacting to each intermediate value.
            if (!this.notEventSizeTextChanged)
            {
                // Before raising the event, connect-size mode is turned off whenever box 1 is the
                // same-as-main box and mode changes are allowed. It is set again below from the
                // box's actual state.
                if (!this.notChangeConnectSizeMode && this.SameAsMainControl == 1)
                {
                    this.ConnectSizeMode = false;
                }

                this.raise_SizeTextChanged(this, e);

                // notChangeConnectSizeMode is saved and restored around SetRefrigerantPipSize, so
                // any change the call makes to it is discarded. notChangeRefrigerantPipeCategory
                // is held true for the call's duration.
                bool changeConnectSizeMode = this.notChangeConnectSizeMode;
                this.notChangeRefrigerantPipeCategory = true;
                SetRefrigerantPipSize();
                this.notChangeRefrigerantPipeCategory = false;
                this.notChangeConnectSizeMode = changeConnectSizeMode;

                //呼び径モードである場合，つまりサイズ１変更されても，サイズ２とかは設定変更なし．
                if (IsSelectedConnectSize())
                {
                    // In connect-size mode only the box numbered by SameAsMainControl and its
                    // label stay enabled, and the width/height swap button is disabled.
                    size1ComboBox.Enabled = SameAsMainControl == 1;
                    this.size1Label.Enabled = SameAsMainControl == 1;

                    size2ComboBox.Enabled = SameAsMainControl == 2;
                    this.size2Label.Enabled = SameAsMainControl == 2;

                    size3ComboBox.Enabled = SameAsMainControl == 3;
                    this.size3Label.Enabled = SameAsMainControl == 3;

                    this.whChangeButton.Enabled = false;
                }
                else
                {
                    // Outside connect-size mode, all three boxes, their labels and the swap button
                    // are enabled unless a purpose size is selected.
                    size1ComboBox.Enabled = !IsSelectedPurposeSize();
                    this.size1Label.Enabled = !IsSelectedPurposeSize();

                    size2ComboBox.Enabled = !IsSelectedPurposeSize();
                    this.size2Label.Enabled = !IsSelectedPurposeSize();

                    size3ComboBox.Enabled = !IsSelectedPurposeSize();
                    this.size3Label.Enabled = !IsSelectedPurposeSize();

                    this.whChangeButton.Enabled = !IsSelectedPurposeSize();
                }

                if (!this.notChangeConnectSizeMode && this.SameAsMainControl == 1)
                {
                    // Re-syncs ConnectSizeMode with whether a connect size is selected now, after
                    // the reset above.
                    if (ConnectSizeMode != IsSelectedConnectSize())
                    {
                        ConnectSizeMode = IsSelectedConnectSize();
                    }

                    //サイズ指定モードに切り替える
                    if (IsSelectedConnectSize())
                    {
                        //サイズ設定後に，イベントを呼ぶ．
                        //このイベントは，表示指定サイズ変更後に行なわなければならないため，ビルド処理終了後に処理を実行する。
                        if (this.size1ComboBox.ContainsFocus)
                        {
                            // While the box has focus, BeginInvoke posts the call to the message
                            // queue, so it runs after this handler returns; without focus it runs
                            // at once.
                            this.BeginInvoke(new InvokeDelegate(this.OnConnectSizeSelected));
                        }
                        else
                        {
                            OnConnectSizeSelected();
                        }
                    }
                }
            }
        }
        #endregion
    }
}
