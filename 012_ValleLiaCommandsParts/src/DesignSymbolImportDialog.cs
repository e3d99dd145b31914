/*
 * Two modal dialogs for moving design symbols in and out. The import dialog offers an
 * overwrite-or-skip choice as two radio buttons. It loads that choice from Parameters when it
 * opens and saves it back when it closes. The export dialog takes system and user symbol trees
 * with their symbol tables and fills a three-state check tree on Load: AddImage first numbers
 * every symbol image into an ImageList, then AddTree builds the nodes in the same order, so each
 * symbol node finds its image by key. Closing with OK asks for a target file, and the caller then
 * reads FileName and collects the checked symbols through GetSelectedItems.
 */
namespace ValleLia.Commands.Parts
{
    #region Using directives

    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Drawing;
    using ValleLia.Math;
    using static ValleLia.Application;

    #endregion

    public class DesignSymbolImportDialog : Form
    {
        #region Private Member Variables

        private Button closeButton;
        private RadioButton overwriteRadioButton;
        private RadioButton skipImportRadioButton;
        private Label label1;
        private PictureBox pictureBox1;
        private Container components = null;

        #endregion

        #region Constructors and Destructors

        public DesignSymbolImportDialog()
        {
            //
            // Windows Form Designer がサポートするために必要です。
            //
            InitializeComponent();

            // Runs after InitializeComponent, so the system information icon replaces whatever
            // image the resources gave the picture box.
            pictureBox1.Image = SystemIcons.Information.ToBitmap();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Designer layout: texts, positions and sizes come from the resource file through
        /// ApplyResources, and the close button ends the dialog with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DesignSymbolImportDialog));
            this.closeButton = new System.Windows.Forms.Button();
            this.overwriteRadioButton = new System.Windows.Forms.RadioButton();
            this.skipImportRadioButton = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // overwriteRadioButton
            // 
            resources.ApplyResources(this.overwriteRadioButton, "overwriteRadioButton");
            this.overwriteRadioButton.Name = "overwriteRadioButton";
            this.overwriteRadioButton.TabStop = true;
            this.overwriteRadioButton.UseVisualStyleBackColor = true;
            // 
            // skipImportRadioButton
            // 
            resources.ApplyResources(this.skipImportRadioButton, "skipImportRadioButton");
            this.skipImportRadioButton.Name = "skipImportRadioButton";
            this.skipImportRadioButton.TabStop = true;
            this.skipImportRadioButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // DesignSymbolImportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.skipImportRadioButton);
            this.Controls.Add(this.overwriteRadioButton);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DesignSymbolImportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DesignSymbolImportDialog_FormClosed);
            this.Load += new System.EventHandler(this.DesignSymbolImportDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When disposing, owned components are released first, and the finally block makes
            // sure the base form is disposed even if that throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose((true));
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The getter reads only the overwrite button, so false means "skip import".
        /// </summary>
        public bool Overwrite
        {
            get
            {
                return overwriteRadioButton.Checked;
            }
            set
            {
                // Both buttons are set explicitly so the pair stays consistent even before the
                // form is shown.
                overwriteRadioButton.Checked = value;
                skipImportRadioButton.Checked = !value;
            }
        }

        #endregion

        #region Event Handler

        private void DesignSymbolImportDialog_Load(object sender, EventArgs e)
        {
            // The default of true applies when no value has been stored yet, so a first-time user
            // sees overwrite selected.
            Overwrite = Parameters.GetBoolean("Cmd.Parts.DesignSymbolImportDialog.Overwrite", true);
        }

        void DesignSymbolImportDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Saved on every close, however the dialog was dismissed, so the last choice is
            // restored by the next Load.
            Parameters.set_Boolean("Cmd.Parts.DesignSymbolImportDialog.Overwrite", this.Overwrite);
        }

        #endregion
    }

    public class DesignSymbolExportDialog : Form
    {
        #region Private Member Variables

        private Button cancelButton;
        private Button okButton;
        private Forms.Controls.ThreeStateCheckTreeView treeViewDir;
        private Forms.Controls.FlatButton minusButton;
        private Forms.Controls.FlatButton plusButton;
        private Forms.Controls.FlatButton uncheckallButton;
        private Forms.Controls.FlatButton checkallButton;
        private Container components = null;

