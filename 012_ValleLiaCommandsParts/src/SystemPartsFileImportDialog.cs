/*
 * Shows the parts and parametric variants stored in a system parts file as a three-state check
 * tree, and copies the ticked ones into the command's settings. The constructor only prepares
 * empty sets and settings. On Load, the file's sections are read in order, and the IDs they hold
 * fill partsIDs and partsFolders. SetTreeNode then builds the tree from the command's
 * SpotPartsTree hierarchy, keeping only folders that lead to those IDs; deeper folder levels are
 * added later in BeforeExpand through AddTree. On OK, GetSelectedTree collects the ticked leaf
 * nodes, and ImportSystemParts writes them into the command's previous and parametric values and
 * saves them.
 */
using Label = System.Windows.Forms.Label;
namespace ValleLia.Commands.Parts
{
    using ValleLia.Databases;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Application = ValleLia.Application;
    using Label = System.Windows.Forms.Label;

    /// <summary>
    /// システム部材情報ファイルの部材一覧表示フォーム
    /// </summary>
    public partial class SystemPartsFileImportDialog : Form, IMoveFocusByEnterKey
    {
        // ボタンプロパティ
        Button buttonCancel;
        Button buttonOK;
        ThreeStateCheckTreeView treeViewDir;
        private FlatButton checkallButton;
        private FlatButton uncheckallButton;
        private FlatButton minusButton;
        private FlatButton plusButton;

        private Label label1;
        private PictureBox pictureBoxFile;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// パーツ検索を行うためコマンド情報
        /// </summary>
        private SpotPartsCommandArg arg = null;

        // 読み込むファイル名称
        private string fileName = null;

        /// <summary>
        /// 部材一覧
        /// </summary>
        private HashSet<string> partsIDs = null;

        /// <summary>
        /// ネストしているフォルダを格納する部材一覧
        /// </summary>
        private HashSet<string> partsFolders = null;

        /// <summary>
        /// 初期化用パラメータ
        /// </summary>
        SettingsProvider parametricValue = null;

        /// <summary>
        /// Previous values read from the file's third section; ImportSystemParts copies from it
        /// into the command's "Machine" settings.
        /// </summary>
        SettingsProvider previousValue = null;

        LightDistributionDatas lightDistributionDatas = null;

