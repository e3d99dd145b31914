/*
 * A Windows Forms panel with a checkable tree of pipe materials on the left and a two-column grid
 * on the right, listing size pairs and a DB value for each pair. SetPartsTree builds the tree from
 * the spot parts tree and fills folder children lazily through dummy nodes. Check events keep
 * checkedPipes, a set of folder IDs, in step with the tree, and SetList rebuilds the merged
 * InsertDBItems list from those folders, the size tables and dbs, then refills the grid. Grid
 * edits are written back into dbs under one key per checked folder, and ImportSettings and
 * ExportSettings copy dbs to and from the caller. The noCheckEvent flag lets code change check
 * states without running the AfterCheck logic again.
 */
namespace ValleLia.Commands.Facility
{
    using ValleLia.Databases;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using SystemColors = System.Drawing.SystemColors;

    /// <summary>
    /// オプション焼付パネルのサイズ一覧クラス
    /// </summary>
    public class OptionBurringDBPanel : UserControl
    {
        private ValleLia.Forms.Controls.DataGridView dataGridView1;
        private CheckTreeView treeView;
        private ValleLia.Forms.Controls.SplitContainer splitContainer1;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Parts database sheets that SetList uses to resolve each checked folder ID to its
        /// PartsFolder and item IDs.
        /// </summary>
        private PartsSheets sheets;
        private const int TreeDisableCheckLevel = 0;
        /// <summary>
        /// Merged size-pair list that the last SetList call built and that the grid shows;
        /// CellEndEdit writes edited values back into it by row text.
        /// </summary>
        private InsertDBItems items;
        /// <summary>
        /// Folder full IDs taken from checked leaf nodes, with no duplicates. SetList reads them to
        /// build rows, and CellEndEdit uses them as key prefixes in dbs.
        /// </summary>
        private List<string> checkedPipes;
        /// <summary>
        /// CheckOffTreeNodes leaves this node's check state alone; while it is null, every node is
        /// changed.
        /// </summary>
        private TreeNode ignoreNode;
        /// <summary>
        /// Distinct row indices that were selected when a cell edit began, so that CellEndEdit
        /// applies one value to all of them.
        /// </summary>
        private List<int> editRows;
        /// <summary>
        /// The panel's own DB settings, keyed by folder ID + "\" + size-pair text; SetList reads
        /// them and CellEndEdit writes them.
        /// </summary>
        private FablicateDBSettings dbs;
        /// <summary>
        /// While true, treeView_AfterCheck does nothing, so check changes made by code do not
        /// cascade or rebuild the list.
        /// </summary>
        private bool noCheckEvent;
        /// <summary>
        /// True between BeforeCollapse and AfterCollapse; during that time, turning MultiSelect off
        /// does not uncheck the tree.
        /// </summary>
        private bool collapse;
        /// <summary>
        /// Set true only while SetList adds grid rows.
        /// </summary>
        private bool listUpdating;
        /// <summary>
        /// When false, checking a node first clears every other check, so only one folder or leaf
        /// stays selected.
        /// </summary>
        private bool multiSelect;
        private SpotPartsTreeLanguage language;