        /// <summary>
        /// The system and user trees and tables are kept from the constructor and read only when
        /// the tree is built on Load.
        /// </summary>
        private ValleLia.Tools.SpotPartsTree systemTree;
        private ValleLia.Tools.DesignSymbolTable systemSymbolTable;
        private ValleLia.Tools.SpotPartsTree userTree;
        private ValleLia.Tools.DesignSymbolTable userSymbolTable;
        private string fileName;
        /// <summary>
        /// Decides which root's boxes start checked when both roots are shown: the user root if
        /// true, otherwise the system root.
        /// </summary>
        private bool isUserSymbol;
        /// <summary>
        /// When true, only the user tree is shown, under a single root, and its checked symbols are
        /// reported as user items.
        /// </summary>
        private bool isSharingSymbol;

        #endregion

        /// <summary>
        /// Must be set before the dialog is shown: AddTree reads it during Load, and OnClosing
        /// reads it when the dialog closes with OK.
        /// </summary>
        public SpotPartsCommandArg Arg;

        #region Constructors and Destructors

        public DesignSymbolExportDialog(ValleLia.Tools.SpotPartsTree systemTree, ValleLia.Tools.DesignSymbolTable systemSymbolTable, ValleLia.Tools.SpotPartsTree userTree, ValleLia.Tools.DesignSymbolTable userSymbolTable, bool isUserSymbol, bool isSharingSymbol)
        {
            //
            // Windows Form Designer がサポートするために必要です。
            //
            InitializeComponent();

            this.systemTree = systemTree;
            this.systemSymbolTable = systemSymbolTable;
            this.userTree = userTree;
            this.userSymbolTable = userSymbolTable;
            this.isUserSymbol = isUserSymbol;
            this.isSharingSymbol = isSharingSymbol;
        }

        #endregion

        #region Private Methods

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolExportDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.treeViewDir = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.SuspendLayout();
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
            // checkallButton
            // 
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // treeViewDir
            // 
            resources.ApplyResources(this.treeViewDir, "treeViewDir");
            this.treeViewDir.CheckAllButton = this.checkallButton;
            this.treeViewDir.CollapseAllButton = this.minusButton;
            this.treeViewDir.ExpandAllButton = this.plusButton;
            this.treeViewDir.ItemHeight = 32;
            this.treeViewDir.Name = "treeViewDir";
            this.treeViewDir.UncheckAllButton = this.uncheckallButton;
            // 
            // DesignSymbolExportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.checkallButton);
            this.Controls.Add(this.uncheckallButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.treeViewDir);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DesignSymbolExportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DesignSymbolExportDialog_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose((true));
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Holds a value only after the dialog has closed with OK and a file was chosen; otherwise
        /// it is null.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
        }

        #endregion

        #region Basic Event and Message Handlers

        /// <summary>
        /// Runs on every close, but only an OK close asks for a target file; Cancel closes without
        /// a prompt.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                System.Windows.Forms.SaveFileDialog dlgFile = new SaveFileDialog();
                dlgFile.InitialDirectory = Parameters.GetDirectory("DesignSymbolExportDialog.SaveFolder");
                dlgFile.RestoreDirectory = true;
                dlgFile.Title = "文件保存";

