/*
 * Shows a dialog where the user picks scenes, grouped under tab nodes, to save as a scene file,
 * Excel or PDF, or to load. The constructor builds the tree and restores saved choices. OnLoad
 * then arranges the layout for the chosen OperationType, and in PDF mode adds a settings panel.
 * That panel's radio button swaps per-viewpoint child nodes in and out of each scene node; removed
 * nodes are cached in viewpointNodesList and put back later. Callers read the result through
 * GetOutputScenes or GetOutputScenesViewpoints, and FormClosed writes the option values back to
 * the application parameters.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

#endregion

namespace ValleLia.Shading
{
    public class ShadingSceneSelectDialog : Form
    {
        private Button buttonOK;
        private Button buttonCancel;
        private GroupBox groupBoxScene;
        private CheckBox checkBoxOpenFile;
        private GroupBox groupBoxLoadSameScene;
        private RadioButton radioButtonReadAddComment;
        private RadioButton radioButtonOverwrite;
        private Panel panelOpenFile;
        /// <summary>
        /// Holds a node to scroll to once the tree becomes visible; SetTabChecked sets it and
        /// TreeView_VisibleChanged applies it, then clears it.
        /// </summary>
        private TreeNode setTopNode;
        private OperationType operationMode;
        private FlatButton buttonExpand;
        private FlatButton buttonCollapse;
        private ThreeStateCheckTreeView treeView;
        private FlatButton buttonSelectAll;
        private FlatButton buttonClearAll;
        private IContainer components;
        /// <summary>
        /// Read only when OnLoad builds the PDF panel, so it must be assigned before the dialog is
        /// shown to have any effect.
        /// </summary>
        private int[] resolutionList;
        private ShadingSceneSelectSavePDFPanel savePDFPanel;
        /// <summary>
        /// Holds the viewpoint nodes taken off scene nodes by DeleteViewpointNodes;
        /// AddViewpointNodes reattaches them and then sets this back to null.
        /// </summary>
        private SceneViewpointNodesList viewpointNodesList;

        public ShadingSceneSelectDialog(Scenes scenes, ShadingSceneSelectDialog.OperationType mode)
        {
            try
            {
                // If anything below throws, the catch disposes the partly built form before
                // rethrowing, so the caller never gets a half-initialised dialog.
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);
                FormBorderStyle = FormBorderStyle.Sizable;
                operationMode = mode;
                const string openOutputFileKey = "ShadingSceneSelectDialog.OpenOutputFile";
                // Both saved flags default to true when no stored value exists, and
                // ShadingSceneSelectDialog_FormClosed writes them back.
                OpenOutputFile = Application.Parameters.GetBoolean(openOutputFileKey, true);

                const string isOverWriteSceneKey = "ShadingSceneSelectDialog.IsOverWriteScene";
                IsOverWriteScene = Application.Parameters.GetBoolean(isOverWriteSceneKey, true);

                // The three keys are the image names that tree nodes refer to through their
                // ImageKey and SelectedImageKey values.
                treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[]
                {
                    "Folder", "Tab", "File"
                });

                setTopNode = null;

                SetTree(scenes);
                return;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        #region Public property

        public bool OpenOutputFile
        {
            get { return checkBoxOpenFile.Checked; }
            set { checkBoxOpenFile.Checked = value; }
        }

        public bool IsOverWriteScene
        {
            get { return radioButtonOverwrite.Checked; }
            set
            {
                // Both radio buttons are set explicitly, so the pair stays consistent even if they
                // are not grouped for automatic exclusion.
                radioButtonOverwrite.Checked = value;
                radioButtonReadAddComment.Checked = !value;
            }
        }

        public bool SavePerPage
        {
            get
            {
                ShadingSceneSelectSavePDFPanel panel = savePDFPanel;
                // Returns false whenever there is no PDF panel, which is the case in every mode
                // except SavePDF and also before OnLoad.
                return panel?.SavePerPage == true;
            }
        }

        public string PaperSize
        {
            get
            {
                ShadingSceneSelectSavePDFPanel panel = savePDFPanel;
                return panel != null ? panel.PaperSize : "";
            }
        }

        public int Resolution
        {
            get
            {
                ShadingSceneSelectSavePDFPanel panel = savePDFPanel;
                // A value set before OnLoad has created the panel is dropped, and the getter
                // returns 0 until then.
                return panel != null ? panel.Resolution : 0;
            }
            set
            {
                ShadingSceneSelectSavePDFPanel panel = savePDFPanel;
                if (panel != null)
                {
                    panel.Resolution = value;
                }
            }
        }

        public int[] ResolutionList
        {
            get { return resolutionList; }
            set { resolutionList = value; }
        }
        
        #endregion Public property

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The layout is built here rather than in the constructor, so ResolutionList set after
            // construction still reaches the PDF panel.
            ChangeDisplayByOperationType();
        }

        /// <summary>
        /// Returns one entry for each checked scene node on the second level, under tab and scene.
        /// The tab order follows the first appearance of each tab in the tree.
        /// </summary>
        public Scenes GetOutputScenes()
        {
            Scenes scenes = new Scenes();
            scenes.TabOrder.Clear();

            // Only two levels are walked; viewpoint children, when present, are ignored here and
            // read by GetOutputScenesViewpoints instead.
            foreach (TreeNode node1 in this.treeView.Nodes)
            {
                foreach (TreeNode node2 in node1.Nodes)
                {
                    if (this.treeView.IsCheckBoxChecked(node2))
                    {
                        if (node2.Tag is Scene)
                        {
                            Scene scene = (Scene)node2.Tag;
                            if (!scenes.TabOrder.Contains(scene.TabName))
                            {
                                scenes.TabOrder.Add(scene.TabName);
                            }
                            scenes.AddByTab(scene);
                        }
                    }
                }
            }

            return scenes;
        }

        /// <summary>
        /// Returns one cloned scene for each checked viewpoint node, with its viewpoint index set.
        /// For example, if the first and third of three viewpoints are checked, two clones come
        /// back with CurrentIndex 0 and 2.
        /// </summary>
        public Scenes GetOutputScenesViewpoints()
        {
            Scenes scenes = new Scenes();
            scenes.TabOrder.Clear();

            TreeNode[] sceneNodes = GetSceneNodes(treeView.Nodes);
            for (int i = 0, ni = sceneNodes.Length; i < ni; i++)
            {
                TreeNode sceneNode = sceneNodes[i];
                // Only scenes reported as unchecked are skipped, so a scene with some viewpoints
                // checked is still walked child by child.
                if (this.treeView.IsCheckBoxUnchecked(sceneNode))
                {
                    continue;
                }

                if (!(sceneNode.Tag is Scene scene))
                {
                    continue;
                }

                // The index counts every child, checked or not, so it matches the zero-based order
                // in which AddViewpointNodes created the viewpoint nodes.
                int viewpointIndex = 0;
                foreach (TreeNode node in sceneNode.Nodes)
                {
                    if (this.treeView.IsCheckBoxChecked(node))
                    {
                        Scene scene2 = scene.Clone();
                        scene2.Viewpoints.CurrentIndex = viewpointIndex;
                        if (!scenes.TabOrder.Contains(scene.TabName))
                        {
                            scenes.TabOrder.Add(scene.TabName);
                        }
                        scenes.AddByTab(scene2);
                    }
                    viewpointIndex++;
                }
            }

            return scenes;
        }

        public void SetTabChecked(string tabName)
        {
            // Tab nodes are keyed by TabName in SetTree, so a name that was never added returns
            // quietly.
            if (!treeView.Nodes.ContainsKey(tabName))
            {
                return;
            }

            TreeNode node = treeView.Nodes[tabName];
            if (node == null)
            {
                return;
            }

            // Checking the tab and then updating downward and upward keeps the scene boxes under
            // it and any parent state in step.
            treeView.SetCheckBox(node, true);
            treeView.UpdateCheckBoxOfChildNode(node);
            treeView.UpdateCheckBoxOfParentNode(node);

            if (treeView.Visible)
            {
                treeView.TopNode = node;
            }
            else
            {
                // TopNode cannot usefully be set while the tree is hidden, so the node is stored
                // and applied by TreeView_VisibleChanged.
                setTopNode = node;
            }
        }

        /// <summary>
        /// Checks scenes whose NeedSaveByViewer is true and leaves every other scene box as it is,
        /// then lets each tab take its state from its scenes.
        /// </summary>
        public void SetTabCheckedOnlyUpdateScenes()
        {
            foreach (TreeNode tabNode in treeView.Nodes)
            {
                foreach (TreeNode sceneNode in tabNode.Nodes)
                {
                    if (!(sceneNode.Tag is Scene scene))
                    {
                        continue;
                    }

                    if (scene.NeedSaveByViewer)
                    {
                        treeView.SetCheckBox(sceneNode, true);
                    }
                }

                // 更新されたシーンのタブを選択状態にする
                treeView.UpdateCheckBoxByChildNode(tabNode);
            }
        }

        public void SetCheckAll(bool @checked)
        {
            treeView.SetCheckBoxOfAll(@checked);
        }

        public void UpdatePDFParameters()
        {
            // Only has an effect in SavePDF mode, where the panel exists; it is also called on
            // close for SaveExcel, where the panel is null.
            ShadingSceneSelectSavePDFPanel panel = savePDFPanel;
            if (panel != null)
            {
                panel.UpdateParameters();
            }
        }

        #region Post initialize

        private void ChangeDisplayByOperationType()
        {
            SuspendLayout();

            switch (operationMode)
            {
                case OperationType.SaveRebroScene:

                    Text = "シーンの保存";
                    groupBoxScene.Text = "保存するシーン";
                    panelOpenFile.Visible = false;
                    groupBoxLoadSameScene.Visible = false;
                    // The hidden option group's space is given to the scene list. For example, a
                    // 60-pixel group makes the list 60 pixels taller.
                    groupBoxScene.Height += groupBoxLoadSameScene.Height;
                    MinimumSize = new Size(Application.DpiHelper.ToDevice(258), Application.DpiHelper.ToDevice(210));
                    break;

                case OperationType.SaveExcel:

                    Text = "Excelファイルに保存";
                    groupBoxScene.Text = "保存するシーン";
                    panelOpenFile.Visible = true;
                    groupBoxLoadSameScene.Visible = false;
                    // The open-file panel stays visible here, so the list grows only by the
                    // difference. With a 60-pixel group and a 25-pixel panel it grows by 35.
                    groupBoxScene.Height += groupBoxLoadSameScene.Height - panelOpenFile.Height;
                    checkBoxOpenFile.Text = "出力後、Excelファイルを表示する";
                    MinimumSize = new Size(Application.DpiHelper.ToDevice(259), Application.DpiHelper.ToDevice(230));
                    break;

                case OperationType.SavePDF:

                    Text = "PDFファイルに保存";
                    groupBoxScene.Text = "保存するシーン";
                    panelOpenFile.Visible = true;
                    groupBoxLoadSameScene.Visible = false;
                    ShadingSceneSelectSavePDFPanel panel = new ShadingSceneSelectSavePDFPanel(resolutionList);
                    savePDFPanel = panel;
                    panel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    savePDFPanel.Width = groupBoxScene.Width;
                    Controls.Add(savePDFPanel);

                    // The gap between the scene group and the option group below it is measured
                    // before anything moves, so the same gap is kept under the new panel.
                    int margin = (groupBoxLoadSameScene.Top - groupBoxScene.Bottom);
                    savePDFPanel.Location = groupBoxScene.Location;
                    groupBoxScene.Top = (savePDFPanel.Top + savePDFPanel.Height) + margin;
                    // The scene group is stretched down to the top of the open-file panel, filling
                    // the space left by the hidden option group.
                    groupBoxScene.Height = (panelOpenFile.Top - groupBoxScene.Top);

                    savePDFPanel.AcquireParameters();
                    savePDFPanel.RadioButton_CheckedChanged += SavePDFPanelRadioButton_CheckedChanged;
                    // The top node is captured before the handler may add viewpoint nodes, and
                    // restored afterwards, so the scroll position does not jump.
                    TreeNode node = treeView.TopNode;
                    // Calling the handler once builds or removes viewpoint nodes to match the
                    // panel state restored by AcquireParameters.
                    SavePDFPanelRadioButton_CheckedChanged(savePDFPanel, EventArgs.Empty);

                    // On opening in per-page mode, only the first viewpoint of every scene is
                    // checked and the rest are cleared, whatever AddViewpointNodes chose.
                    if (savePDFPanel.SavePerPage)
                    {
                        TreeNode[] sceneNodes = GetSceneNodes(treeView.Nodes);
                        for (int i = 0, ni = sceneNodes.Length; i < ni; i++)
                        {
                            TreeNode parentNode = sceneNodes[i];
                            bool checkTop = true;
                            foreach (TreeNode viewpointNode in parentNode.Nodes)
                            {
                                treeView.SetCheckBox(viewpointNode, checkTop);
                                checkTop = false;
                            }
                        }

                        NormalizeTreeCheckBox();
                    }

                    treeView.TopNode = node;
                    checkBoxOpenFile.Text = "出力後、PDFファイルを表示する";
                    MinimumSize = new Size(Application.DpiHelper.ToDevice(328), Application.DpiHelper.ToDevice(345));
                    break;

                case OperationType.LoadRebroScene:

                    Text = "シーンの読み込み";
                    groupBoxScene.Text = "読み込むシーン";
                    panelOpenFile.Visible = false;
                    groupBoxLoadSameScene.Visible = true;
                    MinimumSize = new Size(Application.DpiHelper.ToDevice(260), Application.DpiHelper.ToDevice(264));
                    break;
            }

            ResumeLayout(false);
        }

        /// <summary>
        /// Builds tab nodes keyed by TabName, with scene nodes beneath them whose Tag holds the
        /// Scene. A null collection leaves the existing tree untouched.
        /// </summary>
        private void SetTree(Scenes scenes)
        {
            if (scenes == null)
            {
                return;
            }

            treeView.Nodes.Clear();

            foreach (Scene scene in scenes)
            {
                TreeNode tabNode = null;
                // シーンのタブ情報でTreeNodeを登録する
                string tabKey = scene.TabName;
                // TreeNodeCollection key lookups ignore case, so tab names differing only in case
                // share one node.
                if (!treeView.Nodes.ContainsKey(tabKey))
                {
                    // "Tab"は画像ファイルのkey
                    tabNode = treeView.Nodes.Add(tabKey, scene.TabName, "Tab", "Tab");
                    treeView.SetCheckBox(tabNode, false);
                }
                else
                {
                    tabNode = treeView.Nodes[tabKey];
                }
                if (tabNode == null)
                {
                    continue;
                }

                // シーン名でTreeNodeを登録する
                string sceneKeyName = scene.Name;
                // Scenes with the same name in one tab get unique keys while keeping the plain
                // name as text. Three scenes named A get the keys A, A (2) and A (3). If every key
                // attempted is taken, the scene is left out of the tree.
                for(int i=2; i<1000; i++)
                {
                    if(!tabNode.Nodes.ContainsKey(sceneKeyName))
                    {
                        // "File"は画像ファイルのkey
                        TreeNode sceneNode = tabNode.Nodes.Add(sceneKeyName, scene.Name, "File", "File");
                        if(sceneNode != null)
                        {
                            sceneNode.Tag = scene;
                            treeView.SetCheckBox(sceneNode, false);
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        sceneKeyName = string.Format("{0} ({1})", scene.Name, i);
                    }
                }
            }

            treeView.ExpandAll();
        }

        /// <summary>
        /// Collects, depth first, every node whose Tag is a Scene. It does not descend below a
        /// scene node, so viewpoint children are never returned.
        /// </summary>
        private TreeNode[]  GetSceneNodes(TreeNodeCollection nodes)
        {
            List<TreeNode> sceneNodes = new List<TreeNode>();
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is Scene)
                {
                    sceneNodes.Add(node);
                    continue;
                }

                if (node.Nodes.Count > 0)
                {
                    sceneNodes.AddRange(GetSceneNodes(node.Nodes));
                }
            }

            return sceneNodes.ToArray();
        }

        /// <summary>
        /// Gives each scene node without children one child per viewpoint and switches its icon to
        /// Folder.
        /// </summary>
        private void AddViewpointNodes()
        {
            TreeNode tmpSetTopNode = this.treeView.TopNode;
            TreeNode[] sceneNodes = GetSceneNodes(treeView.Nodes);
            for (int i = 0, ni = sceneNodes.Length; i < ni; i++)
            {
                TreeNode parentNode = sceneNodes[i];

                // Scenes that already have children are left alone, so calling this twice does not
                // duplicate viewpoint nodes.
                if (!(parentNode.Tag is Scene scene) || parentNode.Nodes.Count > 0)
                {
                    continue;
                }

                parentNode.ImageKey = "Folder";
                parentNode.SelectedImageKey = "Folder";

                // A checked scene passes a checked state to its viewpoints; an unchecked scene has
                // all of its viewpoints cleared.
                bool setTop = this.treeView.IsCheckBoxChecked(parentNode);

                // When a cache from DeleteViewpointNodes exists, the saved nodes are reattached
                // with their own check states instead of fresh nodes being made. A scene with no
                // cached entry gets no children in this pass.
                if (viewpointNodesList != null)
                {
                    SceneViewpointNodes viewpointNodes = viewpointNodesList.Find(scene);
                    if (viewpointNodes != null)
                    {
                        bool hasUpdate = false;
                        TreeNode updateNode = null;
                        foreach (TreeNode viewpointNode in viewpointNodes.ViewpointNodeList)
                        {
                            parentNode.Nodes.Add(viewpointNode);
                            if (setTop)
                            {
                                if (updateNode == null)
                                {
                                    updateNode = viewpointNode;
                                }
                                if (!hasUpdate)
                                {
                                    hasUpdate = this.treeView.IsCheckBoxChecked(viewpointNode);
                                }
                            }
                            else
                            {
                                treeView.SetCheckBox(viewpointNode, false);
                            }
                        }

                        // If the scene is checked but none of its restored viewpoints is, the
                        // first one is checked so the scene still yields at least one page.
                        if (setTop && !hasUpdate && updateNode != null)
                        {
                            treeView.SetCheckBox(updateNode, true);
                        }

                        if (viewpointNodes.Expand)
                        {
                            parentNode.Expand();
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < scene.Viewpoints.Count; j++)
                    {
                        // The key is the zero-based viewpoint index and the text is one-based, so
                        // the first viewpoint shows as 1. Only the first node inherits the scene's
                        // checked state.
                        TreeNode node = parentNode.Nodes.Add(j.ToString(), (j + 1).ToString(), "File", "File");
                        treeView.SetCheckBox(node, setTop);
                        setTop = false;
                    }
                    parentNode.Expand();
                }
            }

            // The cache is dropped after one use, so the next DeleteViewpointNodes call captures
            // the current nodes afresh.
            this.viewpointNodesList = null;

            this.treeView.TopNode = tmpSetTopNode;
        }

        /// <summary>
        /// Removes the viewpoint children from every scene node and stores them, with each scene's
        /// expanded state, in viewpointNodesList. It does nothing while an earlier cache is still
        /// held.
        /// </summary>
        private void DeleteViewpointNodes()
        {
            if (viewpointNodesList == null)
            {
                TreeNode[] sceneNodes = GetSceneNodes(treeView.Nodes);
                for (int i = 0, ni = sceneNodes.Length; i < ni; i++)
                {
                    TreeNode parentNode = sceneNodes[i];

                    if (!(parentNode.Tag is Scene scene) || parentNode.Nodes.Count == 0)
                    {
                        continue;
                    }

                    parentNode.ImageKey = "File";
                    parentNode.SelectedImageKey = "File";

                    if (viewpointNodesList == null)
                    {
                        viewpointNodesList = new SceneViewpointNodesList();
                    }

                    SceneViewpointNodes viewpointNodes = new SceneViewpointNodes();
                    viewpointNodes.Scene = scene;
                    viewpointNodes.Expand = parentNode.IsExpanded;
                    foreach (TreeNode viewpointNode in parentNode.Nodes)
                    {
                        viewpointNodes.ViewpointNodeList.Add(viewpointNode);
                    }
                    viewpointNodesList.Add(viewpointNodes);

                    // The partial state must be read before the children are cleared. A scene with
                    // only some viewpoints checked then becomes fully checked rather than losing
                    // its selection.
                    bool setTop = this.treeView.IsCheckBoxIndeterminate(parentNode);
                    parentNode.Nodes.Clear();
                    if (setTop)
                    {
                        treeView.SetCheckBox(parentNode, true);
                    }
                }
            }
        }

        /// <summary>
        /// Calls UpdateCheckBoxByChildNode for each top-level tab node. This is the same step
        /// SetTabCheckedOnlyUpdateScenes uses after changing scene boxes.
        /// </summary>
        private void NormalizeTreeCheckBox()
        {
            foreach (TreeNode node in this.treeView.Nodes)
            {
                treeView.UpdateCheckBoxByChildNode(node);
            }
        }

        /// <summary>
        /// Returns true as soon as any leaf node is checked. The leaves are viewpoint nodes where
        /// they exist and scene nodes otherwise.
        /// </summary>
        private bool IsCheckedEndNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Nodes.Count == 0)
                {
                    if (this.treeView.IsCheckBoxChecked(node))
                    {
                        return true;
                    }
                }
                else
                {
                    // コンテナが存在するものは再帰処理にする
                    if (IsCheckedEndNodes(node.Nodes))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion Post initialize

        private void ShadingSceneSelectDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            string key;
            // SaveRebroScene stores nothing. Excel and PDF store the open-file flag, and the PDF
            // panel saves its own settings when it exists. Loading stores the overwrite choice.
            switch (operationMode)
            {
                case OperationType.SaveRebroScene:
                    break;

                case OperationType.SaveExcel:
                case OperationType.SavePDF:
                    key = "ShadingSceneSelectDialog.OpenOutputFile";
                    Application.Parameters.set_Boolean(key, OpenOutputFile);
                    UpdatePDFParameters();
                    break;

                case OperationType.LoadRebroScene:
                    key = "ShadingSceneSelectDialog.IsOverWriteScene";
                    Application.Parameters.set_Boolean(key, IsOverWriteScene);
                    break;
            }
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // buttonOK carries DialogResult.OK, which would close the form. Setting None here
            // keeps the dialog open when nothing is selected.
            if (!IsCheckedEndNodes(treeView.Nodes))
            {
                DialogResult = DialogResult.None;
                string message = "保存するシーンが選択されていません。";
                if (operationMode == OperationType.LoadRebroScene)
                {
                    message = "読み込むシーンが選択されていません。";
                }
                Application.MessageBox.ShowError(message, Text);
            }
        }

        /// <summary>
        /// Applies the top node deferred by SetTabChecked once the tree becomes visible, then
        /// clears it so later visibility changes leave the scroll position alone.
        /// </summary>
        private void TreeView_VisibleChanged(object sender, EventArgs e)
        {
            if (treeView.Visible)
            {
                TreeNode node = setTopNode;
                if (node != null)
                {
                    treeView.TopNode = node;
                    setTopNode = null;
                }
            }
        }

        /// <summary>
        /// Per-page PDF output shows viewpoint children so single viewpoints can be picked.
        /// Otherwise they are folded back into whole scenes. Tab states are then recomputed.
        /// </summary>
        private void SavePDFPanelRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ShadingSceneSelectSavePDFPanel panel = savePDFPanel;
            if (panel == null)
            {
                return;
            }

            if (panel.SavePerPage)
            {
                AddViewpointNodes();
            }
            else
            {
                DeleteViewpointNodes();
            }

            NormalizeTreeCheckBox();
        }
        #region Dispose

        /// <summary>
        ///     Clean up any resources being used.
        ///     クリーンアップ、使用されているすべてのリソースをします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed first, and the finally block makes sure the
            // base form is still disposed if that throws.
            if (disposing)
            {
                try
                {
                    Dispose_WritableDisposables();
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

        private void Dispose_WritableDisposables()
        {
            IContainer container = components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        #endregion Dispose

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingSceneSelectDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxScene = new System.Windows.Forms.GroupBox();
			this.buttonClearAll = new ValleLia.Forms.Controls.FlatButton();
			this.buttonSelectAll = new ValleLia.Forms.Controls.FlatButton();
			this.buttonExpand = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCollapse = new ValleLia.Forms.Controls.FlatButton();
			this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.checkBoxOpenFile = new System.Windows.Forms.CheckBox();
			this.groupBoxLoadSameScene = new System.Windows.Forms.GroupBox();
			this.radioButtonReadAddComment = new System.Windows.Forms.RadioButton();
			this.radioButtonOverwrite = new System.Windows.Forms.RadioButton();
			this.panelOpenFile = new System.Windows.Forms.Panel();
			this.groupBoxScene.SuspendLayout();
			this.groupBoxLoadSameScene.SuspendLayout();
			this.panelOpenFile.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// groupBoxScene
			// 
			resources.ApplyResources(this.groupBoxScene, "groupBoxScene");
			this.groupBoxScene.Controls.Add(this.buttonClearAll);
			this.groupBoxScene.Controls.Add(this.buttonSelectAll);
			this.groupBoxScene.Controls.Add(this.buttonExpand);
			this.groupBoxScene.Controls.Add(this.buttonCollapse);
			this.groupBoxScene.Controls.Add(this.treeView);
			this.groupBoxScene.Name = "groupBoxScene";
			this.groupBoxScene.TabStop = false;
			// 
			// buttonClearAll
			// 
			resources.ApplyResources(this.buttonClearAll, "buttonClearAll");
			this.buttonClearAll.FlatStyle = false;
			this.buttonClearAll.Name = "buttonClearAll";
			this.buttonClearAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonClearAll.TextSingleLine = true;
			// 
			// buttonSelectAll
			// 
			resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
			this.buttonSelectAll.FlatStyle = false;
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonSelectAll.TextSingleLine = true;
			// 
			// buttonExpand
			// 
			resources.ApplyResources(this.buttonExpand, "buttonExpand");
			this.buttonExpand.ButtonImageKey = "FolderPlus";
			this.buttonExpand.FlatStyle = false;
			this.buttonExpand.Name = "buttonExpand";
			this.buttonExpand.ShowImage = true;
			this.buttonExpand.ShowText = false;
			// 
			// buttonCollapse
			// 
			resources.ApplyResources(this.buttonCollapse, "buttonCollapse");
			this.buttonCollapse.ButtonImageKey = "FolderMinus";
			this.buttonCollapse.FlatStyle = false;
			this.buttonCollapse.Name = "buttonCollapse";
			this.buttonCollapse.ShowImage = true;
			this.buttonCollapse.ShowText = false;
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.buttonSelectAll;
			this.treeView.CollapseAllButton = this.buttonCollapse;
			this.treeView.ExpandAllButton = this.buttonExpand;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.buttonClearAll;
			this.treeView.VisibleChanged += new System.EventHandler(this.TreeView_VisibleChanged);
			// 
			// checkBoxOpenFile
			// 
			resources.ApplyResources(this.checkBoxOpenFile, "checkBoxOpenFile");
			this.checkBoxOpenFile.Name = "checkBoxOpenFile";
			this.checkBoxOpenFile.UseVisualStyleBackColor = true;
			// 
			// groupBoxLoadSameScene
			// 
			resources.ApplyResources(this.groupBoxLoadSameScene, "groupBoxLoadSameScene");
			this.groupBoxLoadSameScene.Controls.Add(this.radioButtonReadAddComment);
			this.groupBoxLoadSameScene.Controls.Add(this.radioButtonOverwrite);
			this.groupBoxLoadSameScene.Name = "groupBoxLoadSameScene";
			this.groupBoxLoadSameScene.TabStop = false;
			// 
			// radioButtonReadAddComment
			// 
			resources.ApplyResources(this.radioButtonReadAddComment, "radioButtonReadAddComment");
			this.radioButtonReadAddComment.Name = "radioButtonReadAddComment";
			this.radioButtonReadAddComment.TabStop = true;
			this.radioButtonReadAddComment.UseVisualStyleBackColor = true;
			// 
			// radioButtonOverwrite
			// 
			resources.ApplyResources(this.radioButtonOverwrite, "radioButtonOverwrite");
			this.radioButtonOverwrite.Checked = true;
			this.radioButtonOverwrite.Name = "radioButtonOverwrite";
			this.radioButtonOverwrite.TabStop = true;
			this.radioButtonOverwrite.UseVisualStyleBackColor = true;
			// 
			// panelOpenFile
			// 
			resources.ApplyResources(this.panelOpenFile, "panelOpenFile");
			this.panelOpenFile.Controls.Add(this.checkBoxOpenFile);
			this.panelOpenFile.Name = "panelOpenFile";
			// 
			// ShadingSceneSelectDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBoxLoadSameScene);
			this.Controls.Add(this.groupBoxScene);
			this.Controls.Add(this.panelOpenFile);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ShadingSceneSelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ShadingSceneSelectDialog_FormClosed);
			this.groupBoxScene.ResumeLayout(false);
			this.groupBoxLoadSameScene.ResumeLayout(false);
			this.groupBoxLoadSameScene.PerformLayout();
			this.panelOpenFile.ResumeLayout(false);
			this.panelOpenFile.PerformLayout();
			this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Chosen by the caller at construction; it decides the title, which option controls are
        /// visible, what is persisted on close and the error text on OK.
        /// </summary>
        public enum OperationType
        {
            SaveRebroScene,
            SaveExcel,
            SavePDF,
            LoadRebroScene
        }
    }
}