        #region Constructor
        /// <summary>
        /// OptionBurringDBPanelオブジェクトを初期化します。
        /// </summary>
        /// <param name="sheets">部材検索DBシート</param>
        /// <param name="lan">部材検索の言語</param>
        public OptionBurringDBPanel(PartsSheets sheets, SpotPartsTreeLanguage lan)
        {
            // The flag shows whether construction finished; the finally block uses it to release
            // the control only when a step threw, and the exception still propagates.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                this.sheets = sheets;
                this.dbs = new FablicateDBSettings();
                this.checkedPipes = new List<string>();
                this.editRows = new List<int>();
                this.language = lan;
                // The lists are created before the tree is built because SetTreeNodes can add
                // entries to checkedPipes, and Language must already be assigned because the tree
                // text is looked up for it.
                this.SetPartsTree();
                initialized = true;
            }
            finally
            {
                // Reached only when a step above threw, so the partly built control is disposed
                // before the exception leaves the constructor.
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        /// <summary>
        /// With disposing true, the component container is released first, and base.Dispose runs in
        /// a finally block so the base control is still disposed if the container throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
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

        /// <summary>
        /// Lays out a split container with the tree in the left panel and the grid in the right,
        /// wires the tree and grid events, and loads sizes and text from the resources. Column1 is
        /// read-only and holds the size-pair text, and Column2 is the editable DB value.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(ValleLia.Commands.Facility.OptionBurringDBPanel));
            this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
            this.treeView = new ValleLia.Forms.Controls.CheckTreeView();
            this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            base.SuspendLayout();
            manager.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treeView);
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView1);
            manager.ApplyResources(this.treeView, "treeView");
            this.treeView.Name = "treeView";
            this.treeView.BeforeCheck += new TreeViewCancelEventHandler(this.treeView_BeforeCheck);
            this.treeView.AfterCheck += new TreeViewEventHandler(this.treeView_AfterCheck);
            this.treeView.BeforeCollapse += new TreeViewCancelEventHandler(this.treeView_BeforeCollapse);
            this.treeView.AfterCollapse += new TreeViewEventHandler(this.treeView_AfterCollapse);
            this.treeView.BeforeExpand += new TreeViewCancelEventHandler(this.treeView_BeforeExpand);
            this.treeView.AfterSelect += new TreeViewEventHandler(this.treeView_AfterSelect);
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.BackgroundColor = SystemColors.Window;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.Column1, this.Column2 });
            this.dataGridView1.DisplayDisabled = false;
            manager.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.RowTemplate.Height = 0x15;
            this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.FillWeight = 50f;
            manager.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.FillWeight = 50f;
            manager.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
            manager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainer1);
            this.Name = "OptionBurringDBPanel";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridView1).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// 配管のリストを複数に追加するかを示す値を取得および設定します
        /// </summary>
        public bool MultiSelect
        {
            get
            {
                return multiSelect;
            }
            set
            {
                this.multiSelect = value;
                // Turning multi-select off unchecks the whole tree without setting noCheckEvent,
                // so each unchecked node runs AfterCheck. This is skipped while a collapse is in
                // progress.
                if (!value && !this.collapse)
                {
                    this.CheckOffTreeNodes();
                }
            }
        }

        /// <summary>
        /// 部材検索の言語を取得及び設定します
        /// </summary>
        public SpotPartsTreeLanguage Language
        {
            get
            {
                return this.language;
            }
            set
            {
                // The tree names depend on the language, so the tree is rebuilt. CheckClear then
                // empties checkedPipes, and SetList, finding no checked folders, only clears the
                // grid.
                if (this.language != value)
                {
                    this.language = value;
                    this.SetPartsTree();
                    this.CheckClear();
                    this.SetList();
                }
            }
        }

        /// <summary>
        /// 配管材料ツリーを設定します
        /// </summary>
        protected void SetPartsTree()
        {
            // Localized display name of the pipe-material category, appended to the fixed root
            // name to form the tree path that is shown.
            ValueList list = ValleLia.Application.get_ValueLists(this.Language)["PartsSubSetTreeCategory"];
            string str = list.get_NameOfValue("PipeMaterial");
            // A levels array of {0} turns off level filtering, so every child folder gets its own
            // node.
            int[] levels = new int[] { 0 };
            this.treeView.Nodes.Clear();
            string path = "材料" + @"\" + str;
            string pathSel = "";
            // With an empty pathSel no node lies on a selected path, so each folder gets a dummy
            // child instead of being filled, and the returned selected node is null.
            this.treeView.SelectedNode = this.SetTreeNodes(path, pathSel, 1, levels, pathSel, this.treeView.Nodes, false);
            this.treeView.DisplayCheckBox(0);
        }

        /// <summary>
        /// チェックされた配管のサイズ一覧を設定します
        /// </summary>
        protected void SetList()
        {
            // The grid is cleared first, so an empty checkedPipes leaves an empty grid and the
            // wait cursor is never set.
            this.dataGridView1.Rows.Clear();
            if (this.checkedPipes.Count == 0)
            {
                return;
            }
            System.Windows.Forms.Cursor cursor = base.Cursor;
            base.Cursor = ValleLia.Application.Cursors["WaitCursor"];
            // The three size lists are fetched once per call and reused for every item of every
            // checked folder.
            SizeList thinStainlessList = ValleLia.Application.SizeTable.get_SizeLists("ステンレス鋼管（薄肉）系");
            SizeList steelList = ValleLia.Application.SizeTable.get_SizeLists("鋼管系");
            SizeList sanitaryList = ValleLia.Application.SizeTable.get_SizeLists("ステンレス鋼サニタリー管系");
            // The list is rebuilt on every call. Each folder is first collected into its own
            // pipeItems and then joined, so a size pair whose DB differs between folders is marked
            // Difference.
            this.items = new InsertDBItems(this.sheets, this.dbs);
            foreach (string folderID in this.checkedPipes)
            {
                InsertDBItems pipeItems = new InsertDBItems(this.sheets, this.dbs);
                // A folder ID that resolves to null or to an empty folder adds nothing, and the
                // empty pipeItems join is a no-op.
                PartsFolder partsFolder = this.sheets.GetPartsFolder(folderID);
                if ((partsFolder != null) && (partsFolder.Count > 0))
                {
                    bool sanitary = false;
                    // The folder's size-category property picks the unit label for Size1 and which
                    // second-size lists are walked; any category not tested below keeps unit "A"
                    // and the steel path.
                    string sizeCategory = partsFolder.GetPropertyValue("サイズ種類", "");
                    string unit = "A";
                    if (sizeCategory == "ステンレス鋼管（薄肉）系")
                    {
                        unit = "Su";
                    }
                    else if (sizeCategory == "ステンレス鋼サニタリー管系")
                    {
                        unit = "S";
                        sanitary = true;
                    }
                    // Each DB lookup key is this prefix plus the item text; for example, size 50
                    // with unit A and second size 25 A gives key prefix + "50A×25A".
                    string key = partsFolder.FolderFullID + @"\";
                    foreach (string itemID in partsFolder.ItemIDs)
                    {
                        // Each item ID in the folder is read as a numeric size.
                        double size = StringConvert.ToDouble(itemID);
                        if (!sanitary)
                        {
                            string sizeCategoryName = "鋼管系";
                            // The size is converted into the steel and thin-stainless categories
                            // so that it can bound the second sizes taken from those lists.
                            double steelSize = ValleLia.Application.SizeTable.ExchangeSizeCategory(size, sizeCategory, sizeCategoryName);
                            string thinStainlessCategoryName = "ステンレス鋼管（薄肉）系";
                            double thinStainlessSize = ValleLia.Application.SizeTable.ExchangeSizeCategory(size, sizeCategory, thinStainlessCategoryName);
                            int steelIndex = 0;
                            // Walks the steel list, skipping virtual sizes, and stops at the first
                            // real size larger than the converted size, so the list is taken to be
                            // ascending. For example, with steelSize 40 and sizes 15, 20, 25, 32,
                            // 40, 50, pairs are made for 15 through 40.
                            while (steelIndex < steelList.Sizes.Count)
                            {
                                if (!steelList.Sizes[steelIndex].Virtual)
                                {
                                    if (steelList.Sizes[steelIndex].Size > steelSize)
                                    {
                                        break;
                                    }
                                    InsertDBItem steelItem = new InsertDBItem {
                                        Size1 = size,
                                        Unit1 = unit,
                                        Size2 = steelList.Sizes[steelIndex].Size,
                                        Unit2 = "A"
                                    };
                                    steelItem.Db = this.dbs.get_DB(key + steelItem.ToString());
                                    pipeItems.Add(steelItem);
                                }
                                steelIndex++;
                            }
                            // Thin-stainless second sizes are added only for the two stainless
                            // categories tested here, bounded in the same way by the converted
                            // thin-stainless size.
                            if ((sizeCategory == "ステンレス鋼管系") || (sizeCategory == "ステンレス鋼管（薄肉）系"))
                            {
                                int thinStainlessIndex = 0;
                                while (thinStainlessIndex < thinStainlessList.Sizes.Count)
                                {
                                    if (!thinStainlessList.Sizes[thinStainlessIndex].Virtual)
                                    {
                                        if (thinStainlessList.Sizes[thinStainlessIndex].Size > thinStainlessSize)
                                        {
                                            break;
                                        }
                                        InsertDBItem thinStainlessItem = new InsertDBItem {
                                            Size1 = size,
                                            Unit1 = unit,
                                            Size2 = thinStainlessList.Sizes[thinStainlessIndex].Size,
                                            Unit2 = "Su"
                                        };
                                        thinStainlessItem.Db = this.dbs.get_DB(key + thinStainlessItem.ToString());
                                        pipeItems.Add(thinStainlessItem);
                                    }
                                    thinStainlessIndex++;
                                }
                            }
                        }
                        else
                        {
                            // Sanitary folders pair only with sanitary sizes, and they compare
                            // against the raw size because no category conversion is needed.
                            int sanitaryIndex = 0;
                            while (sanitaryIndex < sanitaryList.Sizes.Count)
                            {
                                if (!sanitaryList.Sizes[sanitaryIndex].Virtual)
                                {
                                    if (sanitaryList.Sizes[sanitaryIndex].Size > size)
                                    {
                                        break;
                                    }
                                    InsertDBItem sanitaryItem = new InsertDBItem {
                                        Size1 = size,
                                        Unit1 = unit,
                                        Size2 = sanitaryList.Sizes[sanitaryIndex].Size,
                                        Unit2 = "S"
                                    };
                                    sanitaryItem.Db = this.dbs.get_DB(key + sanitaryItem.ToString());
                                    pipeItems.Add(sanitaryItem);
                                }
                                sanitaryIndex++;
                            }
                        }
                    }
                }
                // Merges this folder's pairs into the overall list: keys already present only set
                // Difference when their DB differs, and new keys are added.
                this.items.Join(pipeItems);
            }
            this.listUpdating = true;
            // GetOutputList returns the pairs sorted by Unit1, Unit2, Size1, then Size2, which
            // fixes the row order.
            foreach (InsertDBItem outputItem in this.items.GetOutputList())
            {
                string dbText;
                int index = this.dataGridView1.Rows.Add();
                this.dataGridView1.Rows[index].Cells[0].Value = outputItem.ToString();
                // A pair whose DB differs across the checked folders shows an empty DB cell
                // instead of one folder's value.
                if (outputItem.Difference)
                {
                    dbText = "";
                }
                else
                {
                    dbText = outputItem.Db.ToString();
                }
                this.dataGridView1.Rows[index].Cells[1].Value = dbText;
            }
            this.listUpdating = false;
            base.Cursor = cursor;
        }

        /// <summary>
        /// ツーリノードを設定して取得します
        /// </summary>
        /// <param name="path">ディレクトリパス</param>
        /// <param name="level">階層</param>
        /// <param name="nodes">ツリーノード</param>
        /// <param name="checked">チェック</param>
        /// <returns>ツリーノード</returns>
        protected TreeNode SetTreeNodes(string path, string pathSel, int level, int[] levels, string topname, TreeNodeCollection nodes, [MarshalAs(UnmanagedType.I1)] bool @checked)
        {
            // Localized names of the materials that are left out of the tree; they are matched
            // only against first-level children.
            ValueList list = ValleLia.Application.get_ValueLists(this.Language)["FabricateExclusionPart"];
            string hardPolyvinylChloridePipe = list.get_NameOfValue("HardPolyvinylChloridePipe");
            string castIronPipe = list.get_NameOfValue("CastIronPipe");
            string crossLinkedPolyethylenePipe = list.get_NameOfValue("Cross-linkedPolyethylenePipe");
            string polybutenePipe = list.get_NameOfValue("PolybutenePipe");
            string polyethylenePipe = list.get_NameOfValue("PolyethylenePipe");
            string leadPipe = list.get_NameOfValue("LeadPipe");
            string refrigerantCopperPipe = list.get_NameOfValue("RefrigerantCopperPipe");
            string refrigerantAluminumPipe = list.get_NameOfValue("RefrigerantAluminumPipe");
            // Returns null when the path is not found in the spot parts tree for the current
            // language.
            SpotPartsTree tree = ValleLia.Application.get_SpotPartsTreeSystem(this.Language).FindTreeByFullName(path);
            if (tree == null)
            {
                return null;
            }
            TreeNode selectedNode = null;
            foreach (SpotPartsTree childTree in tree)
            {
                // The exclusion list applies only at level 1, the direct children of the root
                // material path.
                if (level == 1)
                {
                    if ((childTree.Name == hardPolyvinylChloridePipe) || (childTree.Name == castIronPipe) ||
                        (childTree.Name == crossLinkedPolyethylenePipe) || (childTree.Name == polybutenePipe) ||
                        (childTree.Name == polyethylenePipe) || (childTree.Name == leadPipe) ||
                        (childTree.Name == refrigerantCopperPipe) || (childTree.Name == refrigerantAluminumPipe))
                    {
                        continue;
                    }
                }
                bool addNode = true;
                // Leaves are always added. With a levels array other than {0}, a folder gets a
                // node only when some running sum of levels equals level; for example, levels
                // {1,2} gives sums 1 and 3, so folders at level 2 are flattened into their parent.
                if (childTree.Count != 0)
                {
                    int levelCount = levels.Length;
                    if ((levelCount != 1) || (levels[0] != 0))
                    {
                        addNode = false;
                        int total = 0;
                        int index = 0;
                        while (index < levelCount)
                        {
                            int levelValue = levels[index];
                            if (levelValue == 0)
                            {
                                break;
                            }
                            total += levelValue;
                            if (total == level)
                            {
                                addNode = true;
                                break;
                            }
                            index++;
                        }
                    }
                }
                TreeNodeCollection childNodes = nodes;
                string text = childTree.Name;
                // For a flattened folder, topname carries the skipped folder's name, so child text
                // becomes "parent child".
                if (!string.IsNullOrEmpty(topname))
                {
                    text = topname + " " + text;
                }
                TreeNode node = null;
                if (addNode)
                {
                    // The node Name is the full tree path, which SetChildNodesPipe later passes
                    // back to SetTreeNodes. The new node inherits the check state passed in.
                    node = new TreeNode {
                        Name = path + @"\" + childTree.Name,
                        Text = text,
                        Checked = @checked
                    };
                    if (childTree.Count != 0)
                    {
                        node.ImageKey = "Folder";
                        node.SelectedImageKey = "Folder";
                    }
                    else
                    {
                        node.ImageKey = "File";
                        node.SelectedImageKey = "File";
                        // A leaf node stores its tree items in Tag, and AddCheckedPipes and
                        // RemoveCheckedPipes read their FolderFullID values from there.
                        List<SpotPartsTreeItem> treeItems = new List<SpotPartsTreeItem>();
                        int itemIndex = 0;
                        while (itemIndex < childTree.TreeItemCount)
                        {
                            treeItems.Add(childTree.get_TreeItem(itemIndex));
                            itemIndex++;
                        }
                        node.Tag = treeItems;
                        // A leaf created under a checked parent registers its folders at once, so
                        // lazy filling keeps checkedPipes in step with the tree.
                        if (@checked)
                        {
                            this.AddCheckedPipes(treeItems);
                        }
                    }
                    nodes.Add(node);
                    childNodes = node.Nodes;
                    // Children of an added node go under it, take its check state, and get no name
                    // prefix.
                    @checked = node.Checked;
                    text = "";
                    if (pathSel.StartsWith(path + @"\" + childTree.Name))
                    {
                        selectedNode = node;
                    }
                }
                // Leaves have no subtree, so there is no dummy child and no recursion.
                if (childTree.Count == 0)
                {
                    continue;
                }
                // Lazy loading: an added folder that is not on the selected path gets one dummy
                // child so that it shows an expand glyph. Flattened folders and folders on the
                // selected path are filled at once.
                if (addNode && !pathSel.StartsWith(path + @"\" + childTree.Name))
                {
                    TreeNode dummyNode = new TreeNode {
                        Name = "dummy_node"
                    };
                    childNodes.Add(dummyNode);
                }
                else
                {
                    TreeNode childSelectedNode = this.SetTreeNodes(path + @"\" + childTree.Name, pathSel, level + 1, levels, text, childNodes, @checked);
                    if (childSelectedNode != null)
                    {
                        selectedNode = childSelectedNode;
                    }
                    // A folder on the selected path is expanded so that the selected descendant is
                    // visible.
                    if (addNode)
                    {
                        node.Expand();
                    }
                }
            }
            return selectedNode;
        }

        /// <summary>
        /// 配管材料ツリーの子ノードを設定します
        /// </summary>
        protected void SetChildNodesPipe(TreeNode node)
        {
            // Runs only while the single child is the dummy, so expanding an already filled node
            // does not rebuild it.
            if ((node.Nodes.Count == 1) && (node.Nodes[0].Name == "dummy_node"))
            {
                int[] levels = new int[] { 0 };
                // Root nodes have TreeView Level 0 but were built with level 1, so Level + 1 is
                // the level of the node itself. For example, a root node's children are built with
                // level 2, where the first-level exclusion filter no longer applies.
                int level = node.Level + 1;
                int length = levels.Length;
                // With a levels filter in use, the depth is mapped to the sum of the first Level +
                // 1 entries. With {0}, this block is skipped.
                if ((length != 1) || (levels[0] != 0))
                {
                    int total = 0;
                    int index = 0;
                    int count = length;
                    if (0 < count)
                    {
                        while (index < level)
                        {
                            total += levels[index];
                            index++;
                            if (index >= count)
                            {
                                break;
                            }
                        }
                    }
                    level = total;
                }
                node.Nodes.Clear();
                if (!string.IsNullOrEmpty(node.Name))
                {
                    // The node's own check state is passed down, so the children of a checked
                    // folder arrive checked and register their folders.
                    this.SetTreeNodes(node.Name, "", level + 1, levels, "", node.Nodes, node.Checked);
                }
            }
        }

        /// <summary>
        /// 親ノードのチェックを外します
        /// </summary>
        protected void CheckOffParents(TreeNode node)
        {
            // The flag stops each parent uncheck from running AfterCheck, which would otherwise
            // cascade the uncheck to all of that parent's children.
            this.noCheckEvent = true;
            for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
            {
                parent.Checked = false;
            }
            this.noCheckEvent = false;
        }

        protected void CheckClear()
        {
            // Unchecks the whole tree and empties checkedPipes under the flag, so no AfterCheck
            // handling or list rebuild runs per node.
            this.noCheckEvent = true;
            this.CheckOffTreeNodes(this.treeView.Nodes);
            this.checkedPipes.Clear();
            this.noCheckEvent = false;
        }

        /// <summary>
        /// DB検索設定を読み込みます
        /// </summary>
        /// <param name="dbSettings">DB検索設定</param>
        public void ImportSettings(FablicateDBSettings dbSettings)
        {
            // Loads the caller's settings into the panel's own copy, then rebuilds the grid so the
            // DB column shows the imported values for the current checks.
            this.dbs.Copy(dbSettings, false);
            this.SetList();
        }

        /// <summary>
        /// DB検索設定に書き出します
        /// </summary>
        /// <param name="dbSettings">DB検索設定</param>
        public void ExportSettings(FablicateDBSettings dbSettings)
        {
            // Before the copy, each language flag is set from whether that language pack is
            // enabled.
            List<SpotPartsTreeLanguage> enableLanguagePack = ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack();
            this.dbs.set_LanguageFlag(SpotPartsTreeLanguage.JP, enableLanguagePack.Contains(SpotPartsTreeLanguage.JP));
            this.dbs.set_LanguageFlag(SpotPartsTreeLanguage.EN, enableLanguagePack.Contains(SpotPartsTreeLanguage.EN));
            this.dbs.set_LanguageFlag(SpotPartsTreeLanguage.CN, enableLanguagePack.Contains(SpotPartsTreeLanguage.CN));
            dbSettings.Copy(this.dbs);
        }

        /// <summary>
        /// Recursively sets every node except ignoreNode to the given state. Each change raises
        /// AfterCheck unless the caller set noCheckEvent. When checking, nodes are expanded and
        /// dummy children are replaced first, so real leaves exist to be checked.
        /// </summary>
        private void CheckOffTreeNodes(TreeNodeCollection nodes, [MarshalAs(UnmanagedType.I1)] bool @checked)
        {
            foreach (TreeNode node in nodes)
            {
                if ((node != this.ignoreNode) && (node.Checked != @checked))
                {
                    if (@checked)
                    {
                        node.Expand();
                    }
                    node.Checked = @checked;
                }
                if ((node.Nodes != null) && (node.Nodes.Count > 0))
                {
                    if (@checked)
                    {
                        this.SetChildNodesPipe(node);
                    }
                    this.CheckOffTreeNodes(node.Nodes, @checked);
                }
            }
        }

        /// <summary>
        /// Unchecks the given nodes and all their descendants.
        /// </summary>
        private void CheckOffTreeNodes(TreeNodeCollection nodes)
        {
            this.CheckOffTreeNodes(nodes, false);
        }

        /// <summary>
        /// Public entry point that unchecks the whole tree; noCheckEvent is not set, so each change
        /// runs AfterCheck.
        /// </summary>
        public void CheckOffTreeNodes()
        {
            this.CheckOffTreeNodes(this.treeView.Nodes, false);
        }

        /// <summary>
        /// Adds basePath + FullPath for every checked node, walking the tree depth first.
        /// </summary>
        private void GetTreeNodes(string basePath, TreeNodeCollection nodes, List<string> list)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked)
                {
                    list.Add(basePath + node.FullPath);
                }
                if ((node.Nodes != null) && (node.Nodes.Count > 0))
                {
                    this.GetTreeNodes(basePath, node.Nodes, list);
                }
            }
        }

        /// <summary>
        /// チェックのある配管リストを取得し追加します
        /// </summary>
        /// <param name="object">オブジェクト</param>
        private void AddCheckedPipes(object @object)
        {
            // Accepts a node's Tag; anything that is not a non-empty tree-item list is ignored,
            // and folder IDs already present are not added again.
            List<SpotPartsTreeItem> list = @object as List<SpotPartsTreeItem>;
            if ((list != null) && (list.Count > 0))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (!this.checkedPipes.Contains(list[i].FolderFullID))
                    {
                        this.checkedPipes.Add(list[i].FolderFullID);
                    }
                }
            }
        }

        /// <summary>
        /// ツーリノードに配管リストを削除します
        /// </summary>
        /// <param name="object">オブジェクト</param>
        private void RemoveCheckedPipes(object @object)
        {
            // Since AddCheckedPipes keeps IDs unique, each Remove call drops the single entry for
            // that folder if it is present.
            List<SpotPartsTreeItem> list = @object as List<SpotPartsTreeItem>;
            if ((list != null) && (list.Count > 0))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    this.checkedPipes.Remove(list[i].FolderFullID);
                }
            }
        }

        /// <summary>
        /// Fills a folder's dummy children just before it opens. The flag keeps node building from
        /// running AfterCheck, and DisplayCheckBox is applied again to the new nodes.
        /// </summary>
        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            this.noCheckEvent = true;
            this.SetChildNodesPipe(e.Node);
            this.treeView.DisplayCheckBox(0);
            this.noCheckEvent = false;
        }

        private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            this.collapse = true;
        }

        /// <summary>
        /// 編集行を選択して数値を入力するとcellの編集を行います
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // An empty DB cell counts as 0; otherwise the cell text is parsed as a number.
            double value;
            string sizeListName = this.dataGridView1[0, e.RowIndex].Value.ToString();
            if (this.dataGridView1[1, e.RowIndex].Value == null)
            {
                value = 0.0;
            }
            else
            {
                value = StringConvert.ToDouble(this.dataGridView1[1, e.RowIndex].Value.ToString());
            }
            // Collects the edited row and every row that was selected when the edit began; the
            // dictionary ensures that each row is handled once.
            Dictionary<int, string> rowNames = new Dictionary<int, string>();
            rowNames[e.RowIndex] = sizeListName;
            foreach (int editRow in this.editRows)
            {
                string rowName = this.dataGridView1[0, editRow].Value.ToString();
                rowNames[editRow] = rowName;
            }
            foreach (int row in rowNames.Keys)
            {
                // The edited cell already holds the value, so only the other selected rows get it
                // copied into their cell and into items.
                if (row != e.RowIndex)
                {
                    this.dataGridView1[e.ColumnIndex, row].Value = value;
                    this.items.SetDB(rowNames[row], value);
                }
                // Writes the value for every checked folder under folder ID + "\" + row text, the
                // same key format SetList reads. An example key is "P\50A×25A" for folder P.
                foreach (string pipe in this.checkedPipes)
                {
                    this.dbs.set_DB(pipe + @"\" + rowNames[row], value);
                }
            }
        }


        private void treeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Root nodes (Level 0) cannot be checked.
            if (e.Node.Level <= 0)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// ノードのチェック有無を確認し、チェックボックス有無を設置します
        /// </summary>
        private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (!this.noCheckEvent)
            {
                // Folder branch: a checked folder is expanded so its children exist. In
                // single-select mode, every other check is cleared and this node's new state is
                // then restored under the flag.
                if (e.Node.ImageKey == "Folder")
                {
                    if (e.Node.Checked)
                    {
                        e.Node.Expand();
                    }
                    if (!this.multiSelect)
                    {
                        bool isChecked = e.Node.Checked;
                        this.CheckClear();
                        this.noCheckEvent = true;
                        e.Node.Checked = isChecked;
                        this.noCheckEvent = false;
                    }
                    System.Windows.Forms.Cursor cursor = base.Cursor;
                    base.Cursor = ValleLia.Application.Cursors["WaitCursor"];
                    // Forces multi-select on while the state cascades, so the AfterCheck raised by
                    // each descendant does not clear its siblings; the previous setting is
                    // restored afterwards.
                    bool multiSelect = this.multiSelect;
                    this.multiSelect = true;
                    if (e.Node.Checked)
                    {
                        this.SetChildNodesPipe(e.Node);
                    }
                    // Cascades the folder's state to all descendants, and each leaf's own
                    // AfterCheck adds or removes its folders.
                    this.CheckOffTreeNodes(e.Node.Nodes, e.Node.Checked);
                    this.multiSelect = multiSelect;
                    base.Cursor = cursor;
                }
                else if (e.Node.Checked)
                {
                    // In single-select mode CheckClear also unchecks this leaf, so it is checked
                    // again under the flag before its folders are registered.
                    if (!this.multiSelect)
                    {
                        this.CheckClear();
                    }
                    this.noCheckEvent = true;
                    e.Node.Checked = true;
                    this.noCheckEvent = false;
                    this.AddCheckedPipes(e.Node.Tag);
                }
                else
                {
                    if (!this.multiSelect)
                    {
                        this.CheckClear();
                    }
                    // Unchecking a leaf removes its folders and unchecks its ancestors, so no
                    // folder stays checked above an unchecked leaf.
                    this.RemoveCheckedPipes(e.Node.Tag);
                    this.CheckOffParents(e.Node);
                }
                // The grid is rebuilt after every handled check change, including each leaf
                // reached during a cascade.
                this.SetList();
            }
        }

        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Records the distinct rows of the current selection before the edit starts, because
            // CellEndEdit spreads the value over these rows.
            this.editRows.Clear();
            foreach (DataGridViewCell cell in this.dataGridView1.SelectedCells)
            {
                if (!this.editRows.Contains(cell.RowIndex))
                {
                    this.editRows.Add(cell.RowIndex);
                }
            }
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selecting a node toggles its check, which runs BeforeCheck and AfterCheck, so root
            // nodes stay unchecked.
            e.Node.Checked = !e.Node.Checked;
        }

        private void treeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            this.collapse = false;
        }


        private void DisposeComponents()
        {
            // Releases the designer component container if one was created.
            System.ComponentModel.IContainer container1 = this.components;
            if (container1 != null)
            {
                container1.Dispose();
            }
        }


        /// <summary>
        /// 検索条件クラス
        /// </summary>
        public class InsertDBItem : IComparable
        {
            /// <summary>
            /// 入力するサイズ1を表します
            /// </summary>
            public double Size1;
            /// <summary>
            /// 入力するサイズ2を表します
            /// </summary>
            public double Size2;
            /// <summary>
            /// 入力するDBを表します
            /// </summary>
            public double Db;
            /// <summary>
            /// 配管ごとにDBの値が異なるかを表します
            /// </summary>
            public bool Difference;
            /// <summary>
            /// 単位1を表します
            /// </summary>            
            public string Unit1;
            /// <summary>
            /// 単位2を表します
            /// </summary>
            public string Unit2;

            /// <summary>
            /// 入力値を取得します
            /// </summary>
            /// <returns>入力値</returns>
            public override string ToString()
            {
                // Builds the text used as the merge key in InsertDBItems, as the suffix of the DB
                // key and as the grid row text. For example, 50, "A", 25, "A" gives "50A×25A",
                // with the numbers formatted in the current culture.
                return string.Format("{0}{1}×{2}{3}", new object[] { this.Size1, this.Unit1, this.Size2, this.Unit2 });
            }

            /// <summary>
            /// 入力値を比較して取得します
            /// </summary>
            public virtual int CompareTo(object obj)
            {
                // Requires exactly an InsertDBItem, so subclasses are rejected. A null argument
                // fails on GetType.
                if (obj.GetType() != typeof(InsertDBItem))
                {
                    throw new ArgumentException("object is not a InsertDBItem");
                }
                InsertDBItem item = obj as InsertDBItem;
                // Sort order: Unit1, then Unit2, then Size1, then Size2 as a tie-break.
                if (this.Unit1 != item.Unit1)
                {
                    return this.Unit1.CompareTo(item.Unit1);
                }
                if (this.Unit2 != item.Unit2)
                {
                    return this.Unit2.CompareTo(item.Unit2);
                }
                double size1 = this.Size1;
                double otherSize1 = item.Size1;
                if (size1 == otherSize1)
                {
                    double size2 = this.Size2;
                    return size2.CompareTo(item.Size2);
                }
                return size1.CompareTo(otherSize1);
            }

        }

        /// <summary>
        /// 部材検索リストクラス
        /// </summary>
        public class InsertDBItems
        {
            /// <summary>
            /// Items are keyed by their ToString text, so the same size pair arriving from several
            /// folders is merged into one entry.
            /// </summary>
            private Dictionary<string, InsertDBItem> items;
            private FablicateDBSettings dbs;
            private PartsSheets sheets;



            /// <summary>
            /// InsertDBItemsオブジェクトを初期化します
            /// </summary>
            /// <param name="sheets">部材DBシート</param>
            /// <param name="dbs">DB検索設定</param>
            public InsertDBItems(PartsSheets sheets, FablicateDBSettings dbs)
            {
                this.items = new Dictionary<string, InsertDBItem>();
                this.sheets = sheets;
                this.dbs = dbs;
            }

            /// <summary>
            /// 部材検索リストを取得します
            /// </summary>
            public InsertDBItem this[string size]
            {
                get
                {
                    // Returns null instead of throwing when no item has the given text.
                    if (this.items.ContainsKey(size))
                    {
                        return this.items[size];
                    }
                    return null;
                }
            }

            /// <summary>
            /// 部材検索リストを加えます
            /// </summary>
            /// <param name="item">対象リスト</param>
            public void Add(InsertDBItem item)
            {
                // The first item for a key is kept. Later items only set Difference when their DB
                // differs, and once it is set they are not compared; for example, DBs 3, 3, 5 set
                // it on the third.
                string key = item.ToString();
                if (!this.items.ContainsKey(key))
                {
                    this.items[key] = item;
                }
                else if (!this.items[key].Difference)
                {
                    double db = this.items[key].Db;
                    if (db != item.Db)
                    {
                        this.items[key].Difference = true;
                    }
                }
            }

            /// <summary>
            /// 部材検索リストのリストを取得します
            /// </summary>
            /// <returns>部材検索リストのリスト</returns>
            public List<InsertDBItem> GetOutputList()
            {
                // Returns a new sorted list of the stored items, ordered by
                // InsertDBItem.CompareTo.
                List<InsertDBItem> list = new List<InsertDBItem>();
                foreach (InsertDBItem item in this.items.Values)
                {
                    list.Add(item);
                }
                list.Sort();
                return list;
            }

            /// <summary>
            /// 部材検索リストを結合します
            /// </summary>
            /// <param name="value">結合リスト</param>
            public void Join(InsertDBItems value)
            {
                // For keys already present, only the two DB values are compared to set Difference.
                // Keys that are new store the incoming item object itself.
                foreach (string key in value.items.Keys)
                {
                    if (this.items.ContainsKey(key))
                    {
                        double db = this.items[key].Db;
                        double otherDb = value.items[key].Db;
                        if (db != otherDb)
                        {
                            this.items[key].Difference = true;
                        }
                    }
                    else
                    {
                        this.items[key] = value.items[key];
                    }
                }
            }

            /// <summary>
            /// 部材検索リストにサイズを設定します
            /// </summary>
            /// <param name="size">サイズのリスト</param>
            public void SetDB(string size, double db)
            {
                // Sizes that are not in the list are ignored, and the Difference flag is left
                // unchanged.
                if (this.items.ContainsKey(size))
                {
                    this.items[size].Db = db;
                }
            }
        }
    }
}