                string ext1;
                string ext2;
                // Electric symbols and plain symbols differ only in extension, filter text and
                // default file name.
                if (Arg.IsElectricDesignSymbol)
                {
                    // The academic option selects the extension with the leading "A".
                    if (Info.AcademicOption)
                        ext1 = "ARebroElectricSymbol";
                    else
                        ext1 = "RebroElectricSymbol";
                    ext2 = ext1;

                    // The Replace puts the chosen extension into both the filter label and the
                    // filter pattern.
                    dlgFile.Filter = "电气单线图例文件(*.RebroElectricSymbol)|*.RebroElectricSymbol".Replace("RebroElectricSymbol", ext1);
                    dlgFile.DefaultExt = ext1;
                    // The suggested name is a fixed prefix followed by today's date in yyMMdd
                    // form.
                    dlgFile.FileName = "电气单线图例" + DateTime.Today.ToString("yyMMdd");
                    // The suggestion is replaced by what StringConvert.GetUniqueFileName returns
                    // for the start folder, that name and the extension.
                    dlgFile.FileName = StringConvert.GetUniqueFileName(dlgFile.InitialDirectory, dlgFile.FileName, dlgFile.DefaultExt);
                }
                else
                {
                    if (Info.AcademicOption)
                        ext1 = "ARebroSymbol";
                    else
                        ext1 = "RebroSymbol";
                    ext2 = ext1;

                    dlgFile.Filter = "单线图例文件(*.RebroSymbol)|*.RebroSymbol".Replace("RebroSymbol", ext1);
                    dlgFile.DefaultExt = ext1;
                    dlgFile.FileName = "单线图例" + DateTime.Today.ToString("yyMMdd");
                    dlgFile.FileName = StringConvert.GetUniqueFileName(dlgFile.InitialDirectory, dlgFile.FileName, dlgFile.DefaultExt);
                }

