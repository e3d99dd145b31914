namespace ValleLia.Commands.Fabricate
{
    partial class ChartCreateNumberAndAttributePanel {
        
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if ( disposing ) {
                try {
                    if ( components != null ) { components.Dispose(); }
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        
        #region Windows Form Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ChartCreateNumberAndAttributePanel));
            this.mainSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.numberTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeViewEx();
            this.numberAllSelectButton = new ValleLia.Forms.Controls.FlatButton();
            this.numberAllUnselectButton = new ValleLia.Forms.Controls.FlatButton();
            this.attributeDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.attributeNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.attributeValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.titleLabel = new System.Windows.Forms.Label();
            this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.attributeDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainSplitContainer
            // 
            resources.ApplyResources(this.mainSplitContainer, "mainSplitContainer");
            this.mainSplitContainer.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel1;
            this.mainSplitContainer.Name = "mainSplitContainer";
            // 
            // mainSplitContainer.Panel1
            // 
            this.mainSplitContainer.Panel1.Controls.Add(this.minusButton);
            this.mainSplitContainer.Panel1.Controls.Add(this.plusButton);
            this.mainSplitContainer.Panel1.Controls.Add(this.numberTreeView);
            this.mainSplitContainer.Panel1.Controls.Add(this.numberAllUnselectButton);
            this.mainSplitContainer.Panel1.Controls.Add(this.numberAllSelectButton);
            // 
            // mainSplitContainer.Panel2
            // 
            this.mainSplitContainer.Panel2.Controls.Add(this.attributeDataGridView);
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
            // numberTreeView
            // 
            this.numberTreeView.AllowDrop = true;
            resources.ApplyResources(this.numberTreeView, "numberTreeView");
            this.numberTreeView.CheckAllButton = this.numberAllSelectButton;
            this.numberTreeView.CollapseAllButton = this.minusButton;
            this.numberTreeView.DrawMode = global::System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.numberTreeView.ExpandAllButton = this.plusButton;
            this.numberTreeView.ItemHeight = 24;
            this.numberTreeView.Name = "numberTreeView";
            this.numberTreeView.RowsDownButton = null;
            this.numberTreeView.RowsUpButton = null;
            this.numberTreeView.UncheckAllButton = this.numberAllUnselectButton;
            this.numberTreeView.CheckBoxClick += new global::System.Windows.Forms.TreeNodeMouseClickEventHandler(this.NumberTreeView_CheckBoxClick);
            this.numberTreeView.DrawNode += new global::System.Windows.Forms.DrawTreeNodeEventHandler(this.NumberTreeView_DrawNode);
            this.numberTreeView.AfterSelect += new global::System.Windows.Forms.TreeViewEventHandler(this.NumberTreeView_AfterSelect);
            this.numberTreeView.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.NumberTreeView_MouseDown);
            // 
            // numberAllSelectButton
            // 
            resources.ApplyResources(this.numberAllSelectButton, "numberAllSelectButton");
            this.numberAllSelectButton.FlatStyle = false;
            this.numberAllSelectButton.Name = "numberAllSelectButton";
            this.numberAllSelectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // numberAllUnselectButton
            // 
            resources.ApplyResources(this.numberAllUnselectButton, "numberAllUnselectButton");
            this.numberAllUnselectButton.FlatStyle = false;
            this.numberAllUnselectButton.Name = "numberAllUnselectButton";
            this.numberAllUnselectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // attributeDataGridView
            // 
            this.attributeDataGridView.AllowUserToAddRows = false;
            this.attributeDataGridView.AllowUserToDeleteRows = false;
            this.attributeDataGridView.AllowUserToResizeRows = false;
            this.attributeDataGridView.BackgroundColor = global::System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.attributeDataGridView, "attributeDataGridView");
            this.attributeDataGridView.ColumnHeadersHeightSizeMode = global::System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.attributeDataGridView.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
            this.attributeNameColumn,
            this.attributeValueColumn});
            this.attributeDataGridView.DisplayDisabled = false;
            this.attributeDataGridView.Name = "attributeDataGridView";
            this.attributeDataGridView.RowHeadersVisible = false;
            this.attributeDataGridView.RowHeightTemplate = 30;
            this.attributeDataGridView.SelectionMode = global::System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.attributeDataGridView.ShowCellToolTips = false;
            this.attributeDataGridView.CellFormatting += new global::System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.AttributeDataGridView_CellFormatting);
            // 
            // attributeNameColumn
            // 
            resources.ApplyResources(this.attributeNameColumn, "attributeNameColumn");
            this.attributeNameColumn.Name = "attributeNameColumn";
            this.attributeNameColumn.ReadOnly = true;
            // 
            // attributeValueColumn
            // 
            this.attributeValueColumn.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.attributeValueColumn, "attributeValueColumn");
            this.attributeValueColumn.Name = "attributeValueColumn";
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.titleLabel);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.mainSplitContainer);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ChartCreateNumberAndAttributePanel";
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
            this.mainSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.attributeDataGridView)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        
        private global::ValleLia.Forms.Controls.FlatButton numberAllUnselectButton;
        private global::ValleLia.Forms.Controls.FlatButton numberAllSelectButton;
        private global::ValleLia.Forms.Controls.DataGridView attributeDataGridView;
        private global::ValleLia.Forms.Controls.SplitContainer mainSplitContainer;
        private global::ValleLia.Forms.Controls.ThreeStateCheckTreeViewEx numberTreeView;
        private global::ValleLia.Forms.Controls.FlatButton minusButton;
        private global::ValleLia.Forms.Controls.FlatButton plusButton;
        private global::System.Windows.Forms.DataGridViewTextBoxColumn attributeNameColumn;
        private global::System.Windows.Forms.DataGridViewTextBoxColumn attributeValueColumn;
        private global::ValleLia.Forms.Controls.SplitContainer splitContainer1;
        private global::System.Windows.Forms.Label titleLabel;
    }
}
