using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = ValleLia.Tools.StringCollection;
using SplitContainer = ValleLia.Forms.Controls.SplitContainer;
using MessageBox = ValleLia.Application.MessageBox;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;
using Images = ValleLia.Application.Images;
using TreeView = System.Windows.Forms.TreeView;

namespace ValleLia.Forms
{
    partial class DrawingExpressionDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrawingExpressionDialog));
            this.splitContainerInitDrawingMain = new ValleLia.Forms.Controls.SplitContainer();
            this.treeViewInitDraw = new System.Windows.Forms.TreeView();
            this.panelInitDrawing = new System.Windows.Forms.Panel();
            this.pagePanelInitDrawing = new System.Windows.Forms.Panel();
            this.titleLabelInitDrawing = new ValleLia.Forms.Controls.TitleLabel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.menuButton = new ValleLia.Forms.Controls.FlatButton();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.initOfDrawingPage = new System.Windows.Forms.TabPage();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.loadMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerInitDrawingMain)).BeginInit();
            this.splitContainerInitDrawingMain.Panel1.SuspendLayout();
            this.splitContainerInitDrawingMain.Panel2.SuspendLayout();
            this.splitContainerInitDrawingMain.SuspendLayout();
            this.panelInitDrawing.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.initOfDrawingPage.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerInitDrawingMain
            // 
            resources.ApplyResources(this.splitContainerInitDrawingMain, "splitContainerInitDrawingMain");
            this.splitContainerInitDrawingMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerInitDrawingMain.Name = "splitContainerInitDrawingMain";
            // 
            // splitContainerInitDrawingMain.Panel1
            // 
            this.splitContainerInitDrawingMain.Panel1.Controls.Add(this.treeViewInitDraw);
            // 
            // splitContainerInitDrawingMain.Panel2
            // 
            this.splitContainerInitDrawingMain.Panel2.Controls.Add(this.panelInitDrawing);
            // 
            // treeViewInitDraw
            // 
            resources.ApplyResources(this.treeViewInitDraw, "treeViewInitDraw");
            this.treeViewInitDraw.HideSelection = false;
            this.treeViewInitDraw.Name = "treeViewInitDraw";
            this.treeViewInitDraw.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewInitDraw_BeforeSelect);
            this.treeViewInitDraw.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewInitDraw_AfterSelect);
            // 
            // panelInitDrawing
            // 
            resources.ApplyResources(this.panelInitDrawing, "panelInitDrawing");
            this.panelInitDrawing.BackColor = System.Drawing.SystemColors.Window;
            this.panelInitDrawing.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelInitDrawing.Controls.Add(this.pagePanelInitDrawing);
            this.panelInitDrawing.Controls.Add(this.titleLabelInitDrawing);
            this.panelInitDrawing.Name = "panelInitDrawing";
            // 
            // pagePanelInitDrawing
            // 
            resources.ApplyResources(this.pagePanelInitDrawing, "pagePanelInitDrawing");
            this.pagePanelInitDrawing.Name = "pagePanelInitDrawing";
            // 
            // titleLabelInitDrawing
            // 
            this.titleLabelInitDrawing.BackColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.titleLabelInitDrawing, "titleLabelInitDrawing");
            this.titleLabelInitDrawing.ForeColor = System.Drawing.Color.White;
            this.titleLabelInitDrawing.Name = "titleLabelInitDrawing";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // menuButton
            // 
            resources.ApplyResources(this.menuButton, "menuButton");
            this.menuButton.DropDownButton = true;
            this.menuButton.FlatStyle = false;
            this.menuButton.Name = "menuButton";
            this.menuButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.menuButton.ButtonClick += new System.EventHandler(this.MenuButton_Click);
            // 
            // tabControlMain
            // 
            resources.ApplyResources(this.tabControlMain, "tabControlMain");
            this.tabControlMain.Controls.Add(this.initOfDrawingPage);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            // 
            // initOfDrawingPage
            // 
            this.initOfDrawingPage.Controls.Add(this.splitContainerInitDrawingMain);
            resources.ApplyResources(this.initOfDrawingPage, "initOfDrawingPage");
            this.initOfDrawingPage.Name = "initOfDrawingPage";
            this.initOfDrawingPage.UseVisualStyleBackColor = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.toolStripSeparator1,
            this.loadMasterToolStripMenuItem,
            this.saveMasterToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            resources.ApplyResources(this.importToolStripMenuItem, "importToolStripMenuItem");
            this.importToolStripMenuItem.Click += new System.EventHandler(this.ImportToolStripMenuItem_Click);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.ExportToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // loadMasterToolStripMenuItem
            // 
            this.loadMasterToolStripMenuItem.Name = "loadMasterToolStripMenuItem";
            resources.ApplyResources(this.loadMasterToolStripMenuItem, "loadMasterToolStripMenuItem");
            this.loadMasterToolStripMenuItem.Click += new System.EventHandler(this.LoadMasterToolStripMenuItem_Click);
            // 
            // saveMasterToolStripMenuItem
            // 
            this.saveMasterToolStripMenuItem.Name = "saveMasterToolStripMenuItem";
            resources.ApplyResources(this.saveMasterToolStripMenuItem, "saveMasterToolStripMenuItem");
            this.saveMasterToolStripMenuItem.Click += new System.EventHandler(this.SaveMasterToolStripMenuItem_Click);
            // 
            // DrawingExpressionDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.menuButton);
            this.Controls.Add(this.tabControlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DrawingExpressionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.splitContainerInitDrawingMain.Panel1.ResumeLayout(false);
            this.splitContainerInitDrawingMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerInitDrawingMain)).EndInit();
            this.splitContainerInitDrawingMain.ResumeLayout(false);
            this.panelInitDrawing.ResumeLayout(false);
            this.tabControlMain.ResumeLayout(false);
            this.initOfDrawingPage.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.FlatButton menuButton;
        private System.Windows.Forms.TabControl tabControlMain;
        private System.Windows.Forms.TabPage initOfDrawingPage;
        private ValleLia.Forms.Controls.SplitContainer splitContainerInitDrawingMain;
        private System.Windows.Forms.TreeView treeViewInitDraw;
        private System.Windows.Forms.Panel panelInitDrawing;
        private System.Windows.Forms.Panel pagePanelInitDrawing;
        private ValleLia.Forms.Controls.TitleLabel titleLabelInitDrawing;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem loadMasterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveMasterToolStripMenuItem;

        public System.Windows.Forms.TreeView SelectTabTree
        {
            get
            {
                return treeViewInitDraw;
            }
        }

        public bool SetUpdateDrawFlag
        {
            get
            {
                return setUpdateDrawFlag;
            }
        }

        public bool Initialize(string category, string subCategory, string page)
        {
            infos = new SettingsPageInfos();
            setUpdateDrawFlag = false;
            selectPageFlag = !string.IsNullOrEmpty(category);

            System.Collections.Specialized.StringCollection options = Info.GetOptions();
            if (Application.ElectricMode && !options.Contains("Electric"))
                options.Add("Electric");
            string infosPath = Directories.Files +
                               @"LocalSettingsInfos.xml";
            infos.Load(infosPath, options);
            localSettingTree = treeViewInitDraw;
            InitializeTreeView();
            if (!selectPageFlag)
            {
                string key = "DrawingExpressionDialog.Category";
                category = Parameters.get_String(key);
                key = @"DrawingExpressionDialog.SubCategory";
                subCategory = Parameters.get_String(key);
                key = @"DrawingExpressionDialog.Page";
                page = Parameters.get_String(key);
                foreach (TreeNode catNode in localSettingTree.Nodes)
                {
                    string expansionKey = "DrawingExpressionDialog.Expand." + catNode.Name;
                    bool expansion = Parameters.GetBoolean(expansionKey, true);
                    if (expansion == true)
                        catNode.Expand();
                    else
                        catNode.Collapse();

                    foreach (TreeNode subNode in catNode.Nodes)
                    {
                        expansionKey = "DrawingExpressionDialog.Expand." + subNode.Name;
                        expansion = Parameters.GetBoolean(expansionKey, true);
                        if (expansion == true)
                            subNode.Expand();
                        else
                            subNode.Collapse();
                    }
                }
            }
            SelectPage(category, subCategory, page);
            if (SelectTabTree.SelectedNode == null && SelectTabTree.Nodes.Count > 0)
            {
                if (SelectTabTree.Nodes[0].Nodes.Count > 0)
                    SelectTabTree.SelectedNode = SelectTabTree.Nodes[0].Nodes[0];
                else
                    SelectTabTree.SelectedNode = SelectTabTree.Nodes[0];
            }

            string id = Name;
            Parameters.GetWindowSize(id, this);
            SplitContainer splitCont = splitContainerInitDrawingMain;
            string valvavanId = id + ".SplitContainerInitDrawingWidth";
            splitCont.SplitterDistance =
                Parameters.GetDots(valvavanId, splitCont.SplitterDistance, false);
            return true;
        }

        public void SelectPage(string category, string subCategory, string page)
        {
            if (!string.IsNullOrEmpty(category))
                foreach (TreeNode catNode in localSettingTree.Nodes)
                {
                    if (catNode.Text == category)
                    {
                        if (!string.IsNullOrEmpty(subCategory))
                        {
                            foreach (TreeNode subNode in catNode.Nodes)
                            {
                                if (subNode.Text == subCategory)
                                {
                                    if (!string.IsNullOrEmpty(page))
                                    {
                                        foreach (TreeNode pageNode in subNode.Nodes)
                                        {
                                            if (pageNode.Text == page)
                                            {
                                                localSettingTree.SelectedNode = pageNode;
                                                return;
                                            }
                                        }
                                    }
                                    localSettingTree.SelectedNode = catNode;
                                    return;
                                }
                            }
                            continue;
                        }
                        else if (!string.IsNullOrEmpty(page))
                        {
                            foreach (TreeNode pageNode in catNode.Nodes)
                            {
                                if (pageNode.Text == page)
                                {
                                    localSettingTree.SelectedNode = pageNode;
                                    return;
                                }
                            }
                        }
                        localSettingTree.SelectedNode = catNode;
                        return;
                    }
                }
        }

        private void InitializeTreeView()
        {
            localSettingTree.ImageList =
                Images.CreateSmallIconList(new string[] { "Folder", "LocalSettingsPage", "DocumentSettingsPage" });

            tabControlMain.ImageList =
                Images.CreateSmallIconList(new string[] { "LocalSettingsPage", "DocumentSettingsPage" });

            foreach (SettingsPageInfo pageInfo in infos.Values)
            {
                if (pageInfo.Category == "図面の表現") 
                {
                    string imageKey = "DocumentSettingsPage";
                    var tree = localSettingTree;
                    TreeNode catNode = tree.Nodes[pageInfo.Category];
                    if (catNode == null)
                    {
                        string catFolderKey = "Folder";
                        string catName = pageInfo.Category;
                        catNode = tree.Nodes.Add(catName, catName, catFolderKey, catFolderKey);
                    }
                    if (string.IsNullOrEmpty(pageInfo.SubCategory))
                    {
                        string pageName = pageInfo.Name;
                        string pageID = pageInfo.ID;
                        catNode.Nodes.Add(pageID, pageName, imageKey, imageKey);
                    }
                    else
                    {
                        string subName = pageInfo.SubCategory;
                        TreeNode subNode = catNode.Nodes[subName];
                        if (subNode == null)
                        {
                            string folderKey = "Folder";
                            string subFolderName = pageInfo.SubCategory;
                            subNode = catNode.Nodes.Add(subFolderName, subFolderName,
                                folderKey, folderKey);
                        }
                        string pageName = pageInfo.Name;
                        string pageID = pageInfo.ID;
                        subNode.Nodes.Add(pageID, pageName, imageKey, imageKey);
                    }
                }

            }
        }

        private Control CreatePanel(string id)
        {
            UserControl control = null;
            try
            {
                string[] splitedItems = id.Split('.');
                string assemblyPath = "ValleLia";
                for (int i = 0; i < splitedItems.Length - 1; ++i)
                    assemblyPath += "." + splitedItems[i];
                string classPath = $"{assemblyPath}.{splitedItems[splitedItems.Length - 1]}";
                control = (UserControl)AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyPath, classPath);
                control.Name = id;
                control.Dock = DockStyle.Fill;
                control.AutoScroll = true;
                control.Visible = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("ページパネル" + id + "の作成ができませんでした。" +
                    "\n（" + ex.Message + "）");
                control = null;
            }
            return control;
        }

        private Control DelayCreatePanel(TreeNode node)
        {
            Control control = CreatePanel(node.Name);
            if (control != null)
            {
                string key = "treeViewInitDraw";
                if (node.TreeView.Name == key)
                    pagePanelInitDrawing.Controls.Add(control);
                node.Tag = control;
                IDrawingExpressionPanel expressionPanel = control as IDrawingExpressionPanel;
                if (expressionPanel != null)
                    expressionPanel.ImportDatabaseSettings(databaseSettings);
            }
            return control;
        }

        private void DelayCreatePanels()
        {
            foreach (TreeNode catNode in localSettingTree.Nodes)
            {
                foreach (TreeNode subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                        {
                            if (!(pageNode.Tag is Control))
                                DelayCreatePanel(pageNode);
                        }
                    }
                    else if (!(subNode.Tag is Control))
                        DelayCreatePanel(subNode);
            }
        }

        private bool IsInSettings(SettingsProvider settingsData, string nodeName)
        {
            bool value = false;
            settingsData.GetValue(nodeName, ref value);
            return value;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (DialogResult == DialogResult.OK)
                #region DrawingExpressionPanelの情報をデータベースに反映する
            {
                foreach (TreeNode catNode in localSettingTree.Nodes)
                    foreach (TreeNode subNode in catNode.Nodes)
                        if (subNode.FirstNode != null)
                        {
                            foreach (TreeNode pageNode in subNode.Nodes)
                            {
                                IDrawingExpressionPanel panel = pageNode.Tag as IDrawingExpressionPanel;
                                if (panel != null)
                                    panel.ExportDatabaseSettings(databaseSettings, ref setUpdateDrawFlag);
                            }
                        }
                        else
                        {
                            IDrawingExpressionPanel panel = subNode.Tag as IDrawingExpressionPanel;
                            if (panel != null)
                                panel.ExportDatabaseSettings(databaseSettings, ref setUpdateDrawFlag);
                        }
            }
            #endregion

            string window = Name;
            Parameters.SetWindowSize(window, this);
            SplitContainer splitCont = splitContainerInitDrawingMain;
            string valvavanId = window + ".SplitContainerInitDrawingWidth";
            Parameters.SetDots(valvavanId, splitCont.SplitterDistance);

            if (selectPageFlag == false)
            {
                TemporaryParameters.set_Int32(@"DrawingExpressionDialog.SelectedTab", tabControlMain.SelectedIndex);
                TreeNode node = localSettingTree.SelectedNode;
                if (node != null)
                {
                    TreeNode paretNode = node.Parent;
                    if (paretNode == null)
                        paretNode = node;
                    if (paretNode.Parent != null)
                    {
                        Parameters.set_String(@"DrawingExpressionDialog.Category", paretNode.Parent.Text);
                        Parameters.set_String(@"DrawingExpressionDialog.SubCategory", paretNode.Text);
                        Parameters.set_String(@"DrawingExpressionDialog.Page", node.Text);
                    }
                    else
                    {
                        Parameters.set_String(@"DrawingExpressionDialog.Category", paretNode.Text);
                        Parameters.set_String(@"DrawingExpressionDialog.SubCategory", string.Empty);
                        Parameters.set_String(@"DrawingExpressionDialog.Page", node.Text);
                    }
                }
                foreach (TreeNode catNode in localSettingTree.Nodes)
                {
                    Parameters.set_Boolean(@"DrawingExpressionDialog.Expand." + catNode.Name, catNode.IsExpanded);
                    foreach (TreeNode subNode in catNode.Nodes)
                        Parameters.set_Boolean(@"DrawingExpressionDialog.Expand." + subNode.Name, subNode.IsExpanded);
                }
            }

            foreach (TreeNode catNode in localSettingTree.Nodes)
                foreach (TreeNode subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                        {
                            UserControl control = pageNode.Tag as UserControl;
                            if (control != null)
                            {
                                string key = "treeViewInitDraw";
                                if (subNode.TreeView.Name == key)
                                    pagePanelInitDrawing.Controls.Remove(control);
                                control.Dispose();
                            }
                        }
                    }
                    else
                    {
                        UserControl control = subNode.Tag as UserControl;
                        if (control != null)
                        {
                            string key = "treeViewInitDraw";
                            if (subNode.TreeView.Name == key)
                                pagePanelInitDrawing.Controls.Remove(control);
                            control.Dispose();
                        }
                    }
        }

        private void TreeView_BeforeSelect(TreeView treeView,
            TreeViewCancelEventArgs e)
        {
            if (e.Action == TreeViewAction.ByKeyboard)
            {
                if (e.Node.Parent == null &&
                    treeView.SelectedNode.Parent == e.Node &&
                    e.Node.PrevNode != null)
                {
                    int count = e.Node.PrevNode.Nodes.Count - 1;
                    treeView.SelectedNode = e.Node.PrevNode.Nodes[count];
                    e.Cancel = true;
                }
            }
        }

        private void TreeView_AfterSelect(TreeView treeView)
        {
            TreeNode node = treeView.SelectedNode;
            if (node != null)
            {
                if (node.Parent == null)
                {
                    if (node.Nodes.Count > 0)
                        treeView.SelectedNode = node.Nodes[0];
                }
                else if (node.FirstNode != null)
                {
                    if (node.Nodes.Count > 0)
                        treeView.SelectedNode = node.Nodes[0];
                }
                else
                {
                    Control panel = node.Tag as Control;
                    if (panel == null)
                        panel = DelayCreatePanel(node);
                    Control showPanel = visiblePanel;
                    if (panel != showPanel)
                    {
                        if (showPanel != null)
                            showPanel.Visible = false;
                        if (panel != null)
                            panel.Visible = true;
                        visiblePanel = panel;

                        TreeNode masterNode = node.Parent;
                        string key = "treeViewInitDraw";
                        if (treeView.Name == key)
                            titleLabelInitDrawing.Text = masterNode.Text + " - " + node.Text;
                    }
                }
            }
        }

        private void TreeViewInitDraw_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            TreeView_BeforeSelect(treeViewInitDraw, e);
        }

        private void TreeViewInitDraw_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeView_AfterSelect(treeViewInitDraw);
        }

        private void MenuButton_Click(object sender, EventArgs e)
        {
            FlatButton button = menuButton;
            contextMenuStrip1.Show(button, 0, menuButton.Height);
        }

        private void ImportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            string key = "SettingFile.Folder";
            openFileDialog.InitialDirectory = Parameters.GetDirectory(key);
            openFileDialog.Filter = "図面表現設定ファイル (*.RebroDrawingExpressionSettings)" +
                "|*.RebroDrawingExpressionSettings";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Title = importToolStripMenuItem.Text;
            if (ModalDialog.Show(openFileDialog) != DialogResult.OK)
                return;

            Parameters.set_String(@"SettingFile.Folder",
                System.IO.Path.GetDirectoryName(openFileDialog.FileName));

            SettingsProvider settingsData = new SettingsProvider();
            try
            {
                settingsData.Load(openFileDialog.FileName);
            }
            catch (Exception ex)
            {
                string exp = "ファイルの読み込みでエラーが発生しました。" +
                    "\n（" + ex.Message + "）";
                MessageBox.ShowError(exp, importToolStripMenuItem.Text);
                return;
            }

            Application.LocalSettingsData.GetDefaultData(false);

            SettingsPageDialog dialog = new SettingsPageDialog();
            dialog.Text = importToolStripMenuItem.Text;
            dialog.Explanation = "読み込む項目を選択してください。";
            foreach (TreeNode catNode in localSettingTree.Nodes)
            {
                foreach (TreeNode subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                            if (IsInSettings(settingsData, pageNode.Name))
                                dialog.AddPage(pageNode.Name,
                                    catNode.Text, subNode.Text, pageNode.Text,
                                    pageNode.ImageKey);
                    }
                    else if (IsInSettings(settingsData, subNode.Name))
                        dialog.AddPage(subNode.Name,
                            catNode.Text, subNode.Text,
                            subNode.ImageKey);
            }
            if (ModalDialog.Show(dialog) != DialogResult.OK)
                return;

            Cursor cursor = Cursor;
            string key1 = "WaitCursor";
            Cursor = Application.Cursors[key1];

            #region 表示されていないDrawingExpressionPanelを作成する
            DelayCreatePanels();
            #endregion

            StringCollection checkedPages = dialog.GetChecked();
            foreach (TreeNode catNode in localSettingTree.Nodes)
            {
                foreach (TreeNode subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                        {
                            IDrawingExpressionPanel panel = pageNode.Tag as IDrawingExpressionPanel;
                            if (panel != null && checkedPages.Contains(pageNode.Name))
                                panel.ImportDatabaseSettings(settingsData);
                        }
                    }
                    else if (subNode.Tag is IDrawingExpressionPanel panel && checkedPages.Contains(subNode.Name))
                        panel.ImportDatabaseSettings(settingsData);
            }
            Cursor = cursor;
        }

        private void ExportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            string key = "SettingFile.Folder";
            dialog.InitialDirectory = Parameters.GetDirectory(key);
            dialog.Filter = "図面表現設定ファイル (*.RebroDrawingExpressionSettings)" +
                "|*.RebroDrawingExpressionSettings";
            dialog.RestoreDirectory = true;
            dialog.DefaultExt = "RebroDrawingExpressionSettings";
            string label = "Rebro図面表現設定ファイル";
            dialog.FileName =
                StringConvert.GetUniqueFileName (dialog.InitialDirectory, label,
                dialog.DefaultExt, true, false);
            dialog.Title = exportToolStripMenuItem.Text;
            SettingsPageDialog pageDialog = new SettingsPageDialog();
            pageDialog.SaveFileDialog = dialog;
            pageDialog.Text = exportToolStripMenuItem.Text;
            pageDialog.Explanation = "ファイルに保存する項目を選択してください。";
            foreach (TreeNode catNode in localSettingTree.Nodes)
            {
                foreach (TreeNode subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                            pageDialog.AddPage(pageNode.Name,
                                catNode.Text, subNode.Text, pageNode.Text,
                                pageNode.ImageKey);
                    }
                    else
                        pageDialog.AddPage(subNode.Name,
                            catNode.Text, subNode.Text,
                            subNode.ImageKey);
            }

            pageDialog.CategoryNodeExpand();

            if (ModalDialog.Show(pageDialog) != DialogResult.OK)
                return;

            Cursor cursor = Cursor;
            string key1 = "WaitCursor";
            Cursor = Application.Cursors[key1];

            #region 表示されていないInitDrawingPanelを作成する
            DelayCreatePanels();
            #endregion

            Parameters.set_String(@"SettingFile.Folder",
                System.IO.Path.GetDirectoryName(dialog.FileName));

            StringCollection checkedPages = pageDialog.GetChecked();

            SettingsProvider settingsData = new SettingsProvider();
            foreach (TreeNode catNode in localSettingTree.Nodes)
            {
                foreach (TreeNode subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                        {
                            IDrawingExpressionPanel panel = pageNode.Tag as IDrawingExpressionPanel;
                            if (panel != null && checkedPages.Contains(pageNode.Name))
                            {
                                settingsData.set_Boolean(pageNode.Name, true);
                                panel.ExportDatabaseSettings(settingsData, ref setUpdateDrawFlag);
                            }
                        }
                    }
                    else if (subNode.Tag is IDrawingExpressionPanel panel && checkedPages.Contains(subNode.Name))
                    {
                        settingsData.set_Boolean(subNode.Name, true);
                        panel.ExportDatabaseSettings(settingsData, ref setUpdateDrawFlag);
                    }
            }
            try
            {
                settingsData.Save(dialog.FileName); //ファイルに保存
            }
            catch (Exception ex)
            {
                string exp = "ファイルの保存でエラーが発生しました。" +
                    "\n（" + ex.Message + "）";
                MessageBox.ShowError(exp, exportToolStripMenuItem.Text);
            }
            Cursor = cursor;
        }

        private void LoadMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LocalSettingsData localSettingsData = Application.LocalSettingsData.GetData(false);
            
            SettingsPageDialog dialog = new SettingsPageDialog();
            dialog.Text = loadMasterToolStripMenuItem.Text;
            dialog.Explanation = "「図面の初期値」から読み込む項目を選択してください。";
            foreach (TreeNode catNode in localSettingTree.Nodes)
            {
                foreach (TreeNode  subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                            dialog.AddPage(pageNode.Name, catNode.Text, 
                                subNode.Text, pageNode.Text,
                                pageNode.ImageKey);
                    }
                    else
                        dialog.AddPage(subNode.Name, catNode.Text, 
                            subNode.Text, subNode.ImageKey);
            }

            TreeNode selectedNode = SelectTabTree.SelectedNode;
            if (selectedNode != null)
                dialog.SetCheckedPage(selectedNode.Name);

            if (ModalDialog.Show(dialog) != DialogResult.OK)
                return;

            Cursor cursor = Cursor;
            string key = "WaitCursor";
            Cursor = Application.Cursors[key];

            #region 表示されていないDrawingExpressionPanelを作成する
            DelayCreatePanels();
            #endregion

            StringCollection checkedPages = dialog.GetChecked();
            foreach (TreeNode catNode in  localSettingTree.Nodes)
            {
                foreach (TreeNode subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                        {
                            IDrawingExpressionPanel panel = pageNode.Tag as IDrawingExpressionPanel;
                            if (panel != null && checkedPages.Contains(pageNode.Name))
                                panel.ImportDatabaseSettings(localSettingsData.DatabaseSettings);
                        }
                    }
                    else if (subNode.Tag is IDrawingExpressionPanel panel && checkedPages.Contains(subNode.Name))
                        panel.ImportDatabaseSettings(localSettingsData.DatabaseSettings);
            }
            Cursor = cursor;
        }

        private void SaveMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LocalSettingsData localSettingsData = Application.LocalSettingsData.GetData(false);

            SettingsPageDialog dialog = new SettingsPageDialog();
            dialog.Text = saveMasterToolStripMenuItem.Text;
            dialog.Explanation = "「図面の初期値」に保存する項目を選択してください。";
            foreach (TreeNode catNode in localSettingTree.Nodes)
            {
                foreach (TreeNode subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                            dialog.AddPage(pageNode.Name,
                                catNode.Text, subNode.Text, pageNode.Text,
                                pageNode.ImageKey);
                    }
                    else
                        dialog.AddPage(subNode.Name,
                            catNode.Text, subNode.Text,
                            subNode.ImageKey);
            }

            TreeNode selectedNode = SelectTabTree.SelectedNode;
            if (selectedNode != null)
                dialog.SetCheckedPage(selectedNode.Name);

            if (ModalDialog.Show(dialog) != DialogResult.OK)
                return;

            Cursor cursor = Cursor;
            string key = "WaitCursor";
            Cursor = Application.Cursors[key];

            #region 表示されていないDrawingExpressionPanelを作成する
            DelayCreatePanels();
            #endregion

            LocalSettingsStatus settingsStatus = new LocalSettingsStatus();

            StringCollection checkedPages = dialog.GetChecked();
            foreach (TreeNode catNode in localSettingTree.Nodes)
            {
                foreach (TreeNode subNode in catNode.Nodes)
                    if (subNode.FirstNode != null)
                    {
                        foreach (TreeNode pageNode in subNode.Nodes)
                        {
                            ILocalSettingsPanel panel = pageNode.Tag as ILocalSettingsPanel;
                            if (panel != null && checkedPages.Contains(pageNode.Name))
                                panel.ExportSettings(localSettingsData, settingsStatus);
                        }
                    }
                    else if (subNode.Tag is ILocalSettingsPanel panel && 
                        checkedPages.Contains(subNode.Name))
                            panel.ExportSettings(localSettingsData, settingsStatus);
            }
            Application.LocalSettingsData.SetData(localSettingsData, false, false);
            Cursor = cursor;
        }

    }
}
