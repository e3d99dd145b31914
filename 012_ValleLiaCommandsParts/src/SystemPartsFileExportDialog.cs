/*
 * Lets the user tick system parts in a three-state tree and writes the ticked ones to a single
 * file. On load, a root node gets the first level of part trees with their visible parts and
 * parametric variants. Deeper trees are added only when a node expands, and every node added below
 * the root takes its parent's check state. On OK, the ticked leaves are gathered by walking
 * checked or indeterminate nodes, expanding each so its lazy children exist. They are then sorted
 * into four settings sections that follow a header section in the file. All data comes from the
 * SpotPartsCommandArg given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Forms;
using Images = ValleLia.Application.Images;

namespace ValleLia.Commands.Parts
{
    public partial class SystemPartsFileExportDialog : Form, IMoveFocusByEnterKey
    {
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private ThreeStateCheckTreeView treeViewDir;
        private FlatButton checkallButton;
        private FlatButton uncheckallButton;
        private FlatButton minusButton;
        private FlatButton plusButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBoxFile;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Source of the parts tree, the parts folders, the language and the machine and parametric
        /// settings; every step from building the tree to writing the file reads it.
        /// </summary>
        private SpotPartsCommandArg arg;

        public SystemPartsFileExportDialog(SpotPartsCommandArg arg)
        {
            InitializeComponent();
            // InitializeComponent leaves the border at None; it is made sizable here and the
            // designed size becomes the minimum, so the dialog can grow but not shrink.
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MinimumSize = this.Size;
            DpiHelper.SetupDefaultFont(this);
            this.arg = arg;
            pictureBoxFile.Image = Images.GetSmallIcon("Cmd.Parts.SpotPartsCreateDialogDropDown.Export");
            // Tree nodes name their icons by these six keys: Dir0 for the root, Dir1 to Dir4 by
            // tree depth, and Dir5 for parts and variants.
            treeViewDir.ImageList = Images.CreateSmallIconList(new
                string[] {"Cmd.Parts.UserPartsCreateItemDialog.Dir0", "Cmd.Parts.UserPartsCreateItemDialog.Dir1",
                          "Cmd.Parts.UserPartsCreateItemDialog.Dir2", "Cmd.Parts.UserPartsCreateItemDialog.Dir3",
                          "Cmd.Parts.UserPartsCreateItemDialog.Dir4", "Cmd.Parts.UserPartsCreateItemDialog.Dir5"});
            GC.KeepAlive(this);
        }
        
        protected override void Dispose(bool disposing)
        {
            try {
                if (disposing) {
                    if (components != null) {
                        components.Dispose();
                    }
                }
                GC.KeepAlive(this);
            }
            finally {
                base.Dispose(disposing);
            }
        }
        
        /// <summary>
        /// Designer layout: the four flat buttons are handed to the tree view as its check-all,
        /// uncheck-all, collapse and expand buttons, with no Click handlers here; OK has no
        /// DialogResult, so only buttonOK_Click closes the dialog with OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemPartsFileExportDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.treeViewDir = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBoxFile = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFile)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            resources.ApplyResources(this.treeViewDir, "treeViewDir");
            this.treeViewDir.CheckAllButton = this.checkallButton;
            this.treeViewDir.CollapseAllButton = this.minusButton;
            this.treeViewDir.ExpandAllButton = this.plusButton;
            this.treeViewDir.Name = "treeViewDir";
            this.treeViewDir.UncheckAllButton = this.uncheckallButton;
            this.treeViewDir.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewDir_BeforeExpand);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.pictureBoxFile, "pictureBoxFile");
            this.pictureBoxFile.Name = "pictureBoxFile";
            this.pictureBoxFile.TabStop = false;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemPartsFileExportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SystemPartsFileExportDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFile)).EndInit();
            this.ResumeLayout(false);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter-key focus movement ends at the OK button.
            list.SetEndFocusControl(this.buttonOK);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the tree from scratch: one root named by the tree's full path, then the first
        /// level of trees with level 0. Expanding the root at the end goes through
        /// TreeViewDir_BeforeExpand, which adds the next level below each first-level tree.
        /// </summary>
        void SetTreeNode()
        {
            TreeNode itemNode = new TreeNode();
            itemNode.Text = "システム部材";
            itemNode.Name = arg.SelectTreeDialog.FullPath;
            itemNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir0";
            itemNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir0";
            treeViewDir.Nodes.Clear();
            treeViewDir.Nodes.Add(itemNode);
            // AddTree copies the parent's state to each new node, so ticking the root before
            // adding children leaves the whole tree ticked.
            treeViewDir.SetCheckBox(itemNode, true);
            foreach (SpotPartsTree child in arg.SelectTreeDialog)
            {
		AddTree(child, itemNode, 0);
	    }
            itemNode.Expand();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds one tree as a node under node, then the visible parts and parametric variants of
        /// each of its items beneath it. Its subtrees are added not here but by
        /// TreeViewDir_BeforeExpand when node's children are expanded. level equals node's
        /// tree-view Level (0 for the root) and picks the icon.
        /// </summary>
        void AddTree(SpotPartsTree tree, TreeNode node, int level)
        {
            // A tree of this control class is left out, together with everything below it.
            if (tree.CtrlClass == "MachineCtrlHeader")
            {
                GC.KeepAlive(this);
                return;
            }
            TreeNode treenode = new TreeNode();
            treenode.Text = tree.Name;
            treenode.Name = tree.FullPath;
            // The SpotPartsTree tag marks folder nodes: TreeViewDir_BeforeExpand looks for it to
            // find what to populate, and SetPartsValue skips nodes that carry it.
            treenode.Tag = tree;
            // Example: a child of the root (level 0) gets Dir1, its subtrees get Dir2, and
            // anything deeper gets Dir3, shown as Dir4 when selected.
            switch(level) {
            case 0:
                treenode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
                treenode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
                break;
            case 1:
                treenode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
                treenode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
                break;
            default:
                treenode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir3";
                treenode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir4";
                break;
            }
            node.Nodes.Add(treenode);
            // Checks follow the parent, so trees added later under a ticked node are ticked too
            // and are picked up on export.
            treeViewDir.SetCheckBoxState(treenode, treeViewDir.GetCheckBoxState(node));
            // Only the first two levels are asked to expand; deeper ones stay collapsed until
            // opened or until export expands them.
            if(level <= 1) {
                treenode.Expand();
            }
            if (0 < tree.TreeItemCount)
            {
                for (int i = 0; i < tree.TreeItemCount; i++)
                {
                    SpotPartsTreeItem treeItem = tree.get_TreeItem(i);
                    PartsFolder itemFolder = arg.LoadPartsSheetsSystem.GetPartsFolder(treeItem.PartsID);
                    if (itemFolder != null)
                    {
                        string val = "TRUE";
                        // A folder whose property is "TRUE" contributes no nodes at all; a missing
                        // property reads as "FALSE".
                        if (itemFolder.GetPropertyValue("部材配置の非表示", "FALSE") == val)
                        {
                            continue;
                        }
                        foreach (String itemID in itemFolder.ItemIDs)
                        {
                            PartsItem partsItem = itemFolder.GetPartsItem(itemID);
                            if (partsItem != null)
                            {
                                string val2 = "TRUE";
                                // The same property on a single part hides just that part.
                                if (partsItem.GetPropertyValue("部材配置の非表示", "FALSE") != val2)
                                {
                                    TreeNode itemNode = new TreeNode();
                                    itemNode.Text = partsItem.ItemName;
                                    // Part nodes carry the part's FullID as Name and no Tag;
                                    // SetPartsValue tells them apart by that missing Tag.
                                    itemNode.Name = partsItem.FullID;
                                    itemNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
                                    itemNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
                                    treenode.Nodes.Add(itemNode);
                                    treeViewDir.SetCheckBoxState(itemNode, treeViewDir.GetCheckBoxState(treenode));
                                }
                            }
                        }
                        string strParamCount = "Count";
                        // Variants are read from arg's parametric values under the folder ID as
                        // Count and Name.n; with no Count the loop adds nothing.
                        int count = arg.GetParametricValue(itemFolder.FolderFullID, strParamCount, 0);
                        for (int no = 0; no < count; no++)
                        {
                            string name = "";
                            string strParamName = "Name." + no;
                            name = arg.GetParametricValue(itemFolder.FolderFullID, strParamName, name);
                            TreeNode itemNode = new TreeNode();
                            itemNode.Text = name;
                            // Variant nodes carry their index as Name and the folder ID string as
                            // Tag; SetPartsValue reads the index back to fetch ID.n.
                            itemNode.Name = no.ToString();
                            itemNode.Tag = itemFolder.FolderFullID;
                            itemNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
                            itemNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
                            treenode.Nodes.Add(itemNode);
                            treeViewDir.SetCheckBoxState(itemNode, treeViewDir.GetCheckBoxState(treenode));
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only the top-level nodes, here the single root, are examined; the result is true when
        /// the root is checked or indeterminate.
        /// </summary>
        bool IsCheckBoxChecked()
        {
            foreach (TreeNode childNode in treeViewDir.Nodes)
            {
	        if(treeViewDir.IsCheckBoxCheckedOrIndeterminate(childNode)){
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Collects checked or indeterminate leaves depth-first, in tree order. Each such node is
        /// expanded first, which runs TreeViewDir_BeforeExpand and adds subtrees under its
        /// children, so ticked branches that were never opened are walked in full. Leaves include
        /// trees with nothing under them; SetPartsValue filters those out.
        /// </summary>
        void GetSelectedTree(List<TreeNode>treeList, TreeNodeCollection nodes)
        {
            foreach (TreeNode childNode in nodes)
            {
	        if(treeViewDir.IsCheckBoxCheckedOrIndeterminate(childNode)){
                    childNode.Expand();
                    if (childNode.Nodes.Count == 0)
                        treeList.Add(childNode);
                    GetSelectedTree(treeList, childNode.Nodes);
	        }
            }
            GC.KeepAlive(this);
        }
        
        List<TreeNode>GetSelectedTree()
        {
            List<TreeNode>treeList = new List<TreeNode>();
            GetSelectedTree(treeList, treeViewDir.Nodes);
            GC.KeepAlive(this);
            return treeList;
        }

        /// <summary>
        /// The sections of the file, from the ticked leaves: each part (FullID, with its name) and
        /// its previous values ("FullID|key" of the machine values); each folder with ticked
        /// parametric variants and, renumbered from 0, their IDs and names ("FolderFullID|Count",
        /// "|ID.j", "|Name.j") with the values kept under each variant ID, parametric ones in the
        /// list values and previous ones with the parts' values.
        /// </summary>
        void SetPartsValue(List<TreeNode> treeList, SettingsProvider parts, SettingsProvider partsParam, SettingsProvider partsList, SettingsProvider partsListParam)
        {
            // Machine values are copied as previous values for both parts and variants; parametric
            // values are copied for variants only.
            SettingsProvider previousValues = arg["Machine"];
            SettingsProvider parametricValues = arg["Parametric"];
            foreach (TreeNode node in treeList)
            {
                string folderID = node.Tag as string;
                if (folderID == null)
                {
                    // Folders without parts come here too: only part nodes (no SpotPartsTree tag) count.
                    if (node.Tag != null || node.Parent == null)
                    {
                        continue;
                    }
                    // Part entry: FullID maps to the name, then every machine value keyed
                    // "FullID|..." goes into partsParam.
                    parts.SetValue(node.Name, node.Text);
                    CopyStartsWith(previousValues, partsParam, node.Name + "|");
                    continue;
                }
                // Variants are renumbered per folder from the Count already written. For example,
                // ticking variants 0 and 2 of folder F writes F|ID.0 and F|Name.0 from variant 0,
                // then F|ID.1 and F|Name.1 from variant 2, leaving F|Count at 2.
                int no = StringConvert.ToInt32(node.Name);
                string id = arg.GetParametricValue(folderID, "ID." + no, "");
                int count = partsListParam.GetInt32(folderID + "|Count", 0);
                // The folder key always gets an empty value; later variants of the same folder set
                // the same empty value again.
                partsList.SetValue(folderID, "");
                partsListParam.SetValue(folderID + "|ID." + count, id);
                partsListParam.SetValue(folderID + "|Name." + count, node.Text);
                partsListParam.SetValue(folderID + "|Count", (count + 1).ToString());
                // A variant without an ID keeps its list entry but brings no values.
                if (!string.IsNullOrEmpty(id))
                {
                    CopyStartsWith(parametricValues, partsListParam, id + "|");
                    CopyStartsWith(previousValues, partsParam, id + "|");
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>The entries of source whose key starts with the prefix, set in target.</summary>
        internal static void CopyStartsWith(SettingsProvider source, SettingsProvider target, string prefix)
        {
            foreach (string key in source.GetPrefixKeys(prefix))
            {
                // Values are read back as strings with an empty default, so each copied entry is
                // written as a string.
                target.SetValue(key, source.GetString(key, ""));
            }
        }

        /// <summary>
        /// Builds the header section, fills the four sections from the ticked leaves, then writes
        /// all five to one stream in this order: header, parts, parts values, list, list values.
        /// FileMode.Create replaces any existing file.
        /// </summary>
        void SaveSystemParts(string saveFilePath, List<TreeNode>treeList)
        {
            SettingsProvider dictionary = new SettingsProvider();
            dictionary.SetValue("FileType", "RebroSystemParts");
            dictionary.SetValue("FormatVer", 1.0);
            dictionary.SetValue<uint>("FileVer", Application.Info.Version);
            dictionary.SetValue("FileDate", DateTime.Now.ToString("yyyy年MM月dd日 HH時mm分"));
            // The language enum value is cast through int to SpotPartsTreeLanguage and stored by
            // its name.
            int language = (int)arg.SelectedLanguage;
            dictionary.SetValue("Language", ((SpotPartsTreeLanguage)language).ToString());
            SettingsProvider dictionary_parts = new SettingsProvider();
            SettingsProvider dictionary_parts_param = new SettingsProvider();
            SettingsProvider dictionary_parts_list = new SettingsProvider();
            SettingsProvider dictionary_parts_list_param = new SettingsProvider();
            // All sections are filled before the file is opened, so an exception here leaves any
            // existing file untouched.
            SetPartsValue(treeList, dictionary_parts, dictionary_parts_param, dictionary_parts_list, dictionary_parts_list_param);
            FileStream fileStream = null; 
            try {
                fileStream = new FileStream(saveFilePath, FileMode.Create, FileAccess.Write);
                dictionary.Write(fileStream);
                dictionary_parts.Write(fileStream);
                dictionary_parts_param.Write(fileStream);
                dictionary_parts_list.Write(fileStream);
                dictionary_parts_list_param.Write(fileStream);
            }
            finally {
                // The stream is closed even when a Write throws; the exception still reaches the
                // caller.
                if (fileStream != null) {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            GC.KeepAlive(this);
        }
        
        void SystemPartsFileExportDialog_Load(object sender, System.EventArgs e)
        {
	    // The tree is built on Load, after the constructor has stored arg.
	    SetTreeNode();
        }

        void buttonOK_Click(object sender, System.EventArgs e)
        {       
            // With nothing ticked an error is shown and the dialog stays open, since DialogResult
            // is not set.
            if (IsCheckBoxChecked() == false)
            {
                Application.MessageBox.ShowError("保存するシステム部材が選択されていません。", "システム部材情報の保存");
	        GC.KeepAlive(this);
            }
            else
            {
                SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                saveFileDialog1.InitialDirectory = Parameters.GetDirectory("Cmd.Parts.SystemPartsFileExport.Directory");
                //ファイルの種類を設定
                saveFileDialog1.Filter =
                    "システム部材ファイル (*.RebroSystemParts)|*.RebroSystemParts";
                //ダイアログを閉じる前に現在のディレクトリを復元するようにする
                saveFileDialog1.RestoreDirectory = true;
                //既定の拡張子を設定
                saveFileDialog1.DefaultExt = "RebroSystemParts";
                //ダイアログのタイトルを設定
                saveFileDialog1.Title = "ファイルに保存";
                // The default file name is a unique name in the remembered directory, built from a
                // base name and the default extension.
                saveFileDialog1.FileName = StringConvert.GetUniqueFileName(saveFileDialog1.InitialDirectory, "システム部材", saveFileDialog1.DefaultExt, true, false);
                saveFileDialog1.FileOk += ValleLia.Application.Tools.CheckExcelFileName;
                //ダイアログを表示し、戻り値が[保存]の時は、選択したファイルに保存する
                if (Application.ModalDialog.Show(saveFileDialog1) == DialogResult.OK)
                {
                    // The chosen folder is remembered as the next start directory before saving,
                    // so it is kept even if the save fails.
                    Parameters.set_String("Cmd.Parts.SystemPartsFileExport.Directory", Path.GetDirectoryName(saveFileDialog1.FileName));
                    Windows.SuspendDrawing(this);
                    try {
                        Cursor.Current = Application.Cursors["WaitCursor"];
                        // Gathering runs while drawing is suspended, and it expands every ticked
                        // node on the way.
                        List<TreeNode> treeList = GetSelectedTree();
                        // The progress range is the number of gathered leaves.
                        Application.ProgressBar.Start(false, "システム部材情報の保存", 0, treeList.Count, 1, 1);
                        try {
                            SaveSystemParts(saveFileDialog1.FileName, treeList);
                        }
                        finally {
                            Application.ProgressBar.End();
                        }
                    }
                    finally {
                        Cursor.Current = Application.Cursors["Default"];

                        Windows.ResumeDrawing(this, false);
                    }
                    // DialogResult is set, closing the modal dialog with OK, only after the save
                    // has returned without throwing.
                    DialogResult = DialogResult.OK;
                }
                else
                {
	                GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Populates one level ahead: when a node expands, each child tree with no tree nodes
        /// beneath it yet gets its subtrees added through AddTree, so those children have content
        /// to open. Example: expanding the root (Level 0) adds subtrees under each first-level tree
        /// with level 1, giving them the Dir2 icon.
        /// </summary>
        void TreeViewDir_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e == null || e.Node == null || e.Node.Nodes.Count == 0)
            {
	        GC.KeepAlive(this);
	        return;
            }
            foreach (TreeNode childNode in e.Node.Nodes) 
            {
                bool isSkip = false;
                foreach (TreeNode nodechildNode in childNode.Nodes) 
                {
                    // Any existing SpotPartsTree child means this child was already populated, so
                    // its subtrees are not added twice.
                    if (nodechildNode.Tag as SpotPartsTree != null)
                    {
                        isSkip = true;
                        break;
                    }
                }
                if (isSkip)
                    continue;
                // Part and variant nodes have no SpotPartsTree tag and are passed over.
                SpotPartsTree tree = childNode.Tag as SpotPartsTree;
                if (tree == null)
                    continue;
                foreach (SpotPartsTree child in tree)
                {
	            AddTree(child, childNode, e.Node.Level + 1);
	        }
            }
            GC.KeepAlive(this);
        }
    }
}
