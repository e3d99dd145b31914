/*
 * Provides a parts-selection control that shows a SpotPartsTree as a folder tree in the upper pane
 * and, below it, the parts of the selected folder in a multi-column list. OnInitializeCtrl builds
 * the nodes recursively through AddTreeNode, which also records each folder full ID against its
 * node in nodeOfFolderIDs. SetPartsItem and SetPartsFolder later use that map to select a node in
 * code. A user selection reaches SetItemList through the AfterSelect handler, while code-driven
 * selections set breakAfterTreeSelect so the handler skips and the setter fills the list itself.
 * AcquireParameters and UpdateParameters restore and store the choice in App.Parameters under keys
 * built from a caller-given prefix.
 */
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using App = ValleLia.Application;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// ツリー形式のマッピング部材設定コントロールクラス
    /// </summary>
    public class MappingPartsCtrlTree : MappingPartsControl
    {
        /// <summary>
        /// Horizontal split: Panel1 holds the folder tree and Panel2 the item list. Panel2 is
        /// collapsed in folder mode.
        /// </summary>
        ValleLia.Forms.Controls.SplitContainer splitContainer1;
        TreeView partsTreeView;
        ValleLia.Forms.Controls.ListBox itemListBox;
        Container components;
        /// <summary>
        /// Hierarchy the tree is built from. Node texts are the tree names, so a node's FullPath,
        /// passed to FindTreeByFullName, is those names joined by the TreeView path separator.
        /// </summary>
        SpotPartsTree spotPartsTree;
        /// <summary>
        /// Maps each folder full ID of a tree item to the node built for it. AddTreeNode fills it,
        /// and SetPartsItem and SetPartsFolder read it. If two items share an ID, the node added
        /// later wins.
        /// </summary>
        Dictionary<string, TreeNode> nodeOfFolderIDs;
        /// <summary>
        /// Set just before a node is selected in code, so the next AfterSelect returns at once and
        /// clears it instead of refilling the list.
        /// </summary>
        bool breakAfterTreeSelect;
        /// <summary>
        /// When true, the list pane is hidden, GetPartsItem defers to the base class, and IsValid
        /// no longer requires an item.
        /// </summary>
        bool folderMode;
        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MappingPartsCtrlTree(
            SpotPartsTree spotPartsTree, bool folderMode
        ) {
            // Any failure while building the control disposes what the base class holds and
            // rethrows the original exception.
            try {
                //　初期化

                InitializeComponent();

                //　部材木構造参照作成
                this.spotPartsTree = spotPartsTree;
                nodeOfFolderIDs = new Dictionary<string, TreeNode>();
                this.folderMode = folderMode;

                //　TreeView用
                var imageList = App.Images.CreateSmallIconList(new string[0]);

                // 共通
                imageList.Images.Add(
                    "IndexFolder", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.IndexFolder"]);
                imageList.Images.Add(
                    "IndexFolderOpen", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.IndexFolderOpen"]);

                // 標準
                imageList.Images.Add(
                    "Folder2D", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.Folder2D"]);
                imageList.Images.Add(
                    "Folder2DOpen", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.Folder2DOpen"]);
                imageList.Images.Add(
                    "Folder3D", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.Folder3D"]);
                imageList.Images.Add(
                    "Folder3DOpen", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.Folder3DOpen"]);
                imageList.Images.Add(
                    "FolderPr", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.FolderPr"]);
                imageList.Images.Add(
                    "FolderPrOpen", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.FolderPrOpen"]);

                // ユーザー
                imageList.Images.Add(
                    "Folder2DUser", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.Folder2DUser"]);
                imageList.Images.Add(
                    "Folder2DUserOpen", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.Folder2DUserOpen"]);
                imageList.Images.Add(
                    "Folder3DUser", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.Folder3DUser"]);
                imageList.Images.Add(
                    "Folder3DUserOpen", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.Folder3DUserOpen"]);
                imageList.Images.Add(
                        "FolderPrUser", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.FolderPrUser"]);
                imageList.Images.Add(
                    "FolderPrUserOpen", App.SmallImages["Cmd.Parts.SpotPartsTreeControl.FolderPrUserOpen"]);

                partsTreeView.ImageList = imageList;
                if (folderMode) {
                    // In folder mode only the tree is shown, so the tree takes the whole height.
                    splitContainer1.Panel2Collapsed = true;
                }
                // GC.KeepAlive(this), here and in later methods, only keeps the control reachable
                // until that point.
                GC.KeepAlive(this);
            }
            catch {
                base.Dispose(true);
                throw;
            }
        }
        #endregion Constructor
        #region private methods

        #region IDisposable Support

        /// <summary>
        /// IDisposable.Dispose
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal, components are released first, and the finally makes base
            // disposal run even if that throws. The finalizer path goes straight to the base.
            if (disposing == true) {
                try {
                    disposed();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// IDisposable.Dispose
        /// </summary>
        void disposed()
        {
            if (this.components != null) {
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }
        #endregion
        /// <summary>
        /// コントロール初期化
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
            this.partsTreeView = new System.Windows.Forms.TreeView();
            this.itemListBox = new ValleLia.Forms.Controls.ListBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.partsTreeView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.itemListBox);
            this.splitContainer1.Size = new System.Drawing.Size(445, 311);
            this.splitContainer1.SplitterDistance = 184;
            this.splitContainer1.TabIndex = 0;
            // 
            // partsTreeView
            // 
            this.partsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.partsTreeView.HideSelection = false;
            this.partsTreeView.Location = new System.Drawing.Point(0, 0);
            this.partsTreeView.Name = "partsTreeView";
            this.partsTreeView.Size = new System.Drawing.Size(445, 184);
            this.partsTreeView.TabIndex = 0;
            this.partsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.PartsTreeView_AfterSelect);
            // 
            // itemListBox
            // 
            this.itemListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.itemListBox.IntegralHeight = false;
            this.itemListBox.Location = new System.Drawing.Point(0, 0);
            this.itemListBox.MultiColumn = true;
            this.itemListBox.Name = "itemListBox";
            this.itemListBox.RowsDownButton = null;
            this.itemListBox.RowsUpButton = null;
            this.itemListBox.ScrollAlwaysVisible = true;
            this.itemListBox.Size = new System.Drawing.Size(445, 123);
            this.itemListBox.TabIndex = 0;
            this.itemListBox.SelectedIndexChanged += new System.EventHandler(this.ItemListBox_SelectedIndexChanged);
            // 
            // MappingPartsCtrlTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainer1);
            this.Name = "MappingPartsCtrlTree";
            this.Size = new System.Drawing.Size(445, 311);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// ツリービューの子フォルダを再帰的に設定します
        /// </summary>
        /// <param name="nodes">TreeNode集合</param>
        private void AddTreeNode(string partType, TreeNodeCollection nodes, SpotPartsTree tree)
        {
            TreeNode subNode;

            // Adds one node per child of tree and then recurses into that child, so the whole
            // subtree below the given tree is mirrored. The given tree itself gets no node.
            foreach (SpotPartsTree item in tree) {
                var ids = new List<string>();
                // itemType ends as the type of the last tree item, so only that item decides the
                // icon. With no tree items it stays None and the IndexFolder icon is used.
                var itemType = SpotPartsTreeItem.ItemTypes.None;
                if (item.TreeItemCount > 0) {
                    for (int j = 0; j < item.TreeItemCount; j++) {
                        ids.Add(item.get_TreeItem(j).FolderFullID);
                        itemType = item.get_TreeItem(j).ItemType;
                    }
                }
                // The node key is the first folder ID, or the item name when there is none. For
                // example, IDs {X, Y} give key X, but both X and Y are mapped to this node below.
                string key = item.Name;
                if (ids.Count > 0) {
                    key = ids[0];
                }
                subNode = nodes.Add(key, item.Name);
                // User folders check Js, then 2D, and anything else gets the 3D user icon.
                // Non-user folders check Js, then 3D before 2D, so an item flagged both 2D and 3D
                // shows the 3D icon, and no flag at all gives the index folder icon.
                if ((itemType & SpotPartsTreeItem.ItemTypes.User) != SpotPartsTreeItem.ItemTypes.None) {
                    if ((itemType & SpotPartsTreeItem.ItemTypes.Js) != SpotPartsTreeItem.ItemTypes.None) {
                        subNode.ImageKey = "FolderPrUser";
                        subNode.StateImageKey = "FolderPrUser";
                        subNode.SelectedImageKey = "FolderPrUserOpen";
                    }
                    else if ((itemType & SpotPartsTreeItem.ItemTypes.Type2D) != SpotPartsTreeItem.ItemTypes.None) {
                        subNode.ImageKey = "Folder2DUser";
                        subNode.StateImageKey = "Folder2DUser";
                        subNode.SelectedImageKey = "Folder2DUserOpen";
                    }
                    else {
                        subNode.ImageKey = "Folder3DUser";
                        subNode.StateImageKey = "Folder3DUser";
                        subNode.SelectedImageKey = "Folder3DUserOpen";
                    }
                }
                else {
                    if ((itemType & SpotPartsTreeItem.ItemTypes.Js) != SpotPartsTreeItem.ItemTypes.None) {
                        subNode.ImageKey = "FolderPr";
                        subNode.StateImageKey = "FolderPr";
                        subNode.SelectedImageKey = "FolderPrOpen";
                    }
                    else if ((itemType & SpotPartsTreeItem.ItemTypes.Type3D) != SpotPartsTreeItem.ItemTypes.None) {
                        subNode.ImageKey = "Folder3D";
                        subNode.StateImageKey = "Folder3D";
                        subNode.SelectedImageKey = "Folder3DOpen";
                    }
                    else if ((itemType & SpotPartsTreeItem.ItemTypes.Type2D) != SpotPartsTreeItem.ItemTypes.None) {
                        subNode.ImageKey = "Folder2D";
                        subNode.StateImageKey = "Folder2D";
                        subNode.SelectedImageKey = "Folder2DOpen";
                    }
                    else {
                        subNode.ImageKey = "IndexFolder";
                        subNode.StateImageKey = "IndexFolder";
                        subNode.SelectedImageKey = "IndexFolderOpen";
                    }
                }
                // Every ID of the item, not just the key, becomes a lookup for SetPartsItem and
                // SetPartsFolder.
                foreach (string id in ids) {
                    nodeOfFolderIDs[id] = subNode;
                }
                // 本節の子要素について再帰を行います。
                AddTreeNode(partType, subNode.Nodes, (SpotPartsTree)item);
            }
            GC.KeepAlive(this);
        }
        #endregion private methods

        #region MappingPartsControl メンバ

        /// <summary>
        /// コントロール初期化
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Only the tree nodes are cleared. nodeOfFolderIDs keeps its entries, and AddTreeNode
            // overwrites those it meets again.
            this.partsTreeView.Nodes.Clear();

            SpotPartsTree t = this.spotPartsTree;

            AddTreeNode(null, this.partsTreeView.Nodes, t);

            // SelectNodeがない場合最初を選択
            if (partsTreeView.SelectedNode == null) {
                // Picks the first root node. Setting SelectedNode raises AfterSelect, which fills
                // the list unless breakAfterTreeSelect is pending. With no roots, nothing is
                // selected.
                foreach (TreeNode item in this.partsTreeView.Nodes) {
                    partsTreeView.SelectedNode = item;
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部材選択値取得
        /// </summary>
        public override PartsItem GetPartsItem()
        {
            if (this.folderMode) {
                return base.GetPartsItem();
            }
            // Null when nothing is selected in the list.
            PartsItem item = this.itemListBox.SelectedItem as PartsItem;
            GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// フォルダツリーノード取得
        /// </summary>
        public override PartsFolder GetPartsFolder()
        {
            // Resolves the selected node back to its SpotPartsTree by full path and returns the
            // first tree item whose PartsID PartsCache turns into a folder. Returns null when no
            // node is selected, the path does not resolve, or no item yields a folder.
            TreeNode node = this.partsTreeView.SelectedNode;
            if (node != null) {
                SpotPartsTree item = this.spotPartsTree.FindTreeByFullName(node.FullPath);
                if (item != null) {
                    for (int i = 0; i < item.TreeItemCount; i++) {
                        var database = this.Database;
                        PartsFolder folder = PartsCache.GetPartsFolder(database, item.get_TreeItem(i).PartsID);
                        if (folder != null) {
                            GC.KeepAlive(this);
                            return folder;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 部材選択値設定
        /// </summary>
        public override bool SetPartsItem(PartsItem partsItem)
        {
            // The flag is raised before the tree selection so AfterSelect does not refill the
            // list; SetItemList is called directly below instead.
            breakAfterTreeSelect = true;
            string folderFullID = "";
            {
                // The last backslash-separated segment is the item ID, and the rest, rejoined, is
                // the folder full ID. For example, "A\B\C" gives folder "A\B" and item "C". An ID
                // with no backslash leaves the folder ID empty.
                var v = partsItem.FullID.Split('\\');
                var idIndex = v.Length - 1;
                string itemID = v[idIndex];
                for (int i = 0; i < v.Length - 1; i++) {
                    if (!string.IsNullOrEmpty(folderFullID)) {
                        folderFullID += "\\";
                    }
                    folderFullID += v[i];
                }
                TreeNode node = null;
                if(nodeOfFolderIDs.TryGetValue(folderFullID, out node)) {
                    // Reselecting the current node raises no AfterSelect to consume the flag.
                    if (this.partsTreeView.SelectedNode == node) {
                        breakAfterTreeSelect = false;
                    }
                    // ツリーノードの選択
                    this.partsTreeView.SelectedNode = node;
                    // The list is refilled here because the flag suppressed AfterSelect. The item
                    // is then found by comparing folder full ID and item ID, not by reference.
                    SetItemList(node);
                    for (int i = 0; i < this.itemListBox.Items.Count; i++) {
                        var item = this.itemListBox.Items[i] as PartsItem;
                        if (item != null) {
                            if (item.FolderFullID == folderFullID && item.ItemID == itemID) {
                                itemListBox.SelectedIndex = i;
                                return true;
                            }
                        }
                    }
                }
            }
            // Reached when the folder ID has no node or the item is not listed, and hidden items
            // are never listed. Lowering the flag lets the next user selection refresh the list.
            breakAfterTreeSelect = false;
            return false;
        }

        /// <summary>
        /// フォルダツリーノード設定
        /// </summary>
        public override bool SetPartsFolder(PartsFolder partsFolder)
        {
            // Same flag handling as SetPartsItem, keyed directly by the folder's full ID. Returns
            // false without touching the selection when no node carries that ID.
            breakAfterTreeSelect = true;
            TreeNode node = null;
            if (nodeOfFolderIDs.TryGetValue(partsFolder.FolderFullID, out node)) {
                // Reselecting the current node raises no AfterSelect to consume the flag.
                if (partsTreeView.SelectedNode == node) {
                    breakAfterTreeSelect = false;
                }
                // ツリーノードの選択
                partsTreeView.SelectedNode = node;

                // リストボックス設定
                SetItemList(node);
                return true;
            }
            breakAfterTreeSelect = false;
            return false;
        }

        /// <summary>
        /// パラメータ取得
        /// </summary>
        /// <param name="prmKey">パラメータ保存キー</param>
        public override void AcquireParameters(string prmKey)
        {
            // A stored parts ID that PartsCache resolves takes priority, and only otherwise is the
            // stored folder ID tried. When neither resolves, the selection is left as it is.
            var partsID = "";
            var partsItem = App.Parameters
                .GetString(prmKey + "SelectedPartsID", partsID);
            var item = PartsCache.GetPartsItem(this.Database, partsItem);
            if (item != null)
            {
                // 選択した部材に値をセット
                SetPartsItem(item);
            }
            else {
                var folderID = "";
                var partsFolderId = App.Parameters
                    .GetString(prmKey + "SelectedFolderID", folderID);

                var folder = PartsCache.GetPartsFolder(this.Database, partsFolderId);

                if (folder != null) {
                    SetPartsFolder(folder);
                }
            }
        }

        /// <summary>
        /// パラメータ保存
        /// </summary>
        /// <param name="prmKey">パラメータ保存キー</param>
        public override void UpdateParameters(string prmKey)
        {
            // With an item selected, only the parts key is written. Otherwise, with a folder, the
            // parts key is overwritten with an empty string and the folder key is set to the
            // folder's full ID. With neither, nothing is written.
            var item = GetPartsItem();
            if (item != null) {
                App.Parameters.set_String(prmKey + "SelectedPartsID", item.FullID);
            } else {
                var folder = GetPartsFolder();
                if (folder != null)
                {
                    {
                        var value = "";
                        App.Parameters.set_String(prmKey + "SelectedPartsID", value);
                    }
                    {
                        App.Parameters.set_String(prmKey + "SelectedFolderID",
                            folder.FolderFullID);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部材選択状態取得メソッド
        /// </summary>
        /// <returns>部材選択状態</returns>
        public override StringCollection IsValid()
        {
            var ret = new StringCollection();
            // && binds tighter than ||. The message is added when, outside folder mode, no item is
            // selected, or when, in either mode, no folder resolves from the tree.
            if (!this.folderMode && this.GetPartsItem() == null
                || this.GetPartsFolder() == null) {
                ret.Add("部材が選択されていません。");
            }
            GC.KeepAlive(this);
            return ret;
        }
        #endregion
        #region ListBox


        /// <summary>
        /// リストボックス　列数調整
        /// </summary>
        private void SetListBoxMultiColumn()
        {
            // Column width becomes the widest item's width, capped at 1000 converted by
            // App.DpiHelper.ToDevice. For example, if the cap comes to 1250, an item 1400 wide
            // gives 1250-wide columns, while a widest item of 300 gives 300.
            Graphics graphics = itemListBox.CreateGraphics();
            var font = itemListBox.Font;

            int maxWidth = itemListBox.GetMaxItemWidth();

            var maxColumnWidth = App.DpiHelper.ToDevice(1000);

            if (maxWidth > maxColumnWidth)
            {
                maxWidth = maxColumnWidth;
            }

            itemListBox.ColumnWidth = maxWidth;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// リストボックスに項目を展開します。
        /// </summary>
        /// <param name="node">ツリービューのノード</param>
        private void SetItemList(TreeNode node)
        {
            // Lists the parts of every folder behind the node's tree items, in tree-item order and
            // then folder.ItemIDs order. Items whose hide property converts to true are left out.
            // A path that does not resolve leaves the list empty, though the column width is still
            // recomputed.
            itemListBox.Items.Clear();
            var tree = this.spotPartsTree.FindTreeByFullName(node.FullPath);
            if (tree != null) {
                for (int i = 0; i < tree.TreeItemCount; i++) {
                    var database = this.Database;
                    PartsFolder folder = PartsCache.GetPartsFolder(database, tree.get_TreeItem(i).PartsID);
                    if (folder != null) {
                        foreach (string id in folder.ItemIDs) {
                            PartsItem item = folder.GetPartsItem(id);
                            if (item != null) {
                                // Items without the hide property are always listed.
                                if (item.ContainsProperty("部材配置の非表示")) {
                                    bool hideParts = StringConvert.ToBoolean(item.GetPropertyValue("部材配置の非表示"));
                                    if (hideParts) {
                                        continue;
                                    }
                                }
                                this.itemListBox.Items.Add(item);
                            }
                        }
                    }
                }
            }
            // 表示列数調整
            SetListBoxMultiColumn();
        }
        #endregion

        #region TreeView

        /// <summary>
        /// ツリービューに項目を展開します。
        /// </summary>
        /// <param name="partType">部材種類</param>
        /// <param name="pathRoots">ルートパス文字列のリスト</param>
        private void SetPartsTree(string partType, List<string> pathRoots)
        {
            // Rebuilds the tree from the children of each named root. Roots that
            // FindTreeByFullName cannot find are skipped, and the roots themselves get no node.
            partsTreeView.Nodes.Clear();
            foreach (string pathRoot in pathRoots) {
                var tree = this.spotPartsTree.FindTreeByFullName(pathRoot);
                if (tree != null)
                    AddTreeNode(partType, partsTreeView.Nodes, tree);
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region Events

        private void PartsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A pending code-driven selection is consumed exactly once: the flag is cleared and
            // the list is left to the caller.
            if (this.breakAfterTreeSelect) {
                this.breakAfterTreeSelect = false;
                return;
            }
            if (e != null && e.Node != null) {
                SetItemList(e.Node);
                // Records the selection change in the inherited IsNotSaveParameters flag. This
                // also happens for the first-node selection made by OnInitializeCtrl.
                IsNotSaveParameters = false;
            }
            GC.KeepAlive(this);
        }

        private void ItemListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any list selection change, including the one SetPartsItem makes through
            // SelectedIndex, clears IsNotSaveParameters.
            IsNotSaveParameters = false;
        }
        #endregion
    }
}
