/*
 * Partial form code for the parts-creation dialog: it reads and writes dialog state through
 * properties, reorders and adds tabs and list entries, builds tab icons, edits user part icons,
 * switches custom-folder mode and syncs the data-type radio buttons. The link between the UI and
 * the data is the TreeID: each tab page's Name and each list item's Key hold a TreeID. The
 * matching tree is found under Arg.SelectTreeDialog or the selected tab's tree. Any change to tree
 * order or mode clears bfSelTabID and bfSelListID and then rebuilds through SetTabPage or
 * tabControlParts_SelectedIndexChanged, so the change shows up. Writes to shared data run between
 * Application.SharingSettings.WriteStartParts and WriteEndParts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Geometries;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 部材作成ダイアログ
    /// </summary>
    public partial class SpotPartsCreateDialog : Form
    {

        #region 変数（Variable）



        #endregion

        #region プロパティ

        /// <summary>
        /// デバック情報表示のプロパティ
        /// </summary>
        private bool IsShowDebugPanel
        {
            get
            {
                // The debug toggle has no field of its own; its value is the flat button's Checked
                // state. GC.KeepAlive(this), used throughout this class, keeps the form reachable
                // until the control has been read or written.
                bool isChecked = flatButtonDebugInformation.Checked;
                GC.KeepAlive(this);
                return isChecked;
            }
            set
            {
                flatButtonDebugInformation.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 表示言語
        /// </summary>
        public SpotPartsTreeLanguage LanguageType
        {
            get
            {
                // 現在の項目
                int selectIndex = languageComboBox.SelectedIndex;
                // A negative SelectedIndex, meaning nothing is selected, is read as the first
                // item.
                if (selectIndex < 0)
                    selectIndex = 0;

                // リストが０
                if (languageComboBox.Items.Count == 0)
                {
                    // An empty list returns JP before any index is used, so Items[0] is never read
                    // on an empty list.
                    GC.KeepAlive(this);
                    return SpotPartsTreeLanguage.JP;
                }

                // 指定の項目の言語
                SpotPartsTreeLanguage value = SpotPartsTreeLanguage.JP;
                // An item that is not a ValueListItem leaves the result at JP. Otherwise the
                // item's Value string is parsed as an enum name.
                ValueListItem valueListItem = languageComboBox.Items[selectIndex] as ValueListItem;
                if (valueListItem != null)
                    value = StringConvert.ToEnum<SpotPartsTreeLanguage>(valueListItem.Value);
                GC.KeepAlive(this);
                return value; 
            }
            set
            {
                // 表示言語
                int itemIndex = 0;

                // 一致する項目を探す
                while (itemIndex < languageComboBox.Items.Count)
                {
                    // 項目
                    ValueListItem valueListItem = languageComboBox.Items[itemIndex] as ValueListItem;
                    if (valueListItem != null)
                    {
                        // 指定と一致
                        SpotPartsTreeLanguage languageType = (SpotPartsTreeLanguage)value;
                        // The enum name is compared with the item's Value, the same string the
                        // getter parses. Setting a language that is in the list and then reading
                        // it back gives the same value.
                        if (valueListItem.Value == languageType.ToString())
                            break;
                    }
                    itemIndex++;
                }
                // If the loop finished with itemIndex equal to Items.Count, no item matched and
                // the first item is selected. For example, asking for a language that is not in
                // the list selects index 0.
                int selectIndex;
                // 候補が一件もない
                if (itemIndex == languageComboBox.Items.Count)
                {
                    selectIndex = 0;
                }
                // 言語が候補にある
                else
                {
                    selectIndex = itemIndex;
                }
                // 選択を決める
                languageComboBox.SelectedIndex = selectIndex;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// データ共有のチェック状態
        /// </summary>
        public bool IsSharingChecked
        {
            get
            {
                bool isChecked = checkBoxSharing.Checked;
                GC.KeepAlive(this);
                return isChecked;
            }
        }
        #endregion

        #region ツリー移動(MoveTreeList, MoveTreeTab)
        /// <summary>
        /// [パーツ登録]タブの移動
        /// </summary>
        /// <param name="indexBf"></param>
        /// <param name="indexAf"></param>
        /// <returns></returns>
        private int MoveTreeTab(int indexBf, int indexAf)
        {
            // 選択ツリー
            SpotPartsTree treeParent = Arg.SelectTreeDialog;

            // 移動元
            int indexBfTree = GetTreeIndex(treeParent, tabControlParts.TabPages[indexBf].Name);
            // 移動先
            int indexAfTree = GetTreeIndex(treeParent, tabControlParts.TabPages[indexAf].Name);
            // Tab page names hold TreeIDs, as set in CreateTabPages, so both tab indexes are
            // mapped to child positions in the selected tree. GetTreeIndex returns -1 when no
            // child matches.
            if (0 <= indexBfTree && 0 <= indexAfTree)
            {
                // パーツリストならば移動
                SpotPartsTree treeBf = treeParent[indexBfTree];
                SpotPartsTree treeAf = treeParent[indexAfTree];
                // The move happens only when both ends are user parts tabs. Otherwise control
                // falls through and the current SelectedIndex is returned, so the caller keeps the
                // tab where it was.
                if (treeBf != null && treeBf.IsUserPartsTab() && treeAf != null && treeAf.IsUserPartsTab())
                {
                    // 修正
                    SpotPartsTree tree = treeParent[indexBfTree];
                    // indexAfTree was found before the removal. Moving from 1 to 3 in [A,B,C,D]
                    // removes B to get [A,C,D], then inserts at 3 to get [A,C,D,B].
                    treeParent.Remove(tree);
                    treeParent.Insert(indexAfTree, tree);
                    SetArgDefault(tree);                                                        // TreeIDのシフトのためArgの選択状態をクリアする

                    // クリア
                    bfSelTabID = "";                                                            // 次回表示するように

                    // 移動したタブを表示 
                    SetTabPage();

                    // SetTabPage has rebuilt the tabs in the new tree order, so indexAf is
                    // returned as the tab to select.
                    return indexAf;
                }
            }

            // 移動せず
            int selectedIndex = tabControlParts.SelectedIndex;
            // Nothing moved, so the selection the tab control already has is returned.
            GC.KeepAlive(this);
            return selectedIndex;
        }
        /// <summary>
        /// [部材登録]リストの移動
        /// </summary>
        /// <param name="indexBf"></param>
        /// <param name="indexAf"></param>
        /// <returns></returns>
        private int MoveTreeList(int indexBf, int indexAf)
        {
            // 選択タブ
            SpotPartsTree tree = GetSelectTreeTab();

            // 移動元
            FlatButtonListBox.ItemData itemListBfTree = listBoxParts.Items[indexBf] as FlatButtonListBox.ItemData;
            // 移動先
            FlatButtonListBox.ItemData itemListAfTree = listBoxParts.Items[indexAf] as FlatButtonListBox.ItemData;
            // Each list item's Key holds the child's TreeID. An item that is not
            // FlatButtonListBox.ItemData stops the move.
            if (itemListBfTree != null && itemListAfTree != null)
            {
                int indexBfTree = GetTreeIndex(tree, itemListBfTree.Key);
                int indexAfTree = GetTreeIndex(tree, itemListAfTree.Key);
                if (0 <= indexBfTree && 0 <= indexAfTree)
                {
                    // 修正
                    SpotPartsTree child = tree[indexBfTree];
                    tree.Remove(child);
                    tree.Insert(indexAfTree, child);
                    SetArgDefault(child);                                                   // TreeIDのシフトのためArgの選択状態をクリアする

                    // クリア
                    bfSelTabID = "";                                                        // 次回表示するように

                    // 移動したタブを表示
                    tabControlParts_SelectedIndexChanged(null, null);
                }
            }
            // indexAf is returned whether or not the tree was changed, so the list selection
            // follows the drop position either way.
            return indexAf;
        }
        /// <summary>
        /// 「部材登録」タブの追加
        /// </summary>
        /// <returns></returns>
        private bool AddTab()
        {
            // ダイアログ：タブ追加
            var dialog = new UserPartsCreateTabDialog(true);
            // The dialog gets a new, empty tree. It is added to the parent only after the user
            // confirms with OK.
            dialog.Arg = Arg;
            dialog.TreeParent = Arg.SelectTreeDialog;
            SpotPartsTree treeTab = new SpotPartsTree();
            dialog.TreeTab = treeTab;
            SpotPartsTree treeParent = dialog.TreeParent;

            // The tab gets a name that is unique among the parent's children, based on "タブ".
            if (treeParent != null && treeTab != null)
            {
                // 名前
                dialog.TreeTab.Name = treeParent.GetUniqueName("タブ");

                // ダイアログを開く
                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    // Arg.DataChangeing stays true while the tree and the tab pages are changed,
                    // and is cleared before the selection handler is called by hand. The new page
                    // goes in at TabCount - 1, just before the last tab. With four tabs it goes to
                    // index 3 and the last tab moves to 4.
                    Arg.DataChangeing = true;

                    // 追加場所（追加ボタンの左）
                    int insertIndex = tabControlParts.TabCount - 1;

                    // タブを追加
                    dialog.TreeParent.Add(dialog.TreeTab);

                    // リストを自動作成
                    SpotPartsTree tree = dialog.TreeTab.AddByName("リスト");
                    // A design symbol tab gets a "リスト" child set up as a DesignSymbolCtrl control.
                    // Any other tab gets a "フォルダ" child under its list.
                    if (Arg.IsUserDesignSymbolTab)
                    {
                        // 図記号
                        if (tree != null)
                        {
                            tree.CtrlType = "Ctrl";
                            tree.CtrlClass = "DesignSymbolCtrl";
                        }
                    }
                    else
                    {
                        // 部材リスト
                        tree.AddByName("フォルダ");
                    }

                    // タブページを作成
                    TabPage controlTab = CreateTabPages(dialog.TreeTab);

                    // タブ追加
                    tabControlParts.TabPages.Insert(insertIndex, controlTab);

                    // タブのイメージ
                    SetTabImages();

                    // 追加したタブを表示
                    tabControlParts.SelectedIndex = insertIndex;

                    // 紐付けを解除
                    Arg.DataChangeing = false;

                    // 移動したタブを表示
                    tabControlParts_SelectedIndexChanged(null, null);
                    // True only when OK was pressed and the tab was built; cancel returns false
                    // just below.
                    return true;
                }
                return false;
            }
            GC.KeepAlive(this);
            // Reached only when there is no selected parent tree.
            return false;
        }

        /// <summary>
        /// タブページを作成
        /// </summary>
        /// <param name="tree">作成タブツリー</param>
        /// <returns>タブページ</returns>
        private TabPage CreateTabPages(SpotPartsTree tree)
        {
            // 作成
            TabPage controlTab = new TabPage();
            // The Name is the TreeID. GetSelectTreeTab, SetTabImages and MoveTreeTab all find the
            // page's tree by this value.
            controlTab.Name = tree.TreeID;
            controlTab.Text = tree.Name;
            controlTab.ToolTipText = tree.Name;
            // The padding is given in logical units and scaled by the DPI helper, so it keeps its
            // look at high DPI.
            var padding = Application.DpiHelper.ToDevice(new Padding(1, 3, 3, 2));
            controlTab.Padding = padding;
            controlTab.BackColor = SystemColors.Window;
            // コントロール配置のため、サイズを取得しておく
            controlTab.Height = tabControlParts.DisplayRectangle.Height; 
            controlTab.Width = tabControlParts.DisplayRectangle.Width;

            GC.KeepAlive(this);
            return controlTab;
        }

        /// <summary>
        /// タブのイメージ
        /// </summary>
        private void SetTabImages()
        {
            // index counts the images this method adds. Each tree tab's ImageIndex is taken from
            // it before it goes up, so the n-th tree tab found gets index n.
            int index = 0;

            // 小型アイコンのイメージリスト
            ImageList imageList = Application.Images.CreateSmallIconList();

            // ツリー
            SpotPartsTree treeParent = Arg.SelectTreeDialog;
            // With no selected tree nothing is built, and the tab control keeps its previous
            // ImageList.
            if (treeParent == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 「部品登録」のアイコン
            int tabCount = tabControlParts.TabCount;
            for (int i = 0; i < tabCount; i++)
            {
                TabPage tabPage = tabControlParts.TabPages[i];
                SpotPartsTree tree = treeParent.FindTreeByTreeID(tabPage.Name);
                // Pages whose Name matches no TreeID, such as the trailing add tab, get no image
                // in this loop.
                if (tabPage != null && tree != null)
                {
                    // イメージリストに登録
                    imageList.Images.Add(tree.IconKey, GetSmallIcon(tree));
                    
                    // タブページと関連付け
                    tabPage.ImageIndex = index;
                    index++;
                }
            }

            // 最後の「追加Tab」のアイコン
            if (0 < tabControlParts.TabCount && !Arg.IsDesignSymbolRefParts)
            {
                // The last tab gets an icon only in custom-folder mode or on a maker parts tab,
                // and never for design-symbol reference parts.
                if (Arg.IsFolderCustomMode || Arg.IsMakerPartsTab)
                {
                    int tabIndex = tabControlParts.TabCount - 1;
                    TabPage tabPage = tabControlParts.TabPages[tabIndex];
                    tabPage.ImageIndex = index;
                    if (Arg.IsMakerPartsTab)
                    {
                        // ロゴ
                        string key = "LuminousPlanner";
                        // On maker parts, the logo is added at index and shown on the
                        // second-to-last tab. The download icon goes to index + 1 on the last tab.
                        // For example, with two tree tabs these get icons 0 and 1, the logo 2 and
                        // the download 3.
                        imageList.Images.Add(key, Application.Images.GetSmallIcon("LuminousPlanner_logo"));

                        // 最後から２番目のタブ
                        int tabIndex2 = tabControlParts.TabCount - 2;
                        tabControlParts.TabPages[tabIndex2].ImageIndex = index;

                        // 「ダウンロード」に設定
                        tabPage.ImageIndex = index + 1;
                        key = "Download";
                        imageList.Images.Add(key, Application.Images.GetSmallIcon("Cmd.Parts.SpotPartsCreateDialogDropDown.Import"));
                    }
                    else
                    {
                        // Otherwise the last tab gets the add-tab icon at index, the position its
                        // ImageIndex was given above.
                        string key = "AddTab";

                        // 追加Tab
                        imageList.Images.Add(key, Application.Images.GetSmallIcon("Cmd.Parts.SpotPartsCreateDialog.AddTab"));
                    }
                }
            }

            // The list is assigned only after all images are added, so the indexes set above point
            // into this list.
            tabControlParts.ImageList = imageList;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ツリーの小型アイコンを取得
        /// </summary>
        /// <returns></returns>
        private Image GetSmallIcon(SpotPartsTree tree)
        {
            Image image;
            // The lookup order is: a custom icon from the images cache under IconID + "_s", then
            // the command's icon, then the default user-parts tab icon.
            if (!string.IsNullOrEmpty(tree.IconID))
            {
                // 定型部品
                image = images[tree.IconID + "_s"];
            }
            else if (!string.IsNullOrEmpty(tree.CmdID))
            {
                // 位置決め
                image = Application.SmallImages["Cmd.Parts.SpotPartsCreate." + tree.CmdID];
            }
            else
            {
                image = Application.SmallImages["Cmd.Parts.SpotPartsCreate.TabUserParts"];
            }
            // A blank 16x16 bitmap takes the place of a missing image, so callers never get null.
            if (image == null)
                image = new Bitmap(16, 16);
            GC.KeepAlive(this);
            return image;
        }

        /// <summary>
        /// ツリーの大型アイコンを取得
        /// </summary>
        /// <returns></returns>
        private Image GetLargeIcon(SpotPartsTree tree)
        {
            // Unlike GetSmallIcon, there is no default tab icon here. A tree with neither IconID
            // nor CmdID gets a blank 32x32 bitmap.
            Image image = null;
            if (!string.IsNullOrEmpty(tree.IconID))
            {
                // 定型部品
                image = images[tree.IconID];
            }
            else if (!string.IsNullOrEmpty(tree.CmdID))
            {
                // 位置決め
                image = Application.LargeImages["Cmd.Parts.SpotPartsCreate." + tree.CmdID];
            }
            if (image == null)
                image = new Bitmap(32, 32);
            GC.KeepAlive(this);
            return image;
        }

        /// <summary>
        /// ツリーの初期イメージを取得
        /// </summary>
        /// <returns></returns>
        private Image GetResetIcon(SpotPartsTree tree)
        {
            // This gives the icon to return to when the custom icon is reset. It ignores IconID
            // and uses only the command icon or, for level-1 trees, the user-parts tab icon.
            Image image = null;
            if (!string.IsNullOrEmpty(tree.CmdID))
            {
                // 位置決め
                image = Application.LargeImages["Cmd.Parts.SpotPartsCreate." + tree.CmdID];
            }
            else
            {
                // Only level-1 trees, the tabs, have a default image. Deeper trees without CmdID
                // get a blank bitmap.
                if (tree.Level == 1)
                {
                    // 部材登録Tabのみあり
                    image = Application.LargeImages["Cmd.Parts.SpotPartsCreate.TabUserParts"];
                }
            }
            if (image == null)
                image = new Bitmap(32, 32);
            GC.KeepAlive(this);
            return image;
        }

        /// <summary>
        /// ユーザーパーツのアイコン変更
        /// </summary>
        /// <param name="tree"></param>
        private void EditIcon(SpotPartsTree tree)
        {
            // This does nothing without a parts control, because the preview images for the dialog
            // and for the small icon both come from it.
            if (control != null)
            {
                // ダイアログ:アイコン
                var dialog = new UserPartsCreateIconDialog();
                // The dialog gets the current large icon, a 32x32 preview from the control and the
                // reset image from GetResetIcon.
                dialog.SetIcon(GetLargeIcon(tree), control.GetPreviewImage(32, 32), GetResetIcon(tree));
                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    // 共有データのチェック
                    if (Arg.DlgFileType == PartsSheetFileTypes.UserPartsSharing ||
                        Arg.DlgFileType == PartsSheetFileTypes.MakerPartsSharing ||
                        Arg.DlgFileType == PartsSheetFileTypes.UserPartsDesignSymbolSharing)
                    {
                        // For shared data types, a failed start of the shared write ends the edit
                        // before anything changes, so WriteEndParts is not called either.
                        if (!Application.SharingSettings.WriteStartParts())                 // 部材共有DB期間開始
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                    }

                    // Any exception while removing or saving is caught and dropped, so the shared
                    // write below is still ended.
                    try
                    {
                        // 旧ファイル削除
                        if (!string.IsNullOrEmpty(tree.IconID))
                        {
                            // The cached large and small images are removed under IconKey and
                            // IconKey + "_s" before IconID is replaced.
                            images.Remove(tree.IconKey);
                            images.Remove(tree.IconKey + "_s");
                        }

                        // ID
                        tree.IconID = GUID.NewID;
                        // A new GUID is always given first. On reset it is set back to an empty
                        // string, so GetSmallIcon and GetLargeIcon fall back to the command or
                        // default images.
                        if (dialog.IsReset)
                        {
                            // デフォルト
                            tree.IconID = "";
                        }
                        else
                        {
                            // 登録するファイル名
                            string path;
                            Image image;

                            // 大型アイコン登録
                            path = Arg.PathUserPartsIcon + tree.IconID + ".png";
                            // The large icon is the dialog's result, saved as a PNG file named
                            // after the new IconID in the user parts icon folder.
                            image = dialog.GetIcon();
                            image.Save(path, System.Drawing.Imaging.ImageFormat.Png);

                            // 小型アイコン登録
                            path = Arg.PathUserPartsIcon + tree.IconID + "_s.png";
                            // The small icon is not shrunk from the dialog image. It is a fresh
                            // 16x16 preview from the control, saved with the "_s" suffix that
                            // GetSmallIcon looks up.
                            image = control.GetPreviewImage(16, 16);
                            image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // 共有データのチェック
                    if (Arg.DlgFileType == PartsSheetFileTypes.UserPartsSharing ||
                        Arg.DlgFileType == PartsSheetFileTypes.MakerPartsSharing ||
                        Arg.DlgFileType == PartsSheetFileTypes.UserPartsDesignSymbolSharing)
                    {
                        // 部材共有DB期間終了
                        Application.SharingSettings.WriteEndParts();
                    }
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region メンバ（Member)

        /// <summary>
        /// 選択中のタブのツリー
        /// </summary>
        /// <returns></returns>
        private SpotPartsTree GetSelectTreeTab()
        {
            // 選択ツリー
            SpotPartsTree treeParent = Arg.SelectTreeDialog;
            // Returns null when there is no selected parent tree or no selected tab. Otherwise it
            // finds the tree whose TreeID equals the selected page's Name.
            if (treeParent != null && 0 <= tabControlParts.SelectedIndex)
            {
                // 選択タブ
                TabPage tabPartie = tabControlParts.TabPages[tabControlParts.SelectedIndex];
                // 定型部品ツリー
                SpotPartsTree tree = treeParent.FindTreeByTreeID(tabPartie.Name);
                GC.KeepAlive(this);
                return tree;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 選択中のリストのツリー
        /// </summary>
        /// <returns></returns>
        private SpotPartsTree GetSelectTreeList()
        {
            SpotPartsTree tree = GetSelectTreeTab();
            // This works like GetSelectTreeTab one level down. The selected list item's Key is
            // looked up under the selected tab's tree.
            if (tree != null && 0 <= listBoxParts.SelectedIndex)
            {
                // 選択項目
                FlatButtonListBox.ItemData itemData = listBoxParts.Items[listBoxParts.SelectedIndex] as FlatButtonListBox.ItemData;
                // 定型部品ツリー
                SpotPartsTree child = tree.FindTreeByTreeID(itemData.Key);
                GC.KeepAlive(this);
                return child;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// ツリー位置
        /// </summary>
        /// <param name="treeParent"></param>
        /// <param name="treeID"></param>
        /// <returns></returns>
        private int GetTreeIndex(SpotPartsTree treeParent, string treeID)
        {
            // A linear search by TreeID. With duplicate IDs the first match wins, and -1 means
            // none was found.
            for (int i = 0; i < treeParent.Count; i++)
            {
                if (treeID == treeParent[i].TreeID)
                {
                    return i;
                }
            }
            GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// Argにデフォルトパスを設定する
        /// </summary>
        /// <param name="tree">[部材]タブ被選択のツリー</param>
        private void SetArgDefault(SpotPartsTree tree)
        {
            // 自コントロールにフルパスを要求
            if (control != null)
            {
                // 自選択
                control.SetArgDefault();
            }
            else
            {
                // 選択状態あるツリー
                SpotPartsTree selectTree = GetSelectTreeList();
                // Without a parts control, the selected list entry is used, or the selected tab if
                // no entry is selected, to set Arg's default path with empty type and matrix
                // strings.
                if (selectTree == null)
                {
                    selectTree = GetSelectTreeTab();
                }
                if (selectTree != null)
                {
                    // 図記号種類
                    string designSymbolType = "";

                    // マトリックスは従来無しとする
                    string matrix = "";

                    // 選択状態のツリーから取得
                    Arg.SetDefault(selectTree.FullPath, designSymbolType, matrix);
                }
            }

            // 移動したツリーのパスでデフォルトを更新
            if (tree != null)
            {
                // When a default path exists, it is rewritten so that its leading segments follow
                // the moved tree's new FullPath.
                if (!string.IsNullOrEmpty(Arg.DefaultTreePath))
                {
                    string treePath = "";							        // デフォルトパスの重複しないツリー位置
                    string currentTreeID = Arg.DefaultFullID;
                    string[] currentOtherIDs = Arg.DefaultTreePath.Split('\\');         // 選択中ツリー
                    string[] otherIDs = tree.FullPath.Split('\\');			            // 今あるツリー
                    // Segments come from the moved tree's path for as deep as it goes, and from
                    // the old default path after that. Tree "A\B" with default "A\X\Y" gives
                    // "A\B\Y".
                    for (int i = 0; i < otherIDs.Length || i < currentOtherIDs.Length; i++)
                    {
                        if (0 < i)
                        {
                            treePath += "\\";
                        }
                        if (i < otherIDs.Length)
                        {
                            treePath += otherIDs[i];
                        }
                        else if (i < currentOtherIDs.Length)
                        {
                            treePath += currentOtherIDs[i];
                        }
                    }

                    // マトリックスは従来無しとする
                    string matrix = "";

                    // The merged path is stored with Arg.DefaultFullID as the second argument,
                    // where the earlier call passes the design symbol type.
                    Arg.SetDefault(treePath, currentTreeID, matrix);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// チェック状態の変更
        /// </summary>
        private void CheckBoxChanged()
        {
            // 言語が登録済み
            if (languageComboBox.Items.Count != 0)
            {
                // The language box is shown whenever it has entries. The parts data types below
                // hide it again.
                languageComboBox.Visible = true;
            }

            // 有効化データを比較
            switch (Arg.DlgFileType)
            {
                case PartsSheetFileTypes.UserParts:
                case PartsSheetFileTypes.MakerParts:
                case PartsSheetFileTypes.UserPartsDesignSymbol:
                case PartsSheetFileTypes.UserPartsSharing:
                case PartsSheetFileTypes.MakerPartsSharing:
                case PartsSheetFileTypes.UserPartsDesignSymbolSharing:
                    // For user, maker and design-symbol data, and their shared forms, the sharing
                    // check box follows the sharing setting. The customize panel follows
                    // Arg.IsEnabledCustomize, and the system buttons are hidden.
                    checkBoxSharing.Visible = Application.SharingSettings.SelectedSharingParts;
                    // カスタムは機種依存あり
                    panelCustom.Visible = Arg.IsEnabledCustomize;
                    // パーツ登録の場合
                    flatButtonSystemPartsInfoSave.Visible = false;
                    flatButtonSystemDropDown.Visible = false;

                    // 言語は表示しない
                    languageComboBox.Visible = false;
                    labelSharingPath.Visible = IsSharingChecked;
                    break;
                default:
                    checkBoxSharing.Visible = false;
                    panelCustom.Visible = false;
                    labelSharingPath.Visible = false;
                    flatButtonSystemDropDown.Visible = Arg.IsMachineDlg;
                    // The system parts info save button appears only with the "[部材]タブの表示" debug
                    // flag, customizing enabled, a machine dialog and System data.
                    if (Application.get_Debug("[部材]タブの表示") && Arg.IsEnabledCustomize && Arg.IsMachineDlg)
                    {
                        switch (Arg.DlgFileType)
                        {
                            case PartsSheetFileTypes.System:
                                flatButtonSystemPartsInfoSave.Visible = true;
                                break;
                            default:
                                flatButtonSystemPartsInfoSave.Visible = false;
                                break;
                        }
                    }
                    else
                    {
                        flatButtonSystemPartsInfoSave.Visible = false;
                    }
                    break;
            }

            // 編集モード切替
            if (flatButtonCustomFolder.Checked)
            {
                // カスタム情報切替
                if (!Arg.IsFolderCustomMode && !Arg.CustomModeStart(false, false))
                {
                    // If entering custom mode fails, the button is unchecked and the method
                    // returns. Arg.IsFolderCustomMode and the tabs stay as they were.
                    flatButtonCustomFolder.Checked = false;
                    GC.KeepAlive(this);
                    return;
                }

                // カスタム表示
                switch (Arg.DlgFileType)
                {
                    default:
                        labelDataSharing.Visible = false;
                        break;
                    case PartsSheetFileTypes.UserPartsSharing:
                    case PartsSheetFileTypes.MakerPartsSharing:
                    case PartsSheetFileTypes.UserPartsDesignSymbolSharing:
                        labelDataSharing.Visible = true;
                        break;
                }
                // In custom mode the shared-data label is visible only for the three sharing
                // types.
                flatButtonCustomFolder.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialog.UserPartsEdit2";

                // カスタムモードなので、パス表示部分を移動
                Point locationLabelSharing = labelDataSharing.Location;
                Point locationSharingPath = labelSharingPath.Location;
                int size = labelDataSharing.Height;
                // The path label is placed just under the shared-data label. With that label at Y
                // 4 and height 15, the path goes to Y 19.
                int y = locationLabelSharing.Y + size;
                Point location = new Point(locationSharingPath.X, y);
                labelSharingPath.Location = location;
            }
            else
            {
                // カスタム情報切替
                if (Arg.IsFolderCustomMode && !Arg.CustomModeEnd())
                {
                    // If leaving custom mode fails, the button is checked again and the method
                    // returns, so the mode and the button stay in step.
                    flatButtonCustomFolder.Checked = true;
                    GC.KeepAlive(this);
                    return;
                }

                // カスタム非表示
                labelDataSharing.Visible = false;
                flatButtonCustomFolder.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialog.UserPartsEdit1";
                // Leaving custom mode collapses the edit panel and removes the tab menu. The list
                // menu is set back only when not editing.
                splitContainerEditList.Panel2Collapsed = true;
                tabControlParts.ContextMenuStrip = null;
                if (!Arg.IsEdit)
                    listBoxParts.ContextMenuStrip = contextMenuStripList;

                // カスタムモードではないので、パス表示部分を、中央表示
                Point locationLabelSharingPath = labelSharingPath.Location;
                // The path is centered in the splitter's first panel. A SplitterDistance of 40 and
                // a label height of 15 give (40-15)*0.5 = 12.5, cut to 12.
                int y = (int)((splitContainerSharing.SplitterDistance - labelSharingPath.Height) * 0.5);
                Point locationSharingPath = new Point(locationLabelSharingPath.X, y);
                labelSharingPath.Location = locationSharingPath;
            }
            // The mode is stored only after a successful switch, since both failure paths return
            // before this line.
            Arg.IsFolderCustomMode = flatButtonCustomFolder.Checked;

            // クリア
            bfSelTabID = "";                                                            // 更新するように
            // With both stored IDs cleared, SetTabPage rebuilds the tabs and the list instead of
            // skipping an unchanged selection.
            bfSelListID = "";                                                           // 更新するように

            // タブを作成
            SetTabPage();

            // 図記号更新
            SpotPartsControl control = this.control;
            if (control != null)
            {
                SpotPartsCommandArg arg = Arg;
                // The control is told about the mode change only when editing with no selection or
                // a mixed selection.
                if (arg.EditNotSelect || arg.EditMixiedSelect)
                    control.PartsEditModeChanged();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// タブを作成する前に、もろもろクリア
        /// </summary>
        private void ClearBeforeSelect()
        {
            // クリア
            bfSelTabID = "";                                                            // 更新するように
            // Clearing the stored IDs and the image cache makes the next selection reload
            // everything. Icons edited earlier are read again from their files.
            bfSelListID = "";                                                           // 更新するように
            images.Clear();

            // クリア（各部材パネルのクリア）
            SpotPartsControl control = this.control;
            if (control != null)
            {
                control.ClearBeforeSelect();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// リスト部分の部品を作成
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="typeName"></param>
        private SpotPartsControl CreateListControl(string assemblyName, string typeName)
        {
            // On any failure, including a created object that is not a SpotPartsControl, the
            // exception is caught, an error box names the type, and null is returned.
            SpotPartsControl control = null;
            try
            {
                // コントロール作成
                control = (SpotPartsControl)AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, typeName);
                // The control fills the left panel of the contents splitter.
                splitContainerContents.Panel1.Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }
            catch (Exception ex)
            {
                string msg1 = "システムエラー";
                string msg = "）の作成ができませんでした。\n";
                Application.MessageBox.Show("コマンド（" + typeName + msg + ex.Message, msg1, MessageBoxButtons.OK, MessageBoxIcon.Error);
                control = null;
            }
            GC.KeepAlive(this);
            return control;
        }

        /// <summary>
        /// Arg.SelectTreeTab にメーカーロゴがあるかを判定
        /// </summary>
        /// <returns></returns>
        private bool CheckManufcturLogo()
        {
            // True only for a machine dialog on a maker parts tab whose icon folder has a file
            // named after the tab's IconID with "_logo.png".
            SpotPartsCommandArg arg = Arg;
            if (arg.SelectTreeTab != null && arg.IsMachineDlg && Arg.IsMakerPartsTab)
            {
                string iconIDMakerLogo = arg.SelectTreeTab.IconID + "_logo.png";
                if (File.Exists(arg.PathUserPartsIcon + iconIDMakerLogo))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// ダイアログ表示イベント（DlgのShwoの後に）
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            // The base runs first so the form's Shown handlers fire before the parts control is
            // told the dialog is visible.
            base.OnShown(e);

            // コントロールに表示を通知
            SpotPartsControl control = this.control;
            if (control != null)
            {
                // The control is notified only if one was created.
                control.OnShownCtrl();
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region ラジオボタン連動
        public void SetRadioType(PartsSheetFileTypes dlgFileType)
        {
            // isChangingRadio is true only while the check states are being set, and is cleared
            // before CallRadioChanged(false) runs once.
            isChangingRadio = true;
            switch (dlgFileType)
            {
                // An unknown type checks nothing, but CallRadioChanged still runs.
                default:
                    break;
                case PartsSheetFileTypes.System:
                    radioButtonDataSystem.Checked = true;
                    break;

                case PartsSheetFileTypes.UserParts:
                    radioButtonDataUser.Checked = true;
                    // Each parts type shares a radio button with its sharing form, and the sharing
                    // check box tells them apart. The two System types leave the check box as it
                    // is.
                    checkBoxSharing.Checked = false;
                    break;

                case PartsSheetFileTypes.UserPartsSharing:
                    radioButtonDataUser.Checked = true;
                    checkBoxSharing.Checked = true;
                    break;

                case PartsSheetFileTypes.MakerParts:
                    radioButtonDataMaker.Checked = true;
                    checkBoxSharing.Checked = false;
                    break;

                case PartsSheetFileTypes.MakerPartsSharing:
                    radioButtonDataMaker.Checked = true;
                    checkBoxSharing.Checked = true;
                    break;

                case PartsSheetFileTypes.SystemDesignSymbol:
                    radioButtonDataSystemDesignSymbol.Checked = true;
                    break;

                case PartsSheetFileTypes.UserPartsDesignSymbol:
                    radioButtonDataUserDesignSymbol.Checked = true;
                    checkBoxSharing.Checked = false;
                    break;

                case PartsSheetFileTypes.UserPartsDesignSymbolSharing:
                    radioButtonDataUserDesignSymbol.Checked = true;
                    checkBoxSharing.Checked = true;
                    break;
            }
            isChangingRadio = false;

            // Radio handling is called once, after all check states are set, so the handlers never
            // see a half-set pair such as a new radio button with the old sharing flag.
            CallRadioChanged(false);
        }
        #endregion

    }
}