                DialogResult result = ModalDialog.Show(dlgFile);
                if (result != DialogResult.OK)
                {
                    // Cancelling the file chooser keeps the export dialog open rather than closing
                    // it without a file name.
                    e.Cancel = true;
                }
                else
                {
                    // The folder is remembered so the next export starts there.
                    Parameters.set_String("DesignSymbolExportDialog.SaveFolder", Path.GetDirectoryName(dlgFile.FileName));
                    fileName = dlgFile.FileName;

                    // The comparison ignores case, so "a.REBROSYMBOL" is kept as typed, while "a"
                    // becomes "a.RebroSymbol".
                    if (!fileName.ToLowerInvariant().EndsWith("." + ext2.ToLowerInvariant()))
                    {
                        fileName += "." + ext2;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Walks the nodes depth-first. It adds each checked node whose Tag is a symbol, once only,
        /// and visits the children of every node whether or not that node is checked.
        /// </summary>
        private void GetSelectedItems(List<ValleLia.Tools.DesignSymbolItem> items, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                ValleLia.Tools.DesignSymbolItem item = node.Tag as ValleLia.Tools.DesignSymbolItem;
                if (treeViewDir.IsCheckBoxChecked(node))
                {
                    if (item != null)
                    {
                        //チェックされたシンボルがまだ格納されていない場合、リストに入れる
                        if (!items.Contains(item))
                        {
                            items.Add(item);
                        }
                    }
                }
                //下位のシンボルをチェック
                GetSelectedItems(items, node.Nodes);
            }
        }
        /// <summary>
        /// The caller passes two lists to fill. Root nodes are matched to lists by position: the
        /// first root feeds systemItems, the second feeds userItems, and any further roots are
        /// ignored.
        /// </summary>
        public void GetSelectedItems(List<ValleLia.Tools.DesignSymbolItem> systemItems, List<ValleLia.Tools.DesignSymbolItem> userItems)
        {
            int nodeIndex = 0;
            // In sharing mode the only root holds user symbols, so counting starts at 1 and its
            // items go to userItems.
            if (!isSharingSymbol)
                nodeIndex = 0;
            else
                nodeIndex = 1;
            foreach (TreeNode node in treeViewDir.Nodes)
            {
                if (nodeIndex == 0)
                    GetSelectedItems(systemItems, node.Nodes);
                else if (nodeIndex == 1)
                    GetSelectedItems(userItems, node.Nodes);
                ++nodeIndex;
            }
        }

        private void SetTreeNode()
        {
            TreeNode systemNode = null;
            TreeNode userNode = null;

            // Folder nodes use the "Main.OpenDocument" image, and symbol nodes use keys "Image1",
            // "Image2" and so on, which AddImage adds to this list.
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(32, 32);
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.Images.Add("Main.OpenDocument", ValleLia.Application.LargeImages["Main.OpenDocument"]);
            treeViewDir.ImageList = imageList;

            if (isSharingSymbol)
            {
                systemNode = new TreeNode();
                systemNode.Text = "用户图例(共享)";
                systemNode.Name = userTree.FullPath;
                systemNode.ImageKey = "Main.OpenDocument";
                systemNode.SelectedImageKey = "Main.OpenDocument";
                systemNode.StateImageKey = "Main.OpenDocument";
                treeViewDir.Nodes.Clear();
                treeViewDir.Nodes.Add(systemNode);

                // The counter is reset between the two passes so AddTree produces the same key
                // sequence that AddImage used.
                int index = 0;
                foreach (ValleLia.Tools.SpotPartsTree tree in userTree)
                {
                    AddImage(userSymbolTable, imageList, tree, ref index);
                }

                index = 0;
                foreach (ValleLia.Tools.SpotPartsTree tree in userTree)
                {
                    // In sharing mode every node starts checked.
                    AddTree(userSymbolTable, tree, systemNode, 0, ref index, true);
                }
                systemNode.Expand();
            }
            else
            {
                systemNode = new TreeNode();
                systemNode.Text = "系统图例";
                systemNode.Name = systemTree.FullPath;
                systemNode.ImageKey = "Main.OpenDocument";
                systemNode.SelectedImageKey = "Main.OpenDocument";
                systemNode.StateImageKey = "Main.OpenDocument";

                userNode = new TreeNode();
                userNode.Text = "用户图例";
                userNode.Name = userTree.FullPath;
                userNode.ImageKey = "Main.OpenDocument";
                userNode.SelectedImageKey = "Main.OpenDocument";
                userNode.StateImageKey = "Main.OpenDocument";

                treeViewDir.Nodes.Clear();
                treeViewDir.Nodes.Add(systemNode);
                treeViewDir.Nodes.Add(userNode);

                // The counter runs on from the system tree into the user tree in both passes. For
                // example, with 2 system and 3 user symbols, AddImage adds Image1 to Image5, and
                // AddTree gives Image1 and Image2 to system nodes and Image3 to Image5 to user
                // nodes.
                int index = 0;
                foreach (ValleLia.Tools.SpotPartsTree tree in systemTree)
                {
                    AddImage(systemSymbolTable, imageList, tree, ref index);
                }
                foreach (ValleLia.Tools.SpotPartsTree tree in userTree)
                {
                    AddImage(userSymbolTable, imageList, tree, ref index);
                }

                index = 0;
                foreach (ValleLia.Tools.SpotPartsTree tree in systemTree)
                {
                    // Only the root matching isUserSymbol starts checked; the other root's nodes
                    // start unchecked.
                    AddTree(systemSymbolTable, tree, systemNode, 0, ref index, !isUserSymbol);
                }
                foreach (ValleLia.Tools.SpotPartsTree tree in userTree)
                {
                    AddTree(userSymbolTable, tree, userNode, 0, ref index, isUserSymbol);
                }
                systemNode.Expand();
                userNode.Expand();
            }

        }
        /// <summary>
        /// Adds one folder node under node. It then recurses into subfolders before adding the
        /// symbol nodes of the folder's own items, and that order must match AddImage so each
        /// symbol's "Image{n}" key points at its own picture.
        /// </summary>
        private void AddTree(ValleLia.Tools.DesignSymbolTable symbolTable, ValleLia.Tools.SpotPartsTree tree, TreeNode node, int level, ref int imageIndex, bool check)
        {
            // AddImage skips the same folders, so the image numbering stays aligned.
            if (!tree.ExistTreeItem())
                return;
            // The parent's box is also set on each call, so a root that gains at least one folder
            // takes that folder's check state.
            treeViewDir.SetCheckBox(node, check);
            TreeNode tn = new TreeNode();
            tn.Text = tree.Name;
            tn.Name = tree.FullPath;
            tn.ImageKey = "Main.OpenDocument";
            tn.SelectedImageKey = "Main.OpenDocument";
            tn.StateImageKey = "Main.OpenDocument";
            node.Nodes.Add(tn);
            treeViewDir.SetCheckBox(tn, check);
            // Levels 0 and 1 are opened, so the first two folder levels below a root start
            // expanded.
            if (level <= 1)
            {
                tn.Expand();
            }

            foreach (ValleLia.Tools.SpotPartsTree tr in tree)
            {
                AddTree(symbolTable, tr, tn, level + 1, ref imageIndex, check);
            }

            for (int i = 0; i < tree.TreeItemCount; ++i)
            {
                ValleLia.Tools.SpotPartsTreeItem item = tree.get_TreeItem(i);

                bool nodeAdded = true;
                // An item with one or more symbols gets a node per symbol tagged with that symbol,
                // and then the loop moves to the next item.
                if (symbolTable.ContainsKey(item.FolderFullID))
                {
                    foreach (ValleLia.Tools.DesignSymbolItem symbol in symbolTable[item.FolderFullID])
                    {
                        ++imageIndex;
                        int nowIndex = imageIndex;
                        string key = string.Format("Image{0}", nowIndex);

                        TreeNode itemNode = new TreeNode();
                        itemNode.Text = symbol.ItemName;
                        itemNode.Name = symbol.FolderFullID;
                        itemNode.ImageKey = key;
                        itemNode.SelectedImageKey = key;
                        itemNode.StateImageKey = key;
                        itemNode.Tag = symbol;
                        tn.Nodes.Add(itemNode);
                        treeViewDir.SetCheckBox(itemNode, check);

                        nodeAdded = false;
                    }

                    // The check for the line-drawing case below is reached only by an item with no
                    // symbol entry, or with an empty list.
                    if (!nodeAdded)
                        continue;
                }

                //线路总图(只是用桁架模式才能选择线路总图)
                if (!Arg.IsDesignSymbolCustomMode && Arg.DlgFileType == Databases.PartsSheetFileTypes.LineDrawing)
                {
                    // The last child of node is the folder node tn added above, so in this mode
                    // the first item without a symbol drops the whole folder, with any symbol
                    // nodes it already had, and ends the item loop.
                    node.Nodes.RemoveAt(node.Nodes.Count - 1);
                    // AddImage still numbered the symbols of the skipped items, so advance past them.
                    for (int j = i + 1; j < tree.TreeItemCount; ++j)
                    {
                        ValleLia.Tools.SpotPartsTreeItem rest = tree.get_TreeItem(j);
                        if (symbolTable.ContainsKey(rest.FolderFullID))
                        {
                            foreach (ValleLia.Tools.DesignSymbolItem skipped in symbolTable[rest.FolderFullID])
                            {
                                ++imageIndex;
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Numbers images in the same folder order and item order as AddTree. A symbol with no
        /// image gets the "None" picture so that its key still exists.
        /// </summary>
        private void AddImage(ValleLia.Tools.DesignSymbolTable symbolTable, ImageList imageList, ValleLia.Tools.SpotPartsTree tree, ref int imageIndex)
        {
            if (!tree.ExistTreeItem())
                return;
            foreach (ValleLia.Tools.SpotPartsTree tr in tree)
            {
                AddImage(symbolTable, imageList, tr, ref imageIndex);
            }

            for (int i = 0; i < tree.TreeItemCount; ++i)
            {
                ValleLia.Tools.SpotPartsTreeItem item = tree.get_TreeItem(i);

                if (symbolTable.ContainsKey(item.FolderFullID))
                {
                    foreach (ValleLia.Tools.DesignSymbolItem symbol in symbolTable[item.FolderFullID])
                    {
                        ++imageIndex;
                        int nowIndex = imageIndex;
                        string key = string.Format("Image{0}", nowIndex);

                        if (symbol.Image != null)
                        {
                            imageList.Images.Add(key, symbol.Image);
                        }
                        else
                        {
                            imageList.Images.Add(key, ValleLia.Application.LargeImages["None"]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The tree is built on Load, after the constructor has stored the trees and tables and
        /// after the caller has had a chance to set Arg.
        /// </summary>
        private void DesignSymbolExportDialog_Load(object sender, EventArgs e)
        {
            SetTreeNode();
        }
    }

    /// <summary>
    /// A plain holder for a point, a vector and a route ID, with no behavior of its own.
    /// </summary>
    public class ConnectData
    {
        public ValleLia.Math.Point Point;
        public ValleLia.Math.Point Vector;
        public uint RouteID;
    }

    // ElConnectData (a wire end linked to a part being changed) is 013's ValleLia.Commands.ElConnectData,
    // the same fields, which Command's part change helpers hand over.
}
