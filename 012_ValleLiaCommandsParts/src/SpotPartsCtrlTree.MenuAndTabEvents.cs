namespace ValleLia.Commands.Parts {
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Application = ValleLia.Application;
    using Controls = ValleLia.Forms.Controls;

    public partial class SpotPartsCtrlTree : SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey {

        #region "プライベート・オペレーション" "Private Operations"
        #region "ツリーメニュー" "Tool Strip Menu Events"
        private void toolStripMenuDirShortcut_Click(object sender, System.EventArgs e) {
            if (Application.Debug &&
                Application.GetDebug("自動配置の制限解除")) {
                ParentForm.DialogResult = System.Windows.Forms.DialogResult.Ignore;
                GC.KeepAlive(this);
            } else {
                ValleLia.Tools.SpotPartsTree treeFolder = GetSelectTreeFolder();
                if (treeFolder != null) {
                    string cmdID = this.Arg.GetShortcutCmdID();
                    string pv = treeFolder.FullPath;
                    string title = treeFolder.Name;
                    string description = treeFolder.ParentTreeList.Name + " " + title;
                    int ext;

                    switch (this.Arg.DlgFileType) {
                        case PartsSheetFileTypes.User://          ユーザー部材
                        case PartsSheetFileTypes.UserSharing://   ユーザー部材(共有)
                        case PartsSheetFileTypes.Maker://         メーカー部材
                        case PartsSheetFileTypes.MakerSharing://  メーカー部材(共有)
                            ext = 1;
                            break;
                        default:
                            ext = 0;
                            break;
                    }
                    Application.ShortcutBar.AddItemWithDialog(cmdID, pv, description, null, cmdID, ext != 0);
                }
                GC.KeepAlive(this);
            }
        }

        // フォルダを追加する

        private void toolStripMenuDirAdd_Click(object sender, System.EventArgs e) {
            UserPartsCreateFolderDialog dlg = new UserPartsCreateFolderDialog(true);
            dlg.Arg = this.Arg;
            TreeNode treeNodeNew;
            ValleLia.Tools.SpotPartsTree treeParent, treeFolder;
            treeParent = GetSelectTreeFolder();
            dlg.TreeParent = treeParent;
            if (treeParent == null) {
                dlg.TreeParent = this.Arg.SelectTreeList;
            }
            treeFolder = new ValleLia.Tools.SpotPartsTree();
            dlg.TreeFolder = treeFolder;
            treeParent = dlg.TreeParent;
            if (treeParent != null && treeFolder != null) {
                dlg.TreeFolder.Name = treeParent.GetUniqueName("フォルダ");
                if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK) {
                    dlg.TreeParent.Add(dlg.TreeFolder);
                    ValleLia.Tools.SpotPartsTree treeNew = dlg.TreeFolder;
                    treeNodeNew = treeView.AddTreeFolder(treeView.SelectedNode, treeNew);
                    if (treeNodeNew != null) {
                        treeView.SelectedNode = treeNodeNew;
                        treeView.SelectedNode.Expand();
                    }
                }
                GC.KeepAlive(this);
            }
        }

        // フォルダを移動する

        private void toolStripMenuDirMove_Click(object sender, System.EventArgs e) {
            UserPartsCreateFolderMoveDialog dlg = new UserPartsCreateFolderMoveDialog();
            dlg.Arg = this.Arg;
            ValleLia.Tools.SpotPartsTree treeFolder = GetSelectTreeFolder();
            dlg.TreeFolder = treeFolder;
            if (treeFolder != null) {
                ValleLia.Tools.SpotPartsTree treeParent = treeFolder.Parent;
                dlg.TreeParent = treeParent;
                if (treeParent != null) {
                    if (Application.ModalDialog.Show(dlg, "Cmds.Parts.UserPartsCreateFolderMoveDialog.Size") == System.Windows.Forms.DialogResult.OK &&
                        dlg.TreeParent != dlg.TreeParentNew) {
                        ValleLia.Tools.SpotPartsTree treeTarget = dlg.TreeFolder;
                        treeTarget.Parent.Remove(treeTarget);
                        dlg.TreeParentNew.Append(dlg.TreeFolder);
                        ValleLia.Tools.SpotPartsTree treeFolderSelect = dlg.TreeFolder;
                        SpotPartsCommandArg argSave = this.Arg;
                        this.Arg.SetDefault(treeFolderSelect.FullPath, argSave.DefaultFullID, "");
                        SpotPartsCreateDialog parentDlg = this.ParentForm as SpotPartsCreateDialog;
                        if (parentDlg != null) {
                            parentDlg.bfSelTabID = "";
                            parentDlg.bfSelListID = "";
                            parentDlg.SetTabPage();
                            PartsEditModeChanged();
                        }
                        treeView.SelectTreeNode(dlg.TreeFolder);
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        // フォルダ名を変更する

        private void toolStripMenuDirName_Click(object sender, System.EventArgs e) {
            UserPartsCreateFolderDialog dlg = new UserPartsCreateFolderDialog(false);
            dlg.Arg = this.Arg;
            ValleLia.Tools.SpotPartsTree treeFolder = GetSelectTreeFolder();
            dlg.TreeFolder = treeFolder;
            if (treeFolder != null) {
                ValleLia.Tools.SpotPartsTree treeParent = treeFolder.Parent;
                dlg.TreeParent = treeParent;
                if (treeParent != null) {
                    if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK) {
                        SetTreeFolder(dlg.TreeFolder);
                    }
                }
            }
        }

        // フォルダを削除する

        private void toolStripMenuDirDelete_Click(object sender, System.EventArgs e) {
            ValleLia.Tools.SpotPartsTree treeFolder = GetSelectTreeFolder();
            if (treeFolder != null) {
                System.Windows.Forms.DialogResult ret;
                if (treeFolder.ExistTreeItem()) {
                    ret = Application.MessageBox.ShowInformationYesNo("ユーザー部材が保存されていますが削除しますか？", "フォルダの削除");
                } else {
                    ret = Application.MessageBox.ShowInformationYesNo("フォルダを削除しますか？", "フォルダの削除");
                }
                if (ret != System.Windows.Forms.DialogResult.Yes) {
                    //キャンセル
                    GC.KeepAlive(this);
                } else {
                    SpotPartsCommandArg cmdArg = this.Arg;

                    //共有フォルダを更新
                    switch (cmdArg.DlgFileType) {
                        case PartsSheetFileTypes.UserSharing://   ユーザー部材(共有)
                        case PartsSheetFileTypes.MakerSharing://  メーカー部材(共有)
                            if (Application.SharingSettings.WriteStartParts() == false) {
                                //共有フォルダにアクセスできない
                                GC.KeepAlive(this);
                                return;
                            }
                            Arg.DeleteFileSpotTree(treeFolder);

                            switch (Arg.DlgFileType) {
                                case PartsSheetFileTypes.UserSharing://   ユーザー部材(共有)
                                    {
                                        string treeORuserFile = "SpotPartsTreeUser.xml";
                                        Application.SpotPartsTreeUserSharing.Save(Application.SharingSettings.FullPathParts + treeORuserFile);
                                    }
                                    break;
                                case PartsSheetFileTypes.MakerSharing://  メーカー部材(共有)
                                    {
                                        string treeORFile = "SpotPartsTreeMaker.xml";
                                        Application.SpotPartsTreeMakerSharing.Save(Application.SharingSettings.FullPathParts + treeORFile);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            Application.SharingSettings.WriteEndParts();

                            break;
                        default:
                            cmdArg.DeleteFileSpotTree(treeFolder);
                            break;
                    }
                    if (treeView.SelectedNode.Parent != null) {
                        treeView.SelectedNode.Parent.Nodes.Remove(treeView.SelectedNode);
                    } else {
                        treeView.Nodes.Remove(treeView.SelectedNode);
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        // パーツのショートカット

        private void toolStripMenuItemShortcut_Click(object sender, System.EventArgs e) {
            ValleLia.Tools.SpotPartsTree treeFolder = GetSelectTreeFolder();
            ListPartsItem listPartsItem = GetListPartsItem();
            if (treeFolder != null && listPartsItem != null) {
                string cmdID = this.Arg.GetShortcutCmdID();
                string pv = treeFolder.FullPath + "|" + listPartsItem.PartsID.FullID;
                string title = listPartsItem.Name;
                string description = treeFolder.ParentTreeList.Name + " " + treeFolder.Name + " " + title;
                int ext;

                switch (this.Arg.DlgFileType) {
                    case PartsSheetFileTypes.User://          ユーザー部材
                    case PartsSheetFileTypes.UserSharing://   ユーザー部材(共有)
                    case PartsSheetFileTypes.Maker://         メーカー部材
                    case PartsSheetFileTypes.MakerSharing://  メーカー部材(共有)
                        ext = 1;
                        break;
                    default:
                        ext = 0;
                        break;
                }
                Application.ShortcutBar.AddItemWithDialog(cmdID, pv, description, null, cmdID, ext != 0);
            }
            GC.KeepAlive(this);
        }

        // ユーザー部材新規登録

        private void toolStripMenuItemAdd_Click(object sender, System.EventArgs e) {
            if (GetSelectTreeFolder() != null) {
                if (!this.Arg.IsFolderCustomMode) {
                    // カスタムモードではない
                    if (!this.Arg.IsMakerPartsTab) {
                        // メーカー提供部材のタブではない
                        bool sync_mode_err = false;
                        if (!this.Arg.CustomModeStart(true, true, ref sync_mode_err)) {
                            // 共有がエラー
                            if (sync_mode_err) {
                                // 共有の設定が更新された
                                Application.MessageBox.ShowInformation("共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)が変更されています。\n最新の設定に更新します。", "共有の設定");
                                this.SetArgDefault();
                                SpotPartsCreateDialog parentDlg = this.ParentForm as SpotPartsCreateDialog;
                                if (parentDlg != null) {
                                    parentDlg.bfSelTabID = "";
                                    parentDlg.bfSelListID = "";
                                    parentDlg.SetTabPage();
                                    PartsEditModeChanged();
                                }
                            }
                            return;
                        }
                    }
                }
                this.Arg.IsLpLuminousUserParts = false;
                this.Arg.IsLpMachineUserParts = false;
                SpotPartsCreateDialog dlg = this.ParentForm as SpotPartsCreateDialog;
                if (dlg != null) {
                    dlg.DialogCloseAction = SpotPartsCreateDialog.DialogCloseActions.UserPartsAdd;
                    dlg.DialogResult = DialogResult.Abort;
                }
                GC.KeepAlive(this);
            }
        }

        // ユーザー部材複写

        private void toolStripMenuItemCopy_Click(object sender, System.EventArgs e) {
            ValleLia.Databases.PartsItem orgPartsItem = GetPartsItem();
            ValleLia.Databases.PartsSheet partsSheetClone = null;
            ValleLia.Tools.SpotPartsTree treeFolder = GetSelectTreeFolder();
            if (orgPartsItem != null && orgPartsItem.IsUserParts() == true && treeFolder != null) {
                PartsSheetFileTypes orgFileType = this.Arg.DlgFileType;
                bool isMakerPartsTab = this.Arg.IsMakerPartsTab;
                if (isMakerPartsTab) {//メーカー提供部材編集
                    UserPartsCreateItemMoveDialog dlg = new UserPartsCreateItemMoveDialog(true);
                    dlg.Arg = this.Arg;
                    ValleLia.Tools.SpotPartsTree treeParent = treeFolder;
                    List<ValleLia.Tools.SpotPartsTree> aryPaths = new List<ValleLia.Tools.SpotPartsTree>();
                    while (treeParent.Parent != null) {
                        aryPaths.Insert(0, treeParent);
                        treeParent = treeParent.Parent;
                        if (treeParent == null) {
                            break;
                        }
                    }
                    ValleLia.Tools.SpotPartsTree treeParentUserRoot = Application.SpotPartsTreeUserLocal;
                    foreach (ValleLia.Tools.SpotPartsTree treePath in aryPaths) {
                        ValleLia.Tools.SpotPartsTree treeParentUser = treeParentUserRoot.FindTreeByName(treePath.Name);
                        if (treeParentUser == null) {
                            break;
                        }
                        treeParentUserRoot = treeParentUser;
                    }

                    dlg.TreeItem = null;
                    dlg.TreeParent = treeParentUserRoot;
                    if (treeParentUserRoot == null) {
                        //編集先がない
                        GC.KeepAlive(this);
                        return;
                    }
                    if (Application.ModalDialog.Show(dlg, this) != System.Windows.Forms.DialogResult.OK ||
                            dlg.TreeParent == null) {
                        //コピーしない
                        return;
                    }
                    this.Arg.DlgFileType = PartsSheetFileTypes.User;
                    treeFolder = dlg.TreeParentNew;
                }
                //シートをキャッシュを持たないクローンDBにして、フォルダアイテムを探す
                ValleLia.Databases.PartsSheet partsSheetOrg = orgPartsItem.ParentSheet;
                partsSheetOrg.SetCacheData(true);
                partsSheetClone = partsSheetOrg.Clone();
                partsSheetClone.SheetID = GUID.NewID;
                partsSheetClone.ReadOnly = false;
                this.Arg.LoadPartsSheets.Add(partsSheetClone);
                string orgItemID = orgPartsItem.ItemID;
                orgPartsItem = partsSheetClone.GetPartsItem(orgPartsItem.FolderID, orgItemID);

                StringCollection itemNamesTmp = new StringCollection();
                for (int i = 0; i < treeFolder.TreeItemCount; i++) {
                    ValleLia.Databases.PartsFolder partsFolderUser = this.Arg.LoadPartsSheets.GetPartsFolder(treeFolder.GetTreeItem(i));
                    if (partsFolderUser == null) {
                        continue;
                    }
                    foreach (string itemName in partsFolderUser.ItemNames) {
                        if (!itemNamesTmp.Contains(itemName) == true) {
                            itemNamesTmp.Add(itemName);
                        }
                    }
                }
                string idText;
                for (int num = 1; num < 1000; num++) {
                    idText = orgPartsItem.ItemName;
                    if (num > 1) {
                        idText += "(" + num + ")";
                    }
                    if (itemNamesTmp.Contains(idText)) {
                        continue;
                    }
                    orgPartsItem.ItemName = idText;
                    break;
                }
                string partsSheetID = partsSheetClone.SheetID;
                this.Arg.LoadPartsSheets.SaveFileSheet(partsSheetID, false);

                //ユーザーフォルダにシートを参照を追加
                ValleLia.Tools.SpotPartsTreeItem newTreeItem = new ValleLia.Tools.SpotPartsTreeItem();
                newTreeItem.PartsID = orgPartsItem.PartsID;
                newTreeItem.ItemType = orgPartsItem.ParentFolder.ItemType;
                treeFolder.AddTreeItem(newTreeItem);
                Application.ResetSpotPartsTreeItems();
                //ユーザーフォルダを保存する
                if (isMakerPartsTab) {//メーカー提供部材編集
                    string fileName = "SpotPartsTreeUser.xml";
                    Application.SpotPartsTreeUserLocal.Save(Application.Directories.Parts.Common + fileName);
                    Application.ResetSpotPartsUserLocal();
                    this.Arg.DlgFileType = orgFileType;
                    SpotPartsCreateDialog parentDlg = this.ParentForm as SpotPartsCreateDialog;
                    if (parentDlg != null) {
                        //ユーザー部材の表示に切り替える
                        parentDlg.SetRadioType(PartsSheetFileTypes.User);
                        string addSelectTreeFolderSize = "";
                        this.Arg.SetDefault(treeFolder.FullPath, orgPartsItem.FullID, addSelectTreeFolderSize);
                        parentDlg.bfSelTabID = "";
                        parentDlg.bfSelListID = "";
                        parentDlg.SetTabPage();
                    }
                } else {
                    ListPartsItem listPartsItem = new ListPartsItem();
                    listPartsItem.ID = orgPartsItem.ItemID;
                    listPartsItem.Name = orgPartsItem.ItemName;
                    listPartsItem.PartsItem = orgPartsItem;
                    listPartsItem.PramIndex = -1;
                    this.listBoxPartsItem.SelectedIndex = this.listBoxPartsItem.Items.Add(listPartsItem);
                    SetListBoxMultiColumn();
                }
            } else {
                GC.KeepAlive(this);
            }
        }

        // ユーザー部材編集

        private void toolStripMenuItemEdit_Click(object sender, System.EventArgs e) {
            ValleLia.Databases.PartsItem selectPartsItem = GetPartsItem();
            if (selectPartsItem != null) {
                if (selectPartsItem.IsUserParts() && selectPartsItem.ReadOnly) {
                    //ユーザー部材かつ読み取り専用なら編集できない
                    Application.MessageBox.ShowWarning("読み取り専用のユーザー部材のため編集できません。\n「ユーザー部材のコピー」をした部材を編集してください。", "ユーザー部材の編集");
                    GC.KeepAlive(this);
                } else {
                    if (!this.Arg.IsFolderCustomMode) {
                        // カスタムモードではない
                        bool sync_mode_err = false;
                        if (!this.Arg.CustomModeStart(true, true, ref sync_mode_err)) {
                            // 共有がエラー
                            if (sync_mode_err) {
                                // 共有の設定が更新された
                                Application.MessageBox.ShowInformation("共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)が変更されています。\n最新の設定に更新します。", "共有の設定");
                                this.SetArgDefault();
                                SpotPartsCreateDialog parentDlg = this.ParentForm as SpotPartsCreateDialog;
                                if (parentDlg != null) {
                                    parentDlg.bfSelTabID = "";
                                    parentDlg.bfSelListID = "";
                                    parentDlg.SetTabPage();
                                    PartsEditModeChanged();
                                }
                            }
                            return;
                        }
                    }
                    SpotPartsCreateDialog dlg = this.ParentForm as SpotPartsCreateDialog;
                    if (dlg != null) {
                        dlg.DialogCloseAction = SpotPartsCreateDialog.DialogCloseActions.UserPartsEdit;
                        dlg.DialogResult = DialogResult.Abort;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        // ユーザー部材移動

        private void toolStripMenuItemMove_Click(object sender, System.EventArgs e) {
            UserPartsCreateItemMoveDialog dlg = new UserPartsCreateItemMoveDialog(false);
            dlg.Arg = this.Arg;
            ValleLia.Databases.PartsItem selectPartsItem = GetPartsItem();
            if (selectPartsItem != null && selectPartsItem.IsUserParts()) {
                //移動するパーツ
                dlg.TreeItem = GetSelectTreeItem(selectPartsItem);
                ValleLia.Tools.SpotPartsTree parent = GetSelectTreeFolder();
                dlg.TreeParent = parent;
                if (dlg.TreeItem != null && parent != null) {
                    if (Application.ModalDialog.Show(dlg, this) == System.Windows.Forms.DialogResult.OK) {
                        ValleLia.Tools.SpotPartsTree parentold = dlg.TreeParent;
                        if (parentold != dlg.TreeParentNew) {
                            parentold.RemoveTreeItem(dlg.TreeItem);
                            dlg.TreeParentNew.AddTreeItem(dlg.TreeItem);
                            Application.ResetSpotPartsTreeItems();
                            //フォルダを選択しなおして表示する
                            ValleLia.Tools.SpotPartsTree addFolder = dlg.TreeParentNew;
                            this.Arg.SetDefault(addFolder.FullPath, selectPartsItem.FullID, "");
                            SpotPartsCreateDialog parentDlg = this.ParentForm as SpotPartsCreateDialog;
                            if (parentDlg != null) {
                                parentDlg.bfSelTabID = "";
                                parentDlg.bfSelListID = "";
                                parentDlg.SetTabPage();
                                PartsEditModeChanged();
                            }
                            treeView.SelectTreeNode(dlg.TreeParentNew);
                        }
                    }
                    GC.KeepAlive(this);
                }
            } else {
                GC.KeepAlive(this);
            }
        }

        // ユーザー部材削除

        private void toolStripMenuItemDelete_Click(object sender, System.EventArgs e) {
            ValleLia.Databases.PartsItem selectPartsItem = GetPartsItem();
            if (selectPartsItem != null && selectPartsItem.IsUserParts()) {
                if (Application.MessageBox.ShowInformationYesNo("ユーザー部材を削除しますか？", "ユーザー部材の削除") == System.Windows.Forms.DialogResult.Yes) {
                    ValleLia.Tools.SpotPartsTreeItem treeItem = GetSelectTreeItem(selectPartsItem);
                    if (treeItem != null) {
                        SpotPartsCommandArg cmdArg = this.Arg;

                        //共有フォルダを更新
                        switch (cmdArg.DlgFileType) {
                            case PartsSheetFileTypes.UserSharing://   ユーザー部材(共有)
                            case PartsSheetFileTypes.MakerSharing://  メーカー部材(共有)
                                if (Application.SharingSettings.WriteStartParts() == false) {
                                    //共有フォルダにアクセスできない
                                    GC.KeepAlive(this);
                                    return;
                                }
                                Arg.DeleteFileSpotTreeItem(treeItem);

                                switch (Arg.DlgFileType) {
                                    case PartsSheetFileTypes.UserSharing://   ユーザー部材(共有)
                                        {
                                            string treeORuserFile = "SpotPartsTreeUser.xml";
                                            Application.SpotPartsTreeUserSharing.Save(Application.SharingSettings.FullPathParts + treeORuserFile);
                                        }
                                        break;
                                    case PartsSheetFileTypes.MakerSharing://  メーカー部材(共有)
                                        {
                                            string treeORFile = "SpotPartsTreeMaker.xml";
                                            Application.SpotPartsTreeMakerSharing.Save(Application.SharingSettings.FullPathParts + treeORFile);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                Application.SharingSettings.WriteEndParts();

                                break;
                            default:
                                cmdArg.DeleteFileSpotTreeItem(treeItem);
                                break;
                        }
                    }
                }
                treeView.ResetFolderImageIndex();
                this.bfSelTreeFolderID = "";
                treeView_AfterSelect(null, null);
            } else {
                GC.KeepAlive(this);
            }
        }

        // パラメトリック品種削除

        private void toolStripMenuPramDelete_Click(object sender, System.EventArgs e) {
            if (this.listBoxPartsItem.SelectedIndex < 0) {
                GC.KeepAlive(this);
                return;
            }
            ListPartsItem listPartsItem = GetListPartsItem();
            if (listPartsItem != null && listPartsItem.PramIndex >= 0) {
                if (Application.MessageBox.ShowInformationYesNo("型番を削除しますか？", "型番の削除") != System.Windows.Forms.DialogResult.Yes) {
                    //キャンセル
                    return;
                }
                //登録数を減らす
                string key = "Count";
                int count = this.Arg.GetParametricValue(listPartsItem.PartsID.FolderFullID, key, 0);
                string key2 = "Count";
                this.Arg.SetParametricValue(listPartsItem.PartsID.FolderFullID, key2, count - 1);
                //パラメトリック再配置のリセット
                this.Arg.ResetParametricRegist(this.PreviousItemID);
                //変更前のデータを消去
                string itemID = "";
                this.Arg.ResetPreviousValue(this.PreviousItemID, itemID);
                //次のデータを設定
                int origIndex = this.listBoxPartsItem.SelectedIndex + 1;
                if (origIndex < this.listBoxPartsItem.Items.Count) {
                    ListPartsItem item;
                    do {
                        item = this.listBoxPartsItem.Items[origIndex] as ListPartsItem;
                        string text;
                        int regIndex;
                        string prafix;
                        text = item.ID;
                        regIndex = item.PramIndex - 1;
                        prafix = "ID.";
                        this.Arg.SetParametricValue(item.PartsID.FolderFullID, prafix + regIndex, text);
                        //
                        text = item.Name;
                        regIndex = item.PramIndex - 1;
                        prafix = "Name.";
                        this.Arg.SetParametricValue(item.PartsID.FolderFullID, prafix + regIndex, text);
                        //
                        text = item.PartsItem.ItemID;
                        regIndex = item.PramIndex - 1;
                        prafix = "IDBase.";
                        this.Arg.SetParametricValue(item.PartsID.FolderFullID, prafix + regIndex, text);
                        //
                        origIndex++;
                    } while (origIndex < this.listBoxPartsItem.Items.Count);
                }
                this.bfSelTreeFolderID = "";
                treeView_AfterSelect(null, null);
            } else {
                Application.MessageBox.ShowWarning("システムの型番は削除できません。", "型番の削除");
                GC.KeepAlive(this);
            }
        }

        // パラメトリック品種ソート

        private void toolStripMenuPramSort_Click(object sender, System.EventArgs e) {
            ValleLia.Commands.Parts.SpotPartsCtrlPramSortDlg dlg = new ValleLia.Commands.Parts.SpotPartsCtrlPramSortDlg();
            ValleLia.Databases.PartsFolder target = GetPartsFolder();
            dlg.PartsFolder = target;
            dlg.Arg = this.Arg;
            if (target != null) {
                if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK) {
                    this.bfSelTreeFolderID = "";
                    treeView_AfterSelect(null, null);
                }
            }
        }
        #endregion

        #region "寸法タブ" "Change Size"
        private void checkBoxChangeSize_CheckedChanged(object sender, System.EventArgs e) {
            // サイズチェック
            userChangeSizeCheck = this.checkBoxChangeSize.Checked;
            //パラメータ設定のあるもののみ
            if (this.dataGridViewParam.Rows.Count == 0) {
                GC.KeepAlive(this);
                return;
            }
            //パラメータを変更する
            UpdateParameterForeColor();
        }

        private void dataGridViewParam_CellBeginEdit(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e) {
            if (this.ShowChangeSize && this.checkBoxChangeSize.Checked && !this.Arg.IsEdit) {
                //サイズを挿入先に合わせる場合はパラメータを入力させない
                e.Cancel = true;
                if (this.TopLevelControl != null) {
                    Application.MessageBox.ShowInformation("パラメータを入力するには、「サイズを挿入先に合わせる」のチェックを外して、サイズを選んでください。", this.TopLevelControl.Text);
                }
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region "情報タブ" "Information"
        private void textBoxPartsCode_TextChanged(object sender, System.EventArgs e) {
            if (this.Arg != null) {
                if (!this.Arg.DataChangeing) {
                    ValleLia.Databases.PartsItem partsItem = GetPartsItem();
                    if (partsItem != null) {
                        if (this.Arg.IsEdit == false) {//通常再配置
                            string prefix = "PartsCode";
                            this.Arg.SetPreviousValue(this.PreviousItemID, prefix, textBoxPartsCode.Text);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        private void textBoxPartsSubCode_TextChanged(object sender, System.EventArgs e) {
            if (this.Arg != null) {
                if (!this.Arg.DataChangeing) {
                    ValleLia.Databases.PartsItem partsItem = GetPartsItem();
                    if (partsItem != null) {
                        if (this.Arg.IsEdit == false) {//通常再配置
                            string prefix = "PartsSubCode";
                            this.Arg.SetPreviousValue(this.PreviousItemID, prefix, textBoxPartsSubCode.Text);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region "配管タブ" "Pipe"
        /// <summary>
        /// (埋設標が選択されている場合)
        /// 付加物の分延長の編集変更のイベントハンドラ
        /// </summary>
        private void ValueBoxElExtraLength_ValueChanged(object sender, System.EventArgs e) {
            if (this.Arg != null) {
                if (!this.Arg.DataChangeing) {//パラメータ変更中ではない
                    string prefix = "ElExtraLength";
                    this.Arg.SetPreviousValue(this.PreviousItemID, prefix, this.ElExtraLength.ToString());
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region "プロパティタブ" "Property"
        /// <summary>
        /// プロパティのセルの編集終了のイベントハンドラ
        /// </summary>
        private void DataGridViewProperty_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e) {
            string cellText = this.dataGridViewProperty[e.ColumnIndex, e.RowIndex].Value as string;
            if (!string.IsNullOrEmpty(cellText)) {
                string lowerText = cellText.ToLowerInvariant();
                //リンクのセルは読み取り専用にする
                if (lowerText.StartsWith("http://") || lowerText.StartsWith("https://") || lowerText.StartsWith("mailto:")) {
                    this.dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = true;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 負荷容量の[W値を使う場合]の値変更のイベントハンドラ
        /// </summary>
        private void ValueBoxElLoadCapacityKW_ValueChanged(object sender, System.EventArgs e) {
            if (this.Arg != null) {
                if (!this.Arg.DataChangeing) {//パラメータ変更中ではない
                    string prefix = "ElLoadCapacityKW";
                    this.Arg.SetPreviousValue(this.PreviousItemID, prefix, this.ElLoadCapacityKW.ToString());
                    double loadValue1 = this.ElLoadCapacityKW * 1000;
                    string dispName = "ElLoadCapacityKW";
                    this.UpdatePropertyTab(dispName, loadValue1.ToString());
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// [W値を使う場合]の単位選択のコンボボックスが変更されたときのイベントハンドラ
        /// </summary>
        private void FlatComboBoxUseElLoadCapacityW_SelectedChanged(object sender, System.EventArgs e) {
            if (this.flatComboBoxUseElLoadCapacityW_Selected == this.flatComboBoxUseElLoadCapacityW.Selected) {
                GC.KeepAlive(this);
                return;
            }
            bool isFirst = (this.flatComboBoxUseElLoadCapacityW_Selected == -1);
            this.flatComboBoxUseElLoadCapacityW_Selected = this.flatComboBoxUseElLoadCapacityW.Selected;
            if (!isFirst) {//リストを選択ではない
                if (this.UseElLoadCapacityW) {
                    this.valueBoxElLoadCapacityKW.ValueDouble = this.valueBoxElLoadCapacityKW.ValueDouble * 1000;
                } else {
                    this.valueBoxElLoadCapacityKW.ValueDouble = this.valueBoxElLoadCapacityKW.ValueDouble / 1000;
                }
            }
            if (this.Arg != null) {
                if (!this.Arg.DataChangeing) {
                    //パラメータ変更中ではない
                    string prefix = "UseElLoadCapacityW";
                    this.Arg.SetPreviousValue(this.PreviousItemID, prefix, this.UseElLoadCapacityW.ToString());
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 負荷容量の[kVA値を使う場合]の値変更のイベントハンドラ
        /// </summary>
        private void ValueBoxElLoadCapacityVA_ValueChanged(object sender, System.EventArgs e) {
            if (this.Arg != null) {
                if (!this.Arg.DataChangeing) {//パラメータ変更中ではない
                    string prefix = "ElLoadCapacityVA";
                    this.Arg.SetPreviousValue(this.PreviousItemID, prefix, this.ElLoadCapacityVA.ToString());
                    double loadValue1 = this.ElLoadCapacityVA;
                    string dispName = "ElLoadCapacityVA";
                    this.UpdatePropertyTab(dispName, loadValue1.ToString());
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// [kVA値を使う場合]の単位選択のコンボボックスが変更されたときのイベントハンドラ
        /// </summary>
        private void FlatComboBoxUseElLoadCapacityKVA_SelectedChanged(object sender, System.EventArgs e) {
            if (this.flatComboBoxUseElLoadCapacityKVA_Selected == this.flatComboBoxUseElLoadCapacityKVA.Selected) {
                GC.KeepAlive(this);
                return;
            }
            bool isFirst = (this.flatComboBoxUseElLoadCapacityKVA_Selected == -1);
            this.flatComboBoxUseElLoadCapacityKVA_Selected = this.flatComboBoxUseElLoadCapacityKVA.Selected;
            if (!isFirst) {//リストを選択ではない
                if (this.UseElLoadCapacityKVA) {
                    this.valueBoxElLoadCapacityVA.ValueDouble = this.valueBoxElLoadCapacityVA.ValueDouble / 1000;
                } else {
                    this.valueBoxElLoadCapacityVA.ValueDouble = this.valueBoxElLoadCapacityVA.ValueDouble * 1000;
                }
            }
            if (this.Arg != null) {
                if (!this.Arg.DataChangeing) {//パラメータ変更中ではない
                    string prefix = "UseElLoadCapacityKVA";
                    this.Arg.SetPreviousValue(this.PreviousItemID, prefix, this.UseElLoadCapacityKVA.ToString());
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #endregion "プライベート・オペレーション" "Private Operations"
    }
}
