/*
 * Handles the events of the design symbol control: context menu and button commands for adding,
 * copying, editing, moving, deleting and resetting symbols, and value-change handlers for the
 * detail fields. Add and edit are not carried out here; once folder custom mode is active, they
 * set a close action on the parent SpotPartsCreateDialog and close it with Abort. Copy is passed
 * on as an event, while move and delete change the parts tree directly and then rebuild or trim
 * the list view. Most value-change handlers store the new field value in Arg under a
 * previous-value key for the item ID from GetPreviousItemID, and skip that write while
 * Arg.DataChangeing is set. Drop-down editors for symbol ratio, mark and diffuser settings open
 * next to their buttons and copy their results back into the control's fields when they close.
 */
using Rectangle = System.Drawing.Rectangle;
namespace ValleLia.Commands.Parts
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using ValleLia.Databases;
    using ValleLia.Forms;
    using ValleLia.Tools;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using Application = ValleLia.Application;
    using ControlPaint = ValleLia.Forms.ControlPaint;
    using Rectangle = System.Drawing.Rectangle;

    /// <summary>
    /// 機器記号部材追加・変更のコントロールのクラスです。
    /// </summary>
    public partial class DesignSymbolCtrl : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>コンテキストメニュー「追加」のクリックイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ToolStripMenuItemAdd_Click(object sender, EventArgs e)
        {
            // Adding requires folder custom mode. If it is not already active, CustomModeStart is
            // tried, and a false result ends the handler without closing the dialog.
            if (!this.Arg.IsFolderCustomMode)
            {
                bool update = false;
                // The update flag is passed by ref. When CustomModeStart fails and sets it, the
                // shared settings have changed, so the user is told and the view is refreshed
                // instead of only stopping.
                if (!this.Arg.CustomModeStart(true, true, ref update))
                {
                    if (update)
                    {
                        Application.MessageBox.ShowInformation("共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)が変更されています。\n最新の設定に更新します。", "共有の設定");
                        // Arg is reset to its defaults, and the parent's remembered tab and list
                        // IDs are cleared before SetTabPage rebuilds the tabs.
                        // PartsEditModeChanged then brings this control's mode-dependent state in
                        // line.
                        this.SetArgDefault();
                        if (this.ParentForm is SpotPartsCreateDialog parentForm)
                        {
                            parentForm.bfSelTabID = "";
                            parentForm.bfSelListID = "";
                            parentForm.SetTabPage();
                            this.PartsEditModeChanged();
                        }
                    }

                    // This return is reached whether or not a refresh happened, so a failed
                    // CustomModeStart never reaches the close action below.
                    return;
                }
            }

            if (this.ParentForm is SpotPartsCreateDialog parent)
            {
                // The add itself runs after the dialog closes. DialogCloseAction tells the caller
                // what to do, and setting DialogResult on the modal parent closes it with Abort.
                parent.DialogCloseAction = SpotPartsCreateDialog.DialogCloseActions.DesignSymbolAddNew;
                parent.DialogResult = DialogResult.Abort;
            }
            // GC.KeepAlive(this) only keeps this control reachable up to this point. It has no
            // other effect on the flow, and the same call ends most handlers below.
            GC.KeepAlive(this);
        }

        /// <summary>コンテキストメニュー「コピーして追加」のクリックイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ToolStripMenuItemCopy_Click(object sender, EventArgs e)
        {
            // With no selected symbol, GetSelectedSymbolPartsItem gives no PartsItem and the
            // handler does nothing.
            if (this.GetSelectedSymbolPartsItem() is PartsItem item)
            {
                var curDlgFileType = this.Arg.DlgFileType;
                // Copy-and-add is not done here. It is forwarded through
                // raise_DesignSymbolCopyAddClicked with the current dialog file type and the
                // selected item's PartsID, and subscribers carry it out.
                this.raise_DesignSymbolCopyAddClicked(this, new DesignSymbolCopyEventArgs(curDlgFileType, item.PartsID));
                GC.KeepAlive(this);
            }
        }

        /// <summary>コンテキストメニュー「編集」のクリックイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ToolStripMenuItemEdit_Click(object sender, EventArgs e)
        {
            if (this.GetSelectedSymbolPartsItem() is PartsItem item)
            {
                // A user symbol that is read-only is refused with a warning that points to
                // copy-and-add. This check runs before custom mode is started, so a refused edit
                // never changes the mode.
                if (item.IsUserDesignSymbol() && item.ReadOnly)
                {
                    Application.MessageBox.ShowWarning("読み取り専用のユーザー記号のため編集できません。\n「コピーして追加」をした記号を編集してください。", "ユーザー記号の編集");
                    GC.KeepAlive(this);
                    return;
                }

                // This is the same custom mode gate as the add handler: failure returns early and,
                // if shared settings were updated, the view is refreshed first.
                if (!this.Arg.IsFolderCustomMode)
                {
                    bool update = false;
                    if (!this.Arg.CustomModeStart(true, true, ref update))
                    {
                        if (update)
                        {
                            Application.MessageBox.ShowInformation("共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)が変更されています。\n最新の設定に更新します。", "共有の設定");
                            this.SetArgDefault();
                            if (this.ParentForm is SpotPartsCreateDialog parentForm)
                            {
                                parentForm.bfSelTabID = "";
                                parentForm.bfSelListID = "";
                                parentForm.SetTabPage();
                                this.PartsEditModeChanged();
                            }
                        }

                        return;
                    }
                }

                if (this.ParentForm is SpotPartsCreateDialog parent)
                {
                    // As with add, the edit itself happens after the dialog closes, driven by the
                    // DesignSymbolEdit close action.
                    parent.DialogCloseAction = SpotPartsCreateDialog.DialogCloseActions.DesignSymbolEdit;
                    parent.DialogResult = DialogResult.Abort;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>コンテキストメニュー「移動」のクリックイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ToolStripMenuItemMove_Click(object sender, EventArgs e)
        {
            if (this.GetSelectedSymbolPartsItem() is PartsItem item)
            {
                // The tree item can be null; in that case TreeParent below is also null through
                // the null-conditional access.
                SpotPartsTreeItem treeItem = this.GetSelectedSymbolTreeItem();

                var dlg = new UserPartsCreateItemMoveDialog(false, true);
                dlg.Arg = this.Arg;
                dlg.TreeItem = treeItem;
                dlg.TreeParent = treeItem?.Parent;
                // The move dialog is shown only when both the tree item and its current parent are
                // known. Otherwise the handler returns silently.
                if ((treeItem != null) && (dlg.TreeParent != null))
                {
                    if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK)
                    {
                        var treeParent = dlg.TreeParent;
                        // Choosing the current parent again counts as no move, and nothing below
                        // runs.
                        if (treeParent != dlg.TreeParentNew)
                        {
                            // ツリーの移動を行う。
                            treeParent.RemoveTreeItem(dlg.TreeItem);
                            // The item is removed from the old parent before it is added to the
                            // new one, so it is never attached to both folders.
                            dlg.TreeParentNew.AddTreeItem(dlg.TreeItem);

                            // After the tree structure changes, the application's spot parts tree
                            // items are reset. Arg's default is then pointed at the new folder's
                            // FullPath with the moved item's FullID, so the rebuilt list opens
                            // where the item now lives.
                            Application.ResetSpotPartsTreeItems();

                            // 移動先のIDを記録して一覧の位置を維持して再表示。
                            this.Arg.SetDefault(dlg.TreeParentNew.FullPath, item.FullID, "");

                            // The tab page and list are rebuilt from the new default. After this,
                            // the list view holds rows for the destination folder.
                            if (this.ParentForm is SpotPartsCreateDialog parentForm)
                            {
                                parentForm.bfSelTabID = "";
                                parentForm.bfSelListID = "";
                                parentForm.SetTabPage();
                                this.PartsEditModeChanged();
                            }

                            // リストビュー選択位置。
                            int nIndex = 0;
                            // This searches linearly for the moved item by FullID in the rebuilt
                            // list. Each row's Tag is a tuple of tree item, parts item and
                            // referenced parts item, and only Item2 is compared. If the item is
                            // the third row, the loop breaks with nIndex 2; if it is not found,
                            // nIndex ends equal to Count.
                            for (; nIndex < this.listView.Items.Count; nIndex++)
                            {
                                if (this.listView.Items[nIndex].Tag is Tuple<SpotPartsTreeItem, PartsItem, PartsItem> tag)
                                {
                                    if (tag.Item2.FullID == item.FullID)
                                    {
                                        break;
                                    }
                                }
                            }

                            // When nIndex equals Count the item was not found and no row is
                            // selected. Otherwise the found row is added to the selection.
                            if (nIndex < this.listView.Items.Count)
                            {
                                this.listView.SelectedIndices.Add(nIndex);
                            }
                        }
                    }

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>コンテキストメニュー「削除」のクリックイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ToolStripMenuItemDelete_Click(object sender, EventArgs e)
        {
            // Only user design symbols can be deleted. Any other selection, or none, falls through
            // to the else branch, which only keeps the control alive.
            if (this.GetSelectedSymbolPartsItem() is PartsItem item && item.IsUserDesignSymbol())
            {
                if (Application.MessageBox.ShowInformationYesNo("ユーザー部材を削除しますか？", "ユーザー部材の削除") == DialogResult.Yes)
                {
                    // ツリーアイテムを取得する。
                    SpotPartsTreeItem treeItem = PartsFolder.FindSpotPartsTreeItem(item.FolderFullID);

                    // If no tree item is found for the item's FolderFullID, nothing is deleted and
                    // the list view is left unchanged.
                    if (treeItem is object)
                    {
                        // In parts sharing mode, the delete is bracketed by WriteStartParts and
                        // WriteEndParts. If WriteStartParts returns false, the handler returns
                        // before anything is deleted.
                        if (Application.SharingSettings.SharingModeParts)
                        {
                            if (!Application.SharingSettings.WriteStartParts())
                            {
                                GC.KeepAlive(this);
                                return;
                            }

                            // ユーザー定義記号を削除する。不要な定義があれば削除する。
                            this.Arg.DeleteFileSpotTreeItem(treeItem);
                            // Only for the private design symbol file type is the shared user
                            // design symbol tree saved afterwards. The file name is appended
                            // directly to FullPathParts with no separator added.
                            if (this.Arg.DlgFileType == PartsSheetFileTypes.DesignSymbolPartsPrivate)
                            {
                                string split = "SpotPartsTreeUserDesignSymbol.xml";
                                Application.SpotPartsTreeUserDesignSymbolSharing.Save(Application.SharingSettings.FullPathParts + split);
                            }

                            // WriteEndParts closes the shared write that was opened by
                            // WriteStartParts above.
                            Application.SharingSettings.WriteEndParts();
                        }
                        else
                        {
                            // ユーザー定義記号を削除する。不要な定義があれば削除する。
                            this.Arg.DeleteFileSpotTreeItem(treeItem);
                        }

                        // The deleted row is taken from SelectedItems[0] and removed by index.
                        // ChangedListViewSelectedIndex then updates the control for the new
                        // selection state.
                        int nIndex = this.listView.SelectedItems[0].Index;
                        var array = new int[] { nIndex };
                        this.listView.DeleteListViewItem(array);
                        this.ChangedListViewSelectedIndex();
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>機器記号の「追加」のクリックイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void SplitFlatButtonDesignSymbolAdd_ButtonClick(object sender, EventArgs e)
        {
            // The main part of the split button does the same as the Add menu item. The null
            // EventArgs is fine because the add handler never reads e.
            this.ToolStripMenuItemAdd_Click(this, null);
        }

        /// <summary>機器記号の「追加」のドロップダウンクリックイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void SplitFlatButtonDesignSymbolAdd_DropDownButtonClick(object sender, EventArgs e)
        {
            var control = this.splitFlatButtonDesignSymbolAdd as Control;
            // The add menu opens just below the split button: x 0 and y equal to the button's
            // height, measured in the button's own coordinates.
            this.contextMenuStripAdd.Show(control, 0, this.splitFlatButtonDesignSymbolAdd.Height);
            GC.KeepAlive(this);
        }

        /// <summary>「データ初期化」ボタンクリックイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ButtonItemDataReset_ButtonClick(object sender, EventArgs e)
        {
            if (this.GetSelectedSymbolPartsItem() is PartsItem item)
            {
                var dlg = new DesignSymbolCtrlResetDialog();
                // The reset dialog has three modes: editing a user symbol, editing another symbol,
                // or not editing. For a user symbol edit, the second argument is the negation of
                // Arg.EditEqualsRevisionID.
                if (this.Arg.IsEdit)
                {
                    if (item.IsUserDesignSymbol())
                    {
                        dlg.InitResetType(DesignSymbolCtrlResetDialog.ResetTypes.UserDesignSymbolEdit, !this.Arg.EditEqualsRevisionID);
                    }
                    else
                    {
                        dlg.InitResetType(DesignSymbolCtrlResetDialog.ResetTypes.DesignSymbolEdit);
                    }
                }
                else
                {
                    dlg.InitResetType(DesignSymbolCtrlResetDialog.ResetTypes.DesignSymbol);
                }
                if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK)
                {
                    // Each group ticked in the dialog resets its previous-value keys for the
                    // current item ID. The key names match the ones the value-change handlers
                    // below write, such as "PartsName" and "AggregateGroup1".
                    string id = this.GetPreviousItemID();
                    if (dlg.IsResetName)
                    {
                        this.Arg.ResetPreviousValue(id, "PartsName");
                    }
                    if (dlg.IsResetAggregate)
                    {
                        // The aggregate group also resets TypeNumber along with the three group
                        // values and the aggregate switch.
                        this.Arg.ResetPreviousValue(id, "AggregateGroupKey");
                        this.Arg.ResetPreviousValue(id, "Aggregate");
                        this.Arg.ResetPreviousValue(id, "AggregateGroup1");
                        this.Arg.ResetPreviousValue(id, "AggregateGroup2");
                        this.Arg.ResetPreviousValue(id, "AggregateGroup3");
                        this.Arg.ResetPreviousValue(id, "TypeNumber");
                    }
                    if (dlg.IsResetHeight)
                    {
                        this.Arg.ResetPreviousValue(id, "HeightType");
                    }
                    if (dlg.IsResetVisibleOption)
                    {
                        // The visible-option group covers the mark keys written by
                        // MarkDetailDropDown and the diffuser keys written by
                        // DiffuserMarkDetailDropDown and its checkboxes.
                        this.Arg.ResetPreviousValue(id, "IsAddNote");
                        this.Arg.ResetPreviousValue(id, "NotePositionX");
                        this.Arg.ResetPreviousValue(id, "NotePositionY");
                        this.Arg.ResetPreviousValue(id, "IsNoteNoPrint");
                        this.Arg.ResetPreviousValue(id, "IsDiffuserWithBox");
                        this.Arg.ResetPreviousValue(id, "IsDiffuserMark");
                        this.Arg.ResetPreviousValue(id, "DiffuserMarkSize");
                        this.Arg.ResetPreviousValue(id, "DiffuserMarkType");
                        this.Arg.ResetPreviousValue(id, "DiffuserMarkSeparation");
                        this.Arg.ResetPreviousValue(id, "DiffuserMarkLineThickness");
                        this.Arg.ResetPreviousValue(id, "DiffuserMarkAirDirection");
                    }
                    if (dlg.IsResetElectricAttribute)
                    {
                        this.Arg.ResetPreviousValue(id, "ElExtraLength");
                        this.Arg.ResetPreviousValue(id, "UseElLoadCapacityW");
                        this.Arg.ResetPreviousValue(id, "ElLoadCapacityKW");
                        this.Arg.ResetPreviousValue(id, "UseElLoadCapacityKVA");
                        this.Arg.ResetPreviousValue(id, "ElLoadCapacityVA");
                        this.Arg.ResetPreviousValue(id, "ElPhase");
                        this.Arg.ResetPreviousValue(id, "ElVoltage");
                        this.Arg.ResetPreviousValue(id, "ElOpeRatedCurrent");
                        this.Arg.ResetPreviousValue(id, "ElOpeMaxCurrent");
                        this.Arg.ResetPreviousValue(id, "ElConstructionSection");
                        this.Arg.ResetPreviousValue(id, "ElStartMethod");
                        this.Arg.ResetPreviousValue(id, "MoveWithWire");
                        this.Arg.ResetPreviousValue(id, "IsAutoOffsetForElectricWire");
                    }
                    if (dlg.IsResetIllumination)
                    {
                        this.Arg.ResetPreviousValue(id, "Lp_Key");
                        this.Arg.ResetPreviousValue(id, "Lp_H_Name");
                        this.Arg.ResetPreviousValue(id, "Lp_Name1");
                        this.Arg.ResetPreviousValue(id, "Lp_Flux1");
                        this.Arg.ResetPreviousValue(id, "Lp_N1");
                        this.Arg.ResetPreviousValue(id, "Lp_Maint");
                        this.Arg.ResetPreviousValue(id, "Lp_Lamp_Color");
                        this.Arg.ResetPreviousValue(id, "Lp_Wat");
                        this.Arg.ResetPreviousValue(id, "Lp_Sunpo_D");
                        this.Arg.ResetPreviousValue(id, "Lp_Sunpo_W");
                        this.Arg.ResetPreviousValue(id, "Lp_Sunpo_H");
                        this.Arg.ResetPreviousValue(id, "Lp_Maker");
                        this.Arg.ResetPreviousValue(id, "Lp_ProtectData");
                        this.Arg.ResetPreviousValue(id, "Lp_UtilFactor");
                        this.Arg.ResetPreviousValue(id, "AttatchmentAngle");
                        // Emergency lighting values are reset by a separate helper that receives
                        // Arg, not through individual keys here.
                        this.ResetEmergencyLightingPreviousValue(this.Arg);
                    }
                    if (dlg.IsResetSymbolSubScript)
                    {
                        this.Arg.ResetPreviousValue(id, "SymbolSubscript.");
                    }
                    if (dlg.IsResetSymbolRatio)
                    {
                        // All three ratio keys are reset whichever form the symbol uses.
                        // SymbolRatioSettingDropDown writes the single key for plain symbols and
                        // the W and H keys for width-and-height symbols.
                        this.Arg.ResetPreviousValue(id, "SymbolRatioByViewScale");
                        this.Arg.ResetPreviousValue(id, "SymbolRatioByViewScaleW");
                        this.Arg.ResetPreviousValue(id, "SymbolRatioByViewScaleH");
                    }
                    if (dlg.IsResetSymbolRevision)
                    {
                        // BIMのレビジョンIDのリセット処理。

                        // アイコン作成を止める。
                        // アイコン作成されている部材名、及び部材ファイル名に置換えする。
                        if (this.createTreeIconCancelTokenSource is object)
                        {
                            // Background icon creation is cancelled, and the thread blocks on the
                            // wait handle until it is signaled, before list rows and icons are
                            // replaced below. The token source is then cleared so it is not
                            // cancelled twice.
                            this.createTreeIconCancelTokenSource.Cancel();
                            this.createTreeIconWaitHandle.WaitOne();
                            this.createTreeIconCancelTokenSource = null;
                        }

                        // 編集レビジョンIDを最新に。
                        this.Arg.EditEqualsRevisionID = true;
                        // Both revision flags on Arg are set before the rows are refreshed to
                        // their newest parts items.
                        this.Arg.EditResetRevisionID = true;

                        // For each row from the selected folder's sheet, the part is looked up
                        // again by ItemID in the folder read from LoadPartsSheets. Item2 of the
                        // tag is replaced with it, while Item1 and Item3 are kept.
                        foreach (ListViewItem listViewItem in this.listView.Items)
                        {
                            if (listViewItem.Tag is Tuple<SpotPartsTreeItem, PartsItem, PartsItem> tag)
                            {
                                // Rows whose part belongs to a different sheet than the selected
                                // folder are left unchanged.
                                if (tag.Item2.SheetID != this.Arg.SelectPartsFolder.SheetID)
                                {
                                    continue;
                                }

                                // The folder is looked up from the selected folder's FolderFullID
                                // on every row, not from the row's own folder.
                                var folder = this.Arg.LoadPartsSheets.GetPartsFolder(this.Arg.SelectPartsFolder.FolderFullID);
                                if (folder is object)
                                {
                                    // 最新のレビジョンの部材に置き換える。
                                    foreach (var itemId in folder.ItemIDs)
                                    {
                                        if (itemId != tag.Item2.ItemID)
                                        {
                                            continue;
                                        }

                                        var partsItem = folder[itemId];
                                        var newTag = new Tuple<SpotPartsTreeItem, PartsItem, PartsItem>(tag.Item1, partsItem, tag.Item3);
                                        listViewItem.Tag = newTag;

                                        // 新しいアイコン画像を作成して、一覧表示に入れ替え。
                                        var icon = CreateSymbolIcon(null, true, this.Arg, partsItem);
                                        // If no icon can be made, the tag has already been
                                        // replaced but the row keeps its old image.
                                        if (icon is null)
                                        {
                                            break;
                                        }

                                        // The image key contains the part's FullID and
                                        // SheetRevisionID. A new revision therefore gets its own
                                        // entry in LargeImageList instead of reusing the old image
                                        // key.
                                        string key = "Cmd.Parts.DesignSymbolCtrl.DesignSymbol." + partsItem.FullID + "." + partsItem.SheetRevisionID;
                                        this.listView.LargeImageList.Images.Add(key, icon);
                                        listViewItem.ImageKey = key;
                                        break;
                                    }
                                    // Once the folder is found, the loop moves on to the next row
                                    // whether or not a matching ItemID was present.
                                    continue;
                                }
                            }
                        }
                    }
                    if (dlg.IsResetDoubleLineParts)
                    {
                        // For double-line parts, each row from the selected sheet gets its Item3
                        // resolved again via FindDesignSymbolRefPartsItem from Item2's reference
                        // parts ID. Item1 and Item2 are kept.
                        foreach (ListViewItem listViewItem in this.listView.Items)
                        {
                            if (listViewItem.Tag is Tuple<SpotPartsTreeItem, PartsItem, PartsItem> tag)
                            {
                                if (tag.Item2.SheetID != this.Arg.SelectPartsFolder.SheetID)
                                {
                                    continue;
                                }

                                PartsItem under = this.Arg.FindDesignSymbolRefPartsItem(tag.Item2.GetDesignSymbolRefPartsID());
                                var newTag = new Tuple<SpotPartsTreeItem, PartsItem, PartsItem>(tag.Item1, tag.Item2, under);
                                listViewItem.Tag = newTag;
                            }
                        }
                    }

                    // 詳細部品をリセットしたのを表示する。
                    this.FlushDetailPanel(dlg.IsResetName, dlg.IsResetAggregate, dlg.IsResetHeight, dlg.IsResetVisibleOption, dlg.IsResetElectricAttribute, dlg.IsResetSymbolRatio, dlg.IsResetIllumination);

                    // FlushDetailPanel has already redrawn the detail fields for the reset groups;
                    // this line only keeps the control alive.
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>部材名の「値変更」イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ValueBoxName_ValueChanged(object sender, EventArgs e)
        {
            // This pattern repeats in the handlers below. Arg is read once into a local and
            // null-checked, and while DataChangeing is true the field change is not stored as a
            // previous value.
            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "PartsName";
                // The name is stored under "PartsName" for the item ID from GetPreviousItemID,
                // which is the same key the reset dialog clears.
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.PartsName);
                GC.KeepAlive(this);
            }
        }

        /// <summary>記号比率のボタンクリックイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ButtonSymbolRatio_ButtonClick(object sender, EventArgs e)
        {
            if (this.GetSelectedSymbolPartsItem() is PartsItem item)
            {
                if (this.symbolRatioByViewScale is object)
                {
                    // The ratio editor opens only if a ratio is set. For width-and-height symbols,
                    // the height ratio must also be set. For example, a plain symbol with a ratio
                    // opens it with one value, while a width-and-height symbol missing its height
                    // ratio does not open it.
                    if (this.IsSymbolSizeWH(item) is false || this.symbolRatioByViewScaleH is object)
                    {
                        DesignSymbolRatioSettingDropDown dropDown;
                        if (this.IsSymbolSizeWH(item))
                        {
                            // 機器記号の比率設定コントロールのプロパティに値を設定
                            dropDown = new DesignSymbolRatioSettingDropDown(this.symbolRatioByViewScale, this.symbolRatioByViewScaleH, item.GetDesignSymbolSizeW(), item.GetDesignSymbolSizeH());
                        }
                        else
                        {
                            // 機器記号の比率設定コントロールのプロパティに値を設定
                            dropDown = new DesignSymbolRatioSettingDropDown(this.symbolRatioByViewScale, item.GetDesignSymbolSize());
                        }
                        // Results are read back only when the drop-down closes, in
                        // SymbolRatioSettingDropDown.
                        dropDown.DropDownClosed += new EventHandler(this.SymbolRatioSettingDropDown);

                        Size size = dropDown.Size;
                        var r = this.buttonSymbolRatio.Bounds;
                        // The button's bounds are converted to screen coordinates through
                        // panelPreviewImage, and GetDropDownBounds places the drop-down of the
                        // given size relative to that rectangle.
                        Rectangle r2 = ControlPaint.GetDropDownBounds(this.panelPreviewImage.RectangleToScreen(r), size);
                        dropDown.Bounds = r2;
                        dropDown.Show(this);
                    }
                }
            }
        }

        /// <summary>機器記号の比率設定コントロールを閉じた場合のイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void SymbolRatioSettingDropDown(object sender, EventArgs e)
        {
            if (sender is DesignSymbolRatioSettingDropDown cntl)
            {
                string preID = this.GetPreviousItemID();

                // This check is made again at close time, without the item argument, to choose
                // between the width-and-height results and the single result.
                if (this.IsSymbolSizeWH())
                {
                    // The fields are always updated from the drop-down. Only the recording of
                    // previous values depends on DataChangeing, and a null ratio is never
                    // recorded.
                    this.symbolRatioByViewScale = cntl.GetSymbolRatioByViewScaleW();
                    this.symbolRatioByViewScaleH = cntl.GetSymbolRatioByViewScaleH();

                    var arg = this.Arg;
                    if (arg is object && !arg.DataChangeing)
                    {
                        if (this.symbolRatioByViewScale is object)
                        {
                            string key = "SymbolRatioByViewScaleW";
                            this.Arg.SetPreviousValue(preID, key, this.symbolRatioByViewScale.ToString());
                        }
                        if (this.symbolRatioByViewScaleH is object)
                        {
                            string key = "SymbolRatioByViewScaleH";
                            this.Arg.SetPreviousValue(preID, key, this.symbolRatioByViewScaleH.ToString());
                        }
                    }
                }
                else
                {
                    // A null single ratio still replaces the field but is not recorded.
                    var view = cntl.GetSymbolRatioByViewScale();
                    this.symbolRatioByViewScale = view;

                    var arg = this.Arg;
                    if (arg is object && !arg.DataChangeing && view is object)
                    {
                        string key = "SymbolRatioByViewScale";
                        this.Arg.SetPreviousValue(preID, key, view.ToString());
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>集約キーの表示段数の「値変更」イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ValueBoxAggregateGroupKey_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The light data tab's visibility is updated before the DataChangeing check, so it
            // follows the selection even during programmatic changes.
            this.UpdateTabPageLightDataVisible();

            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "AggregateGroupKey";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.AggregateGroupKey);
                GC.KeepAlive(this);
            }
        }

        /// <summary>ラジオボタン「集約する」「集約しない」の変更イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void RadioButtonAggregate_CheckedChanged(object sender, EventArgs e)
        {
            // The three group boxes are enabled only while aggregation is on. This runs even
            // during data changes, so the enabled state always follows the radio buttons.
            this.valueBoxAggregateGroup1.Enabled = this.Aggregate;
            this.valueBoxAggregateGroup2.Enabled = this.Aggregate;
            this.valueBoxAggregateGroup3.Enabled = this.Aggregate;

            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "Aggregate";
                // The bool is stored through ToString, giving "True" or "False" as the previous
                // value.
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.Aggregate.ToString());
                GC.KeepAlive(this);
            }
        }

        /// <summary>集約グループ1の「値変更」イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ValueBoxAggregateGroup1_ValueChanged(object sender, EventArgs e)
        {
            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "AggregateGroup1";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.AggregateGroup1);
                GC.KeepAlive(this);
            }
        }

        /// <summary>集約グループ2の「値変更」イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ValueBoxAggregateGroup2_ValueChanged(object sender, EventArgs e)
        {
            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "AggregateGroup2";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.AggregateGroup2);
                GC.KeepAlive(this);
            }
        }

        /// <summary>集約グループ3の「値変更」イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ValueBoxAggregateGroup3_ValueChanged(object sender, EventArgs e)
        {
            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "AggregateGroup3";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.AggregateGroup3);
                GC.KeepAlive(this);
            }
        }

        /// <summary>チェックボックス「型式番号を設定する」の変更イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void CheckBoxTypeNumber_CheckedChanged(object sender, EventArgs e)
        {
            // The type number box is enabled only when the checkbox is itself enabled and
            // IsSetTypeNumber is true.
            this.valueBoxTypeNumber.Enabled = this.checkBoxTypeNumber.Enabled && this.IsSetTypeNumber;

            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "IsSetTypeNumber";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.IsSetTypeNumber.ToString());
                GC.KeepAlive(this);
            }
        }

        /// <summary>型式番の「値変更」イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ValueBoxTypeNumber_ValueChanged(object sender, EventArgs e)
        {
            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "TypeNumber";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.TypeNumber);
                GC.KeepAlive(this);
            }
        }

        /// <summary>集約バスに保存する</summary>
        /// <remarks>
        /// <para>集約グループが変更された場合に集約バスに保存する。</para>
        /// </remarks>
        private void SaveAddUpData()
        {
            // The three group texts are stored under "Group1" to "Group3", and then all previous
            // values are persisted with SavePreviousValues. Unlike the handlers, this writes with
            // no DataChangeing check.
            this.Arg.SetAggregateGroupValue("Group1", this.valueBoxAggregateGroup1.Text);
            this.Arg.SetAggregateGroupValue("Group2", this.valueBoxAggregateGroup2.Text);
            this.Arg.SetAggregateGroupValue("Group3", this.valueBoxAggregateGroup3.Text);

            this.Arg.SavePreviousValues();
            GC.KeepAlive(this);
        }

        /// <summary>高さの表示方法の「値変更」イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ValueBoxHeight_SelectedIndexChanged(object sender, EventArgs e)
        {
            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "HeightType";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.HeightType);
                GC.KeepAlive(this);
            }
        }

        /// <summary>チェックボックス「マークを追加する」の変更イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void CheckBoxAddMark_CheckedChanged(object sender, EventArgs e)
        {
            // The detail button follows the checkbox: it is enabled only when the checkbox is both
            // enabled and checked.
            this.buttonMarkDetailed.Enabled = (this.checkBoxAddMark.Enabled && this.checkBoxAddMark.Checked);

            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "IsAddNote";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.IsAddMark.ToString());
                GC.KeepAlive(this);
            }
        }

        /// <summary>マークの詳細設定の「クリック」イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ButtonMarkDetailed_ButtonClick(object sender, EventArgs e)
        {
            // The drop-down is seeded with the current mark position and no-print fields, and the
            // close handler writes its values back.
            var dropDown = new DesignSymbolMarkDetailDropDown(this.addMarkWidthLocation, this.addMarkHeightLocation, this.addMarkIsNoPrint);
            dropDown.DropDownClosed += new EventHandler(this.MarkDetailDropDown);

            Size dropDownSize = dropDown.Size;
            // The drop-down is placed next to the detail button, whose bounds are converted to
            // screen coordinates through tabPageRepresentation.
            Rectangle r = ControlPaint.GetDropDownBounds(this.tabPageRepresentation.RectangleToScreen(this.buttonMarkDetailed.Bounds), dropDownSize);
            dropDown.Bounds = r;
            dropDown.Show(this);
        }

        /// <summary>マークの詳細コントロールを閉じた場合のイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void MarkDetailDropDown(object sender, EventArgs e)
        {
            if (sender is DesignSymbolMarkDetailDropDown control)
            {
                // The fields are overwritten from the closed drop-down. The recorded values below
                // are then read back through the matching properties.
                this.addMarkWidthLocation = control.WidthLocation;
                this.addMarkHeightLocation = control.HeightLocation;
                this.addMarkIsNoPrint = control.IsNoPrint;

                var arg = this.Arg;
                if (arg is object && !arg.DataChangeing)
                {
                    string preID = this.GetPreviousItemID();

                    // The width location is stored as "NotePositionX" and the height location as
                    // "NotePositionY".
                    string key = "NotePositionX";
                    this.Arg.SetPreviousValue(preID, key, this.AddMarkWidthLocation.ToString());
                    key = "NotePositionY";
                    this.Arg.SetPreviousValue(preID, key, this.AddMarkHeightLocation.ToString());
                    key = "IsNoteNoPrint";
                    this.Arg.SetPreviousValue(preID, key, this.AddMarkIsNoPrint.ToString());
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>チェックボックス「ディフューザに箱を付ける」の変更イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void CheckBoxIsDiffuserWithBox_CheckedChanged(object sender, EventArgs e)
        {
            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "IsDiffuserWithBox";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.IsDiffuserWithBox.ToString());
                GC.KeepAlive(this);
            }
        }

        /// <summary>チェックボックス「本記号に位置マークを付ける」の変更イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void CheckBoxIsDiffuserMark_CheckedChanged(object sender, EventArgs e)
        {
            // The diffuser mark panel is enabled only when its checkbox is both enabled and
            // checked.
            this.panelDiffuserMarkInfo.Enabled = (this.checkBoxIsDiffuserMark.Enabled && this.checkBoxIsDiffuserMark.Checked);

            var arg = this.Arg;
            if (arg is object && !arg.DataChangeing)
            {
                string key = "IsDiffuserMark";
                this.Arg.SetPreviousValue(this.GetPreviousItemID(), key, this.IsDiffuserMark.ToString());
                GC.KeepAlive(this);
            }
        }

        /// <summary>ディフューザマークの詳細設定の「クリック」イベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void ButtonDiffuserDetailed_ButtonClick(object sender, EventArgs e)
        {
            // The drop-down is seeded with the balloon flag, mark size, draw flag, separation, the
            // command's Widths table, the layer width and the line thickness.
            var dropDown = new DesignSymbolDiffuserDetailDropDown(this.DiffuserMarkIsBalloon);
            dropDown.MarkSize = this.diffuserMarkSize;
            dropDown.DrawMark = this.diffuserMarkDrawMarkFlag;
            dropDown.Separete = this.diffuserMarkSeparation;
            dropDown.Widths = this.Arg.Command.Widths;
            dropDown.LineLayerWidth = this.diffuserMarkLayerWidth;
            dropDown.LineThickness = this.diffuserMarkLineThickness;

            dropDown.DropDownClosed += new EventHandler(this.DiffuserMarkDetailDropDown);

            Size dropDownSize = dropDown.Size;
            Rectangle r = ControlPaint.GetDropDownBounds(this.panelDiffuserMarkInfo.RectangleToScreen(this.buttonDiffuserDetailed.Bounds), dropDownSize);
            dropDown.Bounds = r;
            dropDown.Show(this);
        }

        /// <summary>ディフューザマークの詳細コントロールを閉じた場合のイベント処理です。</summary>
        /// <param name="sender">呼出しオブジェクト。</param>
        /// <param name="e">発生したイベント。</param>
        private void DiffuserMarkDetailDropDown(object sender, EventArgs e)
        {
            if (sender is DesignSymbolDiffuserDetailDropDown control)
            {
                // Only size, draw flag, separation and line thickness are copied back; the balloon
                // flag and the layer width stay as they were.
                this.diffuserMarkSize = control.MarkSize;
                this.diffuserMarkDrawMarkFlag = control.DrawMark;
                this.diffuserMarkSeparation = control.Separete;
                this.diffuserMarkLineThickness = control.LineThickness;

                var arg = this.Arg;
                if (arg is object && !arg.DataChangeing)
                {
                    string preID = this.GetPreviousItemID();

                    string key = "DiffuserMarkSize";
                    this.Arg.SetPreviousValue(preID, key, this.DiffuserMarkSize.ToString());
                    key = "DiffuserMarkType";

                    int type;
                    // The stored mark type combines two settings. A non-balloon mark maps to
                    // BalloonOuter and a balloon mark to BallloonCenter, and when the draw flag is
                    // off, NoPointInside is ORed in. For example, a balloon mark with drawing off
                    // is stored as BallloonCenter | NoPointInside, written as its integer string.
                    if (this.DiffuserMarkIsBalloon is false)
                    {
                        type = (int)PartsDiffuserMarkDataType.BalloonOuter;
                    }
                    else
                    {
                        type = (int)PartsDiffuserMarkDataType.BallloonCenter;
                    }
                    if (this.DiffuserMarkDrawMarkFlag is false)
                    {
                        type |= (int)PartsDiffuserMarkDataType.NoPointInside;
                    }
                    this.Arg.SetPreviousValue(preID, key, type.ToString());
                    key = "DiffuserMarkSeparation";
                    this.Arg.SetPreviousValue(preID, key, this.DiffuserMarkSeparation.ToString());
                    key = "DiffuserMarkLineThickness";
                    this.Arg.SetPreviousValue(preID, key, this.DiffuserMarkLineThickness.ToString());
                }
            }
            // This is reached even when the sender is not the diffuser drop-down, in which case
            // nothing else is done.
            GC.KeepAlive(this);
        }
    }
}
