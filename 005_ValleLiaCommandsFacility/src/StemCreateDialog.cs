/*
 * Runs a modal picker for stem parts from the drive folders. It builds a lazily filled folder tree
 * from the local drives and shows maker folders and category codes, taken from the shared table
 * and from index files, as special nodes. Selecting a detail category loads the folder's index
 * into the parts list, and selecting a part fills the info list. The OK button and double-click
 * are enabled only when a part has a DXF file on disk. Drawing options live in Settings, and
 * window layout is saved on close and restored on open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Callers read the result through GetStemParts, Data and Titles after the dialog closes with
	/// OK.
	/// </summary>
	public class StemCreateDialog : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private ValleLia.Forms.Controls.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.ListView partsListView;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineKeyword;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private ValleLia.Forms.Controls.SplitContainer splitContainer2;
        private System.Windows.Forms.ListView listViewData;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label labelError;
        private ValleLia.Forms.Controls.FlatButton buttonEtc;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Lookup table for maker names, category names and info titles; it is shared with the
        /// caller and never replaced.
        /// </summary>
        private StemTable table = null;
        /// <summary>
        /// Index of the folder whose parts are currently listed, or null when no category list is
        /// shown; list item Tags index into it.
        /// </summary>
        private StemIndex indexFile = null;

        private bool dispInfomation;

        /// <summary>
        /// Category code whose parts fill the list; resetting it to "" makes the next SetListView
        /// rebuild even for the same folder.
        /// </summary>
        private string currentCgry = "";
        /// <summary>
        /// Display titles in the same order as indexFile.Titles, so entry i labels column i of a
        /// part's data row; null when nothing is listed.
        /// </summary>
        private List<string> infoTitles = null;
        /// <summary>
        /// Settings drop-down while it is open; it is cleared when the drop-down closes.
        /// </summary>
        private DropDownStemSetting stemSettingDropDown = null;

        /// <summary>
        /// The tree must exist before restoring DispInfomation and splitter sizes, and
        /// UpdateOkEnable runs last so OK starts disabled.
        /// </summary>
        public StemCreateDialog(StemTable table)
		{
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            this.table = table;

            // The drive keys match DriveInfo.DriveType names, which SetFileTreeView uses as image
            // keys, and the last four keys mark maker and category levels that other methods test
            // by ImageKey.
            treeView.ImageList = SmallImages.CreateImageList(16, 16, new string[]{
                "Folder",
                "CDRom",
                "Fixed",
                "Network",
                "Ram",
                "Removable",
                "StemMaker",
                "StemCgryMiddle",
                "StemCgrySmall",
                "StemCgryDetail"});

            SetFileTreeView();

            // The keys read here are written back with the same names in
            // StemCreateDialog_FormClosed.
            DispInfomation = Parameters.GetBoolean("CmdPanel.Facility.StemCreateDialog.DispInfomation", false);

            Parameters.GetWindowSize("StemCreateDialog", this);
            splitContainer1.SplitterDistance = Parameters.GetDots("StemCreateDialog.splitContainer1", splitContainer1.SplitterDistance, false);
            splitContainer2.SplitterDistance = Parameters.GetDots("StemCreateDialog.splitContainer2", splitContainer2.SplitterDistance, false);

            UpdateOkEnable();
        }

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released; base.Dispose must still run either way.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StemCreateDialog));
            this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
            this.treeView = new System.Windows.Forms.TreeView();
            this.partsListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.splitContainer2 = new ValleLia.Forms.Controls.SplitContainer();
            this.listViewData = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.labelError = new System.Windows.Forms.Label();
            this.buttonEtc = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.treeView);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.partsListView);
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.ShowLines = false;
            this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView_KeyDown);
            // 
            // partsListView
            // 
            resources.ApplyResources(this.partsListView, "partsListView");
            this.partsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.partsListView.FullRowSelect = true;
            this.partsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.partsListView.HideSelection = false;
            this.partsListView.MultiSelect = false;
            this.partsListView.Name = "partsListView";
            this.partsListView.UseCompatibleStateImageBehavior = false;
            this.partsListView.View = System.Windows.Forms.View.Details;
            this.partsListView.SelectedIndexChanged += new System.EventHandler(this.partsListView_SelectedIndexChanged);
            this.partsListView.DoubleClick += new System.EventHandler(this.partsListView_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
            this.splitContainer2.Panel1.Controls.Add(this.splitContainer1);
            // 
            // splitContainer2.Panel2
            // 
            resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
            this.splitContainer2.Panel2.Controls.Add(this.listViewData);
            // 
            // listViewData
            // 
            resources.ApplyResources(this.listViewData, "listViewData");
            this.listViewData.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
            this.listViewData.FullRowSelect = true;
            this.listViewData.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewData.HideSelection = false;
            this.listViewData.MultiSelect = false;
            this.listViewData.Name = "listViewData";
            this.listViewData.UseCompatibleStateImageBehavior = false;
            this.listViewData.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // labelError
            // 
            resources.ApplyResources(this.labelError, "labelError");
            this.labelError.Name = "labelError";
            // 
            // buttonEtc
            // 
            resources.ApplyResources(this.buttonEtc, "buttonEtc");
            this.buttonEtc.DropDownButton = true;
            this.buttonEtc.FlatStyle = false;
            this.buttonEtc.Name = "buttonEtc";
            this.buttonEtc.ButtonClick += new System.EventHandler(this.buttonEtc_ButtonClick);
            // 
            // StemCreateDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonEtc);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.splitContainer2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StemCreateDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.StemCreateDialog_FormClosed);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Column titles of the loaded index, or null when no category list is shown.
        /// </summary>
        public List<string> Titles
        {
            get {
                return indexFile == null ? null : indexFile.Titles; 
            }
        }

        /// <summary>
        /// Data row of the selected part, looked up by the index number stored in the item's Tag
        /// rather than by its list position.
        /// </summary>
        public List<string> Data
        {
            get
            {
                if (indexFile == null) return null;
                int index = GetCurrentPartsIndexNo();
                if (index >= 0) return indexFile[index];
                return null;
            }
        }

        /// <summary>
        /// Collapsing Panel2 of splitContainer2 hides the info list, and the toggle button caption
        /// flips between hide and show text to match.
        /// </summary>
        public bool DispInfomation
        {
            get { return dispInfomation; }
            set
            {
                dispInfomation = value;
                if (value)
                {
                    splitContainer2.Panel2Collapsed = false;
                    this.button1.Text = "情報非表示";
                }
                else
                {
                    splitContainer2.Panel2Collapsed = true;
                    this.button1.Text = "情報表示";
                }
            }
        }

        /// <summary>
        /// The Stem* option properties read and write Settings directly, with no local copy, so
        /// changes persist at once and are seen by other users of the same keys.
        /// </summary>
        public bool StemOutline
        {
            get { return Settings.GetBoolean("StaticSettings.Facility.StemOutline", false);  }
            set { Settings.set_Boolean("StaticSettings.Facility.StemOutline", value); }
        }

        public bool StemDetail
        {
            // Only this option defaults to on; the other boolean options default to off.
            get { return Settings.GetBoolean("StaticSettings.Facility.StemDetail", true); }
            set { Settings.set_Boolean("StaticSettings.Facility.StemDetail", value); }
        }

        public bool StemBasis
        {
            get { return Settings.GetBoolean("StaticSettings.Facility.StemBasis", false); }
            set { Settings.set_Boolean("StaticSettings.Facility.StemBasis", value); }
        }

        public bool StemSize
        {
            get { return Settings.GetBoolean("StaticSettings.Facility.StemSize", false); }
            set { Settings.set_Boolean("StaticSettings.Facility.StemSize", value); }
        }

        public bool StemNote
        {
            get { return Settings.GetBoolean("StaticSettings.Facility.StemNote", false); }
            set { Settings.set_Boolean("StaticSettings.Facility.StemNote", value); }
        }

        public bool StemArrange
        {
            get { return Settings.GetBoolean("StaticSettings.Facility.StemArrange", false); }
            set { Settings.set_Boolean("StaticSettings.Facility.StemArrange", value); }
        }

        public bool StemFix
        {
            get { return Settings.GetBoolean("StaticSettings.Facility.StemFix", false); }
            set { Settings.set_Boolean("StaticSettings.Facility.StemFix", value); }
        }

        public bool StemServicespace
        {
            get { return Settings.GetBoolean("StaticSettings.Facility.StemServicespace", false); }
            set { Settings.set_Boolean("StaticSettings.Facility.StemServicespace", value); }
        }

        public bool StemEtc
        {
            get { return Settings.GetBoolean("StaticSettings.Facility.StemEtc", false); }
            set { Settings.set_Boolean("StaticSettings.Facility.StemEtc", value); }
        }

        public string StemElec
        {
            // Electricity condition text; SetListView and OnStemSettingDropDownClosed compare it
            // against the 50 Hz and 60 Hz labels to filter info titles.
            get { return Settings.GetString("StaticSettings.Facility.StemElec", "条件なし"); }
            set { Settings.set_String("StaticSettings.Facility.StemElec", value); }
        }

        /// <summary>
        /// Uses the Tag index of the selected item, so it passes -1 to the index when nothing is
        /// selected.
        /// </summary>
        public StemParts GetStemParts()
        {
            return indexFile == null ? null : indexFile.GetStemParts(GetCurrentPartsIndexNo());
        }

        /// <summary>
        /// Walks the tree along the part's folder path, selecting the category node, then selects
        /// the part's row by its two name columns. For example, a folder of C:\Parts\K\M1 splits
        /// into "C:", "Parts", "K", "M1", and the first segment matches a drive node key, which is
        /// the drive name with its trailing backslash trimmed.
        /// </summary>
        public void SelectCurrent(StemParts parts)
        {
            if (parts != null)
            {
                string[] path = Path.GetDirectoryName(parts.Path).Split('\\');
                TreeNodeCollection nodes = treeView.Nodes;

                int node1 = 0;
                // Each segment is looked for only among the current level's nodes; the walk stops
                // at the first segment with no matching node.
                if (path.Length > 0)
                {
                    do
                    {
                        string p = path[node1];
                        int i = 0;
                        while (i < nodes.Count && nodes[i].Name != p)
                        {
                            i++;
                        }
                        if (i >= nodes.Count) break;
                        // Children are loaded before descending, because the tree is filled lazily
                        // and the next segment may not exist yet.
                        AddChildNodes(nodes[i]);
                        bool descend = true;
                        // At a middle-category node the folder walk gives way to the category
                        // code: a 14-character code picks the small node by its first 11
                        // characters, then the detail node by the full code.
                        if (nodes[i].ImageKey == "StemCgryMiddle")
                        {
                            string cgry = parts.CgryCode;
                            if (!string.IsNullOrEmpty(cgry) && cgry.Length == 14)
                            {
                                // descend stays false so the remaining path segments are searched
                                // at this same level.
                                descend = false;
                                string middle = cgry.Substring(0, 11);
                                for (int j = 0; j < nodes[i].Nodes.Count; j++)
                                {
                                    if (nodes[i].Nodes[j].Name == middle)
                                    {
                                        int k = 0;
                                        if (nodes[i].Nodes[j].Nodes.Count > 0)
                                        {
                                            do
                                            {
                                                if (nodes[i].Nodes[j].Nodes[k].Name == cgry)
                                                {
                                                    // Setting SelectedNode raises AfterSelect, which
                                                    // already loads the list for a detail node; the
                                                    // SetListView call below then returns early for the
                                                    // same folder and category.
                                                    treeView.SelectedNode = nodes[i].Nodes[j].Nodes[k];
                                                    break;
                                                }
                                                k++;
                                            }
                                            while (k < nodes[i].Nodes[j].Nodes.Count);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Codes that are not 14 characters long select only the middle
                                // node, which leaves the parts list empty.
                                treeView.SelectedNode = nodes[i];
                            }
                        }
                        if (descend) nodes = nodes[i].Nodes;
                        node1++;
                    }
                    while (node1 < path.Length);
                }
                SetListView();
                string name1 = parts.Name1;
                string name2 = parts.Name2;
                int itemIndex = 0;
                // Rows are matched on both name columns; if none matches, the selection stays as
                // it is.
                while (itemIndex < partsListView.Items.Count && (partsListView.Items[itemIndex].SubItems[0].Text != name1 || partsListView.Items[itemIndex].SubItems[1].Text != name2))
                {
                    itemIndex++;
                }
                if (itemIndex < partsListView.Items.Count)
                {
                    partsListView.SelectedIndices.Clear();
                    partsListView.EnsureVisible(itemIndex);
                    partsListView.Items[itemIndex].Selected = true;
                }
                // OK still depends on whether the selected row has a drawable DXF file.
                UpdateOkEnable();
            }
        }

        /// <summary>
        /// Rebuilds the tree from scratch and drops every expanded state; drives that are not ready
        /// get a node but no children until they are expanded later.
        /// </summary>
        protected void SetFileTreeView()
        {
            treeView.Nodes.Clear();
            DriveInfo[] drives = DriveInfo.GetDrives();
            if (drives == null) return;

            for (int i = 0; i < drives.Length; i++)
            {
                DriveInfo drive = drives[i];
                // The node key drops the trailing backslash so SelectCurrent's path segments match
                // it, while the text keeps the full drive name.
                TreeNode nodeBuff = this.treeView.Nodes.Add(drive.Name.TrimEnd('\\'), drive.Name, drive.DriveType.ToString());
                nodeBuff.Tag = drive;
                nodeBuff.SelectedImageKey = drive.DriveType.ToString();
                
                if (drive.IsReady) AddChildNodes(nodeBuff);
            }
        }

        /// <summary>
        /// Builds the folder path of a node, ending in a backslash. Small and detail category nodes
        /// are skipped because they are category codes rather than folders, so a detail node under
        /// C:\Parts\K\M1 yields "C:\Parts\K\M1\".
        /// </summary>
        protected string GetNodePath(TreeNode node)
        {
            string path = "";

            if (node != null)
            {
                do
                {
                    if (node.Level > 0)
                    {
                        if (node.ImageKey != "StemCgrySmall" && node.ImageKey != "StemCgryDetail")
                        {
                            path = node.Name + "\\" + path;
                        }
                        node = node.Parent;
                    }
                    else
                    {
                        if (node != null)
                        {
                            if (node.Tag != null)
                            {
                                DriveInfo driveInfo = node.Tag as DriveInfo;
                                if (driveInfo != null)
                                {
                                    // Drive names already end in a backslash, so they join the
                                    // rest of the path directly.
                                    path = driveInfo.Name + path;
                                }
                            }
                        }
                        break;
                    }
                }
                while (node != null);
            }
            return path;
        }

        /// <summary>
        /// Fills a node with its subfolders once, because any existing child makes it return early.
        /// Middle-category nodes are filled by AddSmallNodes, so their subfolders are not listed
        /// whenever that added category nodes.
        /// </summary>
        protected void AddChildNodes(TreeNode node)
        {
            if (node.Nodes.Count > 0) return;
            
            DirectoryInfo directory = node.Tag as DirectoryInfo;
            if (directory == null)
            {
                DriveInfo driveInfo = node.Tag as DriveInfo;
                if (driveInfo != null)
                {
                    directory = driveInfo.RootDirectory;
                }
                if (directory == null) return;
            }

            try
            {
                DirectoryInfo[] directoryInfos = directory.GetDirectories();
                if (directoryInfos != null)
                {
                    foreach (DirectoryInfo directoryInfo in directoryInfos)
                    {
                        TreeNode buff = null;

                        // Below a maker node, folders whose names the table resolves to a middle
                        // category become category nodes; elsewhere, folders whose names resolve
                        // to a maker name become bold maker nodes.
                        if (node.ImageKey == "StemMaker")
                        {
                            string catecry = table.GetCategoryNameMiddle(directoryInfo.Name);
                            if (string.IsNullOrEmpty(catecry))
                            {
                                buff = node.Nodes.Add(directoryInfo.Name, directoryInfo.Name);
                            }
                            else
                            {
                                buff = node.Nodes.Add(directoryInfo.Name, catecry, "StemCgryMiddle");
                                buff.SelectedImageKey = "StemCgryMiddle";
                                AddSmallNodes(buff);
                            }
                        }
                        else
                        {
                            string kana = table.GetMakerName(directoryInfo.Name);
                            if (string.IsNullOrEmpty(kana))
                            {
                                buff = node.Nodes.Add(directoryInfo.Name, directoryInfo.Name);
                            }
                            else
                            {
                                buff = node.Nodes.Add(directoryInfo.Name, kana, "StemMaker");
                                buff.NodeFont = new Font(Control.DefaultFont, FontStyle.Bold);
                                buff.SelectedImageKey = "StemMaker";
                            }
                        }
                        // The DirectoryInfo Tag is what later AddChildNodes calls enumerate.
                        buff.Tag = directoryInfo;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Loads or reuses the index of the selected node's folder and lists the parts of the
        /// selected category. Each row's Tag holds the part's index number, and rows of parts
        /// without any existing DXF file are grayed.
        /// </summary>
        protected void SetListView()
        {
            bool indexLoaded = false;
            string nodePath = GetNodePath(treeView.SelectedNode);
            if (indexFile != null)
            {
                // The index path's folder plus a backslash is compared with GetNodePath's
                // trailing-backslash form to tell whether the same folder is already loaded.
                if (Path.GetDirectoryName(indexFile.Path) + "\\" == nodePath)
                {
                    indexLoaded = true;
                    // Same folder and same category means the list is already correct, and
                    // infoTitles and the rows are kept.
                    if (currentCgry == treeView.SelectedNode.Name)
                    {
                        return;
                    }
                }
            }
            if (!indexLoaded)
            {
                this.indexFile = new StemIndex();
                if (!this.indexFile.LoadFromFolder(nodePath))
                {
                    // A folder without a loadable index leaves indexFile null and an empty list.
                    this.indexFile = null;
                }
                else
                {
                    indexLoaded = true;
                }
            }
            this.infoTitles = null;
            this.partsListView.Items.Clear();
            if (indexLoaded)
            {
                List<string> strs = null;
                List<string> strs1 = null;
                List<int> nums = null;
                // The node name is the full category code; the three lists come back in parallel
                // with names, second names and index numbers.
                if (this.indexFile.GetPartsNameList(treeView.SelectedNode.Name, ref strs, ref strs1, ref nums))
                {
                    this.currentCgry = treeView.SelectedNode.Name;
                    for (int i = 0; i < strs.Count; i++)
                    {
                        bool drawable = false;
                        StemParts stemPart = this.indexFile.GetStemParts(nums[i]);
                        string[] dxfFiles = stemPart.GetDxfFiles();
                        if (dxfFiles != null)
                        {
                            for (int dxfIndex = 0; dxfIndex < dxfFiles.Length; dxfIndex++)
                            {
                                string str = dxfFiles[dxfIndex];
                                // One existing DXF file, found by joining BasePath and the file
                                // name, is enough to make the part drawable.
                                if (!string.IsNullOrEmpty(str) && File.Exists(string.Concat(stemPart.BasePath, str)))
                                {
                                    drawable = true;
                                    break;
                                }
                            }
                        }
                        ListViewItem listViewItem = this.partsListView.Items.Add(strs[i]);
                        listViewItem.SubItems.Add(strs1[i]);
                        if (!drawable)
                        {
                            Color grayText = SystemColors.GrayText;
                            // UpdateOkEnable reads this gray color as the marker of a part that
                            // cannot be drawn.
                            listViewItem.ForeColor = grayText;
                        }
                        listViewItem.Tag = nums[i];
                    }
                }
                else
                {
                    // No parts for this category drops the index, so the next selection loads it
                    // again.
                    this.indexFile = null;
                }
                string str1 = this.StemElec;
                bool hide50hz = false;
                bool hide60hz = false;
                // "50ヘルツ電源" hides 60 Hz titles, "60ヘルツ電源" hides 50 Hz titles, and any other value,
                // such as the default, hides neither.
                if (str1 == "50ヘルツ電源")
                {
                    hide60hz = true;
                }
                else
                {
                    bool is60Hz = (str1 != "60ヘルツ電源" ? hide50hz : true);
                    hide50hz = is60Hz;
                }
                this.infoTitles = new List<string>();
                this.listViewData.Items.Clear();
                if (this.indexFile != null)
                {
                    for (int j = 0; j < this.indexFile.Titles.Count; j++)
                    {
                        // The titles are built in index order so that entry j stays paired with
                        // data column j in partsListView_SelectedIndexChanged.
                        string infoName = this.table.GetInfoName(this.indexFile.Titles[j], hide50hz, hide60hz, false);
                        this.infoTitles.Add(infoName);
                    }
                }
            }
            this.columnHeader1.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            this.columnHeader2.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Clears the error text first. OK is enabled only for a selected row that is not gray; a
        /// gray row shows the missing DXF message, and no selection just disables OK.
        /// </summary>
        protected void UpdateOkEnable()
        {
            this.labelError.Text = "";
            int currentIndexNo = this.GetCurrentIndexNo();
            if (currentIndexNo >= 0)
            {
                if (this.partsListView.Items[currentIndexNo].ForeColor != SystemColors.GrayText)
                {
                    this.buttonOK.Enabled = true;
                    return;
                }
                if (this.partsListView.Items[currentIndexNo].ForeColor == SystemColors.GrayText)
                {
                    this.labelError.Text = "DXFファイルが存在しないため、作図できません";
                }
            }
            this.buttonOK.Enabled = false;
        }

        /// <summary>
        /// Adds small and detail category nodes under a middle-category node from the category
        /// codes in its folder's index. Codes sharing their first 11 characters are grouped under
        /// one small node keyed by that prefix, and each full code becomes a detail node.
        /// </summary>
        protected void AddSmallNodes(TreeNode node)
        {
            string key = null;
            string item = null;
            string str = null;
            List<string> strs = null;

            if (node.ImageKey != "StemCgryMiddle")
            {
                return;
            }

            key = null;
            item = null;
            str = null;
            string nodePath = GetNodePath(node);
            StemIndex stemIndex = new StemIndex();
            // The index loaded here is local, so the titles built for the current list are kept;
            // they are dropped only when no list index is loaded.
            if (this.indexFile == null) this.infoTitles = null;
            if (stemIndex.LoadFromFolder(nodePath))
            {
                strs = null;
                // Codes the table cannot resolve are skipped, so they never appear in the tree.
                if (stemIndex.GetCgryList(ref strs))
                {
                    foreach (string str1 in strs)
                    {
                        if (this.table.GetCategoryName(str1, ref key, ref item, ref str))
                        {
                            string str2 = str1.Substring(0, 11);
                            // The small node is created only for the first code with this prefix;
                            // later codes reuse it.
                            if (!node.Nodes.ContainsKey(str2))
                            {
                                node.Nodes.Add(str2, item, "StemCgrySmall").SelectedImageKey = "StemCgrySmall";
                            }
                            int childIndex = node.Nodes.IndexOfKey(str2);
                            if (childIndex >= 0)
                            {
                                TreeNode treeNode = node.Nodes[childIndex];
                                if (treeNode != null)
                                {
                                    treeNode.Nodes.Add(str1, str, "StemCgryDetail").SelectedImageKey = "StemCgryDetail";
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Position of the selected row in the list, used for reading its color, or -1 with no
        /// selection.
        /// </summary>
        private int GetCurrentIndexNo()
        {
            if (partsListView.SelectedItems == null || partsListView.SelectedItems.Count == 0)
            {
                return -1;
            }
            else
            {
                return partsListView.SelectedItems[0].Index;
            }
        }

        /// <summary>
        /// Index number stored in the selected row's Tag, which is the part's position in indexFile
        /// rather than its list position, or -1 with no selection.
        /// </summary>
        private int GetCurrentPartsIndexNo()
        {
            if (partsListView.SelectedItems == null || partsListView.SelectedItems.Count == 0)
            {
                return -1;
            }
            else
            {
                return (int)(partsListView.SelectedItems[0].Tag);
            }
        }

        /// <summary>
        /// Loads the grandchildren of the expanding node so its children show expand glyphs only
        /// where they have content.
        /// </summary>
        private void treeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            if (e != null)
            {
                if (e.Node != null)
                {
                    if (e.Node.Nodes.Count > 0)
                    {
                        foreach (TreeNode node in e.Node.Nodes)
                        {
                            AddChildNodes(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only detail nodes list parts. Middle and small nodes clear the list but keep the index
        /// for a later detail selection in the same folder, and any other node also drops the
        /// index.
        /// </summary>
        private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (e.Node == null)
            {
                partsListView.Items.Clear();
                indexFile = null;
                currentCgry = "";
            }
            else
            {
                if (e.Node.ImageKey == "StemCgryMiddle" || e.Node.ImageKey == "StemCgrySmall")
                {
                    partsListView.Items.Clear();
                    currentCgry = "";
                }
                else if (e.Node.ImageKey == "StemCgryDetail")
                {
                    SetListView();
                    UpdateOkEnable();
                }
                else
                {
                    partsListView.Items.Clear();
                    indexFile = null;
                    currentCgry = "";
                    return;
                }
            }
        }

        /// <summary>
        /// Double-click accepts only rows that would enable OK, so gray rows cannot close the
        /// dialog.
        /// </summary>
        private void partsListView_DoubleClick(object sender, System.EventArgs e)
        {
            if (!buttonOK.Enabled) return;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Shows the selected part's non-empty values next to their non-empty titles, skipping
        /// columns past the end of the data row.
        /// </summary>
        private void partsListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (indexFile != null)
            {
                // With no selection the lookup index is -1.
                List<string> data = indexFile[GetCurrentPartsIndexNo()];
                listViewData.Items.Clear();
                if (infoTitles != null && infoTitles.Count > 0 && data != null)
                {
                    for (int i = 0; i < infoTitles.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(infoTitles[i]) && data.Count > i && !string.IsNullOrEmpty(data[i]))
                        {
                            listViewData.Items.Add(infoTitles[i]).SubItems.Add(data[i]);
                        }
                    }
                }

                columnHeader3.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                columnHeader4.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                UpdateOkEnable();
            }
        }

        /// <summary>
        /// F5 rescans the drives and restores the selection by the part captured before the tree is
        /// rebuilt.
        /// </summary>
        private void treeView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                StemParts current = GetStemParts();
                SetFileTreeView();
                SelectCurrent(current);
                UpdateOkEnable();
            }
        }

        /// <summary>
        /// These keys and names match the reads in the constructor, so the next dialog opens with
        /// the same layout.
        /// </summary>
        private void StemCreateDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            Parameters.set_Boolean("CmdPanel.Facility.StemCreateDialog.DispInfomation", DispInfomation);
            Parameters.SetWindowSize("StemCreateDialog", this);
            Parameters.SetDots("StemCreateDialog.splitContainer1", splitContainer1.SplitterDistance);
            Parameters.SetDots("StemCreateDialog.splitContainer2", splitContainer2.SplitterDistance);
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Toggles the info panel; the property setter also updates the panel and button
            // caption.
            this.DispInfomation = !DispInfomation ? true : false;
        }

        /// <summary>
        /// A new drop-down is created on each click and placed next to the button in screen
        /// coordinates, then filled from the current settings.
        /// </summary>
        private void buttonEtc_ButtonClick(object sender, EventArgs e)
        {
            stemSettingDropDown = new DropDownStemSetting();
            stemSettingDropDown.DropDownClosed += new EventHandler(OnStemSettingDropDownClosed);
            Size size = stemSettingDropDown.Size;
            stemSettingDropDown.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(buttonEtc.Bounds), size);
            stemSettingDropDown.StemOutline = this.StemOutline;
            stemSettingDropDown.StemDetail = this.StemDetail;
            stemSettingDropDown.StemBasis = this.StemBasis;
            stemSettingDropDown.StemSize = this.StemSize;
            stemSettingDropDown.StemNote = this.StemNote;
            stemSettingDropDown.StemArrange = this.StemArrange;
            stemSettingDropDown.StemFix = this.StemFix;
            stemSettingDropDown.StemServicespace = this.StemServicespace;
            stemSettingDropDown.StemEtc = this.StemEtc;
            stemSettingDropDown.StemElec = this.StemElec;
            stemSettingDropDown.Show(this);
        }

        /// <summary>
        /// Writes every drop-down option back to Settings. If the electricity condition changed
        /// while a folder index is loaded, it rebuilds infoTitles with the same 50/60 Hz rule as
        /// SetListView and refreshes the info list for the current row.
        /// </summary>
        private void OnStemSettingDropDownClosed(object sender, EventArgs e)
        {
            if (stemSettingDropDown != null)
            {
                // The old value is captured before the properties are overwritten, since the
                // comparison below needs it.
                string elec = this.StemElec;

                this.StemOutline = stemSettingDropDown.StemOutline;
                this.StemDetail = stemSettingDropDown.StemDetail;
                this.StemBasis = stemSettingDropDown.StemBasis;
                this.StemSize = stemSettingDropDown.StemSize;
                this.StemNote = stemSettingDropDown.StemNote;
                this.StemArrange = stemSettingDropDown.StemArrange;
                this.StemFix = stemSettingDropDown.StemFix;
                this.StemServicespace = stemSettingDropDown.StemServicespace;
                this.StemEtc = stemSettingDropDown.StemEtc;
                this.StemElec = stemSettingDropDown.StemElec;

                if (elec != stemSettingDropDown.StemElec)
                {
                    if (this.indexFile != null)
                    {
                        this.infoTitles = new List<string>();
                        this.listViewData.Items.Clear();

                        string str = this.StemElec;
                        bool hide50hz = false;
                        bool hide60hz = false;
                        if (str == "50ヘルツ電源")
                        {
                            hide60hz = true;
                        }
                        else
                        {
                            bool is60Hz = (str != "60ヘルツ電源" ? hide50hz : true);
                            hide50hz = is60Hz;
                        }

                        for (int i = 0; i < this.indexFile.Titles.Count; i++)
                        {
                            string infoName = this.table.GetInfoName(this.indexFile.Titles[i], hide50hz, hide60hz, false);
                            this.infoTitles.Add(infoName);
                        }

                        // Calling the handler directly reuses its refresh logic; its arguments are
                        // not read.
                        this.partsListView_SelectedIndexChanged(this, null);
                    }
                }
            }

            // Dropping the reference lets the next click create a new drop-down.
            stemSettingDropDown = null;
        }
	}
}
