/*
 * A debug dialog that lists route information, shows each route as a tree and gives details of the
 * selected tree node. SetRouteInfoList fills the route drop-down. Picking a route rebuilds the
 * tree from that route's chain list, and selecting a tree node refills the name/value grid before
 * TreeViewAfterSelect is raised. A GUID search walks the tree from the current selection, and
 * retries from every root if that finds nothing. Three area check boxes raise their own events and
 * decide which entities GetAreaCheckedEntities gathers from the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Drawing
{
    public class DradaVanExportDebugDialog : Form
    {
        #region インナークラス
        /// <summary>
        /// Drop-down entry that pairs a route with its position in the list passed to
        /// SetRouteInfoList.
        /// </summary>
        class ValueBoxItem
        {
            public override string ToString()
            {
                // Index is zero-based, but the label is one-based: the item at Index 0 shows as
                // "その1" and the one at Index 2 as "その3".
                int listNo = Index + 1;
                return "その" + listNo.ToString();
            }

            public int Index;
            public DradaVanRouteInfo RouteInfo;
        }
        #endregion

        #region コントロール
        private System.Windows.Forms.Button buttonClose;
        /// <summary>
        /// Tree of the selected route; node Tags hold DradaVanTreeNode objects, and every lookup
        /// here reads them through the Tag.
        /// </summary>
        private ValleLia.Forms.Controls.TreeView treeView;
        /// <summary>
        /// Holds ValueBoxItem entries; changing its selection rebuilds treeView.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox valueBoxRouteList;
        private ValleLia.Forms.Controls.SplitContainer splitContainerMain;
        /// <summary>
        /// Read-only two-column grid, rebuilt from scratch on each tree selection.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnTitle;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnValue;
        private ValleLia.Forms.Controls.ValueBox valueBoxSearch;
        private ValleLia.Forms.Controls.FlatButton flatButtonRun;
        private System.Windows.Forms.CheckBox checkBoxOutdoor;
        private System.Windows.Forms.CheckBox checkBoxIndoor;
        private System.Windows.Forms.CheckBox checkBoxMixed;
        /// <summary>
        /// Stays null unless components are added to it; Dispose checks for that.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region プロパティ
        /// <summary>
        /// True once SetRouteInfoList has added at least one route, and false for an empty list or
        /// before the first call.
        /// </summary>
        public bool DataExists {
            get { return valueBoxRouteList.Items.Count > 0; }
        }
        public bool CheckOutdoorArea {
            get { return checkBoxOutdoor.Checked; }
        }
        public bool CheckIndoorArea {
            get { return checkBoxIndoor.Checked; }
        }
        public bool CheckMixedArea {
            get { return checkBoxMixed.Checked; }
        }
        #endregion

        #region クラスのハンドル変数
        /// <summary>
        /// These events carry no data. Subscribers read the dialog's public methods and properties
        /// to learn what changed.
        /// </summary>
        public event EventHandler TreeViewAfterSelect;
        public event EventHandler OutdoorAreaCheckChanged;
        public event EventHandler IndoorAreaCheckChanged;
        public event EventHandler MixedAreaCheckChanged;
        #endregion

        #region コンストラクタ
        public DradaVanExportDebugDialog()
        {
            // If layout or font setup throws, the half-built form is disposed before the exception
            // is rethrown, so its control handles are not left open.
            try {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
            }
            catch {
                Dispose();
                throw;
            }
        }
        #endregion

        #region 破棄
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region レイアウト
        /// <summary>
        /// Designer layout. buttonClose is both a Cancel button and the form's CancelButton, so Esc
        /// and the button both close the dialog. The Begin/EndInit and Suspend/ResumeLayout pairs
        /// hold back layout work until every child control has been set up.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonClose = new System.Windows.Forms.Button();
            this.treeView = new ValleLia.Forms.Controls.TreeView();
            this.valueBoxRouteList = new ValleLia.Forms.Controls.ValueBox();
            this.splitContainerMain = new ValleLia.Forms.Controls.SplitContainer();
            this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
            this.ColumnTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueBoxSearch = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonRun = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxOutdoor = new System.Windows.Forms.CheckBox();
            this.checkBoxIndoor = new System.Windows.Forms.CheckBox();
            this.checkBoxMixed = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            //
            // buttonClose
            //
            this.buttonClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(342, 279);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "閉じる";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            //
            // treeView
            //
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.Indent = 19;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            this.treeView.RowsDownButton = null;
            this.treeView.RowsUpButton = null;
            this.treeView.Size = new System.Drawing.Size(100, 217);
            this.treeView.TabIndex = 2;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
            //
            // valueBoxRouteList
            //
            this.valueBoxRouteList.Location = new System.Drawing.Point(12, 9);
            this.valueBoxRouteList.Name = "valueBoxRouteList";
            this.valueBoxRouteList.Size = new System.Drawing.Size(154, 22);
            this.valueBoxRouteList.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxRouteList.TabIndex = 3;
            this.valueBoxRouteList.Title = "系統";
            this.valueBoxRouteList.SelectedIndexChanged += new System.EventHandler(this.ValueBoxRouteList_SelectedIndexChanged);
            //
            // splitContainerMain
            //
            this.splitContainerMain.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.splitContainerMain.Location = new System.Drawing.Point(12, 34);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Panel1.Controls.Add(this.treeView);
            this.splitContainerMain.Panel2.Controls.Add(this.dataGridView1);
            this.splitContainerMain.Size = new System.Drawing.Size(405, 217);
            this.splitContainerMain.SplitterDistance = 100;
            this.splitContainerMain.TabIndex = 4;
            //
            // dataGridView1
            //
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.ColumnTitle,
                this.ColumnValue});
            this.dataGridView1.DisplayDisabled = false;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(301, 217);
            this.dataGridView1.TabIndex = 0;
            //
            // ColumnTitle
            //
            this.ColumnTitle.HeaderText = "名前";
            this.ColumnTitle.Name = "ColumnTitle";
            this.ColumnTitle.ReadOnly = true;
            //
            // ColumnValue
            //
            this.ColumnValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnValue.HeaderText = "値";
            this.ColumnValue.Name = "ColumnValue";
            this.ColumnValue.ReadOnly = true;
            //
            // valueBoxSearch
            //
            this.valueBoxSearch.Location = new System.Drawing.Point(166, 9);
            this.valueBoxSearch.Name = "valueBoxSearch";
            this.valueBoxSearch.Size = new System.Drawing.Size(171, 22);
            this.valueBoxSearch.TabIndex = 5;
            this.valueBoxSearch.Title = "GUID";
            //
            // flatButtonRun
            //
            this.flatButtonRun.ButtonText = "検索";
            this.flatButtonRun.FlatStyle = false;
            this.flatButtonRun.Location = new System.Drawing.Point(337, 9);
            this.flatButtonRun.Name = "flatButtonRun";
            this.flatButtonRun.Size = new System.Drawing.Size(51, 22);
            this.flatButtonRun.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonRun.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonRun.ButtonClick += new System.EventHandler(this.FlatButtonRun_ButtonClick);
            //
            // checkBoxOutdoor
            //
            this.checkBoxOutdoor.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxOutdoor.AutoSize = true;
            this.checkBoxOutdoor.Location = new System.Drawing.Point(12, 257);
            this.checkBoxOutdoor.Name = "checkBoxOutdoor";
            this.checkBoxOutdoor.Size = new System.Drawing.Size(118, 16);
            this.checkBoxOutdoor.TabIndex = 6;
            this.checkBoxOutdoor.Text = "室外機エリアを選択";
            this.checkBoxOutdoor.UseVisualStyleBackColor = true;
            this.checkBoxOutdoor.CheckedChanged += new System.EventHandler(this.CheckBoxOutdoor_CheckedChanged);
            //
            // checkBoxIndoor
            //
            this.checkBoxIndoor.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxIndoor.AutoSize = true;
            this.checkBoxIndoor.Location = new System.Drawing.Point(136, 257);
            this.checkBoxIndoor.Name = "checkBoxIndoor";
            this.checkBoxIndoor.Size = new System.Drawing.Size(118, 16);
            this.checkBoxIndoor.TabIndex = 7;
            this.checkBoxIndoor.Text = "室内機エリアを選択";
            this.checkBoxIndoor.UseVisualStyleBackColor = true;
            this.checkBoxIndoor.CheckedChanged += new System.EventHandler(this.CheckBoxIndoor_CheckedChanged);
            //
            // checkBoxMixed
            //
            this.checkBoxMixed.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxMixed.AutoSize = true;
            this.checkBoxMixed.Location = new System.Drawing.Point(260, 257);
            this.checkBoxMixed.Name = "checkBoxMixed";
            this.checkBoxMixed.Size = new System.Drawing.Size(106, 16);
            this.checkBoxMixed.TabIndex = 9;
            this.checkBoxMixed.Text = "混合エリアを選択";
            this.checkBoxMixed.UseVisualStyleBackColor = true;
            this.checkBoxMixed.CheckedChanged += new System.EventHandler(this.CheckBoxMixed_CheckedChanged);
            //
            // DradaVanExportDebugDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(429, 314);
            this.Controls.Add(this.checkBoxMixed);
            this.Controls.Add(this.checkBoxIndoor);
            this.Controls.Add(this.checkBoxOutdoor);
            this.Controls.Add(this.flatButtonRun);
            this.Controls.Add(this.valueBoxSearch);
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.valueBoxRouteList);
            this.Controls.Add(this.buttonClose);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DradaVanExportDebugDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DradaVanExport";
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region 一般公開関数
        public void SetRouteInfoList(DradaVanRouteInfoList routeInfoList)
        {
            // Clearing the selection before the items keeps the index from pointing past the end
            // of the emptied list.
            valueBoxRouteList.SelectedIndex = -1;
            valueBoxRouteList.Items.Clear();

            // index ends equal to the number of routes added, so it also tells whether anything
            // was added.
            int index = 0;
            foreach (DradaVanRouteInfo routeInfo in routeInfoList)
            {
                ValueBoxItem item = new ValueBoxItem();
                item.Index = index;
                item.RouteInfo = routeInfo;
                valueBoxRouteList.Items.Add(item);
                ++index;
            }
            // With at least one route, the first one is selected. An empty list leaves no
            // selection, so no tree is shown.
            if (index > 0)
            {
                valueBoxRouteList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or when the selected node's Tag is not a
        /// DradaVanTreeNode.
        /// </summary>
        public DradaVanTreeNode GetSelectedDradaVanNode()
        {
            TreeNode node = treeView.SelectedNode;
            if (node != null)
            {
                return node.Tag as DradaVanTreeNode;
            }
            return null;
        }

        public DbEntities GetAreaCheckedEntities()
        {
            // Starts with a fresh collection on each call and reads the check boxes as they are at
            // call time; with no boxes checked the result is empty.
            DbEntities entities = new DbEntities();
            foreach (TreeNode node in treeView.Nodes)
            {
                CollectAreaCheckedEntities(node, entities);
            }
            return entities;
        }
        #endregion

        #region 一般非公開
        void AddRowArea(DradaVanTreeNode dradavanNode, TreeNode node)
        {
            // Adds no row for a node with no area type, so a caller can invoke this
            // unconditionally.
            if (dradavanNode.AcAreaType != null)
            {
                DataGridViewRow row = dataGridView1.Rows[dataGridView1.Rows.Add()];
                row.Cells[ColumnTitle.Name].Value = "区域";
                if (dradavanNode.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Indoor)
                {
                    row.Cells[ColumnValue.Name].Value = "室内機";
                }
                else if (dradavanNode.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor)
                {
                    row.Cells[ColumnValue.Name].Value = "室外機";
                }
                else
                {
                    // Any area type that is neither Indoor nor Outdoor is shown as mixed.
                    row.Cells[ColumnValue.Name].Value = "混合";
                }
            }
        }

        void AddRowPartsInfo(DradaVanTreeNode dradavanNode)
        {
            DataGridViewRow row = dataGridView1.Rows[dataGridView1.Rows.Add()];
            row.Cells[ColumnTitle.Name].Value = "種類";
            // A null PType marks a node that is not a device; every non-null value other than the
            // two air-conditioning ones is shown as ventilation.
            if (dradavanNode.PType != null)
            {
                if (dradavanNode.PType.Value == DradaVanTreeNode.PartsType.AirConditionIndoor)
                {
                    row.Cells[ColumnValue.Name].Value = "空調機器(室内機)";
                }
                else if (dradavanNode.PType.Value == DradaVanTreeNode.PartsType.AirConditionOutdoor)
                {
                    row.Cells[ColumnValue.Name].Value = "空調機器(室外機)";
                }
                else
                {
                    row.Cells[ColumnValue.Name].Value = "換気機器";
                }
            }
            else
            {
                row.Cells[ColumnValue.Name].Value = "(機器以外)";
            }
        }

        void AddRowClassInfo(DradaVanTreeNode dradavanNode)
        {
            DataGridViewRow row = dataGridView1.Rows[dataGridView1.Rows.Add()];
            row.Cells[ColumnTitle.Name].Value = "クラス名";
            FacilityEntity entity = dradavanNode.fEntity;
            if (entity != null)
            {
                row.Cells[ColumnValue.Name].Value = entity.GetType().FullName;
            }
            else
            {
                row.Cells[ColumnValue.Name].Value = "(fEntity: nullptr)";
            }
        }

        void AddRowEntityType(DradaVanTreeNode dradavanNode)
        {
            DataGridViewRow row = dataGridView1.Rows[dataGridView1.Rows.Add()];
            row.Cells[ColumnTitle.Name].Value = "要素タイプ";
            EntityInfo info = null;
            FacilityEntity entity = dradavanNode.fEntity;
            if (entity != null)
            {
                // The type name comes from the application-wide EntityInfos table, keyed by the
                // entity's TargetEntityType; a missing entity or info shows "(Unknown)".
                info = ValleLia.Application.EntityInfos[entity.TargetEntityType];
            }
            if (info != null)
            {
                row.Cells[ColumnValue.Name].Value = info.DisplayFullName;
            }
            else
            {
                row.Cells[ColumnValue.Name].Value = "(Unknown)";
            }
        }

        void AddRowGUID(DradaVanTreeNode dradavanNode)
        {
            DataGridViewRow row = dataGridView1.Rows[dataGridView1.Rows.Add()];
            row.Cells[ColumnTitle.Name].Value = "GUID";
            FacilityEntity entity = dradavanNode.fEntity;
            if (entity != null)
            {
                row.Cells[ColumnValue.Name].Value = entity.GUID;
            }
            else
            {
                row.Cells[ColumnValue.Name].Value = "(fEntity: nullptr)";
            }
        }

        void AddRowCenterLineLength(DradaVanTreeNode dradavanNode)
        {
            DataGridViewRow row = dataGridView1.Rows[dataGridView1.Rows.Add()];
            row.Cells[ColumnTitle.Name].Value = "親からの芯々長さ";
            // Shows the raw ToString of the length, with no unit or rounding.
            row.Cells[ColumnValue.Name].Value = dradavanNode.CenterLineLength.ToString();
        }

        void AddRowRoute(DradaVanTreeNode dradavanNode)
        {
            DataGridViewRow row = dataGridView1.Rows[dataGridView1.Rows.Add()];
            row.Cells[ColumnTitle.Name].Value = "親との間のルート";
            EntityKeys routeToThisIDs = dradavanNode.RouteToThisIDs;
            // A null or empty key list shows "(なし)".
            if (routeToThisIDs != null && routeToThisIDs.Count > 0)
            {
                string ids = "";
                uint exID = 0;
                // The IDs are joined with commas, and exID keeps only the last key's ExternalID.
                // Keys with ExternalID 3 and EntityIDs 10 and 11 show as "[3]-[10, 11]".
                foreach (EntityKey id in dradavanNode.RouteToThisIDs)
                {
                    exID = id.ExternalID;
                    if (!string.IsNullOrEmpty(ids))
                    {
                        ids += ", ";
                    }
                    ids += id.EntityID.ToString();
                }
                row.Cells[ColumnValue.Name].Value = string.Format("[{0}]-[{1}]", exID, ids);
            }
            else
            {
                row.Cells[ColumnValue.Name].Value = "(なし)";
            }
        }

        void CollectAreaCheckedEntities(TreeNode node, DbEntities entities)
        {
            // Nodes whose Tag is not a DradaVanTreeNode add nothing, but their children are still
            // visited by the recursion at the end.
            DradaVanTreeNode dradavanNode = node.Tag as DradaVanTreeNode;
            if (dradavanNode != null)
            {
                if (dradavanNode.AcAreaType != null)
                {
                    if (dradavanNode.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Outdoor)
                    {
                        if (CheckOutdoorArea)
                        {
                            CollectEntities(dradavanNode, entities);
                        }
                    }
                    else if (dradavanNode.AcAreaType.Value == DradaVanTreeNode.AirConditionAreaType.Indoor)
                    {
                        if (CheckIndoorArea)
                        {
                            CollectEntities(dradavanNode, entities);
                        }
                    }
                    else
                    {
                        // 混合
                        if (CheckMixedArea)
                        {
                            FacilityEntity fEntity = dradavanNode.fEntity;
                            if (fEntity != null)
                            {
                                entities.Add(fEntity);
                            }
                        }
                        // This walks the DradaVanTreeNode children, not the TreeView children.
                        // Each child that is Outdoor or Indoor, with its box checked, adds the run
                        // of entities between this node and that child.
                        foreach (DradaVanTreeNode childNode in dradavanNode.Nodes)
                        {

                            if (childNode.AcAreaType == DradaVanTreeNode.AirConditionAreaType.Outdoor)
                            {
                                if (CheckOutdoorArea)
                                {
                                    CollectEntities(dradavanNode, childNode, entities);
                                }
                            }
                            else if (childNode.AcAreaType == DradaVanTreeNode.AirConditionAreaType.Indoor)
                            {
                                if (CheckIndoorArea)
                                {
                                    CollectEntities(dradavanNode, childNode, entities);
                                }
                            }
                        }
                    }
                }
            }
            // Recursion goes through every TreeView child regardless of area type, so area nodes
            // at any depth are reached.
            foreach (TreeNode childNode in node.Nodes)
            {
                CollectAreaCheckedEntities(childNode, entities);
            }
        }
        /// <summary>
        /// Adds the entities that fromNode.GetUnbranchedEntities returns for toNode, bounded by
        /// toNode's nearest route entity.
        /// </summary>
        void CollectEntities(DradaVanTreeNode fromNode, DradaVanTreeNode toNode, DbEntities entities)
        {
            List<FacilityEntity> list = fromNode.GetUnbranchedEntities(toNode, toNode.GetNearestRouteEntity());
            foreach (FacilityEntity entity in list)
            {
                entities.Add(entity);
            }
        }
        /// <summary>
        /// Adds the node's own entity, then the run to each direct child. A node with a null
        /// fEntity adds nothing and its children are skipped here.
        /// </summary>
        void CollectEntities(DradaVanTreeNode dradavanNode, DbEntities entities)
        {
            FacilityEntity entity = dradavanNode.fEntity;
            if (entity != null)
            {
                entities.Add(entity);
                foreach (DradaVanTreeNode childNode in dradavanNode.Nodes)
                {
                    CollectEntities(dradavanNode, childNode, entities);
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order search that checks startNode itself before its children. A null
        /// startNode searches from every root. Matching uses Contains, so a partial GUID stops at
        /// the first node whose GUID holds it. Nodes whose Tag is not a DradaVanTreeNode, or whose
        /// fEntity is null, are passed over but their children are still searched.
        /// </summary>
        TreeNode Search(TreeNode startNode, string guid)
        {
            if (startNode != null)
            {
                DradaVanTreeNode dradavanNode = startNode.Tag as DradaVanTreeNode;
                if (dradavanNode != null)
                {
                    FacilityEntity entity = dradavanNode.fEntity;
                    if (entity != null)
                    {
                        if (entity.GUID.Contains(guid))
                        {
                            return startNode;
                        }
                    }
                }
            }
            // After the start node itself, only its subtree is searched; with a null start, every
            // root is searched in order.
            TreeNodeCollection nodes;
            if (startNode != null)
            {
                nodes = startNode.Nodes;
            }
            else
            {
                nodes = treeView.Nodes;
            }
            foreach (TreeNode childNode in nodes)
            {
                TreeNode searchedNode = Search(childNode, guid);
                if (searchedNode != null)
                {
                    return searchedNode;
                }
            }
            return null;
        }
        #endregion

        #region イベント処理
        void FlatButtonRun_ButtonClick(object sender, EventArgs e)
        {
            TreeNode foundNode = null;
            // An empty search box does nothing, not even the not-found message.
            string guid = valueBoxSearch.Value;
            if (!string.IsNullOrEmpty(guid))
            {
                TreeNode selectedNode = treeView.SelectedNode;
                // The search begins at the selected node, which may itself match, and covers only
                // its subtree.
                TreeNode node = Search(selectedNode, guid);
                if (node != null)
                {
                    treeView.SelectedNode = node;
                    node.Expand();
                }
                else
                {
                    // When a selection limited the first search, the search is retried with a null
                    // start. Each pass therefore covers the whole tree, and the first match is
                    // selected and expanded.
                    if (selectedNode != null)
                    {
                        foreach (TreeNode dummyNode in treeView.Nodes)
                        {
                            foundNode = Search(foundNode, guid);
                            if (foundNode != null)
                            {
                                treeView.SelectedNode = foundNode;
                                foundNode.Expand();
                                break;
                            }
                        }
                    }
                    // Reached when neither search matched, or when nothing was selected and the
                    // search over all roots found nothing.
                    if (foundNode == null)
                    {
                        ValleLia.Application.MessageBox.ShowError("Not Found");
                    }
                }
            }
        }
        void ValueBoxRouteList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The old tree is cleared even when the selection becomes -1, as SetRouteInfoList does
            // before reloading.
            treeView.Nodes.Clear();
            int index = valueBoxRouteList.SelectedIndex;
            if (index >= 0)
            {
                // Every item is added by SetRouteInfoList as a ValueBoxItem, and SetTreeView fills
                // the emptied node collection from that route's chain list.
                ValueBoxItem item = valueBoxRouteList.Items[index] as ValueBoxItem;
                item.RouteInfo.ChainInfoList.SetTreeView(treeView.Nodes);
            }
        }
        /// <summary>
        /// Details are rebuilt on every selection in a fixed row order. TreeViewAfterSelect is
        /// raised even when the node carries no DradaVanTreeNode, in which case the grid is left
        /// empty.
        /// </summary>
        void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Clearing first keeps rows from the previous node out of the grid, including when the
            // new node has no DradaVanTreeNode.
            dataGridView1.Rows.Clear();
            DradaVanTreeNode dradavanNode = GetSelectedDradaVanNode();
            if (dradavanNode != null)
            {
                AddRowClassInfo(dradavanNode);
                AddRowEntityType(dradavanNode);
                AddRowGUID(dradavanNode);
                AddRowPartsInfo(dradavanNode);
                AddRowCenterLineLength(dradavanNode);
                AddRowRoute(dradavanNode);
                // AddRowArea checks the area type too, so this check only skips the call.
                if (dradavanNode.AcAreaType != null)
                {
                    AddRowArea(dradavanNode, treeView.SelectedNode);
                }
            }
            // Callers refresh their display from this event and from GetSelectedDradaVanNode, so
            // it is raised after the grid has been filled.
            TreeViewAfterSelect?.Invoke(this, EventArgs.Empty);
        }
        void CheckBoxOutdoor_CheckedChanged(object sender, EventArgs e)
        {
            // The three check-box handlers only forward the change; subscribers can call
            // GetAreaCheckedEntities to get the matching entities.
            OutdoorAreaCheckChanged?.Invoke(this, EventArgs.Empty);
        }
        void CheckBoxIndoor_CheckedChanged(object sender, EventArgs e)
        {
            IndoorAreaCheckChanged?.Invoke(this, EventArgs.Empty);
        }
        void CheckBoxMixed_CheckedChanged(object sender, EventArgs e)
        {
            MixedAreaCheckChanged?.Invoke(this, EventArgs.Empty);
        }
        void ButtonClose_Click(object sender, EventArgs e)
        {
            // Closing also sets the Cancel result, because the button's DialogResult is Cancel.
            Close();
        }
        #endregion
    }
}
