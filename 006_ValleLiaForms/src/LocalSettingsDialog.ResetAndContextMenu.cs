/*
 * Implements the reset, sharing-paths and reflect-to-drawing menu commands of the local-settings
 * dialog, plus the enabling of the reflect context-menu item. Reset lists the pages of every page
 * tree in a checklist dialog and loads the factory defaults from LocalSettingsData.GetDefaultData
 * into each checked panel through ImportSettings. When shared-document items are involved, it
 * first enters edit mode and wraps the imports in WriteStartDocument and WriteEndDocument. The
 * sharing command copies the edited document, library and parts paths into
 * Application.SharingSettings and refreshes only the areas whose path changed. Reflect exports the
 * checked drawing-tree panels into temporary settings and writes every key of those settings into
 * the active document.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Forms
{
    /// <summary>
    /// 現在の初期値を扱うダイアログボックスクラスです。
    /// </summary>
    public partial class LocalSettingsDialog : Form, ILocalSettingsDialog, IHelpTopic
    {
        #region イベントハンドラ(リセット)
        /// <summary>
        /// [リセット]メインメニュー項目のクリックイベントハンドラです。
        /// </summary>
        /// <param name="sender">イベント発生元。</param>
        /// <param name="e">イベントデータ。</param>
        private void ResetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // 工場出荷時の初期値を取得する
            LocalSettingsData factoryData = Application.LocalSettingsData.GetDefaultData();

            // 工場出荷時の初期値が取得できない場合は、ここで処理を終了する
            if (factoryData == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // リセットページのダイアログボックスを生成する
            SettingsPageDialog factoryDialog = new SettingsPageDialog(Application.SharingSettings.EnabledSharingDocument, false, false);
            // The checklist dialog is titled with the caption of the menu item that opened it.
            factoryDialog.Text = this.resetToolStripMenuItem.Text;

            // ダイアログボックスに説明を追加する
            factoryDialog.Explanation = "リセットする項目を選択してください。\n";

            // ダイアログボックスにツリービューの項目を追加する
            for (int index = localSettingPageTree.Count - 1; index >= 0; index--)
            {
                // Trees are walked from last to first. A top node's children are either pages or
                // group nodes whose own children are the pages, so each page reaches AddPage with
                // up to three captions.
                foreach (TreeNode treeNode in localSettingPageTree[index].Nodes)
                {
                    foreach (TreeNode node in treeNode.Nodes)
                    {
                        // A node with children is a group. Only its children are offered, and the
                        // continue keeps the group node itself out of the list.
                        if (node.FirstNode != null)
                        {
                            foreach (TreeNode childNode in node.Nodes)
                            {
                                // The node Name is the key that SkipPanelToTreeView filters on,
                                // and it is also the key later matched against the checked
                                // collection.
                                if (!SkipPanelToTreeView(childNode.Name))
                                {
                                    factoryDialog.AddPage(childNode.Name, treeNode.Text, node.Text, childNode.Text, childNode.ImageKey, true);
                                }
                            }

                            continue;
                        }

                        if (!SkipPanelToTreeView(node.Name))
                        {
                            factoryDialog.AddPage(node.Name, treeNode.Text, node.Text, node.ImageKey, true);
                        }
                    }
                }
            }

            // 選択中の項目にチェックマークを付ける
            TreeNode selectNode = this.SelectTabTree.SelectedNode;

            // The page currently selected in the tree is pre-checked, so resetting just that page
            // needs only OK.
            if (selectNode != null)
            {
                factoryDialog.SetCheckedPage(selectNode.Name);
            }

            // ダイアログボックスを表示してユーザの選択結果を得る
            if (Application.ModalDialog.Show(factoryDialog) != System.Windows.Forms.DialogResult.OK)
            {
                // Cancelling leaves every setting untouched. The cursor has not been changed yet,
                // so nothing needs restoring.
                GC.KeepAlive(this);
                return;
            }

            // カーソルを変更する
            Cursor cursor = this.Cursor;

            // The previous cursor is kept in cursor and is put back on every return after this
            // point and at the end.
            this.Cursor = Application.Cursors["WaitCursor"];

            // リセットに必要なパネルを生成する
            this.DelayCreatePanels();

            // ユーザが選択した対象をコレクションに格納する
            StringCollection factoryCollection = factoryDialog.GetChecked();

            // 編集モードにするかを調べる
            bool isReset = false;

            // ドキュメントか調べる
            bool isDocument = false;

            // Edit mode and document writing are considered only when the dialog reports
            // shared-document mode. In local mode both flags stay false, and the reset goes
            // straight to the panels.
            if (factoryDialog.SharingModeDocument == true)
            {
                // Frames and Layouts each set both flags, so either one requires edit mode and a
                // document write session.
                if (factoryCollection.Contains("Frames") == true)
                {
                    isReset = true;

                    isDocument = true;
                }

                if (factoryCollection.Contains("Layouts") == true)
                {
                    isReset = true;

                    isDocument = true;
                }

                // Searches for any checked page whose panel, held in the node's Tag, is an
                // ISharingSettingsPanel. One match is enough to require edit mode, so the breaks
                // below leave every level of the loop once isReset becomes true.
                for (int index = this.localSettingPageTree.Count - 1; index >= 0; index--)
                {
                    foreach (TreeNode treeNode in this.localSettingPageTree[index].Nodes)
                    {
                        foreach (TreeNode node in treeNode.Nodes)
                        {
                            if (node.FirstNode != null)
                            {
                                foreach (TreeNode childNode in node.Nodes)
                                {
                                    if (childNode.Tag is ISharingSettingsPanel == true)
                                    {
                                        if (factoryCollection.Contains(childNode.Name) == true)
                                        {
                                            isReset = true;

                                            break;
                                        }
                                    }
                                }

                                if (isReset == true)
                                {
                                    break;
                                }

                                // A group node is never tested itself; only its children are.
                                continue;
                            }

                            if (node.Tag is ISharingSettingsPanel == true)
                            {
                                if (factoryCollection.Contains(node.Name) == true)
                                {
                                    isReset = true;

                                    break;
                                }
                            }
                        }

                        if (isReset == true)
                        {
                            break;
                        }
                    }

                    // While no match is found, the scan moves on to the next tree. After a match,
                    // the break ends the outer loop.
                    if (isReset == false)
                    {
                        continue;
                    }

                    break;
                }
            }

            // ユーザが選択したモードを元に戻せるようにする
            this.SharingModeChecked = factoryDialog.SharingModeDocument;

            // リセットの対象に編集モードにするものがある場合
            if (isReset == true)
            {
                // 共有ドキュメントでの編集モードにできなかった場合には、何もしないでここで処理を終了する
                if (this.EnterEditMode(false) == false)
                {
                    // Edit mode is entered before WriteStartDocument, so when it fails, no
                    // document session is opened and no panel is reset.
                    this.Cursor = cursor;

                    return;
                }
            }

            // ドキュメントに設定があるか調べる
            if (isDocument == true)
            {
                // 共有ドキュメントでの開始処理を行う
                if (Application.SharingSettings.WriteStartDocument() == false)
                {
                    // If the start fails, the method returns before any panel imports, and
                    // WriteEndDocument is not reached.
                    this.Cursor = cursor;

                    return;
                }
            }

            // 割付記号と展開記号の初期値のうちで、展開記号だけにチェックが有る場合
            if ((factoryCollection.Contains("Commands.Electric.ArticleMarkSettingPanel") == true) && (factoryCollection.Contains("Commands.Electric.ConstructDivisionSettingPanel") == false))
            {
                // In this branch the ArticleMark page is checked and ConstructDivision is not.
                // Factory article marks refer to construction-division IDs, so the factory
                // divisions they need are merged into the current division setting, and the marks
                // are renumbered to the merged IDs.
                ConstructDivisionSetting temporaryConstructDivision;
                ConstructDivisionSetting temporaryFactoryConstructDivision;
                ArticleMarkSetting temporaryFactoryArticleMark;
                UInt32Collection removeCollection = new UInt32Collection();

                // 展開記号の中で不要になる展開IDのリストを作る
                temporaryConstructDivision = this.GetConstructDivisionSetting();

                temporaryFactoryConstructDivision = factoryData.ConstructDivisionSetting;

                temporaryFactoryArticleMark = factoryData.ArticleMarkSetting;

                foreach (ArticleMarkInfo temporaryArticleMarkInfo in temporaryFactoryArticleMark.Infos.Values)
                {
                    // ContainsEqualInfo is used as returning the ID of an equal entry, or 0 when
                    // there is none. Take a factory mark that uses factory division 5 with no
                    // equal division in the current setting: 5 is collected. A second mark on 5 is
                    // not added again, because of the Contains check.
                    if (temporaryConstructDivision.Infos.ContainsEqualInfo(temporaryFactoryConstructDivision.Infos[temporaryArticleMarkInfo.ConstructionID]) == 0)
                    {
                        if (removeCollection.Contains(temporaryArticleMarkInfo.ConstructionID) == false)
                        {
                            removeCollection.Add(temporaryArticleMarkInfo.ConstructionID);
                        }
                    }
                }

                // GetRange takes the collected factory divisions. AddRange appends them to the
                // current setting and fills temporaryOldNewDictionary, whose keys are read below
                // as factory IDs and whose values are read as merged IDs.
                ConstructDivisionSetting temporaryRangeConstructDivision = temporaryFactoryConstructDivision.GetRange(removeCollection);

                Int16Dictionary temporaryIDDictionary = new Int16Dictionary();

                UInt32Dictionary temporaryOldNewDictionary = new UInt32Dictionary();

                temporaryConstructDivision.AddRange(temporaryRangeConstructDivision, ConstructDivisionSetting.AdditionMode.AllTable, temporaryIDDictionary, temporaryOldNewDictionary);

                // The merged current setting replaces the factory divisions in factoryData. The
                // ConstructDivision import therefore receives the user's existing divisions plus
                // the added ones.
                factoryData.ConstructDivisionSetting = temporaryConstructDivision;

                foreach (ArticleMarkInfo temporaryArticleMarkInfo in temporaryFactoryArticleMark.Infos.Values)
                {
                    // Only marks whose division ID has a mapping are renumbered. Every other mark
                    // keeps its factory ID.
                    if (temporaryOldNewDictionary.ContainsKey(temporaryArticleMarkInfo.ConstructionID) == true)
                    {
                        temporaryArticleMarkInfo.ConstructionID = temporaryOldNewDictionary[temporaryArticleMarkInfo.ConstructionID];
                    }
                }

                // ConstructDivision is added to the checked set, so its panel also imports the
                // merged setting in the reset loop and stays consistent with the marks.
                factoryCollection.Add("Commands.Electric.ConstructDivisionSettingPanel");
            }
            // 割付記号と展開記号の初期値のうちで、展開記号だけにチェックがない場合
            else if ((factoryCollection.Contains("Commands.Electric.ArticleMarkSettingPanel") == false) && (factoryCollection.Contains("Commands.Electric.ConstructDivisionSettingPanel") == true))
            {
                // In the reverse case, ConstructDivision is checked and ArticleMark is not. The
                // current marks are kept, but their division IDs are remapped onto the factory
                // divisions about to be imported.
                ArticleMarkSetting temporaryFactoryArticleMark;
                ConstructDivisionSetting temporaryFactoryConstructDivision;
                ConstructDivisionSetting temporaryConstructDivision;

                // 割付記号のID変更を行う
                temporaryFactoryArticleMark = this.GetArticleMarkSetting();

                temporaryFactoryConstructDivision = factoryData.ConstructDivisionSetting;

                temporaryConstructDivision = this.GetConstructDivisionSetting();

                foreach (ArticleMarkInfo temporaryArticleMarkInfo in temporaryFactoryArticleMark.Infos.Values)
                {
                    // Searches the factory divisions for one equal to the division the mark uses
                    // now. For example, a mark on current division 7 whose equal factory entry has
                    // ID 3 ends up with ID 3.
                    UInt32 findInfoID = temporaryFactoryConstructDivision.Infos.ContainsEqualInfo(temporaryConstructDivision.Infos[temporaryArticleMarkInfo.ConstructionID]);

                    if (findInfoID == 0)
                    {
                        // When no factory division is equal, the mark falls back to the first
                        // division in factory order. If that order is empty, the ID is left
                        // unchanged.
                        if (temporaryFactoryConstructDivision.Order.Count > 0)
                        {
                            temporaryArticleMarkInfo.ConstructionID = temporaryFactoryConstructDivision.Infos[temporaryFactoryConstructDivision.Order[0]].ID;
                        }
                    }
                    else
                    {
                        temporaryArticleMarkInfo.ConstructionID = findInfoID;
                    }
                }

                // The remapped current marks stand in as the factory article marks, and
                // ArticleMark is added to the checked set, so both panels import matching data.
                factoryData.ArticleMarkSetting = temporaryFactoryArticleMark;

                factoryCollection.Add("Commands.Electric.ArticleMarkSettingPanel");
            }

            // 個別の処理を行う
            if (factoryCollection.Contains("Forms.LocalFileSaveDirectorySettingPanel") == true)
            {
                // The save-directory setting is reset here rather than through the panel loop.
                // When Reset returns true, the panel's class name is recorded as needing a restart
                // and the status flag is raised.
                LocalFileSaveDirectorySetting localFileSaveDirectorySetting = new LocalFileSaveDirectorySetting(Application.Info.CompanyName, Application.Info.ProductName, Application.Info.AcademicOption);

                bool result = localFileSaveDirectorySetting.Reset();

                if (result == true)
                {
                    string ClassInformationClass = "Forms.LocalFileSaveDirectorySettingPanel";

                    this.data.RestartCondition.AddRestartRequiredClass(ClassInformationClass);

                    this.status.RequiredRestart = true;
                }
            }

            // 選択した項目を順番にリセットしていく
            for (Int32 index = this.localSettingPageTree.Count - 1; index >= 0; index--)
            {
                // Uses the same tree walk as the checklist. Each checked page whose Tag is an
                // ILocalSettingsPanel imports factoryData. Pages whose Tag is not a panel are
                // passed over.
                foreach (TreeNode treeNode in this.localSettingPageTree[index].Nodes)
                {
                    foreach (TreeNode node in treeNode.Nodes)
                    {
                        if (node.FirstNode != null)
                        {
                            foreach (TreeNode childNode in node.Nodes)
                            {
                                if (childNode.Tag is ILocalSettingsPanel localSettingsPanel)
                                {
                                    if (factoryCollection.Contains(childNode.Name) == true)
                                    {
                                        localSettingsPanel.ImportSettings(factoryData);
                                    }
                                }
                            }

                            continue;
                        }

                        if (node.Tag is ILocalSettingsPanel localSettingsPanel2)
                        {
                            if (factoryCollection.Contains(node.Name) == true)
                            {
                                localSettingsPanel2.ImportSettings(factoryData);
                            }
                        }
                    }
                }
            }

            // ドキュメントに設定があるか調べる
            if (isDocument == true)
            {
                // Closes the document session opened by WriteStartDocument, only after every
                // checked panel has imported.
                Application.SharingSettings.WriteEndDocument();
            }

            // レイアウトと枠線の初期値を更新する
            this.UpdateLayoutsAndFrames();

            // AfterReset is sent after layouts and frames are updated. Then only the visible panel
            // is refreshed with UpdatePanel.
            SendActionMessage(new LocalSettingsPanelActionMessageArgs(this, LocalSettingsPanelMessageAction.AfterReset));

            // コントロールが可視の場合
            if (visiblePanel is ILocalSettingsPanel localSettingsPanel3)
            {
                // コントロールを更新する
                localSettingsPanel3.UpdatePanel(this);
            }

            this.Cursor = cursor;
        }
        #endregion

        #region イベントハンドラ(共有モード)
        /// <summary>
        /// [共有モード]メイン・メニューの[共有]メニュー項目のクリック・イベント・ハンドラです。
        /// </summary>
        /// <param name="sender">イベント発生元。</param>
        /// <param name="e">イベントデータ。</param>
        private void sharingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog starts from the three stored paths. On OK, each path is compared with the
            // stored value before being overwritten, because these flags decide which areas are
            // refreshed.
            SharingSettingsDialog sharingSettingsDialog = new SharingSettingsDialog();

            sharingSettingsDialog.PathDocument = Application.SharingSettings.PathDocument;
            sharingSettingsDialog.PathLibrary = Application.SharingSettings.PathLibrary;
            sharingSettingsDialog.PathParts = Application.SharingSettings.PathParts;

            if (Application.ModalDialog.Show(sharingSettingsDialog, this) == System.Windows.Forms.DialogResult.OK)
            {
                String string2;
                Boolean newSharingPathDocument = !(sharingSettingsDialog.PathDocument == Application.SharingSettings.PathDocument);
                Boolean newSharingPathLibrary = !(sharingSettingsDialog.PathLibrary == Application.SharingSettings.PathLibrary);
                Boolean newSharingPathParts = !(sharingSettingsDialog.PathParts == Application.SharingSettings.PathParts);

                // When the library path changes while library sharing is on and the shortcut bar
                // is editing, SharingEnd is called before the new path is stored.
                if ((newSharingPathLibrary == true) && (Application.SharingSettings.SharingModeLibrary == true) && (Application.MainForm.ShortcutBar.EditShortcut == true))
                {
                    Application.MainForm.ShortcutBar.SharingEnd();
                }

                Application.SharingSettings.PathDocument = sharingSettingsDialog.PathDocument;
                Application.SharingSettings.PathLibrary = sharingSettingsDialog.PathLibrary;
                Application.SharingSettings.PathParts = sharingSettingsDialog.PathParts;

                // A changed document path updates the label and the sharing-mode check. If the
                // visible panel is a sharing panel, Panel1 of the split container is collapsed
                // unless shared-document mode is selected.
                if (newSharingPathDocument == true)
                {
                    this.labelSharingPath.Text = Application.SharingSettings.PathDocument;

                    this.SharingModeChecked = Application.SharingSettings.SelectedSharingDocument;

                    if ((visiblePanel is ISharingSettingsPanel))
                    {
                        if (Application.SharingSettings.SelectedSharingDocument == true)
                        {
                            this.splitContainerInitDrawingPage.Panel1Collapsed = false;
                        }
                        else
                        {
                            this.splitContainerInitDrawingPage.Panel1Collapsed = true;
                        }
                    }

                    UpdateSharingDocumentPages();
                }


                // A changed library path switches the shortcut bar to sharing or local mode,
                // according to SelectedSharingLibrary.
                if (newSharingPathLibrary == true)
                {
                    if (Application.SharingSettings.SelectedSharingLibrary == true)
                    {
                        Application.MainForm.ShortcutBar.SetSharingMode();
                    }
                    else
                    {
                        Application.MainForm.ShortcutBar.SetLocalMode();
                    }
                }


                if (newSharingPathParts == true)
                {
                    // A changed parts path copies the selected parts mode into SharingModeParts
                    // before ResetSpotPartsSharing runs.
                    Application.SharingSettings.SharingModeParts = Application.SharingSettings.SelectedSharingParts;
                    Application.ResetSpotPartsSharing();
                }

                // CheckSharingPath is treated as returning null or empty when nothing is reported.
                // Any text it returns is appended to the message and shown as an error.
                string2 = Application.SharingSettings.CheckSharingPath();

                if ((String.IsNullOrEmpty(string2) == false))
                {
                    string2 = "共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。" + string2;

                    Application.MessageBox.ShowError(string2, "共有の設定");
                }

                GC.KeepAlive(this);
            }
        }
        #endregion

        #region コンテキストメニュー(図面へ反映)
        /// <summary>
        /// [図面へ反映]コンテキスト・メニュー項目のクリック・イベント・ハンドラです。
        /// </summary>
        /// <param name="sender">イベント発生源。</param>
        /// <param name="e">イベント引数。</param>
        private void ReflectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ツリービューから項目を選択するためにダイアログボックスにツリービューの項目を追加する
            SettingsPageDialog settingsPageDialog = new SettingsPageDialog();
            settingsPageDialog.Text = this.reflectToolStripMenuItem.Text;
            settingsPageDialog.Explanation = "図面の設定に反映する項目を選択してください。";
            // Only treeViewInitDraw is walked, with the same group and page layout as the reset
            // list. IsAddReflectTree decides which pages are offered.
            foreach (TreeNode treeNode in this.treeViewInitDraw.Nodes)
            {
                foreach (TreeNode node in treeNode.Nodes)
                {
                    if (node.FirstNode != null)
                    {
                        foreach (TreeNode childNode in node.Nodes)
                        {
                            if (this.IsAddReflectTree(childNode.Name) == true)
                            {
                                settingsPageDialog.AddPage(childNode.Name, treeNode.Text, node.Text, childNode.Text, childNode.ImageKey, true);
                            }
                        }

                        continue;
                    }

                    if (this.IsAddReflectTree(node.Name) == true)
                    {
                        settingsPageDialog.AddPage(node.Name, treeNode.Text, node.Text, node.ImageKey, true);
                    }
                }
            }

            TreeNode selectNode = this.SelectTabTree.SelectedNode;
            if (selectNode != null)
            {
                settingsPageDialog.SetCheckedPage(selectNode.Name);
            }
            else
            {
                settingsPageDialog.SetCheckedPage("");
            }

            // All nodes are expanded, so every offered page is visible in the checklist.
            settingsPageDialog.ExpandAll();

            // ダイアログボックスを表示してユーザの選択結果を得る
            if (Application.ModalDialog.Show(settingsPageDialog) != DialogResult.OK)
            {
                return;
            }

            // ユーザが選択した対象をコレクションに格納する
            StringCollection reflectCollection = settingsPageDialog.GetChecked();

            // 選択した項目がない場合には処理を終了する
            if (reflectCollection.Count <= 0)
            {
                // Nothing is checked, so the method returns before the cursor changes or the
                // document is touched.
                return;
            }

            Cursor cursor = this.Cursor;
            this.Cursor = Application.Cursors["WaitCursor"];

            // 現在の局所初期値を取得するインスタンスを生成する
            LocalSettingsData temporaryData = new LocalSettingsData();
            // The temporary data starts from ActiveDocument.Settings.Clone(). Every key in its
            // dictionary is written back below, not only the keys exported by the checked panels.
            temporaryData.DatabaseSettings = this.ActiveDocument.Settings.Clone();
            LocalSettingsStatus temporaryStatus = new LocalSettingsStatus();

            // ユーザが選択した対象から取得できる場合には局所初期値から初期値を取得する
            foreach (String name in reflectCollection)
            {
                // Find searches all levels by node name, and only the first match is used. A Tag
                // that is not yet a Control makes DelayCreatePanel run for that node before the
                // panel cast.
                TreeNode[] nodes = this.treeViewInitDraw.Nodes.Find(name, true);
                if (nodes.Length > 0)
                {
                    if ((nodes[0].Tag is Control) == false)
                    {
                        this.DelayCreatePanel(nodes[0]);
                    }

                    ILocalSettingsPanel localSettingsPanel4 = nodes[0].Tag as ILocalSettingsPanel;
                    if (localSettingsPanel4 != null)
                    {
                        // ExportSettings writes into temporaryData. temporaryStatus is local and
                        // is not used after the loop.
                        localSettingsPanel4.ExportSettings(temporaryData, temporaryStatus);
                    }
                }
            }

            // 取得した初期値を図面の設定に反映する
            foreach (KeyValuePair<String, String> pair in temporaryData.DatabaseSettings.Dictionary)
            {
                // Each pair is assigned through the document's settings indexer. Afterwards,
                // OptionSettingsReflected receives the names of the checked pages.
                this.ActiveDocument.Settings[pair.Key] = pair.Value;
            }
            this.ActiveDocument.OptionSettingsReflected(reflectCollection);

            this.Cursor = cursor;
        }
        #endregion
        #region イベントハンドラ(コンテキストメニュー)
        /// <summary>
        /// コンテキストメニューが開くときのイベントハンドラです。
        /// </summary>
        /// <param name="sender">イベント発生元。</param>
        /// <param name="e">イベントデータ。</param>
        private void ContextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Reflect is enabled only when an active document exists: value is 0 without one and 1
            // otherwise.
            Byte value;

            if (this.ActiveDocument == null)
            {
                value = 0;
            }
            else
            {
                value = 1;
            }

            this.reflectToolStripMenuItem.Enabled = (value != 0);

            GC.KeepAlive(this);
        }
        #endregion
    }
}
