/*
 * Shows parts outlines as a tree of category groups, sub groups, codes and items, with tabs for
 * the selected node's properties, its items per floor, and the hyperlinks its entities share. Data
 * enters through the PartsOutlines setter, which rebuilds the tree in category order, applies the
 * user's custom order, and restores expansion, scroll position and selection from the document's
 * PartsOutlineSettings; UpdateExpand writes that state back. Every selection path (tree clicks,
 * search, point-grid clicks, drop-down links, the shading panel's context menu) ends in
 * SetSelectedParts. That method refreshes the labels, point grid and hyperlink tab and sends text
 * commands to Application.MainForm.OnCommand. Code that selects a node itself sets
 * skipSelectedTree around the change so TreeView_AfterSelect does not run the work a second time.
 * The point grid paints item numbers itself and keeps their hit rectangles in cell tags for the
 * mouse handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Cursors = System.Windows.Forms.Cursors;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using TreeView = System.Windows.Forms.TreeView;

namespace ValleLia.Shading
{
    public partial class ShadingPartsPanel : UserControl
    {
        private ValleLia.Forms.Controls.SplitContainer splitContainer;
        private System.Windows.Forms.TreeView treeView;
        private ValleLia.Forms.Controls.FlatButton updateButton;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage propertyPage;
        private System.Windows.Forms.TabPage pointPage;
        private ValleLia.Forms.Controls.DataGridView pointDataGridView;
        private ValleLia.Forms.Controls.DataGridView propertyDataGridView;
        private ValleLia.Forms.Controls.FlatButton prevButton;
        private ValleLia.Forms.Controls.FlatButton nextButton;
        private System.Windows.Forms.Label partsIndexLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label floorRoomLabel1;
        private System.Windows.Forms.Label partsCodeLabel2;
        private System.Windows.Forms.ContextMenuStrip linkContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem linkSettingToolStripMenuItem;
        private System.Windows.Forms.Label partsGroupLabel1;
        private System.Windows.Forms.Label partsGroupLabel2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline searchPartsCodeComboBox;
        private System.Windows.Forms.Button searchButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyKeyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyValueColumn;
        /// <summary>
        /// Column1 holds the floor name, Column2 the item numbers painted by
        /// PointDataGridView_CellPainting, and Column3 the item count of that floor, in the order
        /// UpdatePointDataGridView adds them.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private ValleLia.Forms.Controls.FlatButton categoryOrderButton;
        private ValleLia.Forms.Controls.FlatButton plusButton;
        private ValleLia.Forms.Controls.FlatButton minusButton;
        private System.Windows.Forms.TabPage hyperlinkPage;
        private ValleLia.Forms.Controls.FlatButton hyperLinkSettingButton;
        private ValleLia.Forms.Controls.WheelableListBox hyperLinkListBox;
        private System.Windows.Forms.Label hyperLinkNoneLabel;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// 機器詳細の階の行
        /// </summary>
        private const string partsOfFloorsMeasureText = "00000";

        /// <summary>
        /// 階ごとの機器詳細
        /// </summary>
        private class TagItemOfFloor
        {
            /// <summary>
            /// PartsOutlineItem List
            /// </summary>
            private List<PartsOutlineItem> items;

            /// <summary>
            /// Number of items of the code that come before this floor's first item, in code order;
            /// set once, when the floor is first seen in UpdatePointDataGridView.
            /// </summary>
            public int BaseCount;

            /// <summary>
            /// Number of items with an empty PartsSubCode that come before this floor's first item;
            /// set at the same point as BaseCount.
            /// </summary>
            public int BaseDrawNo;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public TagItemOfFloor()
            {
                items = new List<PartsOutlineItem>();
            }

            /// <summary>
            /// PartsOutlineItem List
            /// </summary>
            public List<PartsOutlineItem> Items
            {
                get { return items; }
            }
        }

        /// <summary>
        /// Property keys in the order UpdatePartsOutlineProperties received them;
        /// PropertyDataGridView_SortCompare looks up column-1 cell values here so an unsorted grid
        /// keeps that arrival order.
        /// </summary>
        private List<string> propertySortOrder;

        /// <summary>
        /// 選択されている機器番号
        /// </summary>
        private PartsOutlineCode selectedPartsCode;

        /// <summary>
        /// PartsOutline
        /// </summary>
        private PartsOutlines partsOutlines;

        /// <summary>
        /// SelectedTree探査スキップ
        /// </summary>
        private bool skipSelectedTree;

        /// <summary>
        /// 次を見付ける
        /// </summary>
        private bool findNextNode;

        /// <summary>
        /// 形状決め位置決定のForm
        /// </summary>
        public ShadingForm ShadingForm;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShadingPartsPanel()
        {
            // Designer layout must exist before the lines below, because they restyle and resize
            // controls it creates.
            InitializeComponent();
            // DPI対応
            Application.DpiHelper.SetupDefaultFont(this);
            // ' ハイパーリンクページをビューワモードにした時は，CustomDrawを使用し白背景で表示を
            Color color = System.Drawing.SystemColors.Window;
            // The hyperlink list uses the window background colour so it reads as a white viewer
            // list, not as a control face.
            this.hyperLinkListBox.BackColor = color;
            // Hiding this button means the custom-order dialog in CategoryOrderButton_ButtonClick
            // cannot be opened from the panel's own UI.
            categoryOrderButton.Visible = false;
            // Runs once only: each call moves the list up by another button height, so calling it
            // again would shift the layout twice.
            SetViewerModeOnHyperlinkPage();
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            style.Font = new Font(Font, FontStyle.Underline);
            // The underlined Column2 font makes item numbers look like links; the same font is
            // measured later to size the number slots, so the row-height calculation and the
            // painting both depend on this style.
            Column2.DefaultCellStyle = style;
            Color color2 = System.Drawing.SystemColors.ControlText;
            Color color3 = System.Drawing.SystemColors.Window;
            // Selection colours equal the normal window colours, so a selected point row is not
            // highlighted and the painted numbers stay readable.
            pointDataGridView.DefaultCellStyle.SelectionBackColor = color3;
            pointDataGridView.DefaultCellStyle.SelectionForeColor = color2;
            // ハイパーリンク設定メニューの画像
            string text = "HyperLinkEdit";
            // Image comes from the application's shared small-image list, under the same key the
            // designer gives hyperLinkSettingButton.
            this.linkSettingToolStripMenuItem.Image = Application.SmallImages[text];
            // Must exist before any property list is loaded, because UpdatePartsOutlineProperties
            // clears and fills it.
            propertySortOrder = new List<string>();
            // A null node clears every label and hides the prev/next buttons, so the panel starts
            // empty.
            SetPropertyLabelText(null);
        }

        /// <summary>
        /// Designer-generated layout: creates the controls, applies their localized resources, and
        /// wires every event handler used in this class, including the tree selection, point-grid
        /// paint/mouse/sort, property sort and edit, search and button handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingPartsPanel));
            this.splitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.categoryOrderButton = new ValleLia.Forms.Controls.FlatButton();
            this.treeView = new System.Windows.Forms.TreeView();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.propertyPage = new System.Windows.Forms.TabPage();
            this.partsGroupLabel1 = new System.Windows.Forms.Label();
            this.floorRoomLabel1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.prevButton = new ValleLia.Forms.Controls.FlatButton();
            this.partsIndexLabel = new System.Windows.Forms.Label();
            this.nextButton = new ValleLia.Forms.Controls.FlatButton();
            this.propertyDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.propertyKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.propertyNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.propertyValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pointPage = new System.Windows.Forms.TabPage();
            this.partsGroupLabel2 = new System.Windows.Forms.Label();
            this.partsCodeLabel2 = new System.Windows.Forms.Label();
            this.pointDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hyperlinkPage = new System.Windows.Forms.TabPage();
            this.hyperLinkNoneLabel = new System.Windows.Forms.Label();
            this.hyperLinkListBox = new ValleLia.Forms.Controls.WheelableListBox();
            this.hyperLinkSettingButton = new ValleLia.Forms.Controls.FlatButton();
            this.updateButton = new ValleLia.Forms.Controls.FlatButton();
            this.linkContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.linkSettingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchPartsCodeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.searchButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.propertyPage.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGridView)).BeginInit();
            this.pointPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pointDataGridView)).BeginInit();
            this.hyperlinkPage.SuspendLayout();
            this.linkContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            resources.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
            this.splitContainer.Panel1.Controls.Add(this.plusButton);
            this.splitContainer.Panel1.Controls.Add(this.minusButton);
            this.splitContainer.Panel1.Controls.Add(this.categoryOrderButton);
            this.splitContainer.Panel1.Controls.Add(this.treeView);
            resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
            this.splitContainer.Panel2.Controls.Add(this.tabControl);
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ButtonClick += new System.EventHandler(this.PlusButton_ButtonClick);
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ButtonClick += new System.EventHandler(this.MinusButton_ButtonClick);
            resources.ApplyResources(this.categoryOrderButton, "categoryOrderButton");
            this.categoryOrderButton.FlatStyle = false;
            this.categoryOrderButton.Name = "categoryOrderButton";
            this.categoryOrderButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.categoryOrderButton.ButtonClick += new System.EventHandler(this.CategoryOrderButton_ButtonClick);
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.ShowNodeToolTips = true;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
            this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseClick);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.propertyPage);
            this.tabControl.Controls.Add(this.pointPage);
            this.tabControl.Controls.Add(this.hyperlinkPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            resources.ApplyResources(this.propertyPage, "propertyPage");
            this.propertyPage.Controls.Add(this.partsGroupLabel1);
            this.propertyPage.Controls.Add(this.floorRoomLabel1);
            this.propertyPage.Controls.Add(this.panel1);
            this.propertyPage.Controls.Add(this.propertyDataGridView);
            this.propertyPage.Name = "propertyPage";
            this.propertyPage.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.partsGroupLabel1, "partsGroupLabel1");
            this.partsGroupLabel1.Name = "partsGroupLabel1";
            this.partsGroupLabel1.UseMnemonic = false;
            resources.ApplyResources(this.floorRoomLabel1, "floorRoomLabel1");
            this.floorRoomLabel1.AutoEllipsis = true;
            this.floorRoomLabel1.Name = "floorRoomLabel1";
            this.floorRoomLabel1.UseMnemonic = false;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.prevButton);
            this.panel1.Controls.Add(this.partsIndexLabel);
            this.panel1.Controls.Add(this.nextButton);
            this.panel1.Name = "panel1";
            resources.ApplyResources(this.prevButton, "prevButton");
            this.prevButton.ButtonImageKey = "ValveHandleLeft";
            this.prevButton.Name = "prevButton";
            this.prevButton.ShowImage = true;
            this.prevButton.ShowText = false;
            this.prevButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.prevButton.ButtonClick += new System.EventHandler(this.PrevButton_ButtonClick);
            resources.ApplyResources(this.partsIndexLabel, "partsIndexLabel");
            this.partsIndexLabel.Name = "partsIndexLabel";
            resources.ApplyResources(this.nextButton, "nextButton");
            this.nextButton.ButtonImageKey = "ValveHandleRight";
            this.nextButton.Name = "nextButton";
            this.nextButton.ShowImage = true;
            this.nextButton.ShowText = false;
            this.nextButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.nextButton.ButtonClick += new System.EventHandler(this.NextButton_ButtonClick);
            resources.ApplyResources(this.propertyDataGridView, "propertyDataGridView");
            this.propertyDataGridView.AllowUserToAddRows = false;
            this.propertyDataGridView.AllowUserToDeleteRows = false;
            this.propertyDataGridView.AllowUserToResizeRows = false;
            this.propertyDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.propertyDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.propertyDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.propertyKeyColumn,
                this.propertyNameColumn,
                this.propertyValueColumn});
            this.propertyDataGridView.MultiSelect = false;
            this.propertyDataGridView.Name = "propertyDataGridView";
            this.propertyDataGridView.RowHeadersVisible = false;
            this.propertyDataGridView.RowHeightTemplate = 21;
            this.propertyDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.propertyDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.PropertyDataGridView_CellValueChanged);
            this.propertyDataGridView.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.PropertyDataGridView_SortCompare);
            resources.ApplyResources(this.propertyKeyColumn, "propertyKeyColumn");
            this.propertyKeyColumn.Name = "propertyKeyColumn";
            resources.ApplyResources(this.propertyNameColumn, "propertyNameColumn");
            this.propertyNameColumn.Name = "propertyNameColumn";
            this.propertyNameColumn.ReadOnly = true;
            this.propertyValueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.propertyValueColumn, "propertyValueColumn");
            this.propertyValueColumn.Name = "propertyValueColumn";
            resources.ApplyResources(this.pointPage, "pointPage");
            this.pointPage.Controls.Add(this.partsGroupLabel2);
            this.pointPage.Controls.Add(this.partsCodeLabel2);
            this.pointPage.Controls.Add(this.pointDataGridView);
            this.pointPage.Name = "pointPage";
            this.pointPage.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.partsGroupLabel2, "partsGroupLabel2");
            this.partsGroupLabel2.Name = "partsGroupLabel2";
            resources.ApplyResources(this.partsCodeLabel2, "partsCodeLabel2");
            this.partsCodeLabel2.Name = "partsCodeLabel2";
            resources.ApplyResources(this.pointDataGridView, "pointDataGridView");
            this.pointDataGridView.AllowUserToAddRows = false;
            this.pointDataGridView.AllowUserToDeleteRows = false;
            this.pointDataGridView.AllowUserToResizeRows = false;
            this.pointDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.pointDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pointDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.Column1,
                this.Column2,
                this.Column3});
            this.pointDataGridView.MultiSelect = false;
            this.pointDataGridView.Name = "pointDataGridView";
            this.pointDataGridView.RowHeadersVisible = false;
            this.pointDataGridView.RowHeightTemplate = 21;
            this.pointDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.pointDataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.PointDataGridView_CellMouseDown);
            this.pointDataGridView.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.PointDataGridView_CellMouseLeave);
            this.pointDataGridView.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.PointDataGridView_CellMouseMove);
            this.pointDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.PointDataGridView_CellPainting);
            this.pointDataGridView.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.PointDataGridView_SortCompare);
            this.pointDataGridView.SizeChanged += new System.EventHandler(this.PointDataGridView_SizeChanged);
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            resources.ApplyResources(this.hyperlinkPage, "hyperlinkPage");
            this.hyperlinkPage.Controls.Add(this.hyperLinkNoneLabel);
            this.hyperlinkPage.Controls.Add(this.hyperLinkListBox);
            this.hyperlinkPage.Controls.Add(this.hyperLinkSettingButton);
            this.hyperlinkPage.Name = "hyperlinkPage";
            this.hyperlinkPage.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.hyperLinkNoneLabel, "hyperLinkNoneLabel");
            this.hyperLinkNoneLabel.AutoEllipsis = true;
            this.hyperLinkNoneLabel.Name = "hyperLinkNoneLabel";
            resources.ApplyResources(this.hyperLinkListBox, "hyperLinkListBox");
            this.hyperLinkListBox.Name = "hyperLinkListBox";
            this.hyperLinkListBox.SelectedIndexChanged += new System.EventHandler(this.HyperLinkListBox_SelectedIndexChanged);
            resources.ApplyResources(this.hyperLinkSettingButton, "hyperLinkSettingButton");
            this.hyperLinkSettingButton.ButtonImageKey = "HyperLinkEdit";
            this.hyperLinkSettingButton.Name = "hyperLinkSettingButton";
            this.hyperLinkSettingButton.ShowImage = true;
            this.hyperLinkSettingButton.TextSingleLine = true;
            this.hyperLinkSettingButton.ButtonClick += new System.EventHandler(this.HyperLinkSettingButton_ButtonClick);
            resources.ApplyResources(this.updateButton, "updateButton");
            this.updateButton.FlatStyle = false;
            this.updateButton.Name = "updateButton";
            this.updateButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.updateButton.ButtonClick += new System.EventHandler(this.UpdateButton_ButtonClick);
            resources.ApplyResources(this.linkContextMenuStrip, "linkContextMenuStrip");
            this.linkContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.linkSettingToolStripMenuItem});
            this.linkContextMenuStrip.Name = "linkContextMenuStrip";
            resources.ApplyResources(this.linkSettingToolStripMenuItem, "linkSettingToolStripMenuItem");
            this.linkSettingToolStripMenuItem.Name = "linkSettingToolStripMenuItem";
            this.linkSettingToolStripMenuItem.Click += new System.EventHandler(this.LinkSettingToolStripMenuItem_Click);
            resources.ApplyResources(this.searchPartsCodeComboBox, "searchPartsCodeComboBox");
            this.searchPartsCodeComboBox.Name = "searchPartsCodeComboBox";
            this.searchPartsCodeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.searchPartsCodeComboBox.TextChanged += new System.EventHandler(this.SearchPartsCodeComboBox_TextChanged);
            resources.ApplyResources(this.searchButton, "searchButton");
            this.searchButton.Name = "searchButton";
            this.searchButton.UseVisualStyleBackColor = true;
            this.searchButton.Click += new System.EventHandler(this.SearchButton_Click);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.searchPartsCodeComboBox);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.updateButton);
            this.Name = "ShadingPartsPanel";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.propertyPage.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGridView)).EndInit();
            this.pointPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pointDataGridView)).EndInit();
            this.hyperlinkPage.ResumeLayout(false);
            this.linkContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// enter press
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter is consumed here (returns true), so it never reaches a default button or the
            // grids.
            if (keyData == Keys.Return)
            {
                // ' エンターボタンが押下されたとき
                if (searchPartsCodeComboBox.ContainsFocus)
                {
                    // With focus in the search box, Enter runs the same search as the search
                    // button; a null EventArgs is fine because SearchButton_Click does not read
                    // it.
                    SearchButton_Click(this, null);
                }
                else
                {
                    // Elsewhere, Enter moves focus to the shading view; this needs ShadingForm to
                    // be set, otherwise it throws.
                    this.ShadingForm.ShadingPanel.Focus();
                }
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Loads search history and splitter position from Application.Parameters; call it after
        /// the control has its final Height, because the splitter distance is computed from it.
        /// </summary>
        public void AcquireParameters()
        {
            // 機器番号検索履歴
            ((ValueBox)this.searchPartsCodeComboBox).Items.Clear();
            int i = 0;
            string findText;
            // Tries the fixed keys ShadingPartsPanel.Find0 to Find9; a missing key is skipped, so
            // saved entries fill the list in key order with no gaps.
            do
            {
                string key = "ShadingPartsPanel.Find" + i.ToString();
                if (Application.Parameters.ContainsKey(key))
                {
                    findText = "";
                    string key2 = "ShadingPartsPanel.Find" + i.ToString();
                    ((ValueBox)this.searchPartsCodeComboBox).Items.Add(Application.Parameters.GetString(key2, findText));
                }
                i = i + 1;
            }
            while (i < 10);
            string key3 = "ShadingPartsPanel.SplitRatio";
            double ratio = Application.Parameters.GetDouble(key3, 0.5);
            // Splitter distance is the stored ratio of the panel height, defaulting to one half;
            // for example, Height 400 and ratio 0.375 gives 150.
            int distance = (int)ValleLia.Math.Calc.Round((double)Height * ratio, 0);
            splitContainer.SplitterDistance = distance;
        }

        /// <summary>
        /// Writes search history and splitter ratio back to Application.Parameters, the reverse of
        /// AcquireParameters.
        /// </summary>
        public void UpdateParameters()
        {
            // 機器番号検索履歴
            for (int i = 0; i < ((ValueBox)this.searchPartsCodeComboBox).Items.Count; i++)
            {
                string key = "ShadingPartsPanel.Find" + i.ToString();
                Application.Parameters.set_String(key, ((ValueBox)this.searchPartsCodeComboBox).Items[i] as string);
                // At most ten entries are written (indices 0 to 9), matching the ten keys
                // AcquireParameters reads.
                if (i + 1 >= 10)
                {
                    break;
                }
            }
            double distance = (double)splitContainer.SplitterDistance;
            // Stores a ratio rather than pixels so the split scales with the panel height; 150 of
            // 400 is stored as 0.375.
            double ratio = distance / (double)Height;
            string key3 = "ShadingPartsPanel.SplitRatio";
            Application.Parameters.set_Double(key3, ratio);
        }

        /// <summary>
        /// Collects the names of expanded nodes depth first; it recurses into every node's children
        /// whether or not the parent is expanded, so a collapsed parent can still hold recorded
        /// expanded children.
        /// </summary>
        private void UpdateExpand(TreeNodeCollection nodes, List<string> list)
        {
            foreach (TreeNode node in nodes)
            {
                bool isExpanded = node.IsExpanded;
                if (isExpanded)
                {
                    list.Add(node.Name);
                }
                // 子要素を再帰的に操作する
                UpdateExpand(node.Nodes, list);
            }
        }

        /// <summary>
        /// Saves the tree state into the document's PartsOutlineSettings: expanded node names, the
        /// first and last visible node, and the selected node; AcquireExpand reads these back when
        /// the tree is rebuilt.
        /// </summary>
        public void UpdateExpand()
        {
            // Without a loaded document there is no settings object to write to, so nothing is
            // saved.
            if (this.ShadingForm.ShadingPanel.ShadingDocument == null)
            {
                return;
            }
            if (this.ShadingForm.ShadingPanel.ShadingDocument.Document == null)
            {
                return;
            }
            PartsOutlineSettings partsOutlineSettings = this.ShadingForm.ShadingPanel.ShadingDocument.Document.PartsOutlineSettings;
            List<string> list = new List<string>();
            UpdateExpand(treeView.Nodes, list);
            partsOutlineSettings.SetExpandNodes(list);
            // The node at the top-left pixel is the first visible node; it is only written when
            // one exists, so an empty tree keeps the earlier key.
            TreeNode nodeAt = treeView.GetNodeAt(0, 0);
            if (nodeAt != null)
            {
                partsOutlineSettings.FirstNodeKey = nodeAt.Name;
            }
            // Four pixels above the bottom edge is taken as the last visible row, so a point in
            // the bottom border still returns a node.
            int y = treeView.Height - 4;
            TreeNode nodeAt2 = treeView.GetNodeAt(0, y);
            if (nodeAt2 != null)
            {
                partsOutlineSettings.LastNodeKey = nodeAt2.Name;
            }
            TreeNode selectedNode = treeView.SelectedNode;
            if (selectedNode != null)
            {
                partsOutlineSettings.SelectedNodeKey = selectedNode.Name;
            }
        }

        /// <summary>
        /// Refills the property tab from a PartsProperties list: each row shows key, name and
        /// value, keeps its PartsProperty in Tag for PropertyDataGridView_CellValueChanged, and is
        /// read-only.
        /// </summary>
        public void UpdatePartsOutlineProperties(PartsProperties properties)
        {
            propertyDataGridView.Rows.Clear();
            propertySortOrder.Clear();
            // An empty property list leaves the grid empty; the sort below still runs.
            using (List<PartsProperty>.Enumerator enumerator = properties.Properties.GetEnumerator())
            {
                PartsProperty property;
                if (enumerator.MoveNext())
                {
                    do
                    {
                        property = enumerator.Current;
                        object[] values = new object[]
                        {
                            property.Key,
                            property.Name,
                            property.Value
                        };
                        int rowIndex = propertyDataGridView.Rows.Add(values);
                        propertyDataGridView.Rows[rowIndex].Tag = property;
                        propertyDataGridView.Rows[rowIndex].ReadOnly = true;
                        propertySortOrder.Add(property.Key);
                    }
                    while (enumerator.MoveNext());
                }
            }
            // Reapplies the user's sort after the refill: the sorted column keeps its glyph
            // direction; with no sort, column 1 ascending is used, which
            // PropertyDataGridView_SortCompare turns into the arrival order.
            DataGridViewColumn sortedColumn = propertyDataGridView.SortedColumn;
            if (sortedColumn != null)
            {
                SortOrder sortGlyphDirection = sortedColumn.HeaderCell.SortGlyphDirection;
                if (sortGlyphDirection != SortOrder.None)
                {
                    if (sortGlyphDirection != SortOrder.Ascending)
                    {
                        if (sortGlyphDirection == SortOrder.Descending) // 降順を指定しているカラム
                        {
                            propertyDataGridView.Sort(sortedColumn, ListSortDirection.Descending);
                        }
                    }
                    else                                             // 昇順を指定しているカラム
                    {
                        propertyDataGridView.Sort(sortedColumn, ListSortDirection.Ascending);
                    }
                }
                else                                                 // 何も指定していないカラム
                {
                    propertyDataGridView.Sort(this.propertyDataGridView.Columns[1], ListSortDirection.Ascending);
                }
            }
            else                                                     // 何も指定していないカラム
            {
                propertyDataGridView.Sort(this.propertyDataGridView.Columns[1], ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Only repaints the tree; no nodes or grids are rebuilt.
        /// </summary>
        public void UpdatePartsOutline(bool updateTreeData)
        {
            treeView.Invalidate();
        }

        /// <summary>
        /// Reassigning through the PartsOutlines property runs its setter, so this rebuilds the
        /// tree and clears the tabs, even when the same object is assigned.
        /// </summary>
        public void UpdatePartsOutline()
        {
            PartsOutlines = this.ShadingForm.ShadingDocument.PartsOutlines;
        }

        /// <summary>
        /// Fills the point tab for one code: one row per base floor holding its items, then a total
        /// row. It returns at once when code equals the cached selectedPartsCode, so moving between
        /// items of one code does not rebuild the grid.
        /// </summary>
        public void UpdatePointDataGridView(PartsOutlineCode code)
        {
            ShadingPartsPanel.TagItemOfFloor tagItemOfFloor = null;
            if (selectedPartsCode == code)
            {
                return;
            }
            // A null code clears the rows but leaves selectedPartsCode as it was; callers that
            // pass null reset the cache themselves so the next real code is not skipped.
            pointDataGridView.Rows.Clear();
            if (code == null)
            {
                return;
            }
            // Groups items by BaseFloorName and keeps code order inside each floor. For floors
            // [1F, 1F, 2F] with sub codes [empty, "a", empty], 1F gets BaseCount 0 and BaseDrawNo
            // 0, and 2F gets BaseCount 2 and BaseDrawNo 1.
            Dictionary<string, ShadingPartsPanel.TagItemOfFloor> dictionary = new Dictionary<string, ShadingPartsPanel.TagItemOfFloor>();
            int itemCount = 0;
            int drawCount = 0;
            using (List<PartsOutlineItem>.Enumerator enumerator = code.PartsOutlineItems.GetEnumerator())
            {
                PartsOutlineItem item;
                if (enumerator.MoveNext())
                {
                    do
                    {
                        item = enumerator.Current;
                        tagItemOfFloor = null;
                        if (!dictionary.TryGetValue(item.BaseFloorName, out tagItemOfFloor))
                        {
                            tagItemOfFloor = new ShadingPartsPanel.TagItemOfFloor();
                            tagItemOfFloor.BaseCount = itemCount;
                            tagItemOfFloor.BaseDrawNo = drawCount;
                            dictionary[item.BaseFloorName] = tagItemOfFloor;
                        }
                        tagItemOfFloor.Items.Add(item);
                        if (string.IsNullOrEmpty(item.PartsSubCode))
                        {
                            drawCount = drawCount + 1;
                        }
                        itemCount = itemCount + 1;
                    }
                    while (enumerator.MoveNext());
                }
            }
            FloorHeightSetting floorHeightSetting = this.ShadingForm.ShadingDocument.Document.FloorHeightSetting;
            // Slot width is the width of the five-character measure text in the Column2 font;
            // PointDataGridView_CellPainting draws one item number per slot of this width.
            Size size = ValleLia.Forms.ControlPaint.MeasureTextItem(partsOfFloorsMeasureText, Column2.DefaultCellStyle.Font);
            int slotWidth = size.Width;
            int rowHeight = pointDataGridView.RowTemplate.Height;
            // A quarter slot is kept free at the right edge, the same margin the painter uses
            // before it wraps.
            int usableWidth = pointDataGridView.Columns[1].Width - slotWidth / 4;
            int totalCount = 0;
            using (Dictionary<string, ShadingPartsPanel.TagItemOfFloor>.KeyCollection.Enumerator enumerator2 = dictionary.Keys.GetEnumerator())
            {
                string floor;
                if (enumerator2.MoveNext())
                {
                    // For a slot width of 40 and a column width of 300, usable width is 290, so 7
                    // numbers fit on a line.
                    int slotsPerLine = usableWidth / slotWidth;
                    do
                    {
                        floor = enumerator2.Current;
                        tagItemOfFloor = dictionary[floor];
                        object[] values = new object[]
                        {
                            floor,
                            "",
                            tagItemOfFloor.Items.Count.ToString()
                        };
                        int rowIndex = pointDataGridView.Rows.Add(values);
                        pointDataGridView.Rows[rowIndex].Tag = tagItemOfFloor;
                        int height;
                        if (slotsPerLine == 0)
                        {
                            // If not even one slot fits, the row keeps a single line height
                            // instead of dividing by zero.
                            height = rowHeight;
                        }
                        else
                        {
                            // Line count is the item count divided by slots per line, rounded up,
                            // and capped at four lines; with 7 per line, 20 items need 3 lines,
                            // and 40 items need 6 but get 4, because the painter shows "..." after
                            // the fourth line.
                            int lineCount = (dictionary[floor].Items.Count + slotsPerLine - 1) / slotsPerLine;
                            int cappedLineCount;
                            if (lineCount < 4)
                            {
                                cappedLineCount = lineCount;
                            }
                            else
                            {
                                cappedLineCount = 4;
                            }
                            height = cappedLineCount * rowHeight;
                        }
                        pointDataGridView.Rows[rowIndex].Height = height;
                        totalCount = totalCount + tagItemOfFloor.Items.Count;
                    }
                    while (enumerator2.MoveNext());
                }
            }
            // The total row has no Tag, so the painter merges its first two cells, the mouse
            // handlers ignore it, and PointDataGridView_SizeChanged leaves its height alone.
            object[] values2 = new object[]
            {
                "合計 ",
                "合計 ",
                totalCount.ToString()
            };
            pointDataGridView.Rows.Add(values2);
            // Reapplies the user's sort as in UpdatePartsOutlineProperties; the default is floor
            // column descending, which PointDataGridView_SortCompare orders by floor level.
            DataGridViewColumn sortedColumn = pointDataGridView.SortedColumn;
            if (sortedColumn != null)
            {
                SortOrder sortGlyphDirection = sortedColumn.HeaderCell.SortGlyphDirection;
                if (sortGlyphDirection != SortOrder.None)
                {
                    if (sortGlyphDirection != SortOrder.Ascending)
                    {
                        if (sortGlyphDirection == SortOrder.Descending) // 降順を指定しているカラム
                        {
                            pointDataGridView.Sort(sortedColumn, ListSortDirection.Descending);
                        }
                    }
                    else                                             // 昇順を指定しているカラム
                    {
                        pointDataGridView.Sort(sortedColumn, ListSortDirection.Ascending);
                    }
                }
                else                                                 // 何も指定していないカラム
                {
                    pointDataGridView.Sort(this.pointDataGridView.Columns[0], ListSortDirection.Descending);
                }
            }
            else                                                     // 何も指定していないカラム
            {
                pointDataGridView.Sort(this.pointDataGridView.Columns[0], ListSortDirection.Descending);
            }
            // The cache is set only after a successful fill; the early return at the top of this
            // method depends on it.
            selectedPartsCode = code;
        }

        /// <summary>
        /// Refreshes the hyperlink tab for the selected node: the settings button is enabled only
        /// when the selection holds entities with external ID 0, and the list shows only the links
        /// that every selected entity shares.
        /// </summary>
        public void UpdateHyperlinkPage()
        {
            Dictionary<uint, List<uint>> selectedEntityIDs = this.GetSelectedEntityIDs(treeView.SelectedNode);
            hyperLinkSettingButton.Enabled = selectedEntityIDs.ContainsKey(0u);
            HyperLinks hyperLinks = NarrowHyperLinksInSelectedEntities(treeView.SelectedNode);
            hyperLinkListBox.ClearItem(0);
            foreach (HyperLink link in hyperLinks)
            {
                hyperLinkListBox.AddItem((Image)null, link.Name, link.Path);
            }
            // ハイパーリンク未設定の文言
            hyperLinkNoneLabel.Visible = hyperLinkListBox.ItemCount == 0;
        }

        /// <summary>
        /// Assigning new outlines resets the whole panel; the order matters, because the cache must
        /// be cleared before the tree rebuild and AcquireExpand can select a node and refill the
        /// point grid.
        /// </summary>
        public PartsOutlines PartsOutlines
        {
            get { return partsOutlines; }
            set
            {
                partsOutlines = value;
                propertyDataGridView.Rows.Clear();
                // Called before selectedPartsCode is cleared, so if the cache already holds null
                // this call returns early and the point rows are not cleared here.
                UpdatePointDataGridView(null);
                selectedPartsCode = null;
                SetPropertyLabelText(null);
                CreateTreeViewByCustomOrder();
                // Restores expansion, scroll position and selection saved by UpdateExpand, which
                // may run SetSelectedParts for the saved node.
                AcquireExpand();
            }
        }

        /// <summary>
        /// Applies the saved expand or collapse state to each node, recursing through every level.
        /// </summary>
        private void AcquireExpand(TreeNodeCollection nodes)
        {
            PartsOutlineSettings partsOutlineSettings = this.ShadingForm.ShadingPanel.ShadingDocument.Document.PartsOutlineSettings;
            foreach (TreeNode node in nodes)
            {
                bool isExpand = partsOutlineSettings.IsExpand(node.Name);
                if (isExpand)
                {
                    node.Expand();
                }
                else
                {
                    node.Collapse();
                }
                // 子要素を再帰的に操作する
                AcquireExpand(node.Nodes);
            }
        }

        /// <summary>
        /// Restores the tree state saved by UpdateExpand. skipSelectedTree is held true throughout,
        /// so expanding and selecting nodes here does not reach SetSelectedParts through
        /// TreeView_AfterSelect with partsSearch true, which would replace the shading view's
        /// targets.
        /// </summary>
        private void AcquireExpand()
        {
            if (this.ShadingForm.ShadingPanel.ShadingDocument == null)
            {
                return;
            }
            if (this.ShadingForm.ShadingPanel.ShadingDocument.Document == null)
            {
                return;
            }
            PartsOutlineSettings partsOutlineSettings = this.ShadingForm.ShadingPanel.ShadingDocument.Document.PartsOutlineSettings;
            skipSelectedTree = true;
            // 展開状態を復元する
            AcquireExpand(treeView.Nodes);
            // The saved last node is scrolled into view first and the first node second, so the
            // view ends with the saved range showing again; missing or renamed keys are ignored.
            string lastNodeKey = partsOutlineSettings.LastNodeKey;
            if (!string.IsNullOrEmpty(lastNodeKey))
            {
                string key = lastNodeKey;
                TreeNode[] array = treeView.Nodes.Find(key, true);
                if (array != null && array.Length > 0)
                {
                    array[0].EnsureVisible();
                }
            }
            string firstNodeKey = partsOutlineSettings.FirstNodeKey;
            if (!string.IsNullOrEmpty(firstNodeKey))
            {
                string key2 = firstNodeKey;
                TreeNode[] firstNodeMatches = treeView.Nodes.Find(key2, true);
                if (firstNodeMatches != null && firstNodeMatches.Length > 0)
                {
                    firstNodeMatches[0].EnsureVisible();
                }
            }
            string selectedNodeKey = partsOutlineSettings.SelectedNodeKey;
            if (!string.IsNullOrEmpty(selectedNodeKey))
            {
                string key4 = selectedNodeKey;
                TreeNode[] selectedNodeMatches = treeView.Nodes.Find(key4, true);
                if (selectedNodeMatches != null && selectedNodeMatches.Length > 0)
                {
                    // With skipSelectedTree set, SetSelectedParts skips its select-and-return step
                    // and updates labels, point grid and hyperlinks for this node; partsSearch
                    // false leaves the shading targets unchanged.
                    treeView.SelectedNode = selectedNodeMatches[0];
                    SetSelectedParts(treeView.SelectedNode, false);
                }
            }
            skipSelectedTree = false;
        }

        /// <summary>
        /// Runs a search for a given code from outside. Setting the text resets findNextNode
        /// through the TextChanged handler when the text changes, so a new code is searched from
        /// the first node.
        /// </summary>
        public void Search(string key)
        {
            searchPartsCodeComboBox.Text = key;
            SearchButton_Click(this, null);
        }

        /// <summary>
        /// Called when the shading panel's context menu opens; sender must be a
        /// SearchCrossPointInfo, otherwise the cast throws. It selects the tree item of the entity
        /// under the cursor without sweeping.
        /// </summary>
        public void OnPanelContextMenuShow(object sender, EventArgs e)
        {
            if (!this.ShadingForm.ShowPartsPanel)
            {
                return;
            }
            skipSelectedTree = true;
            SearchCrossPointInfo searchCrossPointInfo = (SearchCrossPointInfo)sender;
            uint entityID = searchCrossPointInfo.EntityID;
            uint externalID = searchCrossPointInfo.ExternalID;
            // Builds the same key AddCodesToNodes gives item nodes; external ID 3 and entity ID
            // 120 give "Item:3-120".
            string key = "Item:" + externalID.ToString() + "-" + entityID.ToString();
            TreeNode[] array = treeView.Nodes.Find(key, true);
            if (array != null && array.Length >= 1)
            {
                SetSelectedParts(array[0], true, false);
            }
            skipSelectedTree = false;
        }

        /// <summary>
        /// Central selection step used by every selection path. partsSearch also replaces the
        /// shading view's targets with the node's entities and focuses the tree; sweep is only
        /// passed on for single items.
        /// </summary>
        private void SetSelectedParts(TreeNode node, bool partsSearch, bool sweep)
        {
            if (!skipSelectedTree)
            {
                // When not suppressed and the node is not already the selection, only the tree
                // selection changes here. TreeView_AfterSelect then calls this method again, the
                // Tag now matches, and the work below runs once.
                if (treeView.SelectedNode == null || treeView.SelectedNode.Tag != node.Tag)
                {
                    this.treeView.SelectedNode = node;
                    return;
                }
            }
            if (skipSelectedTree)
            {
                // Under suppression the node is selected directly and the work continues in this
                // call, because TreeView_AfterSelect returns early while the flag is set.
                this.treeView.SelectedNode = node;
            }
            if (node.Tag is PartsOutlineCode)
            {
                PartsOutlineCode code = (PartsOutlineCode)node.Tag;
                EntityKeys selectedEntityKeys = this.GetSelectedEntityKeys(node);
                // Groups the code's entity IDs by external ID, the same grouping
                // GetSelectedEntityIDs builds.
                Dictionary<uint, List<uint>> dictionary = new Dictionary<uint, List<uint>>();
                using (List<EntityKey>.Enumerator enumerator = ((List<EntityKey>)selectedEntityKeys).GetEnumerator())
                {
                    EntityKey key;
                    List<uint> list;
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            key = enumerator.Current;
                            list = null;
                            if (!dictionary.TryGetValue(key.ExternalID, out list))
                            {
                                list = new List<uint>();
                                dictionary[key.ExternalID] = list;
                            }
                            list.Add(key.EntityID);
                        }
                        while (enumerator.MoveNext());
                    }
                }
                string data = "Doc.ShadingPartsOutlineSelectChanged.OnlyProperty";
                using (Dictionary<uint, List<uint>>.KeyCollection.Enumerator enumerator2 = dictionary.Keys.GetEnumerator())
                {
                    uint externalKey;
                    if (enumerator2.MoveNext())
                    {
                        do
                        {
                            externalKey = enumerator2.Current;
                            uint externalKeyCopy = externalKey;
                            string text = "|";
                            string leadSeparator = "|";
                            // Appends one "|<external>|<entity list>" pair per external ID, so the
                            // property-only refresh command covers every entity of the code.
                            data = data + leadSeparator + externalKeyCopy.ToString() + text + StringConvert.ToString(dictionary[externalKey].ToArray());
                        }
                        while (enumerator2.MoveNext());
                    }
                }
                // Labels are set before the point grid is filled, and the command is sent after
                // both.
                SetPropertyLabelText(node);
                UpdatePointDataGridView(code);
                Application.MainForm.OnCommand(data);
                if (partsSearch)
                {
                    this.ShadingForm.ShadingPanel.ClearPartsOutlineTargets();
                    this.ShadingForm.ShadingPanel.AddPartsOutlineTargets(selectedEntityKeys, false);
                    treeView.Focus();
                }
            }
            else if (node.Tag is PartsOutlineItem)
            {
                PartsOutlineItem item = (PartsOutlineItem)node.Tag;
                // A single item sends "Doc.ShadingPartsOutlineSelectChanged|<external>|<entity>",
                // for example "...SelectChanged|3|120".
                string data2 = "Doc.ShadingPartsOutlineSelectChanged";
                data2 += "|";
                SetPropertyLabelText(node);
                if (node.Parent != null)
                {
                    PartsOutlineCode code2;
                    if (node.Parent.Tag is PartsOutlineCode)
                    {
                        code2 = (node.Parent.Tag as PartsOutlineCode);
                        // The point grid shows the parent code; UpdatePointDataGridView returns
                        // early when that code is already shown.
                        UpdatePointDataGridView(code2);
                    }
                }
                uint entityID = item.EntityID;
                string separator = "|";
                uint externalID = item.ExternalID;
                Application.MainForm.OnCommand(data2 + externalID + separator + entityID);
                if (partsSearch)
                {
                    EntityKeys entityKeys = new EntityKeys();
                    entityKeys.Add(item.ExternalID, item.EntityID);
                    this.ShadingForm.ShadingPanel.ClearPartsOutlineTargets();
                    this.ShadingForm.ShadingPanel.AddPartsOutlineTargets(entityKeys, sweep);
                    treeView.Focus();
                }
            }
            else
            {
                // Group and other nodes: the property and point tabs are cleared and no selection
                // command is sent, but the shading view can still target every item below the
                // node.
                EntityKeys selectedEntityKeys2 = this.GetSelectedEntityKeys(node);
                propertyDataGridView.Rows.Clear();
                SetPropertyLabelText(node);
                UpdatePointDataGridView(null);
                selectedPartsCode = null;
                if (partsSearch)
                {
                    this.ShadingForm.ShadingPanel.ClearPartsOutlineTargets();
                    this.ShadingForm.ShadingPanel.AddPartsOutlineTargets(selectedEntityKeys2, false);
                    treeView.Focus();
                }
            }
            // Runs for every node kind once the work above has run; the select-and-return path at
            // the top skips it.
            UpdateHyperlinkPage();
        }

        /// <summary>
        /// Default overload: sweep true, which only affects single-item selections.
        /// </summary>
        private void SetSelectedParts(TreeNode node, bool partsSearch)
        {
            this.SetSelectedParts(node, partsSearch, true);
        }

        /// <summary>
        /// Maps each external ID to the entity IDs of all items under the node, in the order they
        /// were found; duplicate entity IDs are kept.
        /// </summary>
        private Dictionary<uint, List<uint>> GetSelectedEntityIDs(TreeNode node)
        {
            EntityKeys selectedEntityKeys = this.GetSelectedEntityKeys(node);
            List<uint> list = null;
            Dictionary<uint, List<uint>> dictionary = new Dictionary<uint, List<uint>>();
            using (List<EntityKey>.Enumerator enumerator = ((List<EntityKey>)selectedEntityKeys).GetEnumerator())
            {
                EntityKey key;
                if (enumerator.MoveNext())
                {
                    do
                    {
                        key = enumerator.Current;
                        list = null;
                        if (!dictionary.TryGetValue(key.ExternalID, out list))
                        {
                            list = new List<uint>();
                            dictionary[key.ExternalID] = list;
                        }
                        list.Add(key.EntityID);
                    }
                    while (enumerator.MoveNext());
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Gathers the external and entity IDs of every item below the node by walking its Tag's
        /// object graph (group 1, group 2, code, item), not the tree nodes; an unknown or null Tag
        /// gives an empty set.
        /// </summary>
        private EntityKeys GetSelectedEntityKeys(TreeNode node)
        {
            EntityKeys entityKeys = new EntityKeys();
            if (node.Tag is PartsOutlineGroup1)
            {
                List<PartsOutlineGroup2>.Enumerator enumerator = ((PartsOutlineGroup1)node.Tag).PartsOutlineGroups.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        List<PartsOutlineCode>.Enumerator enumerator2 = enumerator.Current.PartsOutlineCodes.GetEnumerator();
                        if (enumerator2.MoveNext())
                        {
                            do
                            {
                                List<PartsOutlineItem>.Enumerator enumerator3 = enumerator2.Current.PartsOutlineItems.GetEnumerator();
                                if (enumerator3.MoveNext())
                                {
                                    do
                                    {
                                        PartsOutlineItem item = enumerator3.Current;
                                        entityKeys.Add(item.ExternalID, item.EntityID);
                                    }
                                    while (enumerator3.MoveNext());
                                }
                            }
                            while (enumerator2.MoveNext());
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            else if (node.Tag is PartsOutlineGroup2)
            {
                List<PartsOutlineCode>.Enumerator enumerator4 = ((PartsOutlineGroup2)node.Tag).PartsOutlineCodes.GetEnumerator();
                if (enumerator4.MoveNext())
                {
                    do
                    {
                        List<PartsOutlineItem>.Enumerator enumerator3 = enumerator4.Current.PartsOutlineItems.GetEnumerator();
                        if (enumerator3.MoveNext())
                        {
                            do
                            {
                                PartsOutlineItem item2 = enumerator3.Current;
                                entityKeys.Add(item2.ExternalID, item2.EntityID);
                            }
                            while (enumerator3.MoveNext());
                        }
                    }
                    while (enumerator4.MoveNext());
                }
            }
            else if (node.Tag is PartsOutlineCode)
            {
                List<PartsOutlineItem>.Enumerator enumerator5 = ((PartsOutlineCode)node.Tag).PartsOutlineItems.GetEnumerator();
                if (enumerator5.MoveNext())
                {
                    do
                    {
                        PartsOutlineItem item3 = enumerator5.Current;
                        entityKeys.Add(item3.ExternalID, item3.EntityID);
                    }
                    while (enumerator5.MoveNext());
                }
            }
            else if (node.Tag is PartsOutlineItem)
            {
                PartsOutlineItem item4 = (PartsOutlineItem)node.Tag;
                entityKeys.Add(item4.ExternalID, item4.EntityID);
            }
            return entityKeys;
        }

        /// <summary>
        /// Fills the group, floor/room, code and index labels for the node's kind; only item nodes
        /// show the prev/next buttons.
        /// </summary>
        private void SetPropertyLabelText(TreeNode node)
        {
            if (node == null)
            {
                partsGroupLabel1.Text = "";
                partsGroupLabel2.Text = "";
                floorRoomLabel1.Text = "";
                partsCodeLabel2.Text = "";
                partsIndexLabel.Text = "";
                prevButton.Visible = false;
                nextButton.Visible = false;
                return;
            }
            string str2;
            string str3;
            // Group 1: counts items across all of its sub groups and codes and shows "合計 " (total)
            // followed by the count, for example "合計 42".
            if (node.Tag is PartsOutlineGroup1)
            {
                PartsOutlineGroup1 group = node.Tag as PartsOutlineGroup1;
                int itemCount = 0;
                using (List<PartsOutlineGroup2>.Enumerator enumerator = group.PartsOutlineGroups.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        using (List<PartsOutlineCode>.Enumerator enumerator2 = enumerator.Current.PartsOutlineCodes.GetEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                PartsOutlineCode code = enumerator2.Current;
                                itemCount = itemCount + code.PartsOutlineItems.Count;
                            }
                        }
                    }
                }
                partsGroupLabel1.Text = group.Name;
                partsGroupLabel2.Text = group.Name;
                floorRoomLabel1.Text = "";
                partsCodeLabel2.Text = "";
                string text = "合計 ";
                string totalLabel = text;
                int totalCount = itemCount;
                partsIndexLabel.Text = totalLabel + totalCount.ToString();
                prevButton.Visible = false;
                nextButton.Visible = false;
            }
            else if (node.Tag is PartsOutlineGroup2)
            {
                PartsOutlineGroup2 group2 = node.Tag as PartsOutlineGroup2;
                int group2ItemCount = 0;
                using (List<PartsOutlineCode>.Enumerator enumerator3 = group2.PartsOutlineCodes.GetEnumerator())
                {
                    while (enumerator3.MoveNext())
                    {
                        PartsOutlineCode code2 = enumerator3.Current;
                        group2ItemCount = group2ItemCount + code2.PartsOutlineItems.Count;
                    }
                }
                // Group 2: the label path is the parent group 1 name, four spaces, then this
                // group's name; with no group 1 parent only this group's name is shown.
                string groupNames = "";
                if (node.Parent != null && node.Parent.Tag is PartsOutlineGroup1)
                {
                    PartsOutlineGroup1 group3 = node.Parent.Tag as PartsOutlineGroup1;
                    groupNames = groupNames + group3.Name + "    ";
                }
                groupNames += group2.Name;
                partsGroupLabel1.Text = groupNames;
                partsGroupLabel2.Text = groupNames;
                floorRoomLabel1.Text = "";
                partsCodeLabel2.Text = "";
                string group2TotalLabel = "合計 ";
                int group2TotalCount = group2ItemCount;
                partsIndexLabel.Text = group2TotalLabel + group2TotalCount.ToString();
                prevButton.Visible = false;
                nextButton.Visible = false;
            }
            else if (node.Tag is PartsOutlineCode)
            {
                PartsOutlineCode code3 = node.Tag as PartsOutlineCode;
                // Code: the path is built from the grandparent and parent groups, the floor/room
                // text comes from the code itself, and the total is its own item count.
                str3 = "";
                if (node.Parent != null && node.Parent.Tag is PartsOutlineGroup2)
                {
                    PartsOutlineGroup2 group4 = node.Parent.Tag as PartsOutlineGroup2;
                    if (node.Parent.Parent != null && node.Parent.Parent.Tag is PartsOutlineGroup1)
                    {
                        PartsOutlineGroup1 group5 = node.Parent.Parent.Tag as PartsOutlineGroup1;
                        str3 = str3 + group5.Name + "    ";
                    }
                    str3 += group4.Name;
                }
                partsGroupLabel1.Text = str3;
                partsGroupLabel2.Text = str3;
                floorRoomLabel1.Text = code3.GetFloorRoomText();
                partsCodeLabel2.Text = code3.Name;
                int codeItemCount = code3.PartsOutlineItems.Count;
                string codeTotalLabel = "合計 ";
                int codeTotalCount = codeItemCount;
                partsIndexLabel.Text = codeTotalLabel + codeTotalCount.ToString();
                prevButton.Visible = false;
                nextButton.Visible = false;
            }
            else if (node.Tag is PartsOutlineItem)
            {
                PartsOutlineItem item = node.Tag as PartsOutlineItem;
                str2 = "";
                // Item: the index label first shows the item name; with a code parent it is
                // replaced by "ItemIndex / total", for example "3 / 12".
                partsIndexLabel.Text = item.Name;
                if (node.Parent != null && node.Parent.Tag is PartsOutlineCode)
                {
                    PartsOutlineCode code4 = node.Parent.Tag as PartsOutlineCode;
                    if (node.Parent.Parent != null && node.Parent.Parent.Tag is PartsOutlineGroup2)
                    {
                        PartsOutlineGroup2 group6 = node.Parent.Parent.Tag as PartsOutlineGroup2;
                        if (node.Parent.Parent.Parent != null && node.Parent.Parent.Parent.Tag is PartsOutlineGroup1)
                        {
                            PartsOutlineGroup1 group7 = node.Parent.Parent.Parent.Tag as PartsOutlineGroup1;
                            str2 = str2 + group7.Name + "    ";
                        }
                        str2 += group6.Name;
                    }
                    partsGroupLabel1.Text = str2;
                    partsGroupLabel2.Text = str2;
                    floorRoomLabel1.Text = item.GetFloorRoomText();
                    partsCodeLabel2.Text = code4.Name;
                    // Item node texts built by AddCodesToNodes contain " (", so they always take
                    // this branch.
                    if (node.Text.IndexOf(' ') != -1)
                    {
                        int codeItemTotal = code4.PartsOutlineItems.Count;
                        int itemIndex = item.ItemIndex;
                        string indexSeparator = " / ";
                        partsIndexLabel.Text = itemIndex.ToString() + indexSeparator + codeItemTotal.ToString();
                    }
                }
                // 前後ボタンを表示する
                prevButton.Visible = true;
                nextButton.Visible = true;
            }
        }

        /// <summary>
        /// Finds the next code node whose Name equals partsCode exactly, starting from baseNode (or
        /// the first root node when null), and returns that code's first item node, or null.
        /// </summary>
        private TreeNode FindNextCodeNode(TreeNode baseNode, string partsCode)
        {
            TreeNode treeNode = baseNode;
            if (baseNode == null)
            {
                if (treeView.Nodes.Count == 0)
                {
                    return null;
                }
                treeNode = treeView.Nodes[0];
            }
            PartsOutlineCode partsOutlineCode;
            bool startIsCandidate = false;
            // When the start is a group, its first code is itself a candidate, which startIsCandidate records.
            // The loop below only ever looks at the nodes after the current one.
            if (treeNode.Tag is PartsOutlineGroup1 && treeNode.Nodes.Count > 0)
            {
                treeNode = treeNode.Nodes[0];
                startIsCandidate = true;
            }
            if (treeNode.Tag is PartsOutlineGroup2 && treeNode.Nodes.Count > 0)
            {
                treeNode = treeNode.Nodes[0];
                startIsCandidate = true;
            }
            else
            {
                // From an item, the search restarts at its code. That code is not a candidate
                // itself, so a repeated search moves on to the next code with the same name
                // instead of finding the current one again.
                if (treeNode.Tag is PartsOutlineItem && treeNode.Parent != null)
                {
                    treeNode = treeNode.Parent;
                }
            }
            if (startIsCandidate)
            {
                partsOutlineCode = (treeNode.Tag as PartsOutlineCode);
                if (partsOutlineCode == null)
                {
                    return null;
                }
                if (partsOutlineCode.Name == partsCode)
                {
                    if (treeNode.Nodes.Count == 0)
                    {
                        return null;
                    }
                    return treeNode.Nodes[0];
                }
            }
            // Walks forward in pre-order at code level: take the next sibling; if there is none,
            // climb to the first ancestor that has one; the walk ends when the root is passed.
            for (;;)
            {
                if (treeNode.NextNode == null)
                {
                    while (treeNode.Parent != null)
                    {
                        treeNode = treeNode.Parent;
                        if (treeNode.NextNode != null)
                        {
                            break;
                        }
                    }
                    if (treeNode.NextNode == null)
                    {
                        break;
                    }
                }
                treeNode = treeNode.NextNode;
                // A group reached this way is entered through its first child, and a group 2
                // inside a group 1 is entered too, so the walk always lands on a code when the
                // tree is well formed.
                if (treeNode.Tag is PartsOutlineGroup1 && treeNode.Nodes.Count > 0)
                {
                    treeNode = treeNode.Nodes[0];
                }
                if (treeNode.Tag is PartsOutlineGroup2 && treeNode.Nodes.Count > 0)
                {
                    treeNode = treeNode.Nodes[0];
                }
                partsOutlineCode = (treeNode.Tag as PartsOutlineCode);
                // The first node that is not a code ends the search with null instead of being
                // skipped.
                if (partsOutlineCode == null)
                {
                    return null;
                }
                if (partsOutlineCode.Name == partsCode)
                {
                    // A matching code with no items also ends the search, because there is no item
                    // node to select.
                    if (treeNode.Nodes.Count == 0)
                    {
                        return null;
                    }
                    return treeNode.Nodes[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the "..." drop-down with one link label per remaining item of the floor, starting
        /// at the item whose slot showed "..."; each label carries its PartsOutlineItem, which
        /// LinkLabel_LinkClicked uses to select the tree node.
        /// </summary>
        private void AddPartsNumberLinkLabels(int index, ShadingPartsPanel.TagItemOfFloor tagItemOfFloor, ShadingPartsPanelDropDown shadingPartsDropDown)
        {
            int itemIndex = index;
            if (index < tagItemOfFloor.Items.Count)
            {
                // positionOffset is -index, so positionOffset + itemIndex is the item's position inside the drop-down,
                // starting at 0. For example, with index 9, items 9, 10 and 11 are added at
                // positions 0, 1 and 2. If index is at or past the item count, nothing is added.
                int positionOffset = -index;
                do
                {
                    PartsOutlineItem item = tagItemOfFloor.Items[itemIndex];
                    shadingPartsDropDown.AddLinkLabel(item, item.ItemNumberShowName, positionOffset + itemIndex, 0);
                    itemIndex = itemIndex + 1;
                }
                while (itemIndex < tagItemOfFloor.Items.Count);
            }
        }

        /// <summary>
        /// ユーザー定義の並び順でノードを並べ替える
        /// </summary>
        private bool SortByCustomOrder(TreeNodeCollection treeNodes, int lv, ref int index)
        {
            // CustomOrderKeyList is a flat list of node names. An entry's level is how many of the
            // "\Group1:" and "\Group2:" markers its name holds. index is shared with the recursive
            // calls by reference, so each entry is used once.
            PartsOutlineSettings partsOutlineSettings = this.ShadingForm.ShadingPanel.ShadingDocument.Document.PartsOutlineSettings;
            int count = partsOutlineSettings.CustomOrderKeyList.Count;
            // An empty custom order counts as success and leaves the default order untouched.
            if (count == 0)
            {
                return true;
            }
            List<TreeNode> list = new List<TreeNode>();
            TreeNode treeNode = null;
            // Hypothetical trace with lv 0 and entries "X", "X\Group1:A", "Y": "X" (level 0) is
            // taken; "X\Group1:A" (level 1) recurses into X's children; that recursion stops at
            // "Y", and "Y" is taken here.
            while (index < count)
            {
                string text = partsOutlineSettings.CustomOrderKeyList[index];
                int group1Depth;
                int group2Depth;
                string value = "\\Group1:";
                if (!text.Contains(value))
                {
                    group1Depth = 0;
                }
                else
                {
                    group1Depth = 1;
                }
                string value2 = "\\Group2:";
                if (!text.Contains(value2))
                {
                    group2Depth = 0;
                }
                else
                {
                    group2Depth = 1;
                }
                int level = group2Depth + group1Depth;
                if (level != lv)
                {
                    if (treeNode == null)
                    {
                        // An entry deeper than lv before any node was taken here has no parent to
                        // recurse into, so the whole sort fails.
                        return false;
                    }
                    if (level <= lv)
                    {
                        break;
                    }
                    if (!SortByCustomOrder(treeNode.Nodes, lv + 1, ref index))
                    {
                        return false;
                    }
                }
                else
                {
                    TreeNode[] array = treeNodes.Find(text, false);
                    // Exactly one node of this collection must carry the name; a missing or
                    // duplicated name fails the sort.
                    if (array.Length != 1)
                    {
                        return false;
                    }
                    treeNode = array[0];
                    list.Add(treeNode);
                    // Taken nodes are removed now and put back in list order at the end, so
                    // whatever is left afterwards is the set of nodes the custom order does not
                    // mention.
                    treeNodes.Remove(treeNode);
                    index++;
                }
            }
            // Unmentioned nodes keep their relative order but follow the ordered ones: named
            // groups first, then all other nodes.
            List<TreeNode> groupNodes = new List<TreeNode>();
            List<TreeNode> otherNodes = new List<TreeNode>();
            foreach (TreeNode treeNode2 in treeNodes)
            {
                string groupName = null;
                PartsOutlineGroup1 partsOutlineGroup = treeNode2.Tag as PartsOutlineGroup1;
                if (partsOutlineGroup != null)
                {
                    groupName = partsOutlineGroup.Name;
                }
                else
                {
                    PartsOutlineGroup2 partsOutlineGroup2 = treeNode2.Tag as PartsOutlineGroup2;
                    if (partsOutlineGroup2 != null)
                    {
                        groupName = partsOutlineGroup2.Name;
                    }
                }
                if (!string.IsNullOrEmpty(groupName))
                {
                    groupNodes.Add(treeNode2);
                }
                else
                {
                    otherNodes.Add(treeNode2);
                }
            }
            treeNodes.Clear();
            treeNodes.AddRange(list.ToArray());
            treeNodes.AddRange(groupNodes.ToArray());
            treeNodes.AddRange(otherNodes.ToArray());
            return true;
        }

        /// <summary>
        /// Builds the tree in the category and group order, then puts the nodes in the order the
        /// user set; when that order no longer fits the tree, the default order stays.
        /// </summary>
        private void CreateTreeViewByCustomOrder()
        {
            // The default tree is built first because SortByCustomOrder reorders existing nodes by
            // name.
            this.CreateTreeViewByAggregateGroupOrder(this.treeView);
            if (this.partsOutlines == null || this.ShadingForm.ShadingPanel.ShadingDocument.Document == null)
            {
                return;
            }
            int index = 0;
            this.treeView.BeginUpdate();
            bool sorted = this.SortByCustomOrder(this.treeView.Nodes, 0, ref index);
            this.treeView.EndUpdate();
            if (!sorted)
            {
                // A failed sort has already removed nodes from their collections, so the tree is
                // rebuilt in default order instead of being left half sorted.
                this.CreateTreeViewByAggregateGroupOrder(this.treeView);
            }
        }

        /// <summary>
        /// Builds the tree in the order of PartsOutlineSettings.CategoryOrders; categories missing
        /// from PartsOutlineCategories are skipped, and categories not listed there never appear.
        /// It takes the target tree as a parameter so the sort dialog's tree can be rebuilt too,
        /// but it always reads this panel's outlines.
        /// </summary>
        private void CreateTreeViewByAggregateGroupOrder(TreeView treeView)
        {
            treeView.BeginUpdate();
            // All nodes are removed before the null check, so clearing the outlines leaves an
            // empty tree.
            treeView.Nodes.Clear();
            if (this.partsOutlines == null)
            {
                treeView.EndUpdate();
                return;
            }
            List<PartsOutlineGroup2> list = new List<PartsOutlineGroup2>();
            List<PartsOutlineGroup1> categoryGroups = null;
            TreeNode treeNode;
            PartsOutlineGroup2 partsOutlineGroup;
            using (List<string>.Enumerator enumerator = this.ShadingForm.ShadingPanel.ShadingDocument.Document.PartsOutlineSettings.CategoryOrders.GetEnumerator())
            {
                PartsOutlineGroup1 partsOutlineGroup2;
                string category;
                if (enumerator.MoveNext())
                {
                    do
                    {
                        category = enumerator.Current;
                        categoryGroups = null;
                        if (partsOutlines.PartsOutlineCategories.TryGetValue(category, out categoryGroups))
                        {
                            using (List<PartsOutlineGroup1>.Enumerator enumerator2 = categoryGroups.GetEnumerator())
                            {
                                string nodeKey = null;
                                string name;
                                if (enumerator2.MoveNext())
                                {
                                    do
                                    {
                                        partsOutlineGroup2 = enumerator2.Current;
                                        TreeNodeCollection treeNodes = treeView.Nodes;
                                        treeNode = null;
                                        // Node names are paths: a named group 1 is
                                        // "<category>\Group1:<name>", and a named group 2 below it
                                        // appends "\Group2:<name>"; the node text adds the count
                                        // in parentheses.
                                        nodeKey = category;
                                        if (!string.IsNullOrEmpty(partsOutlineGroup2.Name))
                                        {
                                            nodeKey = category + "\\Group1:" + partsOutlineGroup2.Name;
                                            treeNode = treeNodes.Add(nodeKey, partsOutlineGroup2.Name + " (" + partsOutlineGroup2.Count + ")");
                                            treeNode.Name = nodeKey;
                                            treeNode.Tag = partsOutlineGroup2;
                                            treeNodes = treeNode.Nodes;
                                        }
                                        using (List<PartsOutlineGroup2>.Enumerator enumerator3 = partsOutlineGroup2.PartsOutlineGroups.GetEnumerator())
                                        {
                                            if (enumerator3.MoveNext())
                                            {
                                                do
                                                {
                                                    partsOutlineGroup = enumerator3.Current;
                                                    name = nodeKey;
                                                    TreeNodeCollection childNodes;
                                                    if (!string.IsNullOrEmpty(partsOutlineGroup.Name))
                                                    {
                                                        name = nodeKey + "\\Group2:" + partsOutlineGroup.Name;
                                                        TreeNode treeNode2 = treeNodes.Add(name, partsOutlineGroup.Name + " (" + partsOutlineGroup.Count + ")");
                                                        treeNode2.Name = name;
                                                        treeNode2.Tag = partsOutlineGroup;
                                                        childNodes = treeNode2.Nodes;
                                                    }
                                                    else
                                                    {
                                                        // A group 2 with no name has its codes placed
                                                        // directly under the named group 1 node. When group
                                                        // 1 has no name either, the group 2 is set aside for
                                                        // CombineUnsetNameNodes.
                                                        if (treeNode == null)
                                                        {
                                                            list.Add(partsOutlineGroup);
                                                            continue;
                                                        }
                                                        childNodes = treeNode.Nodes;
                                                    }
                                                    // With no group 1 node, a named group 2 is added at
                                                    // root level with the key
                                                    // "<category>\Group2:<name>".
                                                    AddCodesToNodes(partsOutlineGroup, name, childNodes);
                                                }
                                                while (enumerator3.MoveNext());
                                            }
                                        }
                                    }
                                    while (enumerator2.MoveNext());
                                }
                            }
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            // Unnamed groups from all categories become a single root node after every category
            // has been added.
            CombineUnsetNameNodes(treeView, list);
            treeView.EndUpdate();
        }

        /// <summary>
        /// Adds one node per code (named "&lt;key&gt;\Code:&lt;name&gt;", or "\Code:未設定" (unset)
        /// for an empty name) and one child per item under it.
        /// </summary>
        private void AddCodesToNodes(PartsOutlineGroup2 group2, string nodeKey2, TreeNodeCollection nodes2)
        {
            using (List<PartsOutlineCode>.Enumerator enumerator = group2.PartsOutlineCodes.GetEnumerator())
            {
                PartsOutlineCode code;
                if (enumerator.MoveNext())
                {
                    do
                    {
                        code = enumerator.Current;
                        string nodeKey;
                        TreeNode node;
                        string str;
                        if (!string.IsNullOrEmpty(code.Name))
                        {
                            nodeKey = nodeKey2 + "\\Code:" + code.Name;
                            node = nodes2.Add(nodeKey, code.Name + " (" + code.Count + ")");
                        }
                        else
                        {
                            nodeKey = nodeKey2 + "\\Code:" + "未設定";
                            str = "未設定";
                            node = nodes2.Add(nodeKey, str + " (" + code.Count + ")");
                        }
                        node.Name = nodeKey;
                        node.Tag = code;
                        using (List<PartsOutlineItem>.Enumerator enumerator2 = code.PartsOutlineItems.GetEnumerator())
                        {
                            if (enumerator2.MoveNext())
                            {
                                do
                                {
                                    PartsOutlineItem item = enumerator2.Current;
                                    uint entityID = item.EntityID;
                                    uint externalID = item.ExternalID;
                                    string keySeparator = "-";
                                    // Item keys hold no path, only the IDs; external 0 and entity
                                    // 57 give "Item:0-57", which is the key every Find("Item:...",
                                    // true) lookup in this class relies on.
                                    string itemKey = "Item:" + externalID.ToString() + keySeparator + entityID.ToString();
                                    nodeKey = itemKey;
                                    string closeParen = ")";
                                    string itemName = item.Name;
                                    string openParen = " (";
                                    // Item text is "<ItemNumberShowName> (<Name>)";
                                    // SetPropertyLabelText checks this text for a space.
                                    TreeNode itemNode = node.Nodes.Add(nodeKey, item.ItemNumberShowName + openParen + itemName + closeParen);
                                    itemNode.Name = nodeKey;
                                    itemNode.Tag = item;
                                }
                                while (enumerator2.MoveNext());
                            }
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
        }

        /// <summary>
        /// Merges all unnamed groups into one new group 2 at the root: named codes are copied by
        /// name into it, and items of unnamed codes are pooled into a single code.
        /// </summary>
        private void CombineUnsetNameNodes(TreeView treeView, List<PartsOutlineGroup2> unsetList)
        {
            if (unsetList.Count == 0)
            {
                return;
            }
            PartsOutlineGroup2 partsOutlineGroup = new PartsOutlineGroup2();
            PartsOutlineCode code = new PartsOutlineCode();
            using (List<PartsOutlineGroup2>.Enumerator enumerator = unsetList.GetEnumerator())
            {
                PartsOutlineCode code2;
                if (enumerator.MoveNext())
                {
                    do
                    {
                        using (List<PartsOutlineCode>.Enumerator enumerator2 = enumerator.Current.PartsOutlineCodes.GetEnumerator())
                        {
                            if (enumerator2.MoveNext())
                            {
                                do
                                {
                                    code2 = enumerator2.Current;
                                    if (!string.IsNullOrEmpty(code2.Name))
                                    {
                                        PartsOutlineCode partsOutlineCode = partsOutlineGroup.Add(code2.Name);
                                        using (List<PartsOutlineItem>.Enumerator enumerator5 = code2.PartsOutlineItems.GetEnumerator())
                                        {
                                            if (enumerator5.MoveNext())
                                            {
                                                do
                                                {
                                                    PartsOutlineItem items2 = enumerator5.Current;
                                                    partsOutlineCode.Add(items2);
                                                }
                                                while (enumerator5.MoveNext());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        using (List<PartsOutlineItem>.Enumerator enumerator4 = code2.PartsOutlineItems.GetEnumerator())
                                        {
                                            PartsOutlineItem items;
                                            if (enumerator4.MoveNext())
                                            {
                                                do
                                                {
                                                    items = enumerator4.Current;
                                                    code.Add(items);
                                                }
                                                while (enumerator4.MoveNext());
                                            }
                                        }
                                    }
                                }
                                while (enumerator2.MoveNext());
                            }
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            // The group is sorted before the pooled unnamed code is added to it.
            partsOutlineGroup.Sort();
            if (code.Count > 0)
            {
                code.Sort();
                // The pooled items are sorted and added under an empty-named code, which
                // AddCodesToNodes shows as unset.
                PartsOutlineCode partsOutlineCode2 = partsOutlineGroup.Add("");
                using (List<PartsOutlineItem>.Enumerator enumerator6 = code.PartsOutlineItems.GetEnumerator())
                {
                    PartsOutlineItem items3;
                    if (enumerator6.MoveNext())
                    {
                        do
                        {
                            items3 = enumerator6.Current;
                            partsOutlineCode2.Add(items3);
                        }
                        while (enumerator6.MoveNext());
                    }
                }
            }
            // This root key holds "\Group2:" but no category prefix, so SortByCustomOrder counts
            // it as level 1.
            string str = "\\Group2:" + "未設定";
            string text = ")";
            string openParen = " (";
            string str2 = "未設定";
            TreeNode treeNode = treeView.Nodes.Add(str, str2 + openParen + partsOutlineGroup.Count + text);
            treeNode.Name = str;
            treeNode.Tag = partsOutlineGroup;
            AddCodesToNodes(partsOutlineGroup, str, treeNode.Nodes);
        }

        /// <summary>
        /// Hides the hyperlink settings button and gives its height to the list: with a button
        /// height of 24, a list at top 30 with height 100 becomes top 6 with height 124, so its
        /// bottom edge stays at 130.
        /// </summary>
        private void SetViewerModeOnHyperlinkPage()
        {
            hyperLinkSettingButton.Visible = false;
            this.hyperLinkListBox.Top = this.hyperLinkListBox.Top - this.hyperLinkSettingButton.Height;
            this.hyperLinkListBox.Height = this.hyperLinkSettingButton.Height + this.hyperLinkListBox.Height;
            hyperLinkNoneLabel.Top = hyperLinkNoneLabel.Top - hyperLinkSettingButton.Height;
        }

        /// <summary>
        /// Opens the hyperlink command for the selected node's entities with external ID 0 only;
        /// other external IDs are left out, and with none of them nothing happens.
        /// </summary>
        private void EditHyperLinkSetting()
        {
            TreeNode selectedNode = treeView.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            Dictionary<uint, List<uint>> selectedEntityIDs = GetSelectedEntityIDs(selectedNode);
            if (!selectedEntityIDs.ContainsKey(0u))
            {
                return;
            }
            // The command is "Cmd.Common.HyperLink|0|" followed by the entity list text; the tab
            // is refreshed afterwards to show the result.
            string cmd = "Cmd.Common.HyperLink|0|" + StringConvert.ToString(selectedEntityIDs[0u].ToArray());
            Application.MainForm.OnCommand(cmd);
            UpdateHyperlinkPage();
        }

        /// <summary>
        /// Returns only the hyperlinks every selected entity has with the same name and path. For A
        /// {X→p, Y→q} and B {X→p, Y→r}, the result is {X→p}. A selection with no entities gives an
        /// empty set.
        /// </summary>
        private HyperLinks NarrowHyperLinksInSelectedEntities(TreeNode node)
        {
            Dictionary<uint, List<uint>> selectedEntityIDs = this.GetSelectedEntityIDs(node);
            HyperLinks hyperLinks = new HyperLinks();
            bool firstCopied = false;
            foreach (uint key in selectedEntityIDs.Keys)
            {
                using (List<uint>.Enumerator enumerator = selectedEntityIDs[key].GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        uint entityID = enumerator.Current;
                        HyperLinks hyperLinks2 = null;
                        ShadingEntity shadingEntity = this.ShadingForm.ShadingPanel.ShadingDocument.FindShadingEntity(key, entityID);
                        if (shadingEntity != null)
                        {
                            IEntity entity = shadingEntity.Entity;
                            if (entity != null)
                            {
                                hyperLinks2 = entity.GetHyperLinks();
                            }
                        }
                        // One entity without a shading entity, an entity object or a link list
                        // makes the intersection empty, so the method returns at once.
                        if (hyperLinks2 == null)
                        {
                            hyperLinks.Clear();
                            return hyperLinks;
                        }
                        if (!firstCopied)
                        {
                            hyperLinks.Copy(hyperLinks2);
                            firstCopied = true;
                        }
                        else
                        {
                            // ' 重複しない項目のリストを取得する
                            HyperLinks hyperLinks3 = new HyperLinks();
                            foreach (HyperLink link in hyperLinks)
                            {
                                // A candidate survives only if this entity has a link of the same
                                // name and the same path; every other candidate is collected in
                                // hyperLinks3 and removed afterwards, so hyperLinks is not changed
                                // while it is being enumerated.
                                if (hyperLinks2.Contains(link.Name) && !(hyperLinks2[hyperLinks2.Find(link.Name)].Path != link.Path))
                                {
                                    continue;
                                }
                                hyperLinks3.Add(link);
                            }
                            // 重複しない項目は候補リストから削除する
                            foreach (HyperLink link3 in hyperLinks3)
                            {
                                hyperLinks.Remove(link3);
                            }
                        }
                    }
                }
            }
            return hyperLinks;
        }

        /// <summary>
        /// Click handler for drop-down link labels: finds the clicked item's tree node by its
        /// "Item:" key and selects it with shading targets, as a click on the point grid does.
        /// </summary>
        private void LinkLabel_LinkClicked(object sender, EventArgs e)
        {
            LinkLabel linkLabel = sender as LinkLabel;
            if (linkLabel == null)
            {
                return;
            }
            int labelNumber = StringConvert.ToInt32(linkLabel.Name);
            PartsOutlineItem partsOutlineItem = linkLabel.Tag as PartsOutlineItem;
            if (partsOutlineItem == null)
            {
                return;
            }

            uint entityID = partsOutlineItem.EntityID;
            uint externalID = partsOutlineItem.ExternalID;
            string key = "Item:" + externalID.ToString() + "-" + entityID.ToString();
            TreeNode[] array = treeView.Nodes.Find(key, true);
            if (array != null && array.Length > 0)
            {
                SetSelectedParts(array[0], true);
            }
        }

        /// <summary>
        /// Commits a pending property edit, saves tree state, and sends the update command, then
        /// selects the previously selected node again by name.
        /// </summary>
        private void UpdateButton_ButtonClick(object sender, EventArgs e)
        {
            if (propertyDataGridView.IsCurrentCellInEditMode)
            {
                propertyDataGridView.EndEdit();
            }
            // The tree state is saved first, because AcquireExpand reads it back whenever
            // PartsOutlines is assigned.
            UpdateExpand();
            string name;
            if (treeView.SelectedNode != null)
            {
                name = treeView.SelectedNode.Name;
            }
            else
            {
                name = "";
            }
            string cmd = "Doc.ShadingPartsOutlineUpdate";
            Application.MainForm.OnCommand(cmd);
            // The node is found again by Name because the tree may hold new nodes after the
            // command. The reselection runs under skipSelectedTree with partsSearch false, so the
            // shading targets stay as they were.
            if (!string.IsNullOrEmpty(name))
            {
                skipSelectedTree = true;
                TreeNode[] array = treeView.Nodes.Find(name, true);
                if (array != null && array.Length > 0)
                {
                    treeView.SelectedNode = array[0];
                    SetSelectedParts(treeView.SelectedNode, false);
                }
                skipSelectedTree = false;
            }
        }

        /// <summary>
        /// User selections, and programmatic ones made without the flag, reach SetSelectedParts
        /// with partsSearch true, so the shading view follows the tree.
        /// </summary>
        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (skipSelectedTree)
            {
                return;
            }
            SetSelectedParts(e.Node, true);
        }

        /// <summary>
        /// Acts only when the click is on a node's label, not on its expand box or indent; a right
        /// click also builds and shows the hyperlink context menu.
        /// </summary>
        private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            Point location = e.Location;
            TreeViewHitTestInfo treeViewHitTestInfo = treeView.HitTest(location);
            if (treeViewHitTestInfo.Node == null || (treeViewHitTestInfo.Location & TreeViewHitTestLocations.Label) == TreeViewHitTestLocations.None)
            {
                return;
            }
            // Clicking the selected node again still reaches SetSelectedParts, which refreshes the
            // panel and the shading targets even though AfterSelect does not fire.
            SetSelectedParts(treeViewHitTestInfo.Node, true);
            if (e.Button == MouseButtons.Right)
            {
                Dictionary<uint, List<uint>> selectedEntityIDs = this.GetSelectedEntityIDs(e.Node);
                // Link settings are only allowed when the node covers entities with external ID 0,
                // the same rule EditHyperLinkSetting uses.
                this.linkSettingToolStripMenuItem.Enabled = selectedEntityIDs.ContainsKey(0u);
                if (this.linkContextMenuStrip.Items.Count > 0)
                {
                    do
                    {
                        // Every item is removed from the strip, then one item is inserted per
                        // hyperlink shared by the node's entities; each keeps its HyperLink in Tag
                        // for LinkOpenToolStripMenuItem_Click.
                        this.linkContextMenuStrip.Items.RemoveAt(0);
                    }
                    while (this.linkContextMenuStrip.Items.Count > 0);
                }
                HyperLinks hyperLinks = NarrowHyperLinksInSelectedEntities(e.Node);
                int count = hyperLinks.Count;
                for (int i = 0; i < count; i++)
                {
                    HyperLink q = hyperLinks[i];
                    ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
                    toolStripMenuItem.Text = q.Name;
                    toolStripMenuItem.Tag = q;
                    toolStripMenuItem.ToolTipText = q.Path;
                    toolStripMenuItem.Click += new EventHandler(this.LinkOpenToolStripMenuItem_Click);
                    this.linkContextMenuStrip.Items.Insert(i, toolStripMenuItem);
                }
                Point location2 = e.Location;
                this.linkContextMenuStrip.Show(treeView, location2);
            }
        }

        /// <summary>
        /// Moves to the previous item of the same code; it stops at the first item because PrevNode
        /// is null there. The new selection runs through TreeView_AfterSelect.
        /// </summary>
        private void PrevButton_ButtonClick(object sender, EventArgs e)
        {
            // A pending property edit is committed first, so PropertyDataGridView_CellValueChanged
            // still sees the node the edit was made for.
            if (propertyDataGridView.IsCurrentCellInEditMode)
            {
                propertyDataGridView.EndEdit();
            }
            if (treeView.SelectedNode != null)
            {
                TreeNode selectedNode = treeView.SelectedNode;
                if (selectedNode.Tag is PartsOutlineItem && selectedNode.PrevNode != null)
                {
                    treeView.SelectedNode = this.treeView.SelectedNode.PrevNode;
                }
            }
        }

        /// <summary>
        /// Same as PrevButton_ButtonClick, in the other direction; it stops at the last item of the
        /// code.
        /// </summary>
        private void NextButton_ButtonClick(object sender, EventArgs e)
        {
            if (propertyDataGridView.IsCurrentCellInEditMode)
            {
                propertyDataGridView.EndEdit();
            }
            if (treeView.SelectedNode != null)
            {
                TreeNode selectedNode = treeView.SelectedNode;
                if (selectedNode.Tag is PartsOutlineItem && selectedNode.NextNode != null)
                {
                    treeView.SelectedNode = treeView.SelectedNode.NextNode;
                }
            }
        }

        /// <summary>
        /// Custom painting for the point grid: the total row merges its first two cells, and each
        /// floor row draws its item numbers in fixed-width slots and stores their hit rectangles
        /// for the mouse handlers.
        /// </summary>
        private void PointDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            int totalRowIndex = pointDataGridView.RowCount - 1;
            // The last row is the total row added by UpdatePointDataGridView; column 2 of that row
            // keeps the default painting.
            if (e.RowIndex == totalRowIndex)
            {
                Rectangle cellBounds = e.CellBounds;
                int x = cellBounds.X + 1;
                cellBounds.X = x;
                cellBounds.Width = cellBounds.Width - 2;
                int height = cellBounds.Height - 1;
                cellBounds.Height = height;
                if (e.ColumnIndex == 0)
                {
                    // Column 0 fills its own cell widened by column 1's width with the background
                    // colour, so the grid line between the two cells disappears.
                    cellBounds.Width = pointDataGridView.Columns[1].Width + cellBounds.Width;
                    e.PaintBackground(e.CellBounds, false);
                    Color backgroundColor = pointDataGridView.BackgroundColor;
                    e.Graphics.FillRectangle(new SolidBrush(backgroundColor), cellBounds);
                    e.Handled = true;
                    return;
                }
                if (e.ColumnIndex == 1)
                {
                    cellBounds.Width = pointDataGridView.Columns[0].Width + cellBounds.Width;
                    // Column 1 paints the same merged area, shifted left by column 0's width, then
                    // draws its value right-aligned. Cell X 60, width 200 and column 0 width 60
                    // give an inset area X 1, width 258; 40-pixel text is drawn from X 219 to 259.
                    cellBounds.X = cellBounds.X - pointDataGridView.Columns[0].Width;
                    e.PaintBackground(e.CellBounds, false);
                    Color backgroundColor = pointDataGridView.BackgroundColor;
                    e.Graphics.FillRectangle(new SolidBrush(backgroundColor), cellBounds);
                    string text = (string)e.Value;
                    Size size = ValleLia.Forms.ControlPaint.MeasureTextItem(text, pointDataGridView.Font);
                    Rectangle bounds = cellBounds;
                    int num2 = bounds.X - size.Width;
                    bounds.X = bounds.Width + num2;
                    bounds.Width = size.Width;
                    Color backColor = e.CellStyle.BackColor;
                    Color foreColor = e.CellStyle.ForeColor;
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, pointDataGridView.Font, bounds, foreColor, backColor);
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                // Floor rows paint only the item-number column; the other columns use the default
                // painting.
                if (e.ColumnIndex != 1)
                {
                    return;
                }
                TagItemOfFloor tagItemOfFloor = pointDataGridView.Rows[e.RowIndex].Tag as TagItemOfFloor;
                if (tagItemOfFloor == null)
                {
                    return;
                }
                Rectangle cellBounds2 = e.CellBounds;
                // ' 背景を書く
                e.PaintBackground(cellBounds2, false);
                // Uses the same slot width as UpdatePointDataGridView and
                // PointDataGridView_SizeChanged; if one of them changes, the others must change
                // too, or row heights and painted lines will not match.
                Size size2 = ValleLia.Forms.ControlPaint.MeasureTextItem(partsOfFloorsMeasureText, e.CellStyle.Font);
                int width = size2.Width;
                int height2 = size2.Height;
                cellBounds2 = e.CellBounds;
                Rectangle bounds2 = e.CellBounds;
                // Text is centred vertically within one template-height line, and later lines are
                // stacked one template height apart.
                int spareHeight = pointDataGridView.RowTemplate.Height - height2;
                int topMargin = spareHeight / 2;
                int y = cellBounds2.Y + topMargin;
                Rectangle layout = new Rectangle(bounds2.X, y, width, height2);
                List<Rectangle> list = new List<Rectangle>();
                int wrapCount = 0;
                bool cutOff = false;
                List<string> drawnNames = new List<string>();
                int i = 0;
                if (0 < tagItemOfFloor.Items.Count)
                {
                    int rightMargin = width / 4;
                    do
                    {
                        PartsOutlineItem partsOutlineItem = tagItemOfFloor.Items[i];
                        int slotLeft = layout.X; // ' このアイテムの開始位置
                        string itemNumberShowName = partsOutlineItem.ItemNumberShowName;
                        // ' テキスト出力
                        Size size3 = ValleLia.Forms.ControlPaint.MeasureTextItem(itemNumberShowName, e.CellStyle.Font);
                        layout.Width = size3.Width;
                        // Each number is right-aligned inside a fixed-width slot, so numbers of
                        // different lengths line up in columns. slotLeft keeps the slot's left edge so
                        // the next slot starts exactly one slot width later.
                        int slotPadding = width - layout.Width; // ' 横の余白
                        // With a slot of 40 and a 10-pixel number, padding is 30, so the number
                        // spans slotLeft+30 to slotLeft+40.
                        layout.X = layout.X + slotPadding;
                        // ' 改行
                        if (layout.Right > cellBounds2.Right - rightMargin)
                        {
                            layout.X = cellBounds2.X;
                            layout.Y = pointDataGridView.RowTemplate.Height + layout.Y;
                            slotLeft = layout.X;
                            int wrappedPadding = width - layout.Width;
                            layout.X = layout.X + wrappedPadding;
                            wrapCount++;
                        }
                        else
                        {
                            if (wrapCount >= 3)
                            {
                                PartsOutlineItem partsOutlineItem2 = null;
                                // Only from the fourth drawn line on (wrapCount counts wraps, so 3
                                // means the last of the at most four lines) is it checked whether
                                // the next number would still fit. If it would not, this slot
                                // shows "..." instead, and drawing stops after it. That way the
                                // row never needs more than the four lines that row height allows.
                                if (i + 1 < tagItemOfFloor.Items.Count)
                                {
                                    partsOutlineItem2 = tagItemOfFloor.Items[i + 1];
                                }
                                Rectangle nextLayout = layout;
                                string nextName;
                                if (partsOutlineItem2 != null)
                                {
                                    nextName = partsOutlineItem2.ItemNumberShowName;
                                }
                                else
                                {
                                    nextName = "_";
                                }
                                nextLayout.X = slotLeft + width;
                                size3 = ValleLia.Forms.ControlPaint.MeasureTextItem(nextName, e.CellStyle.Font);
                                nextLayout.Width = size3.Width;
                                int nextPadding = width - nextLayout.Width;
                                nextLayout.X = nextLayout.X + nextPadding;
                                int wrapLimit = cellBounds2.Right - rightMargin;
                                if (nextLayout.Right > wrapLimit)
                                {
                                    itemNumberShowName = "...";
                                    cutOff = true;
                                }
                            }
                        }
                        Rectangle rectangle = layout;
                        Rectangle cellBounds3 = e.CellBounds;
                        // Stored rectangles are relative to the cell, matching the cell-relative
                        // mouse location passed to CellMouseMove and CellMouseDown. Each drawn
                        // item adds one rectangle in item order, so a rectangle's index is its
                        // item's index.
                        rectangle.X = rectangle.X - cellBounds3.X;
                        Rectangle cellBounds4 = e.CellBounds;
                        rectangle.Y = rectangle.Y - cellBounds4.Y;
                        list.Add(rectangle);
                        Color backColor2 = e.CellStyle.BackColor;
                        Color foreColor2 = e.CellStyle.ForeColor;
                        ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, itemNumberShowName, e.CellStyle.Font, layout, foreColor2, backColor2);
                        layout.X = slotLeft + width;
                        drawnNames.Add(itemNumberShowName);
                        if (cutOff)
                        {
                            break;
                        }
                        i++;
                    }
                    while (i < tagItemOfFloor.Items.Count);
                }
                if (!cutOff)
                {
                    // When every item was drawn, an empty rectangle is added last. It can never
                    // contain a point, so the "last rectangle opens the drop-down" rule in
                    // CellMouseDown only fires for a real "..." slot.
                    list.Add(Rectangle.Empty);
                }
                // Hit rectangles live in the cell Tag and are replaced on every repaint, so they
                // always match what is on screen.
                pointDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag = list;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shows a hand cursor while the pointer is over any painted item number of a floor row,
        /// using the rectangles stored by the painter.
        /// </summary>
        private void PointDataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex == 1)
            {
                int totalRowIndex = pointDataGridView.RowCount - 1;
                if (e.RowIndex != totalRowIndex)
                {
                    // Before the first paint the Tag holds no list, and nothing changes.
                    List<Rectangle> list = pointDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as List<Rectangle>;
                    if (list == null)
                    {
                        return;
                    }
                    Point location = e.Location;
                    bool onItem = false;
                    foreach (Rectangle current in list)
                    {
                        if (location.X >= current.X && location.X < current.Right && location.Y >= current.Y && location.Y < current.Bottom)
                        {
                            onItem = true;
                            break;
                        }
                    }
                    if (onItem)
                    {
                        Cursor.Current = Cursors.Hand;
                    }
                    else
                    {
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the normal cursor so the hand does not stay after the pointer leaves a cell.
        /// </summary>
        private void PointDataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Finds which painted number was clicked: the "..." slot opens a drop-down with the
        /// remaining items, and any other number selects that item in the tree with shading
        /// targets.
        /// </summary>
        private void PointDataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex == 1)
            {
                int totalRowIndex = pointDataGridView.RowCount - 1;
                if (e.RowIndex != totalRowIndex)
                {
                    List<Rectangle> list = (List<Rectangle>)this.pointDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
                    if (list == null)
                    {
                        return;
                    }
                    TagItemOfFloor tagItemOfFloor = pointDataGridView.Rows[e.RowIndex].Tag as TagItemOfFloor;
                    if (tagItemOfFloor == null)
                    {
                        return;
                    }
                    Point location = e.Location;
                    int hitIndex = 0;
                    if (0 >= list.Count)
                    {
                        return;
                    }
                    // The first rectangle that contains the point wins; a click between numbers
                    // returns without doing anything.
                    for (; ; )
                    {
                        Rectangle rectangle = list[hitIndex];
                        if (location.X >= rectangle.X && location.X < rectangle.Right && location.Y >= rectangle.Y && location.Y < rectangle.Bottom)
                        {
                            break;
                        }
                        hitIndex++;
                        if (hitIndex >= list.Count)
                        {
                            return;
                        }
                    }
                    if (hitIndex != -1)
                    {
                        // Only the "..." slot can be the last rectangle that gets hit, because a
                        // fully drawn row ends with an empty one.
                        if (list.Count == hitIndex + 1)
                        {
                            ShadingPartsPanelDropDown shadingPartsPanelDropDown = new ShadingPartsPanelDropDown();
                            Rectangle cellDisplayRectangle = pointDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                            // The drop-down opens at the cell's top-right corner in screen
                            // coordinates and is moved to stay within the screen working area.
                            Point location2 = new Point(cellDisplayRectangle.Right, cellDisplayRectangle.Top);
                            Point location3 = pointDataGridView.PointToScreen(location2);
                            shadingPartsPanelDropDown.Location = location3;
                            Rectangle workingArea = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(shadingPartsPanelDropDown.Bounds);
                            shadingPartsPanelDropDown.Bounds = workingArea;
                            AddPartsNumberLinkLabels(hitIndex, tagItemOfFloor, shadingPartsPanelDropDown);
                            shadingPartsPanelDropDown.LinkClicked += new EventHandler(this.LinkLabel_LinkClicked);
                            shadingPartsPanelDropDown.Show(this);
                            return;
                        }
                        // Rectangle index equals item index, so the clicked number maps directly
                        // to its PartsOutlineItem.
                        PartsOutlineItem partsOutlineItem = tagItemOfFloor.Items[hitIndex];
                        uint entityID = partsOutlineItem.EntityID;
                        uint externalID = partsOutlineItem.ExternalID;
                        string text = "-";
                        string key = "Item:" + externalID.ToString() + text + entityID.ToString();
                        TreeNode[] array = treeView.Nodes.Find(key, true);
                        if (array != null && array.Length > 0)
                        {
                            SetSelectedParts(array[0], true);
                            return;
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Recomputes floor-row heights when the grid is resized, with the same formula as
        /// UpdatePointDataGridView; the total row has no TagItemOfFloor Tag and keeps its height.
        /// </summary>
        private void PointDataGridView_SizeChanged(object sender, EventArgs e)
        {
            Size size = ValleLia.Forms.ControlPaint.MeasureTextItem(partsOfFloorsMeasureText, this.Column2.DefaultCellStyle.Font);
            int width = size.Width;
            int height = pointDataGridView.RowTemplate.Height;
            // Slots per line is the column width minus a quarter slot, divided by the slot width;
            // 300 and 40 give 7.
            int slotsPerLine = (pointDataGridView.Columns[1].Width - width / 4) / width;
            for (int i = 0; i < pointDataGridView.RowCount; i++)
            {
                TagItemOfFloor tagItemOfFloor = pointDataGridView.Rows[i].Tag as TagItemOfFloor;
                if (tagItemOfFloor != null)
                {
                    int height2;
                    if (slotsPerLine == 0)
                    {
                        height2 = height;
                    }
                    else
                    {
                        int lineCount = (tagItemOfFloor.Items.Count + slotsPerLine - 1) / slotsPerLine;
                        int cappedLineCount;
                        if (lineCount < 4)
                        {
                            cappedLineCount = lineCount;
                        }
                        else
                        {
                            cappedLineCount = 4;
                        }
                        height2 = cappedLineCount * height;
                    }
                    pointDataGridView.Rows[i].Height = height2;
                }
            }
        }

        /// <summary>
        /// Sorts floor rows by floor level and pins no position for the total row: any comparison
        /// involving the last row reports equal.
        /// </summary>
        private void PointDataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            int totalRowIndex = pointDataGridView.RowCount - 1;
            if (e.RowIndex1 != totalRowIndex)
            {
                int lastRowIndex = pointDataGridView.RowCount - 1;
                if (e.RowIndex2 != lastRowIndex)
                {
                    if (e.Column.Index == 0)
                    {
                        // Floor names are turned into levels by the document's FloorHeightSetting;
                        // levels 2 and 5 give -3, so level 2 sorts first in ascending order.
                        FloorHeightSetting floorHeightSetting = this.ShadingForm.ShadingPanel.ShadingDocument.Document.FloorHeightSetting;
                        if (floorHeightSetting != null)
                        {
                            double value1 = 0;
                            double value2 = 0;
                            int floorLevel1 = floorHeightSetting.GetFloorLevel((string)e.CellValue1, ref value1);
                            int floorLevel2 = floorHeightSetting.GetFloorLevel((string)e.CellValue2, ref value2);
                            // When either floor gives -1, or there is no setting, the event stays
                            // unhandled and the grid's own value comparison applies.
                            if (floorLevel1 != -1 && floorLevel2 != -1)
                            {
                                e.SortResult = floorLevel1 - floorLevel2;
                                e.Handled = true;
                            }
                        }
                    }
                    return;
                }
            }
            e.SortResult = 0;
            e.Handled = true;
        }

        /// <summary>
        /// Orders the property name column by position in propertySortOrder; values found there
        /// come before values that are not, and two unknown values fall back to the grid's own
        /// comparison.
        /// </summary>
        private void PropertyDataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.Column.Index != 1)
            {
                return;
            }
            int orderIndex1 = propertySortOrder.IndexOf((string)e.CellValue1);
            int orderIndex2 = propertySortOrder.IndexOf((string)e.CellValue2);
            if (orderIndex1 == -1)
            {
                if (orderIndex2 == -1)
                {
                    return;
                }
                e.SortResult = 1;
            }
            else
            {
                if (orderIndex2 == -1)
                {
                    e.SortResult = -1;
                }
                else
                {
                    // Positions 4 and 1 give 3, so the second row sorts first in ascending order.
                    e.SortResult = orderIndex1 - orderIndex2;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Reacts to a new value in the value column: it sends a parameter change for every entity
        /// under the selected node, then asks for the property view to be refreshed.
        /// </summary>
        private void PropertyDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            int rowCount = propertyDataGridView.RowCount;
            if (e.RowIndex >= rowCount || e.ColumnIndex != 2)
            {
                return;
            }
            string text;
            if (propertyDataGridView.Rows[e.RowIndex].Cells[0].Value != null)
            {
                // The parameter name comes from the row's PartsProperty Tag; a row with an empty
                // key cell sends an empty name.
                text = ((PartsProperty)propertyDataGridView.Rows[e.RowIndex].Tag).ParameterName;
            }
            else
            {
                text = "";
            }
            string newValue;
            if (propertyDataGridView.Rows[e.RowIndex].Cells[2].Value != null)
            {
                newValue = this.propertyDataGridView.Rows[e.RowIndex].Cells[2].Value.ToString();
            }
            else
            {
                newValue = "";
            }
            // Without a selected node there are no target entities, so nothing is sent.
            TreeNode treeNode = treeView.SelectedNode;
            if (treeNode == null)
            {
                return;
            }
            Dictionary<uint, List<uint>> selectedEntityIDs = this.GetSelectedEntityIDs(treeNode);
            string entityIDList = "|";
            string refreshArgs = "";
            int externalCount = 0;
            using (Dictionary<uint, List<uint>>.KeyCollection.Enumerator enumerator = selectedEntityIDs.Keys.GetEnumerator())
            {
                uint externalKey;
                if (enumerator.MoveNext())
                {
                    do
                    {
                        externalKey = enumerator.Current;
                        if (externalCount > 0)
                        {
                            entityIDList += ",";
                        }
                        // entityIDList joins the entity lists of all external IDs with commas, after one
                        // leading "|". refreshArgs repeats them as "|<external>|<list>" pairs for the
                        // refresh command below.
                        entityIDList += StringConvert.ToString(selectedEntityIDs[externalKey].ToArray());
                        uint externalKeyCopy = externalKey;
                        string separator = "|";
                        string leadSeparator = "|";
                        string str = refreshArgs;
                        refreshArgs = str + leadSeparator + externalKeyCopy.ToString() + separator + StringConvert.ToString(selectedEntityIDs[externalKey].ToArray());
                        externalCount = externalCount + 1;
                    }
                    while (enumerator.MoveNext());
                }
            }
            string str2 = "Cmd.Common.ParameterChange|IDs" + entityIDList;
            string idsSeparator = "||";
            string nameSeparator = "|";
            Application.MainForm.OnCommand(str2 + idsSeparator + text + nameSeparator + newValue);
            string cmd = "Doc.ShadingPartsOutlineSelectChanged.OnlyProperty" + refreshArgs;
            Application.MainForm.OnCommand(cmd);
        }

        /// <summary>
        /// Opens the path of the hyperlink stored in the clicked context-menu item.
        /// </summary>
        private void LinkOpenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem toolStripItem = sender as ToolStripItem;
            if (toolStripItem != null)
            {
                HyperLink hyperLink = (HyperLink)toolStripItem.Tag;
                if (hyperLink != null)
                {
                    Application.OpenHyperLink(hyperLink.Path);
                }
            }
        }

        private void LinkSettingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditHyperLinkSetting();
        }

        /// <summary>
        /// Any edit to the search text makes the next search start again from the first node, not
        /// from the current selection.
        /// </summary>
        private void SearchPartsCodeComboBox_TextChanged(object sender, EventArgs e)
        {
            findNextNode = false;
        }

        /// <summary>
        /// 機器番号を検索する
        /// </summary>
        private void SearchButton_Click(object sender, EventArgs e)
        {
            // Searches the tree for a code name and selects its first item. Repeated clicks with
            // unchanged text continue from the current selection through findNextNode.
            if (treeView.Nodes.Count == 0)
            {
                return;
            }
            // ' プルダウンから選んだ単語
            string partsCode = searchPartsCodeComboBox.Text;
            if (string.IsNullOrEmpty(partsCode))
            {
                Application.MessageBox.ShowWarning("機器番号を入力してください。", "機器番号の検索 ");
                return;
            }
            bool exists = false;
            int i = 0;
            // Only an exact match counts as already in the history; the list is not capped here,
            // but UpdateParameters saves only the first ten entries.
            if (0 < ((System.Collections.ArrayList)((ValueBox)this.searchPartsCodeComboBox).Items).Count)
            {
                do
                {
                    if (partsCode == ((System.Collections.ArrayList)((ValueBox)this.searchPartsCodeComboBox).Items)[i] as string)
                    {
                        exists = true;
                        break;
                    }
                    i++;
                }
                while (i < ((System.Collections.ArrayList)((ValueBox)this.searchPartsCodeComboBox).Items).Count);
            }
            // ' リストに無かったとき, 先頭に入れる.
            if (!exists)
            {
                ((System.Collections.ArrayList)((ValueBox)this.searchPartsCodeComboBox).Items).Insert(0, partsCode);
            }
            // ツリー検索
            TreeNode treeNode;
            if (this.findNextNode)
            {
                treeNode = treeView.SelectedNode;
            }
            else
            {
                treeNode = treeView.Nodes[0];
            }
            TreeNode treeNode2 = this.FindNextCodeNode(treeNode, partsCode);
            if (treeNode2 == null)
            {
                // A failed continued search shows its own message and resets findNextNode, so the
                // next click starts from the top again.
                if (this.findNextNode)
                {
                    string message = "機器番号の検索 ";
                    Application.MessageBox.ShowInformation(string.Format("現在の位置以降で「{0}」に一致する機器番号は見つかりませんでした。", partsCode), message);
                    this.findNextNode = false;
                }
                else
                {
                    string message2 = "機器番号の検索 ";
                    Application.MessageBox.ShowInformation(string.Format("「{0}」に一致する機器番号は見つかりませんでした。", partsCode), message2);
                }
            }
            else
            {
                // Clearing the selection first makes the assignment a change even when the found
                // node is already selected, so TreeView_AfterSelect runs and the shading targets
                // update.
                this.treeView.SelectedNode = null;
                this.treeView.SelectedNode = treeNode2;
                this.findNextNode = true;
            }
        }

        /// <summary>
        /// Expands every node and scrolls the selection back into view.
        /// </summary>
        private void PlusButton_ButtonClick(object sender, EventArgs e)
        {
            treeView.ExpandAll();
            if (treeView.SelectedNode != null)
            {
                treeView.SelectedNode.EnsureVisible();
            }
        }

        /// <summary>
        /// Collapses every node; EnsureVisible then expands the selected node's ancestors again so
        /// it stays visible.
        /// </summary>
        private void MinusButton_ButtonClick(object sender, EventArgs e)
        {
            treeView.CollapseAll();
            if (treeView.SelectedNode != null)
            {
                treeView.SelectedNode.EnsureVisible();
            }
        }

        /// <summary>
        /// Opens the category sort dialog on a copy of the current tree. On OK the new custom order
        /// is stored and the tree is rebuilt with it.
        /// </summary>
        private void CategoryOrderButton_ButtonClick(object sender, EventArgs e)
        {
            if (propertyDataGridView.IsCurrentCellInEditMode)
            {
                propertyDataGridView.EndEdit();
            }
            if (this.ShadingForm.ShadingPanel.ShadingDocument == null)
            {
                return;
            }
            if (this.ShadingForm.ShadingPanel.ShadingDocument.Document == null)
            {
                return;
            }
            // The tree state is saved before the dialog so the rebuild below can restore expansion
            // and selection.
            UpdateExpand();
            string text = "";
            if (treeView.SelectedNode != null)
            {
                text = treeView.SelectedNode.Name;
            }
            string nodeKey = text;
            ShadingPartsPanelCategorySortDialog shadingPartsPanelCategorySortDialog = new ShadingPartsPanelCategorySortDialog();
            shadingPartsPanelCategorySortDialog.CreateTree(treeView);
            // Item keys ("Item:...") contain no backslash, so the parent code's key is passed to
            // the dialog instead.
            int separatorIndex = text.IndexOf("\\");
            if (separatorIndex < 0)
            {
                if (treeView.SelectedNode != null && treeView.SelectedNode.Parent != null)
                {
                    nodeKey = treeView.SelectedNode.Parent.Name;
                    separatorIndex = nodeKey.IndexOf("\\");
                }
            }
            if (separatorIndex >= 0)
            {
                shadingPartsPanelCategorySortDialog.SelectNode(nodeKey);
            }
            shadingPartsPanelCategorySortDialog.ResetButtonClicked += new EventHandler(this.ShadingPartsPanelCategorySortDialog_ResetButtonClicked);
            if (Application.ModalDialog.Show(shadingPartsPanelCategorySortDialog, "ShadingPartsPanelCategorySortDialog.") == DialogResult.OK)
            {
                this.ShadingForm.ShadingPanel.ShadingDocument.Document.PartsOutlineSettings.CustomOrderKeyList = shadingPartsPanelCategorySortDialog.GetNewOrderKeyList();
                // Assigning the same outlines runs the setter, which rebuilds the tree with the
                // new order and restores the saved state.
                this.PartsOutlines = partsOutlines;
                AcquireExpand();
            }
        }

        /// <summary>
        /// Reset in the dialog rebuilds the dialog's own tree in default category order.
        /// </summary>
        private void ShadingPartsPanelCategorySortDialog_ResetButtonClicked(object sender, EventArgs e)
        {
            this.CreateTreeViewByAggregateGroupOrder((TreeView)sender);
        }

        /// <summary>
        /// Same action as the context-menu link setting item.
        /// </summary>
        private void HyperLinkSettingButton_ButtonClick(object sender, EventArgs e)
        {
            EditHyperLinkSetting();
        }

        /// <summary>
        /// Opens the link only when the selected item is also the one under the mouse, so selection
        /// changes made with the keyboard do not open anything.
        /// </summary>
        private void HyperLinkListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (hyperLinkListBox.SelectedIndex >= 0)
            {
                Point position = Control.MousePosition;
                Point point2 = hyperLinkListBox.PointToClient(position);
                if (hyperLinkListBox.SelectedIndex == hyperLinkListBox.IndexFromPoint(point2))
                {
                    Application.OpenHyperLink(hyperLinkListBox.SelectedKey);
                }
            }
        }

        /// <summary>
        /// 使用中のリソースを解放する
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, which owns the link context menu, and
            // then the base control; base.Dispose runs even if disposing the components throws.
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
                    base.Dispose(disposing);
                }
                return;
            }
            base.Dispose(disposing);
        }
    }
}
