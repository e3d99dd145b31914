/*
 * Edits the "None" context menu of the local settings as a tree, with each node's Tag holding the
 * ContextMenuItem it shows. ImportSettings rebuilds the tree from the "None" entry's items through
 * the recursive AddTreeView. The add, edit and delete buttons change nodes and Tags through
 * ContextMenuSettingDialog, and the up/down buttons and drag-drop reorder siblings. ExportSettings
 * then walks the tree with UpdateContext and rebuilds the item lists from the Tags. Existing item
 * objects are therefore reused: edits change them in place, and popup child lists are cleared and
 * refilled on export. Command icons are added to the tree's image list on demand, keyed by command
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using Images = ValleLia.Application.Images;

namespace ValleLia.Forms
{
    /// <summary>
    /// KLコンテキストメニュー設定パネル
    /// </summary>
    public class ContextMenuSettingPanel : UserControl, ILocalSettingsPanel
    {
        // **********************************************************************
        // フィールド
        // **********************************************************************
        private FlatButton buttonEdit;
        private FlatButton buttonDel;
        /// <summary>
        /// Between import and export, this tree is the only store of the edited menu; every node's
        /// Tag is expected to be a ContextMenuItem or null.
        /// </summary>
        private ValleLia.Forms.Controls.TreeView treeView;
        private FlatButton buttonAdd;
        /// <summary>
        /// downButton and upButton are assigned as the tree's RowsDownButton and RowsUpButton, so
        /// the TreeView control does the moving; this panel only enables or disables them.
        /// </summary>
        private FlatButton downButton;
        private FlatButton upButton;
        private System.ComponentModel.IContainer components = null;

        // **********************************************************************
        // コンストラクタ
        // **********************************************************************
        #region public ContextMenuSettingPanel()
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContextMenuSettingPanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "コンテキストメニュー";
            // The list starts with the "None" key, used by separators, and the "Folder" key, used
            // by popups without a command. Command icons are appended later under their command
            // ID, whenever a node needs one that is not yet present.
            this.treeView.ImageList = Images.CreateSmallIconList(new string[] { "None", "Folder" });
        }
        #endregion public ContextMenuSettingPanel()

        #region protected override void Dispose(bool disposing)
        /// <summary>
        /// 破棄処理
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion protected override void Dispose(bool disposing)

        #region private void InitializeComponent()
        /// <summary>
        /// コントロールの初期化
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContextMenuSettingPanel));
            this.buttonEdit = new FlatButton();
            this.buttonDel = new FlatButton();
            this.treeView = new ValleLia.Forms.Controls.TreeView();
            this.downButton = new FlatButton();
            this.upButton = new FlatButton();
            this.buttonAdd = new FlatButton();
            this.SuspendLayout();
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.FlatStyle = false;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonEdit.ButtonClick += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDel
            // 
            resources.ApplyResources(this.buttonDel, "buttonDel");
            this.buttonDel.FlatStyle = false;
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonDel.ButtonClick += new System.EventHandler(this.buttonDel_Click);
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.AllowDrop = true;
            this.treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.treeView.EnabledDisplayLineByDragDrop = true;
            this.treeView.EnabledRowsMoveInsertByDragDrop = true;
            this.treeView.FullRowSelect = true;
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.RowsDownButton = this.downButton;
            this.treeView.RowsUpButton = this.upButton;
            this.treeView.ShowLines = false;
            this.treeView.RowsMove += new TreeViewRowsMoveEventHandler(this.treeView_RowsMove);
            this.treeView.DrawNode += new DrawTreeNodeEventHandler(this.treeView_DrawNode);
            this.treeView.AfterSelect += new TreeViewEventHandler(this.treeView_AfterSelect);
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.buttonAdd_Click);
            // 
            // ContextMenuSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.buttonDel);
            this.Controls.Add(this.buttonEdit);
            this.Name = "ContextMenuSettingPanel";
            this.ResumeLayout(false);
        }
        #endregion private void InitializeComponent()

        // **********************************************************************
        // メソッド
        // **********************************************************************
        #region public virtual void ImportSettings(LocalSettingsData data)
        /// <summary>
        /// ローカル設定の読み込み
        /// 
        /// </summary>
        /// <param name="data"></param>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            // Clearing first lets the panel be imported more than once without duplicating nodes.
            treeView.Nodes.Clear();
            // Only the "None" entry is edited. If it is absent the tree stays empty, and
            // SetControlEnabled then disables every button.
            if (data.ContextMenuInfos.Contains("None"))
            {
                List<ContextMenuItem> items = data.ContextMenuInfos["None"].Items;
                AddTreeView(this.treeView.Nodes, items);
            }
            SetControlEnabled();
        }
        #endregion ImportSettings(LocalSettingsData data)

        #region public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        /// <summary>
        /// ローカル設定の書き込み
        /// </summary>
        /// <param name="data"></param>
        /// <param name="status"></param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // Without a "None" entry nothing is written and the status flag is left untouched.
            if(data.ContextMenuInfos.Contains("None"))
            {
                ContextMenuInfo newinfo = data.ContextMenuInfos["None"];
                // The list is emptied and then refilled in tree order from the node Tags; items
                // imported earlier are the same objects, so in-place edits carry over.
                newinfo.Items.Clear();
                List<ContextMenuItem> items = newinfo.Items;
                UpdateContext(treeView.Nodes, items);
                // Marks the context menu infos as changed by this panel.
                status.ExportContextMenuInfos = true;
            }
        }
        #endregion ExportSettings(LocalSettingsData data, LocalSettingsStatus status)

        #region public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        /// <summary>
        /// キャプション等の更新
        /// </summary>
        /// <param name="dialog"></param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        }
        
        #endregion public virtual void UpdatePanel(ILocalSettingsDialog dialog)

        #region public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        /// <summary>
        /// パネル処理メッセージ受信
        /// </summary>
        /// <param name="args"></param>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }
        #endregion public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)

        #region private void UpdateContext(TreeNodeCollection treeNodes, List<ContextMenuItem> addItems)
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="treeNodes"></param>
        /// <param name="addItems"></param>
        private void UpdateContext(TreeNodeCollection treeNodes, List<ContextMenuItem> addItems)
        {
            // The target list is rebuilt from scratch, so nodes removed from the tree disappear
            // from the output.
            addItems.Clear();

            foreach (TreeNode node in treeNodes)
            {

                ContextMenuItem item;
                // A direct cast: a null Tag is skipped, but a Tag of another type would throw.
                item = (ContextMenuItem)node.Tag;
                if (item == null)
                {
                    continue;
                }

                // A popup's old children are cleared and rebuilt only from its current child
                // nodes. Child nodes are written only when the node's Tag is a
                // ContextMenuPopupItem.
                ContextMenuPopupItem items = node.Tag as ContextMenuPopupItem;
                if (items != null)
                {
                    items.Items.Clear();
                }
                // A popup node with no child nodes keeps an empty Items list here.
                if (node.Nodes != null && node.Nodes.Count > 0)
                {
                    if (items != null)
                    {
                        List<ContextMenuItem> newitems = items.Items;
                        this.UpdateContext(node.Nodes, newitems);
                    }
                }


                // 右クリックのポップアップアイテムと実行アイテムの組み合せ時は、実行アイテムの設定しか出来ないとする
                // ここでポップアップアイテムにコマンドが無いと処理が解らなくなるのでポップアップアイテムの場合はコマンドを登録
                if (items != null && items.Items.Count == 0)
                {
                    // Example: a command node that received a child through the add dialog's child
                    // position became a popup wrapping the command. If that child is later
                    // deleted, the popup has no items and the wrapped command is written instead.
                    // The node's Tag itself stays a popup.
                    if (items.CommandItem != null)
                    {
                        item = items.CommandItem;
                    }
                }

                addItems.Add(item);
            }
        }
        #endregion UpdateContext(TreeNodeCollection treeNodes, List<ContextMenuItem> addItems)

        #region private void AddTreeView(TreeNodeCollection treeNodes, List<ContextMenuItem> addItems)
        /// <summary>
        /// ツリー情報作成
        /// </summary>
        /// <param name="treeNodes"></param>
        /// <param name="addItems"></param>
        private void AddTreeView(TreeNodeCollection treeNodes, List<ContextMenuItem> addItems)
        {
            // Each item becomes one node, chosen by its IsCommand, IsSeparator or IsPopup flag; an
            // item with none of these flags gets no node.
            foreach (ContextMenuItem item in addItems)
            {
                TreeNode obj = null;
                if (item.IsCommand)
                {
                    ContextMenuCommandItem cItem = (ContextMenuCommandItem)item;
                    // Each command ID's icon is added to the image list once, and only if
                    // Images.SmallImages has one for it.
                    if (!this.treeView.ImageList.Images.ContainsKey(cItem.ID))
                    {
                        if (Images.SmallImages[cItem.ID] != null)
                        {
                            this.treeView.ImageList.Images.Add(cItem.ID, Images.SmallImages[cItem.ID]);
                        }
                    }

                    string key;
                    key = cItem.ID;
                    // The command ID serves as the node key and as both image keys, while the node
                    // text is the item's Name.
                    obj = treeNodes.Add(key, cItem.Name, key, key);
                    obj.Tag = item;
                }
                else if (item.IsSeparator)
                {
                    // Separators share the key "Separator", show a line of box-drawing characters
                    // as text, and use the blank "None" image.
                    obj = treeNodes.Add("Separator", "───────────", "None");
                    obj.Tag = item;

                }
                else if (item.IsPopup)
                {
                    ContextMenuPopupItem pItem;
                    pItem = item as ContextMenuPopupItem;
                    // A popup that carries a command shows that command's icon; a plain popup
                    // shows the folder icon and uses its name as key.
                    if (pItem.CommandItem != null)
                    {
                        if (!this.treeView.ImageList.Images.ContainsKey(pItem.CommandItem.ID))
                        {
                            if (Images.SmallImages[pItem.CommandItem.ID] != null)
                            {
                                this.treeView.ImageList.Images.Add(pItem.CommandItem.ID, Images.SmallImages[pItem.CommandItem.ID]);
                            }
                        }
                        string key;
                        key = pItem.CommandItem.ID;
                        obj = treeNodes.Add(key, pItem.Name, key, key);
                    }
                    else
                    {
                        string imgKey;
                        string text;
                        imgKey = "Folder";
                        text = pItem.Name;
                        obj = treeNodes.Add(text, text, imgKey, imgKey);
                    }
                    obj.Tag = item;

                    // Selects the popup before recursing, so the first top-level node rather than
                    // its first child becomes the selection.
                    if (obj != null && this.treeView.SelectedNode == null)
                    {
                        this.treeView.SelectedNode = obj;
                    }

                    List<ContextMenuItem> newitems = pItem.Items;
                    // Builds the popup's children under the new node, to any depth.
                    this.AddTreeView(obj.Nodes, newitems);

                }

                // Only the first node created during the whole import is selected; later nodes
                // leave the selection alone.
                if (obj != null && this.treeView.SelectedNode == null)
                {
                    this.treeView.SelectedNode = obj;
                }
            }
        }
        #endregion AddTreeView(TreeNodeCollection treeNodes, List<ContextMenuItem> addItems)

        #region private TreeNodeCollection GetBrotherNodes(TreeNode node)
        /// <summary>
        /// 兄弟のノード取得
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private TreeNodeCollection GetBrotherNodes(TreeNode node)
        {
            // A null node yields null, which callers treat as "no siblings".
            if (node == null)
            {
                return null;
            }
            TreeNodeCollection nodes;
            // Root-level nodes have no Parent, so their siblings are the tree's top-level
            // collection.
            if (node.Parent != null)
            {
                nodes = node.Parent.Nodes;
            }
            else
            {
                nodes = this.treeView.Nodes;
            }
            return nodes;
        }
        #endregion private TreeNodeCollection GetBrotherNodes(TreeNode node)

        #region private string GetCommandID(TreeNode node, ref string commandName)
        /// <summary>
        /// コマンドID取得
        /// </summary>
        /// <param name="node"></param>
        /// <param name="commandName"></param>
        /// <returns></returns>
        private string GetCommandID(TreeNode node, ref string commandName)
        {
            // Returns the command ID and sets commandName for command items and for popups that
            // carry a command. For folders, separators and missing or foreign Tags it returns null
            // and leaves commandName as passed.
            if (node != null && node.Tag != null)
            {
                ContextMenuItem item;
                item = node.Tag as ContextMenuItem;
                if (item == null)
                {
                    return null;
                }
                if (item.IsCommand)
                {
                    ContextMenuCommandItem cItem;
                    // IsCommand is trusted only as a hint; the Tag's type is checked again with as
                    // before use.
                    cItem = node.Tag as ContextMenuCommandItem;
                    if (cItem == null)
                    {
                        return null;
                    }
                    commandName = (cItem as ContextMenuCommandItem).Name;
                    return cItem.ID;
                }
                else if (item.IsPopup)
                {
                    ContextMenuPopupItem pItem;
                    pItem = node.Tag as ContextMenuPopupItem;
                    if (pItem != null)
                    {
                        if (pItem.CommandItem != null)
                        {
                            commandName = pItem.CommandItem.Name;
                            return pItem.CommandItem.ID;
                        }
                    }
                    return null;
                }
                return null;
            }
            return null;
        }
        #endregion private string GetCommandID(TreeNode node, ref string commandName)

        #region private void SetControlEnabled()
        /// <summary>
        /// コントロール使用可否
        /// </summary>
        private void SetControlEnabled()
        {
            TreeNode node;
            node = this.treeView.SelectedNode;
            if (node != null)
            {
                // Separators and nodes without a Tag cannot be edited, while any selected node can
                // be deleted.
                this.buttonEdit.Enabled = (node.Tag != null && !((ContextMenuItem)node.Tag).IsSeparator);
                this.buttonDel.Enabled = true;

                // Up and down depend only on same-level neighbours, matching the drag rule that
                // keeps moves within one parent.
                this.upButton.Enabled = (node.PrevNode != null);
                this.downButton.Enabled = (node.NextNode != null);
 
            }
            else
            {
                this.buttonEdit.Enabled = false;
                this.buttonDel.Enabled = false;
                this.upButton.Enabled = false;
                this.downButton.Enabled = false;
            }
        }
        #endregion private void SetControlEnabled()

        #region private void buttonDel_Click(object sender, EventArgs e)
        /// <summary>
        /// ノード削除クリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDel_Click(object sender, EventArgs e)
        {
            TreeNode node;
            node = this.treeView.SelectedNode;
            if(node == null)
            {
                return;
            }
            TreeNodeCollection cc;
            cc = GetBrotherNodes(node);
            if (cc != null)
            {
                // The new selection is chosen before removal: the next sibling, else the previous
                // one, else the parent. The parent is null for a lone root node, which leaves
                // nothing selected.
                if (node.NextNode != null)
                {
                    this.treeView.SelectedNode = node.NextNode;
                }
                else if (node.PrevNode != null)
                {
                    this.treeView.SelectedNode = node.PrevNode;
                }
                else
                {
                    this.treeView.SelectedNode = node.Parent;
                }
                // Removing the node also removes its whole subtree.
                cc.Remove(node);
                // Called again after removal because the newly selected neighbour's PrevNode and
                // NextNode change once the node is gone.
                SetControlEnabled();
            }
        }
        #endregion private void buttonDel_Click(object sender, EventArgs e)

        #region private void buttonAdd_Click(object sender, EventArgs e)
        /// <summary>
        /// ノード追加クリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            TreeNode node;
            node = this.treeView.SelectedNode;
            TreeNodeCollection cc;
            // With nothing selected, both node and cc are null, and the new node is appended at
            // root level.
            cc = GetBrotherNodes(node);

            // The dialog receives "Separator" for a separator, otherwise the node's image key,
            // which is a command ID, "Folder" or "None".
            string imageKey = null;
            if (node != null)
            {
                if (node.Tag != null && ((ContextMenuItem)node.Tag).IsSeparator)
                {
                    imageKey = "Separator";
                }
                else
                {
                    imageKey = node.ImageKey;
                }
            }
            ContextMenuSettingDialog cd;
            cd = new ContextMenuSettingDialog(false, imageKey, null);
            if(ModalDialog.Show(cd) == DialogResult.OK)
            {
                TreeNode newNode;
                newNode = new TreeNode();
                // The dialog result is read as a separator, a command, or otherwise a folder
                // popup.
                if (cd.IsSeparator())
                {
                    
                    newNode.Text = "───────────";
                    newNode.ImageKey = "None";
                    newNode.SelectedImageKey = "None";
                    newNode.Tag = new ContextMenuSeparatorItem();

                }
                else if (cd.IsCommand())
                {
                    // Registers the chosen command's icon under its ID if it is not yet in the
                    // image list.
                    if (!this.treeView.ImageList.Images.ContainsKey(cd.CommandID))
                    {
                        if (Images.SmallImages[cd.CommandID] != null)
                        {
                            this.treeView.ImageList.Images.Add(cd.CommandID, Images.SmallImages[cd.CommandID]);
                        }
                    }

                    if (!string.IsNullOrEmpty(cd.CommandName))
                    {
                        newNode.Text = cd.CommandName;
                    }
                    else
                    {
                        // When the dialog gives no name, the node text falls back to the name in
                        // Application.CommandInfos for that ID.
                        newNode.Text = Application.CommandInfos[cd.CommandID].Name;
                    }
                    newNode.ImageKey = cd.CommandID;
                    newNode.SelectedImageKey = cd.CommandID;
                    ContextMenuCommandItem cItem;
                    cItem = new ContextMenuCommandItem();
                    cItem.Name = newNode.Text;
                    cItem.ID = cd.CommandID;
                    newNode.Tag = cItem;
                }
                else
                {
                    // A folder is a popup without a CommandItem, so it is drawn with the folder
                    // icon.
                    newNode.Text = cd.FolderText;
                    newNode.ImageKey = "Folder";
                    newNode.SelectedImageKey = "Folder";
                    ContextMenuPopupItem pItem;
                    pItem = new ContextMenuPopupItem();
                    pItem.Name = cd.FolderText; ;
                    newNode.Tag = pItem;
                }
                if (node != null)
                {
                    // Position 0 inserts after the selected node, 1 before it, and 2 as its last
                    // child; any other value leaves newNode out of the tree.
                    switch (cd.AddPosition)
                    {
                        case 0:
                            // Example: with three siblings and the selected node at index 2, 2 + 1
                            // == 3, so the node is appended; at index 0 it is inserted at index 1.
                            if (node.Index + 1 == cc.Count)
                            {
                                cc.Add(newNode);
                            }
                            else
                            {
                                cc.Insert(node.Index + 1, newNode);
                            }
                            break;
                        case 1:
                            cc.Insert(node.Index, newNode);
                            break;
                        case 2:
                            node.Nodes.Add(newNode);
                            // Giving a command a child turns its Tag into a popup that wraps the
                            // command and keeps its name. UpdateContext relies on this wrapper to
                            // write the children, or the bare command when no children remain.
                            if(node.Tag != null && ((ContextMenuItem)node.Tag).IsCommand)
                            {
                                ContextMenuPopupItem pItem;
                                pItem = new ContextMenuPopupItem();
                                ContextMenuCommandItem cItem;
                                cItem = (ContextMenuCommandItem)node.Tag;
                                pItem.CommandItem = cItem;
                                pItem.Name = cItem.Name;
                                node.Tag = pItem;
                            }
                            break;
                    }
                }
                else
                {
                    this.treeView.Nodes.Add(newNode);
                }
                // Selecting the new node raises AfterSelect, which refreshes the button states.
                this.treeView.SelectedNode = newNode;
            }
        }
        #endregion private void buttonAdd_Click(object sender, EventArgs e)

        #region private void buttonEdit_Click(object sender, EventArgs e)
        /// <summary>
        /// ノード変更クリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            ContextMenuSettingDialog cd;

            TreeNode node;
            node = this.treeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            string commandName = null;
            // commandID is set for commands and command-carrying popups, becomes "Separator" for
            // separators below, and stays null for folders.
            string commandID = GetCommandID(node, ref commandName);

            if (string.IsNullOrEmpty(commandID))
            {
                if (node.Tag != null && ((ContextMenuItem)node.Tag).IsSeparator)
                {
                    commandID = "Separator";
                }

            }

            cd = new ContextMenuSettingDialog(true, commandID, commandName);

            ContextMenuItem item;
            item = node.Tag as ContextMenuItem;
            if (item == null)
            {
                // A node whose Tag is not a ContextMenuItem is left unchanged.
                return;
            }
            if(item.IsPopup)
            {
                ContextMenuPopupItem pItem;
                pItem = node.Tag as ContextMenuPopupItem;
                // Folder popups preload the dialog with their text, so it opens on the folder
                // choice.
                if (pItem == null || pItem.CommandItem == null || string.IsNullOrEmpty(pItem.CommandItem.ID))
                {
                    cd.SetFolder(node.Text);
                }
            }
            else if(item.IsSeparator)
            {
                // Separators have nothing to edit; the Edit button is also disabled for them.
                return;
            }
            
            if(ModalDialog.Show(cd) == DialogResult.OK)
            {
                string nodeText;
                if (cd.IsCommand())
                {
                    // Choosing a command registers its icon and sets the node text. The command
                    // item is updated in place, while a popup gets or updates its CommandItem and
                    // keeps its children.
                    if (!this.treeView.ImageList.Images.ContainsKey(cd.CommandID))
                    {
                        if (Images.SmallImages[cd.CommandID] != null)
                        {
                            this.treeView.ImageList.Images.Add(cd.CommandID, Images.SmallImages[cd.CommandID]);
                        }
                    }

                    if (!string.IsNullOrEmpty(cd.CommandName))
                    {
                        nodeText = cd.CommandName;
                    }
                    else
                    {
                        nodeText = Application.CommandInfos[cd.CommandID].Name;
                    }
                    node.Text = nodeText;
                    node.ImageKey = cd.CommandID;
                    node.SelectedImageKey = cd.CommandID;

                    if(item.IsCommand)
                    {
                        ContextMenuCommandItem cItem;
                        cItem = item as ContextMenuCommandItem;
                        if (cItem != null)
                        {
                            cItem.Name = nodeText;
                            cItem.ID = cd.CommandID;
                        }
                    }
                    else
                    {
                        ContextMenuPopupItem pItem;
                        pItem = item as ContextMenuPopupItem;
                        if (pItem != null)
                        {
                            pItem.Name = nodeText;
                            if (pItem.CommandItem == null)
                            {
                                pItem.CommandItem = new ContextMenuCommandItem();
                            }
                            pItem.CommandItem.Name = nodeText;
                            pItem.CommandItem.ID = cd.CommandID;
                        }
                    }

                }
                else
                {
                    // Choosing a folder turns a command node into a new empty popup and drops the
                    // command. An existing popup keeps its children but loses its CommandItem.
                    node.Text = cd.FolderText;
                    node.ImageKey = "Folder";
                    node.SelectedImageKey = "Folder";

                    ContextMenuPopupItem pItem;
                    pItem = item as ContextMenuPopupItem;
                    if (pItem == null)
                    {
                        pItem = new ContextMenuPopupItem();
                        node.Tag = pItem;
                    }
                    pItem.Name = cd.FolderText;
                    pItem.CommandItem = null;

                }

            }

        }
        #endregion private void buttonEdit_Click(object sender, EventArgs e)

        #region private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        /// <summary>
        /// ツリーの選択変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SetControlEnabled();
        }
        #endregion private void treeView_AfterSelect(object sender, TreeViewEventArgs e)

        #region private void treeView_RowsMove(object sender, TreeViewRowsMoveEventArgs e)
        /// <summary>
        /// ノードの移動イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView_RowsMove(object sender, TreeViewRowsMoveEventArgs e)
        {
            System.Drawing.Point point;
            point = e.TargetPoint;
            TreeNode selectNode = e.SelectNode;
            TreeNode hitNode = this.treeView.GetNodeAt(point.X, point.Y);


            // Refuses drops that miss every node or land on a node with another parent. Example:
            // dragging a root item onto a folder's child is cancelled, so moves stay within one
            // sibling list.
            if (hitNode == null || hitNode.Parent != selectNode.Parent)
            {
                e.RowsMove = false;
            }
        }
        #endregion private void treeView_RowsMove(object sender, TreeViewRowsMoveEventArgs e)

        #region private void treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        /// <summary>
        /// ツリーの描画イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            //use system TreeView to draw text and focus rectangle
            e.DrawDefault = true;
        }
        #endregion private void treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
    }
}
