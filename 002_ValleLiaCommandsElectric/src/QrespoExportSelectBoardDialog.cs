/*
 * Shows a tree of boards grouped by classification and lets the user choose which boards to
 * export, remembering the boards left unchecked per classification in the settings. The caller
 * sets ElectricBoardManagementInfo and calls AcquireParameters before showing the dialog, because
 * OnShown builds the tree and marks each board from uncheckedBoardsDict. After the dialog closes,
 * GetSelectedBoards reads the checked board nodes and UpdateParameters merges the tree state back
 * into uncheckedBoardsDict and rewrites the settings keys. Classification nodes are keyed by
 * classification name, which is also the dictionary key and the stored ".Name" value, so all three
 * stay in step.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 出力する盤を選択するダイアログ
    /// </summary>
    public partial class QrespoExportSelectBoardDialog : Form
    {
        #region 変数

        /// <summary>
        /// Source of boards and classifications; if it is still null when the dialog is shown, the
        /// tree stays empty and the tree buttons stay disabled.
        /// </summary>
        public ElectricBoardManagementInfo ElectricBoardManagementInfo;

        /// <summary>
        /// Fields
        /// </summary>
        private List<ElectricBoardManagementInfoBoardItem> boards;

        /// <summary>
        /// チェックがつかなかった盤の辞書
        /// </summary>
        private Dictionary<string, StringCollection> uncheckedBoardsDict;

        /// <summary>
        /// Designer
        /// </summary>
        private Label label1;
        /// <summary>
        /// Top-level nodes are classifications, keyed and labelled by classification name; child
        /// nodes are boards, keyed by board name with the board item in Tag.
        /// </summary>
        private ThreeStateCheckTreeView treeViewBoards;
        private FlatButton buttonSelectAll;
        private FlatButton buttonSelectClear;
        private Button buttonOK;
        private Button buttonCancel;
        private FlatButton buttonCollapse;
        private FlatButton buttonExpand;
        /// <summary>
        /// Disposed in the Designer Dispose override.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public QrespoExportSelectBoardDialog()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            // Created here rather than in OnShown so that AcquireParameters can fill it before the
            // dialog is shown.
            this.uncheckedBoardsDict = new Dictionary<string, StringCollection>();
            // Minimum size is given in 96-DPI units and scaled to the device, so 246x162 grows on
            // high-DPI screens.
            this.MinimumSize = new System.Drawing.Size(DpiHelper.ToDevice(246), DpiHelper.ToDevice(162));
            // Replaces the borderless style set in InitializeComponent, so the window gets a
            // resizable frame for the size grip.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
        }

        #region 関数

        /// <summary>
        /// ダイアログの表示開始後に呼び出されるイベント
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The tree is built here and not in the constructor, so the info and the unchecked
            // list must both be in place before the dialog is shown.
            if (ElectricBoardManagementInfo != null)
            {
                this.InitializeTreeView();
            }

            // The four tree buttons need at least one classification node; the OK button is
            // enabled separately while boards are added.
            bool hasNodes = 0 < this.treeViewBoards.Nodes.Count ? true : false;
            this.buttonExpand.Enabled = hasNodes;
            this.buttonCollapse.Enabled = hasNodes;
            this.buttonSelectAll.Enabled = hasNodes;
            this.buttonSelectClear.Enabled = hasNodes;
        }

        /// <summary>
        /// 選択された盤管理図形アイテムを取得する
        /// </summary>
        /// <returns></returns>
        public List<ElectricBoardManagementInfoBoardItem> GetSelectedBoards()
        {
            // Only classifications whose state is Checked or MixedChecked are searched, and inside
            // them only checked children whose Tag is a board item are taken. The result follows
            // tree order, classification order first, then BoardSorter order. It is empty if the
            // tree was never built.
            List<ElectricBoardManagementInfoBoardItem> selectedBoards = new List<ElectricBoardManagementInfoBoardItem>();

            foreach (TreeNode classNode in this.treeViewBoards.Nodes)
            {
                ThreeStateCheckTreeView.CheckBoxState stateCheck = this.treeViewBoards.GetCheckBoxState(classNode);
                if (stateCheck == ThreeStateCheckTreeView.CheckBoxState.Checked
                    || stateCheck == ThreeStateCheckTreeView.CheckBoxState.MixedChecked)
                {
                    foreach (TreeNode node in classNode.Nodes)
                    {
                        if (this.treeViewBoards.IsCheckBoxChecked(node))
                        {
                            ElectricBoardManagementInfoBoardItem managementBoardItem = node.Tag as ElectricBoardManagementInfoBoardItem;
                            if (managementBoardItem != null)
                            {
                                selectedBoards.Add(managementBoardItem);
                            }
                        }
                    }
                }
            }
            return selectedBoards;
        }

        /// <summary>
        /// パラメータの取得
        /// </summary>
        /// <param name="drawingSettings"></param>
        public void AcquireParameters(SettingsProvider drawingSettings)
        {
            // Cleared first so that calling this again replaces the earlier data instead of
            // merging with it.
            this.uncheckedBoardsDict.Clear();

            // チェックを外した盤分類の盤の名前のパラメータを取得
            string tagBase = "Cmd.Electric.QrespoExport.Unchecked.Class";

            // Keys are the base plus "Count", then per classification "Class{ci}.Name",
            // "Class{ci}.ItemCount" and "Class{ci}.Item{bi}"; for ci = 0, bi = 2 the board key is
            // "Cmd.Electric.QrespoExport.Unchecked.Class0.Item2".
            int numClass = drawingSettings.GetInt32(tagBase + "Count", 0);

            for (int ci = 0; ci < numClass; ++ci)
            {
                string classBase = tagBase + ci;
                string nameClass = drawingSettings.GetString(classBase + ".Name", "");
                // Entries with an empty name are skipped. If two entries share a name, the later
                // one replaces the earlier one.
                if (!string.IsNullOrEmpty(nameClass))
                {
                    StringCollection uncheckedBoardNames = new StringCollection();
                    int numBoard = drawingSettings.GetInt32(classBase + ".ItemCount", 0);
                    for (int bi = 0; bi < numBoard; ++bi)
                    {
                        string tagBaseName = classBase + ".Item" + bi.ToString();
                        string boardName = drawingSettings.GetString(tagBaseName, "");
                        // Empty and repeated board names are dropped, so each name appears once
                        // per classification.
                        if (!string.IsNullOrEmpty(boardName) && !uncheckedBoardNames.Contains(boardName))
                        {
                            uncheckedBoardNames.Add(boardName);
                        }
                    }
                    // A classification whose list ends up empty, such as one stored with ItemCount
                    // 0, is left out of the dictionary.
                    if (0 < uncheckedBoardNames.Count)
                    {
                        this.uncheckedBoardsDict[nameClass] = uncheckedBoardNames;
                    }
                }
            }
        }

        /// <summary>
        /// パラメータの更新
        /// </summary>
        /// <param name="drawingSettings"></param>
        /// <returns></returns>
        public bool UpdateParameters(SettingsProvider drawingSettings)
        {
            bool settingsChanged = false;

            StringCollection removeClasses = new StringCollection();
            foreach (TreeNode node in this.treeViewBoards.Nodes)
            {
                // Unchecked and MixedChecked classifications go on to UpdateUncheckedBoardsInfo;
                // any other state counts as fully checked, and that classification's saved list is
                // queued for removal.
                switch (this.treeViewBoards.GetCheckBoxState(node))
                {
                    case ThreeStateCheckTreeView.CheckBoxState.Unchecked:
                    case ThreeStateCheckTreeView.CheckBoxState.MixedChecked:
                        break;

                    default:
                        removeClasses.Add(node.Name);
                        // Skips the update call, so nothing is merged for a fully checked
                        // classification.
                        continue;
                }
                if (this.UpdateUncheckedBoardsInfo(node))
                {
                    settingsChanged = true;
                }
            }

            // Each queued removal sets settingsChanged even if the name had no entry, so any fully
            // checked classification causes a rewrite.
            foreach (string removeClass in removeClasses)
            {
                this.uncheckedBoardsDict.Remove(removeClass);
                settingsChanged = true;
            }

            if (settingsChanged)
            {
                string tagBase = "Cmd.Electric.QrespoExport.Unchecked.Class";

                // 一度クリアする
                drawingSettings.RemoveStartsWith(tagBase);

                // Classifications are renumbered from 0 in dictionary order. Entries for
                // classifications missing from this tree are written again unchanged. A list
                // emptied by UpdateUncheckedBoardsInfo is written with ItemCount 0 and dropped on
                // the next load.
                int numClass = 0;
                foreach (string className in this.uncheckedBoardsDict.Keys)
                {
                    string classBase = tagBase + numClass;
                    drawingSettings.set_String(classBase + ".Name", className);

                    int numBoard = 0;
                    foreach (string boardName in this.uncheckedBoardsDict[className])
                    {
                        string boardBase = classBase + ".Item" + numBoard;
                        drawingSettings.set_String(boardBase, boardName);
                        numBoard++;
                    }

                    drawingSettings.set_Int32(classBase + ".ItemCount", numBoard);

                    numClass++;
                }

                drawingSettings.set_Int32(tagBase + "Count", numClass);
            }
            // True exactly when the settings were rewritten.
            return settingsChanged;
        }

        /// <summary>
        /// ツリーの初期化
        /// </summary>
        private void InitializeTreeView()
        {
            // 上段配線用配電盤を除く、盤種別／盤分類毎の盤を取得
            Dictionary<uint, List<ElectricBoardManagementInfoBoardItem>> boardItems
                = new Dictionary<uint, List<ElectricBoardManagementInfoBoardItem>>();

            foreach (ElectricBoardManagementInfoBoardItem boardItem in this.ElectricBoardManagementInfo.BoardItems)
            {
                // Only boards of the distribution type that have at least one child circuit are
                // listed. Boards whose classification lookup returns null are skipped.
                if (boardItem.IsDistributionBoardType && 0 < boardItem.GetChildCircuitIDs().Count)
                {
                    ElectricBoardClassificationItem boardClassItem
                        = this.ElectricBoardManagementInfo[boardItem.BoardClassificationID];
                    if (boardClassItem != null)
                    {
                        if (!boardItems.ContainsKey(boardClassItem.ID))
                        {
                            boardItems[boardClassItem.ID] = new List<ElectricBoardManagementInfoBoardItem>();
                        }
                        boardItems[boardClassItem.ID].Add(boardItem);
                    }
                }
            }

            // 盤分類順にノード追加
            foreach (ElectricBoardClassificationItem boardClass in this.ElectricBoardManagementInfo.BoardClassificationItems)
            {
                // Nodes follow the order of BoardClassificationItems, and classifications with no
                // qualifying board get no node.
                if (boardItems.ContainsKey(boardClass.ID))
                {
                    // 分類の表示名、名前を記録
                    string classDisplayName = boardClass.Name;

                    // 盤種別／盤分類を登録
                    TreeNode classNode = this.treeViewBoards.Nodes.Add(classDisplayName, classDisplayName);

                    // チェックボックスを表示されないように設定
                    // ツリーの見た目にバラつきがでるのでとりあえず
                    treeViewBoards.SetCheckBox(classNode, false);

                    // 盤分類に基づいて、盤をソート
                    BoardSorter boardSorter = new BoardSorter();
                    // ClassItem must be set before sorting, since Compare reads its BoardOrder.
                    boardSorter.ClassItem = boardClass;
                    boardItems[boardClass.ID].Sort(boardSorter);

                    foreach (ElectricBoardManagementInfoBoardItem boardItem in boardItems[boardClass.ID])
                    {
                        // 盤の名前を記録
                        string itemName = boardItem.Name;

                        // When two boards in one classification share a name, only the first after
                        // sorting gets a node.
                        if (!classNode.Nodes.ContainsKey(itemName))
                        {
                            // ツリーに盤追加
                            string childDisplayName = boardItem.Name;
                            TreeNode childNode = classNode.Nodes.Add(childDisplayName, childDisplayName);
                            childNode.Tag = boardItem;

                            // 保持しているチェック無し一覧に存在していれば、Unckeckを設定
                            bool isChecked = true;
                            // A board starts checked unless its name is in the saved list for its
                            // classification name.
                            if (this.uncheckedBoardsDict.ContainsKey(boardClass.Name))
                            {
                                string nameBoardItem = boardItem.Name;
                                if (this.uncheckedBoardsDict[boardClass.Name].Contains(nameBoardItem))
                                {
                                    isChecked = false;
                                }
                            }
                            this.treeViewBoards.SetCheckBox(childNode, isChecked);
                            // Set once any board node is added; after that the click handlers
                            // recompute it from the tree.
                            this.buttonOK.Enabled = true;
                        }
                    }
                }
            }
            // Runs once, after every child has its state, instead of once for each node.
            this.treeViewBoards.UpdateCheckBoxByChildNode();
            this.treeViewBoards.ExpandAll();
        }

        /// <summary>
        /// チェックが入った項目があるかを返す
        /// </summary>
        /// <returns></returns>
        private bool ContainsCheckedNode()
        {
            // Looks only at classification-level states: true if any is Checked or MixedChecked,
            // false for an empty tree.
            foreach (TreeNode node in this.treeViewBoards.Nodes)
            {
                ThreeStateCheckTreeView.CheckBoxState stateCheck = this.treeViewBoards.GetCheckBoxState(node);
                switch (stateCheck)
                {
                    case ThreeStateCheckTreeView.CheckBoxState.Checked:
                    case ThreeStateCheckTreeView.CheckBoxState.MixedChecked:
                        return true;

                    default:
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// チェックがつかなかった盤の情報を更新する
        /// </summary>
        /// <param name="node">盤種別／盤分類ノード</param>
        /// <returns>更新の有無</returns>
        private bool UpdateUncheckedBoardsInfo(TreeNode node)
        {
            // True only if the saved list for this classification actually changed.
            bool result = false;
            StringCollection uncheckedBoards = new StringCollection();

            // チェックが全てついてない状態の場合は、以前にチェックを外した図形が残っているか
            if (this.uncheckedBoardsDict.ContainsKey(node.Name))
            {
                // 以前にチェックを外した図形があったら、再登録
                uncheckedBoards.AddRange(this.uncheckedBoardsDict[node.Name]);
            }

            // チェックを外した盤を追加
            foreach (TreeNode childNode in node.Nodes)
            {
                ElectricBoardManagementInfoBoardItem boardItem = childNode.Tag as ElectricBoardManagementInfoBoardItem;
                if (boardItem != null)
                {
                    // A checked board leaves the list and a board in any other state joins it.
                    // Example: saved {A, B}, tree with A checked, B unchecked and C unchecked
                    // gives {B, C} and true.
                    if (this.treeViewBoards.GetCheckBoxState(childNode) == ThreeStateCheckTreeView.CheckBoxState.Checked)
                    {
                        // 配列に存在するか
                        if (uncheckedBoards.Contains(boardItem.Name))
                        {
                            // 同じ盤が配列にあれば削除
                            uncheckedBoards.Remove(boardItem.Name);
                            result = true;
                        }
                    }
                    else
                    {
                        // 同じ盤が配列になければ追加
                        if (!uncheckedBoards.Contains(boardItem.Name))
                        {
                            uncheckedBoards.Add(boardItem.Name);
                            result = true;
                        }
                    }
                }
            }

            if (result)
            {
                // A non-empty list replaces the entry. An empty list clears the existing
                // collection in place, so the key stays and is later written with ItemCount 0.
                if (0 < uncheckedBoards.Count)
                {
                    this.uncheckedBoardsDict[node.Name] = uncheckedBoards;
                }
                else
                {
                    if (this.uncheckedBoardsDict.ContainsKey(node.Name))
                    {
                        this.uncheckedBoardsDict[node.Name].Clear();
                    }
                }
            }
            return result;
        }
        #endregion

        #region イベント

        /// <summary>
        /// チェックを付け外しした時にOKボタンの使用可否を切り替えます.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewBoards_CheckBoxClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Each tree event here recomputes OK from the tree, so OK is disabled whenever no
            // classification has any checked board.
            this.buttonOK.Enabled = this.ContainsCheckedNode();
        }
        /// <summary>
        /// 全てにチェックを付けた時にOKボタンのEnabledを設定します.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewBoards_CheckAllButtonClick(object sender, EventArgs e)
        {
            // Same check after the check-all button, which may have nothing to check.
            this.buttonOK.Enabled = this.ContainsCheckedNode();
        }

        /// <summary>
        /// 全てのチェックを外した時にOKボタンのEnabledを設定します.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewBoards_UnCheckAllButtonClick(object sender, EventArgs e)
        {
                // After uncheck-all, this normally disables OK.
                this.buttonOK.Enabled = this.ContainsCheckedNode();
        }
        #endregion

        /// <summary>
        /// 盤分類の盤の並び順に従って盤を並べ替える
        /// </summary>
        private class BoardSorter : IComparer<ElectricBoardManagementInfoBoardItem>
        {
            /// <summary>
            /// 盤分類
            /// </summary>
            public ElectricBoardClassificationItem ClassItem;

            /// <summary>
            /// 比較
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <returns></returns>
            public virtual int Compare(ElectricBoardManagementInfoBoardItem x, ElectricBoardManagementInfoBoardItem y)
            {
                // Boards found in BoardOrder sort by their position and come before boards not
                // found; boards not found compare equal. Example: BoardOrder [7, 3], x.ID 3 and
                // y.ID 7 give 1 - 0 = 1, so y sorts first. List.Sort is not stable, so the order
                // among boards not found is not kept.
                List<uint> boardOrder = this.ClassItem.BoardOrder;
                int indexX = boardOrder.IndexOf(x.ID);
                int indexY = boardOrder.IndexOf(y.ID);

                if (0 <= indexX)
                {
                    if (indexY < 0)
                    {
                        return -1;
                    }
                    return indexX - indexY;
                }
                if (0 <= indexY)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
