/*
 * Computes the checkbox values of the layer settings dialog for print, paint, per-floor display
 * and inspection, for single layers and for whole folders. For layers, each value is read from
 * mask flag arrays indexed by the item's ID, encoded as 2 (flag set), 0 (flag clear), 1 (masks
 * below disagree) or 3 (the all mask, or a view mask's parent, has the flag cleared). Folder
 * values are built by recursing into the counted child layers and subfolders, returning the mixed
 * value as soon as two children differ. The single-argument overloads repeat this for every
 * selected mask or floor mask and merge the answers the same way. All of it reads the dialog's
 * shared fields allMask, layoutTabGroupMasks, layoutMasks, viewMasks, selectedMasks,
 * selectedFloorMasks and CurrentTabSetting, so these must be set up before any call.
 */
using System.Xml.Serialization;

using System.Windows.Forms;
using ValleLia.Forms.Controls;

using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// レイヤ設定ダイアログ
    /// </summary>
    public partial class LayersSettingDialog : Form, IMoveFocusByEnterKey
    {
        #region メソッド
        #region マスク演算
        /// <summary>
        /// 印刷可不可の演算
        /// </summary>
        /// <param name="item">判定を行うアイテム</param>
        /// <param name="currentMask">現在のマスク</param>
        /// <returns>印刷可不可の演算</returns>
        public int Print(LayersSettingDialog.Item item, LayersSettingDialog.MaskItem currentMask)
        {
            // Layers are decided from the Print flag at index item.ID in the mask returned for
            // item.ExternalID; everything else goes to the else branch, which merges the
            // children's results.
            if (item.IsLayer)
            {
                // With no mask, a layer counts as printable (2), the same default that a folder
                // with no counted children gets at the end.
                if (currentMask ==null)
                    return 2;

                // When the all mask clears the flag, every lower mask is overridden and the result
                // is 3, whatever the current mask's own flag is.
                if (!IsAllMask(currentMask)
                    && !allMask.GetMask(item.ExternalID).Print[item.ID])
                    return 3;

                // Encodes the flag as 2 for set and 0 for clear, so the results of different masks
                // can be compared as plain integers.
                int id = currentMask.GetMask(item.ExternalID).Print[item.ID] ? 2 : 0;
                int result = id;

                // For masks where IsViewMask is false, a clear flag returns 0 at once, without
                // comparing the masks below. Only view masks with a clear flag go on to the parent
                // check further down.
                if (!IsViewMask(currentMask) && id == 0)
                    return 0;

                // For the all mask, every layout mask and every view mask must agree with it. For
                // example, all mask set (2) and one layout mask clear (0) gives 1.
                if (IsAllMask(currentMask))
                {
                    foreach (MaskItem mask in layoutMasks)
                    {
                        int i =  mask.GetMask(item.ExternalID).Print[item.ID] ? 2 : 0;
                        if (id != i)
                            return 1;
                    }
                    foreach (MaskItem mask in viewMasks)
                    {
                        int i = mask.GetMask(item.ExternalID).Print[item.ID] ? 2 : 0;
                        if (id != i)
                            return 1;
                    }
                    return result;
                }

                // For a layout tab group, the comparison covers its layout masks and the view
                // masks under each of those, all matched by Parent reference.
                if (IsLayoutTabGroupMask(currentMask))
                {
                    MaskItem layoutTabGroupMask = null;
                    // The current mask is looked up by reference in layoutTabGroupMasks. If it is
                    // not listed, its own flag is returned and no children are checked.
                    foreach (MaskItem mask in layoutTabGroupMasks)
                    {
                        if (currentMask == mask)
                        {
                            layoutTabGroupMask = mask;
                            break;
                        }
                    }
                    if (layoutTabGroupMask == null)
                        return result;

                    //レイアウトタブグループの下位のマスクが見る
                    foreach (MaskItem mask in layoutMasks)
                    {
                        // Each layout mask belonging to the group is compared, then its own view
                        // masks, so one differing view mask anywhere under the group gives 1.
                        if (mask.Parent == layoutTabGroupMask)
                        {
                            int i = mask.GetMask(item.ExternalID).Print[item.ID] ? 2 : 0;
                            if (id != i)
                                return 1;
                        
                            //レイアウトの下位の（モデルビューレイアウトタブビューグループ）が見る
                            foreach (MaskItem mask2 in viewMasks)
                            {
                                if (mask2.Parent == mask)
                                {
                                    int j = mask2.GetMask(item.ExternalID).Print[item.ID] ? 2 : 0;
                                    if (id != j)
                                        return 1;
                                }
                            }
                        }
                    }
                    return result;
                }

                // A layout mask is compared only with the view masks whose Parent is that same
                // layout mask. If it is missing from layoutMasks, its own flag is returned.
                if (IsLayoutMask(currentMask))
                {
                    MaskItem layoutMask = null;
                    foreach (MaskItem mask in layoutMasks)
                    {
                        if (currentMask == mask)
                        {
                            layoutMask = mask;
                            break;
                        }
                    }
                    if (layoutMask == null)
                        return result;
               
                    //レイアウトの下位の（モデルビューレイアウトタブビューグループ）が見る
                    foreach (MaskItem mask2 in viewMasks)
                    {
                        if (mask2.Parent == layoutMask)
                        {
                            int i = mask2.GetMask(item.ExternalID).Print[item.ID] ? 2 : 0;
                            if (id != i)
                                return 1;
                        }
                    }
                    return result;
                }

                // Reached only by masks that are none of the all, tab group or layout kinds. Their
                // Parent must be non-null, and a cleared flag on the Parent gives 3 even when the
                // mask's own flag is set.
                if (!currentMask.Parent.GetMask(item.ExternalID).Print[item.ID])
                    return 3;

                return result;
            }
			else
			{
				// Items that are neither layers nor FolderItem instances yield 0.
				FolderItem folderItem = item as FolderItem;
                if (folderItem == null)
                    return 0;

                //同じ要素自動でかり外部の子供の部品がなにも表示されていないか

                bool allExternal = (this.CurrentTabSetting.AllExternal && folderItem.ExternalID == 0);
                // A folder with ExternalID 0 and no direct layers, under a tab setting with
                // AllExternal, may be judged as one external group instead of through its
                // children.
                bool isExternal = (folderItem.Layers.Count == 0);

                if (allExternal && isExternal)
                {
                    bool haveChild = false;

                    // The group shortcut applies only when HaveFolderChild is false for every
                    // subfolder. One subfolder with children sends the folder to the normal merge
                    // below.
                    foreach (FolderItem childFolder in folderItem.Folders)
                    {
                        if (HaveFolderChild(childFolder))
                        {
                            haveChild = true;
                            break;
                        }
                    }

                    //同じ要素自動でかり外部の子供の部品がなにも表示されていない
                    if (!haveChild)
                    {
                        // As for layers, no mask means 2.
                        if (currentMask == null)
                            return 2;

                        // Unlike the layer case, a view mask here also needs its Parent's external
                        // group flag set. A clear flag on either the all mask or that parent gives
                        // 3.
                        if (!IsAllMask(currentMask))
                        {
                            if (!allMask.ExternalGroupMask.Print[folderItem.ID])
                                return 3;
                            if (IsViewMask(currentMask))
                            {
                                if (!currentMask.Parent.ExternalGroupMask.Print[folderItem.ID])
                                    return 3;
                            }
                        }

                        // The flag is read from ExternalGroupMask at the folder's own ID. There is
                        // no early 0 for a clear flag, so non-view masks still compare a clear
                        // flag against the masks below them.
                        int id = currentMask.ExternalGroupMask.Print[folderItem.ID] ? 2 : 0;

                        int result = id;

                        if (IsAllMask(currentMask))
                        {
                            foreach (MaskItem mask in layoutMasks)
                            {
                                int i = mask.ExternalGroupMask.Print[folderItem.ID] ? 2 : 0;
                                if (id != i)
                                    return 1;
                            }
                            foreach (MaskItem mask in viewMasks)
                            {
                                int i = mask.ExternalGroupMask.Print[folderItem.ID] ? 2 : 0;
                                if (id != i)
                                    return 1;
                            }
                            return result;
                        }

                        // Here the tab group mask is not looked up in layoutTabGroupMasks. Layout
                        // masks are matched directly against currentMask as their Parent.
                        if (IsLayoutTabGroupMask(currentMask))
                        {
                            //レイアウトタブグループの下位のマスクが見る
                            foreach (MaskItem mask in layoutMasks)
                            {
                                if (mask.Parent == currentMask)
                                {
                                    int i = mask.ExternalGroupMask.Print[folderItem.ID] ? 2 : 0;
                                    if (id != i)
                                        return 1;
                                    //レイアウトの下位の（モデルビューレイアウトタブビューグループ）が見る
                                    foreach (MaskItem mask2 in viewMasks)
                                    {
                                        if (mask2.Parent == mask)
                                        {
                                            int j = mask2.ExternalGroupMask.Print[folderItem.ID] ? 2 : 0;
                                            if (id != j)
                                                return 1;
                                        }
                                    }
                                }
                            }
                        }
                        else if (IsLayoutMask(currentMask))
                        {
                            //レイアウトの下位の（モデルビューレイアウトタブビューグループ）が見る
                            foreach (MaskItem mask2 in viewMasks)
                            {
                                if (mask2.Parent == currentMask)
                                {
                                    int i = mask2.ExternalGroupMask.Print[folderItem.ID] ? 2 : 0;
                                    if (id != i)
                                        return 1;
                                }
                            }
                        }
                        return result;
                    }
                }

                // -1 means no child has been counted yet. The first counted child sets the value,
                // and any later child that differs returns 1. For example, children returning 2, 2
                // and 0 give 1.
                int ret = -1;
				for (int i = 0; i < folderItem.Layers.Count; i++)
				{
					// Only layers for which CanOutputExcel(true) is true take part. The others
					// have no effect on the folder's value.
					if (folderItem.Layers[i].CanOutputExcel(true))
					{
						int rrr = Print(folderItem.Layers[i], currentMask);
						if (ret == -1)
							ret = rrr;
						else if (rrr != ret)
							return 1;
					}
				}

                for (int i = 0; i < folderItem.Folders.Count; i++)
                {
                    // With AllExternal set, subfolders for which HaveFolderChild is false are
                    // skipped and do not count toward the value.
                    if (CurrentTabSetting.AllExternal && !HaveFolderChild(folderItem.Folders[i]))
                        continue;

                    int rrr = Print(folderItem.Folders[i], currentMask);

                    if (ret == -1)
                        ret = rrr;
                    else if (rrr != ret)
                        return 1;
                }

                // A folder with no counted layers or subfolders reports 2.
                return ret != -1 ? ret : 2;
			}
		}

        /// <summary>
        /// 印刷可不可の演算
        /// </summary>
        /// <param name="item">判定を行うアイテム</param>
        /// <returns>印刷可不可の演算</returns>
        public int Print(LayersSettingDialog.Item item)
        {
            // Merges the two-argument Print over selectedMasks. The first result is kept as is,
            // and any later mismatch turns it into 1. An empty selection leaves 0.
            int result = 0;
            bool isFirst = true;
            
            //複数デバイスの場合
            foreach (MaskItem currentMask in selectedMasks)
            {
                // Once the merged value is 1 no further mask can change it, so the remaining masks
                // are skipped.
                if (result == 1)
                    break;
                int rrr = Print(item, currentMask);
                if (isFirst)
                {
                    result = rrr;
                    isFirst = false;
                }
                else
                    result = (result == rrr ? result : 1);
            }

            return result;
        }

        /// <summary>
        /// 再生可不可の演算
        /// </summary>
        /// <param name="item">判定を行うアイテム</param>
        /// <param name="currentMask">現在のマスク</param>
        /// <returns>再生可不可の演算</returns>
        public int Paint(LayersSettingDialog.Item item, LayersSettingDialog.MaskItem currentMask)
        {
            // Same decision as the two-argument Print step by step, but it reads the Paint flag
            // arrays in place of Print.
            if (item.IsLayer)
            {
                if (currentMask == null)
                    return 2;

                // A cleared Paint flag on the all mask overrides the lower masks and gives 3.
                if (!IsAllMask(currentMask)
                    && !allMask.GetMask(item.ExternalID).Paint[item.ID])
                    return 3;

                int id = currentMask.GetMask(item.ExternalID).Paint[item.ID] ? 2 : 0;
                int result = id;

                // As in Print, a clear flag on any mask for which IsViewMask is false gives 0
                // without comparing the masks below.
                if (!IsViewMask(currentMask) && id == 0)
                    return 0;

                // The all mask must match every layout and view mask, or the result is 1.
                if (IsAllMask(currentMask))
                {
                    foreach (MaskItem mask in layoutMasks)
                    {
                        int i = mask.GetMask(item.ExternalID).Paint[item.ID] ? 2 : 0;
                        if (id != i)
                            return 1;
                    }
                    foreach (MaskItem mask in viewMasks)
                    {
                        int i = mask.GetMask(item.ExternalID).Paint[item.ID] ? 2 : 0;
                        if (id != i)
                            return 1;
                    }
                    return result;
                }

                if (IsLayoutTabGroupMask(currentMask))
                {
                    MaskItem layoutTabGroupMask = null;
                    // A tab group mask that is not found by reference in layoutTabGroupMasks
                    // returns its own flag unchecked.
                    foreach (MaskItem mask in layoutTabGroupMasks)
                    {
                        if (currentMask == mask)
                        {
                            layoutTabGroupMask = mask;
                            break;
                        }
                    }
                    if (layoutTabGroupMask == null)
                        return result;

                    //レイアウトタブグループの下位のマスクが見る
                    foreach (MaskItem mask in layoutMasks)
                    {
                        if (mask.Parent == layoutTabGroupMask)
                        {
                            int i = mask.GetMask(item.ExternalID).Paint[item.ID] ? 2 : 0;
                            if (id != i)
                                return 1;

                            //レイアウトの下位の（モデルビューレイアウトタブビューグループ）が見る
                            foreach (MaskItem mask2 in viewMasks)
                            {
                                if (mask2.Parent == mask)
                                {
                                    int j = mask2.GetMask(item.ExternalID).Paint[item.ID] ? 2 : 0;
                                    if (id != j)
                                        return 1;
                                }
                            }
                        }
                    }
                    return result;
                }

                if (IsLayoutMask(currentMask))
                {
                    //レイアウトの下位の（モデルビューレイアウトタブビューグループ）が見る
                    MaskItem layoutMask = null;
                    // A layout mask is checked against its own view masks only after it is found
                    // by reference in layoutMasks.
                    foreach (MaskItem mask in layoutMasks)
                    {
                        if (currentMask == mask)
                        {
                            layoutMask = mask;
                            break;
                        }
                    }
                    if (layoutMask == null)
                        return result;
                   
                    foreach (MaskItem mask2 in viewMasks)
                    {
                        if (mask2.Parent == layoutMask)
                        {
                            int i = mask2.GetMask(item.ExternalID).Paint[item.ID] ? 2 : 0;
                            if (id != i)
                                return 1;
                        }
                    }
                    return result;
                }

                // The remaining masks need the Paint flag set on their Parent; a null Parent would
                // throw here.
                if (!currentMask.Parent.GetMask(item.ExternalID).Paint[item.ID])
                    return 3;

                return result;
            }
            else
            {
                // Folder handling matches Print: non-folder items give 0, and folders either use
                // the external group shortcut or merge their children.
                FolderItem folderItem = item as FolderItem;
                if (folderItem == null)
                    return 0;

                //同じ要素自動でかり外部の子供の部品がなにも表示されていないか

                bool allExternal = (this.CurrentTabSetting.AllExternal && folderItem.ExternalID == 0);
                bool isExternal = (folderItem.Layers.Count == 0);

                if (allExternal && isExternal)
                {
                    bool haveChild = false;

                    foreach (FolderItem childFolder in folderItem.Folders)
                    {
                        if (HaveFolderChild(childFolder))
                        {
                            haveChild = true;
                            break;
                        }
                    }

                    //同じ要素自動でかり外部の子供の部品がなにも表示されていない
                    if (!haveChild)
                    {
                        if (currentMask == null)
                            return 2;

                        // Both the all mask and, for view masks, the parent's ExternalGroupMask
                        // must have Paint set for the folder's ID, or the result is 3.
                        if (!IsAllMask(currentMask))
                        {
                            if (!allMask.ExternalGroupMask.Paint[folderItem.ID])
                                return 3;
                            if (IsViewMask(currentMask))
                            {
                                if (!currentMask.Parent.ExternalGroupMask.Paint[folderItem.ID])
                                    return 3;
                            }
                        }

                        // No early 0 here, so a clear flag is still compared against the masks
                        // below.
                        int id = currentMask.ExternalGroupMask.Paint[folderItem.ID] ? 2 : 0;

                        int result = id;

                        if (IsAllMask(currentMask))
                        {
                            foreach (MaskItem mask in layoutMasks)
                            {
                                int i = mask.ExternalGroupMask.Paint[folderItem.ID] ? 2 : 0;
                                if (id != i)
                                    return 1;
                            }
                            foreach (MaskItem mask in viewMasks)
                            {
                                int i = mask.ExternalGroupMask.Paint[folderItem.ID] ? 2 : 0;
                                if (id != i)
                                    return 1;
                            }
                            return result;
                        }

                        // As in Print, layout masks are matched to currentMask directly as their
                        // Parent, without a lookup in layoutTabGroupMasks.
                        if (IsLayoutTabGroupMask(currentMask))
                        {
                            //レイアウトタブグループの下位のマスクが見る
                            foreach (MaskItem mask in layoutMasks)
                            {
                                if (mask.Parent == currentMask)
                                {
                                    int i = mask.ExternalGroupMask.Paint[folderItem.ID] ? 2 : 0;
                                    if (id != i)
                                        return 1;
                                    //レイアウトの下位の（モデルビューレイアウトタブビューグループ）が見る
                                    foreach (MaskItem mask2 in viewMasks)
                                    {
                                        if (mask2.Parent == mask)
                                        {
                                            int j = mask2.ExternalGroupMask.Paint[folderItem.ID] ? 2 : 0;
                                            if (id != j)
                                                return 1;
                                        }
                                    }
                                }
                            }
                        }
                        else if (IsLayoutMask(currentMask))
                        {
                            //レイアウトの下位の（モデルビューレイアウトタブビューグループ）が見る
                            foreach (MaskItem mask2 in viewMasks)
                            {
                                if (mask2.Parent == currentMask)
                                {
                                    int i = mask2.ExternalGroupMask.Paint[folderItem.ID] ? 2 : 0;
                                    if (id != i)
                                        return 1;
                                }
                            }
                        }
                        return result;
                    }
                }

                // Same merge as in Print: -1 until the first counted child, then 1 on the first
                // mismatch.
                int ret = -1;
                for(int i=0; i< folderItem.Layers.Count; ++i)
                {
					if (folderItem.Layers[i].CanOutputExcel(true))
					{
						int rrr = Paint(folderItem.Layers[i], currentMask);
						if (ret == -1)
							ret = rrr;
						else if (rrr != ret)
							return 1;
					}
                }

                for (int i = 0; i < folderItem.Folders.Count; ++i)
                {
                    // Subfolders that HaveFolderChild rejects under AllExternal are left out of
                    // the merge.
                    if (CurrentTabSetting.AllExternal && !HaveFolderChild(folderItem.Folders[i]))
                        continue;
                    int rrr = Paint(folderItem.Folders[i], currentMask);

                    if (ret == -1)
                        ret = rrr;
                    else if (rrr != ret)
                        return 1;
                }

                // A folder with no counted children reports 2.
                return ret != -1 ? ret : 2;
			}
		}
        
        /// <summary>
        /// 再生可不可の演算
        /// </summary>
        /// <param name="item">判定を行うアイテム</param>
        /// <returns>再生可不可の演算</returns>
        public int Paint(LayersSettingDialog.Item item)
        {
            // Merges Paint over selectedMasks the same way Print(item) does. An empty selection
            // gives 0, and the loop stops once the value is 1.
            int result = 0;
            bool isFirst = true;
            
            //複数デバイスの場合
            foreach (MaskItem currentMask in selectedMasks)
            {
                if (result == 1)
                    break;
                int rrr = Paint(item, currentMask);
                if (isFirst)
                {
                    result = rrr;
                    isFirst = false;
                }
                else
                    result = (result == rrr ? result : 1);
            }
            

            return result;
        }

        /// <summary>
        /// 与えられたLayerItem,FolderItemのチェックボックス状態を演出
        /// </summary>
        /// <param name="item">判定を行うアイテム</param>
        /// <param name="floorMask">フロアのマスク</param>
        /// <param name="floor">フロア</param>
        /// <returns>チェックボックス状態</returns>
        public CheckState FloorCheckState(LayersSettingDialog.Item item, FloorMaskItem floorMask, string floor)
        {
            //現在のマスクがnullのときは全表示
            if (floorMask == null)
                return CheckState.Checked;

            if (item.IsLayer)
            {
                // Layers with a nonzero ExternalID are read through GetExternalDisplayState, and
                // layers with ExternalID 0 through GetDisplayState, both keyed by item.ID and
                // floor.
                uint eid = item.ExternalID;
                if (eid != 0)
                {
                    return floorMask.GetExternalDisplayState(eid, item.ID, floor);
                }
                else
                {
                    return floorMask.GetDisplayState(item.ID, floor);
                }
            }
            else	//itemがFolderItemの場合
            {
                // The direct cast throws InvalidCastException if a non-layer item is not a
                // FolderItem.
                FolderItem folderItem = (FolderItem)item;

                // 同じ要素で参照部品が直下にあったとき本モデル外部を全展開する場合、
                // 同レベルにファミリーがないケースを除外して、参照部品を見る。
                bool allExternal = this.CurrentTabSetting.AllExternal && folderItem.ExternalID == 0;
                bool isExternal = folderItem.Layers.Count == 0;

                if (allExternal && isExternal)
                {
                    bool haveChild = false;

                    foreach (var childFolder in folderItem.Folders)
                    {
                        if (HaveFolderChild(childFolder))
                        {
                            haveChild = true;
                            break;
                        }
                    }

                    if (!haveChild)
                    {
                        // Such a folder takes its state from the external group entry for its own
                        // ID on this floor.
                        return floorMask.GetExternalGroupDisplayState(folderItem.ID, floor);
                    }
                }

                // Children merge as in Print, using CheckState: Indeterminate from any child, or
                // two children that disagree, returns Indeterminate at once. A folder with no
                // counted children stays Checked.
                CheckState checkState = CheckState.Checked;
                bool firstFlag = true;
                for(int i=0; i<folderItem.Layers.Count; i++)
                {
					// Here layers are filtered with CanOutputExcel() without the true argument
					// that Print and Paint pass.
					if (folderItem.Layers[i].CanOutputExcel())
					{
						CheckState cs = FloorCheckState(folderItem.Layers[i], floorMask, floor);
						if (cs == CheckState.Indeterminate)
							return CheckState.Indeterminate;
						if (firstFlag)
						{
							firstFlag = false;
							checkState = cs;
						}
						else if (cs != checkState)
							return CheckState.Indeterminate;
					}
                }

                for (int i = 0; i < folderItem.Folders.Count; i++)
                {
                    // Under AllExternal, subfolders that HaveFolderChild rejects are skipped, as
                    // in Print.
                    if (CurrentTabSetting.AllExternal && !HaveFolderChild(folderItem.Folders[i]))
                        continue;
                    CheckState cs = FloorCheckState(folderItem.Folders[i], floorMask, floor);
                    if (cs == CheckState.Indeterminate)
                        return CheckState.Indeterminate;
                    else if(firstFlag)
                    {
                        firstFlag = false;
                        checkState = cs;
                    }
					else if (cs != checkState)
						return CheckState.Indeterminate;
				}
                return checkState;
            }
        }

        /// <summary>
        /// フロアにおける与えられたLayerItem,FolderItemのチェックボックス状態を演出
        /// </summary>
        /// <param name="item">判定を行うアイテム</param>
        /// <param name="floor">フロア</param>
        /// <returns>チェックボックス状態</returns>
        public CheckState FloorCheckState(LayersSettingDialog.Item item, string floor)
        {
            // With no selected floor masks the result is Checked. Otherwise every floor mask must
            // give the same state as the first one, or the result is Indeterminate.
            CheckState result = CheckState.Checked;
            bool firstFlag = true;
			foreach (FloorMaskItem floorMask in selectedFloorMasks)
            {
                if (firstFlag)
                {
                    result = FloorCheckState(item, floorMask,floor);
                    firstFlag = false;
                }
                else if (FloorCheckState(item, floorMask,floor) != result)
                    return CheckState.Indeterminate;
            }
            return result;
        }

        /// <summary>
        /// 点検を行うかどうか。
        /// </summary>
        /// <param name="item">対象アイテム</param>
        /// <returns>演算結果</returns>
        public int SearchPoint(LayersSettingDialog.Item item)
        {
            // Uses the same 2/0/1 codes as Print, but reads the layers' SearchPoint property
            // instead of mask flags.
            int result;
			if (item.IsLayer)
			{
				// A layer item that is not a LayerItem yields 0.
				LayerItem layerItem = item as LayerItem;

				if (layerItem == null)
					return 0;

				result = (layerItem.SearchPoint ? 2 : 0);
			}
			else
			{
				FolderItem folderItem = item as FolderItem;
				if (folderItem == null)
					return 0;
				// A folder with no direct layers reports 2. A folder whose layers all fail
				// CanOutputExcel() reaches the end with -1 and reports 0 instead.
				if (folderItem.Layers.Count == 0)
					return 2;

                result = -1;
				// Only direct layers are examined; subfolders are not visited, unlike in Print and
				// Paint.
				for (int i = 0; i < folderItem.Layers.Count; i++)
                {
					if (folderItem.Layers[i].CanOutputExcel())
					{
						int rrr = (folderItem.Layers[i].SearchPoint ? 2 : 0);
						if (result == -1)
							result = rrr;
						else if (rrr != result)
							return 1;
					}
				}
                if (result == -1)
                    result = 0;
            }

			return result;
        }

        /// <summary>
        /// 点検の可不可の設定
        /// </summary>
        /// <param name="item">対象アイテム</param>
        /// <param name="value">設定値</param>
        public void SetSearchPoint(LayersSettingDialog.Item item, int value)
        {
            // Only 0 and 2 are applied. The mixed value 1 and any other value leave every layer
            // unchanged.
            if (value != 0 && value != 2)
                return;
			if (item.IsLayer)
			{
				LayerItem layerItem = item as LayerItem;
				if (layerItem != null)
				{
					layerItem.SearchPoint = (value == 2);
				}
			}
			else
			{
				FolderItem folderItem = item as FolderItem;
				if (folderItem == null)
					return;
				// Sets each direct layer that passes CanOutputExcel(), the same set SearchPoint
				// reads. If at least one layer passes, a later SearchPoint call on this folder
				// returns value. Subfolders are left untouched.
				if (folderItem.Layers.Count == 0)
					return;
				for (int i = 0; i < folderItem.Layers.Count; i++)
				{
					if (folderItem.Layers[i].CanOutputExcel())
						folderItem.Layers[i].SearchPoint = (value == 2);
				}
			}
		}
		#endregion
		#endregion
	}
}