        /// <summary>
        /// システム部材情報の読み込みダイアログを作成します
        /// </summary>
        public SystemPartsFileImportDialog(SpotPartsCommandArg arg, string fileName)
        {
            // completed stays false if any step below throws, so the finally block disposes the
            // half-built form before the exception leaves the constructor.
            bool completed = false;
            try
            {
                this.InitializeComponent();

                // The designer sets no border. Switching to Sizable here and taking the designed
                // size as MinimumSize lets the user enlarge the dialog but not shrink it below its
                // layout.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.MinimumSize = this.Size;

                //CR 上上会議　Redmine#7436 ダイアログサイズをコマンドラインと同じフォントで統一する。
                Application.DpiHelper.SetupDefaultFont(this);

                this.arg = arg;
                this.fileName = fileName;
                this.partsIDs = new HashSet<string>();
                this.partsFolders = new HashSet<string>();

                this.parametricValue = new SettingsProvider();
                this.previousValue = new SettingsProvider();
                this.lightDistributionDatas = new LightDistributionDatas();

                // 画像を取得
                const string SPOT_PARTS_IMAGE_KEY = "Cmd.Parts.SpotPartsCreateDialogDropDown.Import";
                this.pictureBoxFile.Image = Application.SmallImages[SPOT_PARTS_IMAGE_KEY];

                // SpotPartsTreeを表示するTreeViewのImageList作成
                this.treeViewDir.ImageList = Application.SmallImages.CreateImageList(16, 16,
                    "Cmd.Parts.UserPartsCreateItemDialog.Dir4",
                    "Cmd.Parts.UserPartsCreateItemDialog.Dir1",
                    "Cmd.Parts.UserPartsCreateItemDialog.Dir2",
                    "Cmd.Parts.UserPartsCreateItemDialog.Dir3",
                    "Cmd.Parts.UserPartsCreateItemDialog.Dir4",
                    "Cmd.Parts.UserPartsCreateItemDialog.Dir5");

                GC.KeepAlive(this);

                completed = true;
            }
            finally
            {
                if ((completed == false))
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 使用しているすべてのリソースをクリーンアップします。
        /// </summary>
        /// <remarks>
        /// マネージ リソースが破棄される場合 true、破棄されない場合は false です。
        /// </remarks>
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // base.Dispose(true) sits in finally, so the form is still disposed if disposing
                // the components throws.
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            if (!(this.components == null))
            {
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。コード エディタでこのメソッドの内容を
        /// 変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Commands.Parts.SystemPartsFileImportDialog));
            this.buttonCancel = new global::System.Windows.Forms.Button();
            this.buttonOK = new global::System.Windows.Forms.Button();
            this.treeViewDir = new global::ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.checkallButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.label1 = new global::System.Windows.Forms.Label();
            this.pictureBoxFile = new global::System.Windows.Forms.PictureBox();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxFile)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new global::System.EventHandler(this.buttonOK_Click);
            // 
            // treeViewDir
            // 
            resources.ApplyResources(this.treeViewDir, "treeViewDir");
            this.treeViewDir.CheckAllButton = this.checkallButton;
            this.treeViewDir.CollapseAllButton = this.minusButton;
            this.treeViewDir.ExpandAllButton = this.plusButton;
            this.treeViewDir.Name = "treeViewDir";
            this.treeViewDir.UncheckAllButton = this.uncheckallButton;
            this.treeViewDir.BeforeExpand += new global::System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewDir_BeforeExpand);
            // 
            // checkallButton
            // 
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBoxFile
            // 
            resources.ApplyResources(this.pictureBoxFile, "pictureBoxFile");
            this.pictureBoxFile.Name = "pictureBoxFile";
            this.pictureBoxFile.TabStop = false;
            // 
            // SystemPartsFileImportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.pictureBoxFile);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkallButton);
            this.Controls.Add(this.uncheckallButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.treeViewDir);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemPartsFileImportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new global::System.EventHandler(this.SystemPartsFileImportDialog_Load);
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxFile)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Enterキーによるフォーカス移動の最終コントロールを設定します
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.SetEndFocusControl(this.buttonOK);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// TreeNode作成
        /// </summary>
        private void SetTreeNode()
        {
            // The root stands for the whole selection tree and has no Tag. If it ends up a leaf,
            // ImportSystemParts skips it because its Name is not a part ID.
            TreeNode rootNode = new TreeNode();
            rootNode.Text = "システム部材";
            rootNode.Name = arg.SelectTreeDialog.FullPath;
            rootNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir0";
            rootNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir0";

            // Clearing first makes a repeated call rebuild the tree instead of adding a second
            // root.
            this.treeViewDir.Nodes.Clear();
            this.treeViewDir.Nodes.Add(rootNode);

            // The root starts checked, and AddTree copies each parent's state to new nodes, so
            // every node starts ticked.
            this.treeViewDir.SetCheckBox(rootNode, true);

            foreach (SpotPartsTree tree in arg.SelectTreeDialog)
            {
                this.AddTree(tree, rootNode, 0);
            }
            rootNode.Expand();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// TreeNodeにDB内のデータを追加
        /// </summary>
        /// <param name="tree">SpotPartsTree</param>
        /// <param name="node">追加するTreeNode</param>
        /// <param name="level">深さ</param>
        private void AddTree(SpotPartsTree tree, TreeNode node, int level)
        {
            // A folder whose subtree holds none of the file's folders is left out, together with
            // everything below it.
            if (this.ExistPartsFolders(tree))
            {
                TreeNode mNode = new TreeNode();
                mNode.Text = tree.Name;
                mNode.Name = tree.FullPath;
                mNode.Tag = tree;

                // level is the depth below the root: the root's children get 0 and their children
                // 1, so level equals the node's TreeView Level minus 1.
                switch (level)
                {
                    case 0:
                        mNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
                        mNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
                        break;
                    case 1:
                        mNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
                        mNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
                        break;
                    default:
                        mNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir3";
                        mNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir4";
                        break;
                }

                node.Nodes.Add(mNode);

                // New nodes take the parent's current check state, so a tick or untick also
                // reaches branches that are filled in later.
                treeViewDir.SetCheckBoxState(mNode, treeViewDir.GetCheckBoxState(node));
                if (level <= 1)
                {
                    mNode.Expand();
                }

                // Only this folder's own items are listed here; its sub-folders are added later by
                // TreeViewDir_BeforeExpand.
                for (int i = 0; i < tree.TreeItemCount; i++)
                {
                    SpotPartsTreeItem treeItem = tree.get_TreeItem(i);
                    PartsFolder partsFolder = this.arg.LoadPartsSheetsSystem.GetPartsFolder(treeItem.PartsID);
                    if (partsFolder == null) { continue; }

                    if (partsFolder.GetPropertyValue("部材配置の非表示", "FALSE") == "TRUE")
                    { continue; }

                    foreach (string partsItemFullID in partsFolder.ItemIDs)
                    {
                        PartsItem partsItem = partsFolder.GetPartsItem(partsItemFullID);
                        if (partsItem == null) { continue; }

                        if (partsItem.GetPropertyValue("部材配置の非表示", "FALSE") == "TRUE")
                        { continue; }

                        // Only parts listed in the file are shown. Their node has no Tag and is
                        // named by FullID, which is how ImportSystemParts tells them from other
                        // leaves.
                        if (!this.partsIDs.Contains(partsItem.FullID))
                        { continue; }

                        TreeNode itemNode = new TreeNode();
                        itemNode.Text = partsItem.ItemName;
                        itemNode.Name = partsItem.FullID;
                        itemNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
                        itemNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
                        mNode.Nodes.Add(itemNode);

                        treeViewDir.SetCheckBoxState(itemNode, treeViewDir.GetCheckBoxState(mNode));
                    }

                    // Variants come from the file's parametric section, keyed by the folder's
                    // FolderFullID. For example, "<folder>|Count" = 2 yields nodes named "0" and
                    // "1", each tagged with the folder ID string and labelled from
                    // "<folder>|Name.j".
                    int count = this.parametricValue.GetInt32(string.Concat(partsFolder.FolderFullID, "|Count"), 0);
                    for (int j = 0; j < count; j++)
                    {
                        // 部材IDを取得
                        var partID = this.parametricValue.GetString(string.Concat(partsFolder.FolderFullID, "|ID.", j), string.Empty);
                        var name = this.parametricValue.GetString(string.Concat(partsFolder.FolderFullID, "|Name.", j), string.Empty);

                        TreeNode itemNode = new TreeNode();
                        itemNode.Text = name;
                        itemNode.Name = j.ToString();
                        itemNode.Tag = partsFolder.FolderFullID;
                        itemNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
                        itemNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
                        mNode.Nodes.Add(itemNode);

                        treeViewDir.SetCheckBoxState(itemNode, treeViewDir.GetCheckBoxState(mNode));
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// フォルダ以下の部材一覧に存在するかチェック
        /// </summary>
        /// <param name="tree"></param>
        /// <returns></returns>
        private bool ExistPartsFolders(SpotPartsTree tree)
        {
            // Depth first: a qualifying sub-folder at any depth makes this folder qualify as well.
            foreach (SpotPartsTree spotTree in tree)
            {
                if (this.ExistPartsFolders(spotTree))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            // Otherwise the folder qualifies when one of its own visible parts folders is in
            // partsFolders, which holds both the folders of the file's parts and the parametric
            // folder IDs.
            for (int i = 0; i < tree.TreeItemCount; i++)
            {
                SpotPartsTreeItem treeItem = tree.get_TreeItem(i);
                PartsFolder partsFolder = this.arg.LoadPartsSheetsSystem.GetPartsFolder(treeItem.PartsID);
                if (partsFolder == null) { continue; }

                if (partsFolder.GetPropertyValue("部材配置の非表示", "FALSE") == "TRUE")
                { continue; }

                if (this.partsFolders.Contains(partsFolder.FolderFullID))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// チェックボックスにチェックが存在するかを確認
        /// </summary>
        private bool IsCheckBoxChecked()
        {
            // Only top-level nodes are inspected; one checked or indeterminate node counts as a
            // selection.
            foreach (TreeNode node in treeViewDir.Nodes)
            {
                if (treeViewDir.IsCheckBoxCheckedOrIndeterminate(node))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// チェックボックスにチェックを入れたTreeNodeを取得
        /// </summary>
        /// <param name="treeList"></param>
        /// <param name="nodes"></param>
        private void GetSelectedTree(List<TreeNode> treeList, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                // Unchecked nodes and everything below them are skipped.
                if (treeViewDir.IsCheckBoxCheckedOrIndeterminate(node))
                {
                    // Expanding fires BeforeExpand, which fills in the sub-folders of this node's
                    // children. This lets the recursion see complete branches even when the user
                    // never opened them.
                    node.Expand();
                    // Only leaves are collected. A folder node with no children also counts as a
                    // leaf, but ImportSystemParts skips it because its Tag is a SpotPartsTree.
                    if (node.Nodes.Count == 0)
                    {
                        treeList.Add(node);
                    }
                    GetSelectedTree(treeList, node.Nodes);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// チェックボックスにチェックを入れたTreeNodeを取得
        /// </summary>
        private List<TreeNode> GetSelectedTree()
        {
            List<TreeNode> treeList = new List<TreeNode>();
            GetSelectedTree(treeList, this.treeViewDir.Nodes);

            GC.KeepAlive(this);
            return treeList;
        }

        /// <summary>
        /// Reads the file the export dialog writes (header, parts, their values, parametric
        /// folders, their values) and shows the folders holding what it carries. A file of
        /// another kind, or one that cannot be read, closes the dialog with an error.
        /// </summary>
        private void SystemPartsFileImportDialog_Load(object sender, EventArgs e)
        {
            var header = new SettingsProvider();
            var parts = new SettingsProvider();
            var partsList = new SettingsProvider();
            try
            {
                // The sections follow each other in one stream, so this read order must match the
                // file's layout.
                using (var stream = new FileStream(this.fileName, FileMode.Open, FileAccess.Read))
                {
                    header.Read(stream);
                    parts.Read(stream);
                    this.previousValue.Read(stream);
                    partsList.Read(stream);
                    this.parametricValue.Read(stream);
                }
            }
            catch (Exception)
            {
                // Any read failure replaces the header with an empty one, so the FileType check
                // below fails and the same error appears as for a foreign file. A failure after
                // the header has already been read has the same result.
                header = new SettingsProvider();
            }
            if (header.GetString("FileType", "") != "RebroSystemParts")
            {
                Application.MessageBox.ShowError("システム部材情報のファイルではありません。", "システム部材情報の読み込み");
                // Setting DialogResult closes the dialog when it is shown modally, and returning
                // here leaves the tree unbuilt.
                this.DialogResult = DialogResult.Cancel;
                return;
            }
            // Each key of the parts section is a part's full ID. Its folder is added as well so
            // that ExistPartsFolders keeps the path to it.
            foreach (string fullID in parts.Keys)
            {
                this.partsIDs.Add(fullID);
                this.partsFolders.Add(new PartsID(fullID).FolderFullID);
            }
            // The fourth section's keys are taken as folder IDs, so folders that carry only
            // parametric variants are also shown.
            foreach (string folderID in partsList.Keys)
            {
                this.partsFolders.Add(folderID);
            }
            this.SetTreeNode();
        }

        /// <summary>
        /// Takes the ticked leaves into this user's settings: a part's previous values, and a
        /// parametric variant added after the folder's own ones with its values.
        /// </summary>
        private void ImportSystemParts(List<TreeNode> treeList)
        {
            SettingsProvider previousValues = this.arg["Machine"];
            SettingsProvider parametricValues = this.arg["Parametric"];
            foreach (TreeNode node in treeList)
            {
                Application.ProgressBar.PerformStep();
                // Leaves come in three kinds. A parametric variant has its folder ID string as
                // Tag; a part has no Tag and its FullID as Name; a folder node has a SpotPartsTree
                // Tag and is skipped.
                string folderID = node.Tag as string;
                if (folderID == null)
                {
                    if (node.Tag == null && this.partsIDs.Contains(node.Name))
                    {
                        SystemPartsFileExportDialog.CopyStartsWith(this.previousValue, previousValues, node.Name + "|");
                    }
                    continue;
                }
                // The variant is appended after the folder's current ones. For example, if the
                // folder already has Count 3 and the file's variant 0 is ticked, it is stored as
                // ID.3 and Name.3, and Count becomes 4.
                int no = StringConvert.ToInt32(node.Name);
                string id = this.parametricValue.GetString(folderID + "|ID." + no, string.Empty);
                int count = this.arg.GetParametricValue(folderID, "Count", 0);
                this.arg.SetParametricValue(folderID, "ID." + count, id);
                this.arg.SetParametricValue(folderID, "Name." + count, node.Text);
                this.arg.SetParametricValue(folderID, "Count", count + 1);
                // With an empty ID the entry is still added, but no values are copied for it.
                if (!string.IsNullOrEmpty(id))
                {
                    SystemPartsFileExportDialog.CopyStartsWith(this.parametricValue, parametricValues, id + "|");
                    SystemPartsFileExportDialog.CopyStartsWith(this.previousValue, previousValues, id + "|");
                }
            }
            // Saved once, after every leaf has been written.
            this.arg.SavePreviousValues();
            GC.KeepAlive(this);
        }

        // [OK]ボタンイベント
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Without any ticked node the dialog stays open and nothing is imported.
            if (this.IsCheckBoxChecked() == false)
            {
                Application.MessageBox.ShowError("読み込むシステム部材が選択されていません。", "システム部材情報の読み込み");
                GC.KeepAlive(this);
                return;
            }

            // Drawing is suspended during the import and resumed after, even if ImportSystemParts
            // throws.
            Application.Windows.SuspendDrawing(this);
            try
            {
                Cursor.Current = Application.Cursors["WaitCursor"];

                // 選択されたTreeNodeリストを作成します
                List<TreeNode> treeList = this.GetSelectedTree();
                // The bar runs from 0 to the leaf count in steps of 1, matching the single
                // PerformStep per leaf in ImportSystemParts.
                Application.ProgressBar.Start(false, "システム部材情報の読み込み", 0, treeList.Count, 1, 1);
                try
                {
                    this.ImportSystemParts(treeList);
                }
                finally
                {
                    Application.ProgressBar.End();
                }
            }
            finally
            {
                Cursor.Current = Application.Cursors["Default"];
                Application.Windows.ResumeDrawing(this, false);
            }

            // Reached only when the import did not throw. An exception passes on after the finally
            // blocks, leaving DialogResult unset.
            this.DialogResult = DialogResult.OK;
        }

        // 展開ボタンクリックイベント
        private void TreeViewDir_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Expanding a node adds the sub-folders of each of its children. This way every child
            // on screen already holds its own children.
            if (e != null && e.Node != null && 0 < e.Node.Nodes.Count)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    // A child counts as loaded once it has a child tagged SpotPartsTree; part and
                    // variant nodes do not count.
                    bool isDataNotLoaded = false;
                    foreach (TreeNode node2 in node.Nodes)
                    {
                        if (node2.Tag is SpotPartsTree)
                        {
                            isDataNotLoaded = true;
                            break;
                        }
                    }
                    if (isDataNotLoaded == true)
                    {
                        continue;
                    }
                    SpotPartsTree tree = node.Tag as SpotPartsTree;
                    if (tree == null)
                    {
                        continue;
                    }
                    foreach (SpotPartsTree spotTree in tree)
                    {
                        // e.Node.Level + 1 matches AddTree's level. Expanding the root (Level 0)
                        // adds grandchildren at level 1, which is their TreeView Level 2 minus 1.
                        this.AddTree(spotTree, node, e.Node.Level + 1);
                    }
                }

                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }
    }
}
