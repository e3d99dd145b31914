namespace ValleLia.Drawing
{
	partial class SmokeExhaustAreaPanel
	{
		/// <summary> 
		/// 必要なデザイン変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region コンポーネント デザイナーで生成されたコード

		/// <summary> 
		/// デザイナー サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmokeExhaustAreaPanel));
			this.areaCreateSplitButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.diffusersMultipleSelectionButton = new ValleLia.Forms.Controls.FlatButton();
			this.smokeExhaustDiffuserSelectionTableButton = new ValleLia.Forms.Controls.FlatButton();
			this.itemUpButton = new ValleLia.Forms.Controls.FlatButton();
			this.itemDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.areaDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.areaGroupAddSplitButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.adjacentAreaSelectionButton = new ValleLia.Forms.Controls.FlatButton();
			this.areaCreateContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.areaAutoAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaRemoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaGroupContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.areaGroupEdit2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaGroupRemove2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
			this.areaGroupOrderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaTableContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.areaGroupChangeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaGroupAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.areaBaseFloorChangeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaAdd2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaRemove2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.diffuserSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.diffuserCheckToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.diffuserCheckOnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.diffuserCheckOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.referenceSpaceSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.adjacentAreaSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.adjacentAreaClearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.synchronousAreaClearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.simulationAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaTableGroupContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.areaGroupEditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaGroupAdd2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaGroupRemoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.areaAdd3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
			this.simulationAdd2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.displaySettingSplitButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.excelExportButton = new ValleLia.Forms.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.areaDataGridView)).BeginInit();
			this.areaCreateContextMenuStrip.SuspendLayout();
			this.areaGroupContextMenuStrip.SuspendLayout();
			this.areaTableContextMenuStrip.SuspendLayout();
			this.areaTableGroupContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// areaCreateSplitButton
			// 
			resources.ApplyResources(this.areaCreateSplitButton, "areaCreateSplitButton");
			this.areaCreateSplitButton.ButtonImageKey = "SimulationPanel.SelRoute";
			this.areaCreateSplitButton.FlatStyle = false;
			this.areaCreateSplitButton.HelpTopic = null;
			this.areaCreateSplitButton.Name = "areaCreateSplitButton";
			this.areaCreateSplitButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.areaCreateSplitButton.DropDownButtonClick += new System.EventHandler(this.AreaCreateSplitButton_DropDownButtonClick);
			this.areaCreateSplitButton.ButtonClick += new System.EventHandler(this.AreaCreateSplitButton_ButtonClick);
			// 
			// diffusersMultipleSelectionButton
			// 
			resources.ApplyResources(this.diffusersMultipleSelectionButton, "diffusersMultipleSelectionButton");
			this.diffusersMultipleSelectionButton.FlatStyle = false;
			this.diffusersMultipleSelectionButton.Name = "diffusersMultipleSelectionButton";
			this.diffusersMultipleSelectionButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.diffusersMultipleSelectionButton.ButtonClick += new System.EventHandler(this.DiffusersMultipleSelectionButton_ButtonClick);
			// 
			// smokeExhaustDiffuserSelectionTableButton
			// 
			resources.ApplyResources(this.smokeExhaustDiffuserSelectionTableButton, "smokeExhaustDiffuserSelectionTableButton");
			this.smokeExhaustDiffuserSelectionTableButton.ButtonImageKey = "CommandPanel";
			this.smokeExhaustDiffuserSelectionTableButton.FlatStyle = false;
			this.smokeExhaustDiffuserSelectionTableButton.Name = "smokeExhaustDiffuserSelectionTableButton";
			this.smokeExhaustDiffuserSelectionTableButton.ShowImage = true;
			this.smokeExhaustDiffuserSelectionTableButton.ButtonClick += new System.EventHandler(this.SmokeExhaustDiffuserSelectionTableButton_ButtonClick);
			// 
			// itemUpButton
			// 
			resources.ApplyResources(this.itemUpButton, "itemUpButton");
			this.itemUpButton.ButtonImageKey = "ArrowUp";
			this.itemUpButton.FlatStyle = false;
			this.itemUpButton.Name = "itemUpButton";
			this.itemUpButton.ShowImage = true;
			this.itemUpButton.ShowText = false;
			// 
			// itemDownButton
			// 
			resources.ApplyResources(this.itemDownButton, "itemDownButton");
			this.itemDownButton.ButtonImageKey = "ArrowDown";
			this.itemDownButton.FlatStyle = false;
			this.itemDownButton.Name = "itemDownButton";
			this.itemDownButton.ShowImage = true;
			this.itemDownButton.ShowText = false;
			// 
			// areaDataGridView
			// 
			resources.ApplyResources(this.areaDataGridView, "areaDataGridView");
			this.areaDataGridView.AllowDrop = true;
			this.areaDataGridView.AllowUserToAddRows = false;
			this.areaDataGridView.AllowUserToDeleteRows = false;
			this.areaDataGridView.AllowUserToResizeRows = false;
			this.areaDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.areaDataGridView.DisplayDisabled = false;
			this.areaDataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Vertical;
			this.areaDataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.areaDataGridView.Name = "areaDataGridView";
			this.areaDataGridView.NotSelectColumns = new int[0];
			this.areaDataGridView.RowHeadersVisible = false;
			this.areaDataGridView.RowsDownButton = this.itemDownButton;
			this.areaDataGridView.RowsUpButton = this.itemUpButton;
			this.areaDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.areaDataGridView.CellBeforeSelect += new ValleLia.Forms.Controls.DataGridViewBeforeSelectEventHandler(this.AreaDataGridView_CellBeforeSelect);
			this.areaDataGridView.DragAutoFill += new ValleLia.Forms.Controls.DataGridViewDragAutoFillEventHandler(this.AreaDataGridView_DragAutoFill);
			this.areaDataGridView.RowsMoveInsert += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.AreaDataGridView_RowsMoveInsert);
			this.areaDataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.AreaDataGridView_RowsMoveInserted);
			this.areaDataGridView.RowsMoveStart += new ValleLia.Forms.Controls.DataGridViewRowsMoveStartEventHandler(this.AreaDataGridView_RowsMoveStart);
			this.areaDataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.AreaDataGridView_RowsMove);
			this.areaDataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.AreaDataGridView_CellBeginEdit);
			this.areaDataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.AreaDataGridView_CellContentClick);
			this.areaDataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.AreaDataGridView_CellEndEdit);
			this.areaDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.AreaDataGridView_CellFormatting);
			this.areaDataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.AreaDataGridView_CellMouseClick);
			this.areaDataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.AreaDataGridView_CellMouseDoubleClick);
			this.areaDataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.AreaDataGridView_CellMouseDown);
			this.areaDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.AreaDataGridView_CellPainting);
			this.areaDataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.AreaDataGridView_ColumnWidthChanged);
			this.areaDataGridView.Scroll += new System.Windows.Forms.ScrollEventHandler(this.AreaDataGridView_Scroll);
			this.areaDataGridView.SelectionChanged += new System.EventHandler(this.AreaDataGridView_SelectionChanged);
			this.areaDataGridView.SizeChanged += new System.EventHandler(this.AreaDataGridView_SizeChanged);
			this.areaDataGridView.Paint += new System.Windows.Forms.PaintEventHandler(this.AreaDataGridView_Paint);
			this.areaDataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AreaDataGridView_MouseDown);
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
			this.plusButton.ButtonClick += new System.EventHandler(this.PlusButton_ButtonClick);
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
			this.minusButton.ButtonClick += new System.EventHandler(this.MinusButton_ButtonClick);
			// 
			// areaGroupAddSplitButton
			// 
			resources.ApplyResources(this.areaGroupAddSplitButton, "areaGroupAddSplitButton");
			this.areaGroupAddSplitButton.ButtonImageKey = "SimulationPanel.SelRoute";
			this.areaGroupAddSplitButton.FlatStyle = false;
			this.areaGroupAddSplitButton.HelpTopic = null;
			this.areaGroupAddSplitButton.Name = "areaGroupAddSplitButton";
			this.areaGroupAddSplitButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.areaGroupAddSplitButton.DropDownButtonClick += new System.EventHandler(this.AreaGroupAddSplitButton_DropDownButtonClick);
			this.areaGroupAddSplitButton.ButtonClick += new System.EventHandler(this.AreaGroupAddSplitButton_ButtonClick);
			// 
			// adjacentAreaSelectionButton
			// 
			resources.ApplyResources(this.adjacentAreaSelectionButton, "adjacentAreaSelectionButton");
			this.adjacentAreaSelectionButton.FlatStyle = false;
			this.adjacentAreaSelectionButton.Name = "adjacentAreaSelectionButton";
			this.adjacentAreaSelectionButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.adjacentAreaSelectionButton.ButtonClick += new System.EventHandler(this.AdjacentAreaSelectionButton_ButtonClick);
			// 
			// areaCreateContextMenuStrip
			// 
			resources.ApplyResources(this.areaCreateContextMenuStrip, "areaCreateContextMenuStrip");
			this.areaCreateContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.areaAutoAddToolStripMenuItem,
            this.areaRemoveToolStripMenuItem});
			this.areaCreateContextMenuStrip.Name = "contextMenuStrip1";
			// 
			// areaAutoAddToolStripMenuItem
			// 
			resources.ApplyResources(this.areaAutoAddToolStripMenuItem, "areaAutoAddToolStripMenuItem");
			this.areaAutoAddToolStripMenuItem.Name = "areaAutoAddToolStripMenuItem";
			this.areaAutoAddToolStripMenuItem.Click += new System.EventHandler(this.AreaAutoAddToolStripMenuItem_Click);
			// 
			// areaRemoveToolStripMenuItem
			// 
			resources.ApplyResources(this.areaRemoveToolStripMenuItem, "areaRemoveToolStripMenuItem");
			this.areaRemoveToolStripMenuItem.Name = "areaRemoveToolStripMenuItem";
			this.areaRemoveToolStripMenuItem.Click += new System.EventHandler(this.AreaRemoveToolStripMenuItem_Click);
			// 
			// areaGroupContextMenuStrip
			// 
			resources.ApplyResources(this.areaGroupContextMenuStrip, "areaGroupContextMenuStrip");
			this.areaGroupContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.areaGroupEdit2ToolStripMenuItem,
            this.areaGroupRemove2ToolStripMenuItem,
            this.toolStripMenuItem7,
            this.areaGroupOrderToolStripMenuItem});
			this.areaGroupContextMenuStrip.Name = "areaCreateContextMenuStrip";
			// 
			// areaGroupEdit2ToolStripMenuItem
			// 
			resources.ApplyResources(this.areaGroupEdit2ToolStripMenuItem, "areaGroupEdit2ToolStripMenuItem");
			this.areaGroupEdit2ToolStripMenuItem.Name = "areaGroupEdit2ToolStripMenuItem";
			this.areaGroupEdit2ToolStripMenuItem.Click += new System.EventHandler(this.AreaGroupEditToolStripMenuItem_Click);
			// 
			// areaGroupRemove2ToolStripMenuItem
			// 
			resources.ApplyResources(this.areaGroupRemove2ToolStripMenuItem, "areaGroupRemove2ToolStripMenuItem");
			this.areaGroupRemove2ToolStripMenuItem.Name = "areaGroupRemove2ToolStripMenuItem";
			this.areaGroupRemove2ToolStripMenuItem.Click += new System.EventHandler(this.AreaGroupRemoveToolStripMenuItem_Click);
			// 
			// toolStripMenuItem7
			// 
			resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
			this.toolStripMenuItem7.Name = "toolStripMenuItem7";
			// 
			// areaGroupOrderToolStripMenuItem
			// 
			resources.ApplyResources(this.areaGroupOrderToolStripMenuItem, "areaGroupOrderToolStripMenuItem");
			this.areaGroupOrderToolStripMenuItem.Name = "areaGroupOrderToolStripMenuItem";
			this.areaGroupOrderToolStripMenuItem.Click += new System.EventHandler(this.AreaGroupOrderToolStripMenuItem_Click);
			// 
			// areaTableContextMenuStrip
			// 
			resources.ApplyResources(this.areaTableContextMenuStrip, "areaTableContextMenuStrip");
			this.areaTableContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.areaGroupChangeToolStripMenuItem,
            this.areaGroupAddToolStripMenuItem,
            this.toolStripMenuItem4,
            this.areaBaseFloorChangeToolStripMenuItem,
            this.areaAdd2ToolStripMenuItem,
            this.areaRemove2ToolStripMenuItem,
            this.toolStripMenuItem1,
            this.diffuserSelectionToolStripMenuItem,
            this.diffuserCheckToolStripMenuItem,
            this.toolStripMenuItem5,
            this.referenceSpaceSelectionToolStripMenuItem,
            this.adjacentAreaSelectionToolStripMenuItem,
            this.adjacentAreaClearToolStripMenuItem,
            this.synchronousAreaClearToolStripMenuItem,
            this.toolStripMenuItem3,
            this.simulationAddToolStripMenuItem});
			this.areaTableContextMenuStrip.Name = "areaDataGridViewContextMenuStrip";
			// 
			// areaGroupChangeToolStripMenuItem
			// 
			resources.ApplyResources(this.areaGroupChangeToolStripMenuItem, "areaGroupChangeToolStripMenuItem");
			this.areaGroupChangeToolStripMenuItem.Name = "areaGroupChangeToolStripMenuItem";
			this.areaGroupChangeToolStripMenuItem.Click += new System.EventHandler(this.AreaGroupChangeToolStripMenuItem_Click);
			// 
			// areaGroupAddToolStripMenuItem
			// 
			resources.ApplyResources(this.areaGroupAddToolStripMenuItem, "areaGroupAddToolStripMenuItem");
			this.areaGroupAddToolStripMenuItem.Name = "areaGroupAddToolStripMenuItem";
			this.areaGroupAddToolStripMenuItem.Click += new System.EventHandler(this.AreaGroupAddToolStripMenuItem_Click);
			// 
			// toolStripMenuItem4
			// 
			resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			// 
			// areaBaseFloorChangeToolStripMenuItem
			// 
			resources.ApplyResources(this.areaBaseFloorChangeToolStripMenuItem, "areaBaseFloorChangeToolStripMenuItem");
			this.areaBaseFloorChangeToolStripMenuItem.Name = "areaBaseFloorChangeToolStripMenuItem";
			this.areaBaseFloorChangeToolStripMenuItem.Click += new System.EventHandler(this.AreaBaseFloorChangeToolStripMenuItem_Click);
			// 
			// areaAdd2ToolStripMenuItem
			// 
			resources.ApplyResources(this.areaAdd2ToolStripMenuItem, "areaAdd2ToolStripMenuItem");
			this.areaAdd2ToolStripMenuItem.Name = "areaAdd2ToolStripMenuItem";
			this.areaAdd2ToolStripMenuItem.Click += new System.EventHandler(this.AreaAddToolStripMenuItem_Click);
			// 
			// areaRemove2ToolStripMenuItem
			// 
			resources.ApplyResources(this.areaRemove2ToolStripMenuItem, "areaRemove2ToolStripMenuItem");
			this.areaRemove2ToolStripMenuItem.Name = "areaRemove2ToolStripMenuItem";
			this.areaRemove2ToolStripMenuItem.Click += new System.EventHandler(this.AreaRemoveToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// diffuserSelectionToolStripMenuItem
			// 
			resources.ApplyResources(this.diffuserSelectionToolStripMenuItem, "diffuserSelectionToolStripMenuItem");
			this.diffuserSelectionToolStripMenuItem.Name = "diffuserSelectionToolStripMenuItem";
			this.diffuserSelectionToolStripMenuItem.Click += new System.EventHandler(this.DiffuserSelectionToolStripMenuItem_Click);
			// 
			// diffuserCheckToolStripMenuItem
			// 
			resources.ApplyResources(this.diffuserCheckToolStripMenuItem, "diffuserCheckToolStripMenuItem");
			this.diffuserCheckToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.diffuserCheckOnToolStripMenuItem,
            this.diffuserCheckOffToolStripMenuItem});
			this.diffuserCheckToolStripMenuItem.Name = "diffuserCheckToolStripMenuItem";
			// 
			// diffuserCheckOnToolStripMenuItem
			// 
			resources.ApplyResources(this.diffuserCheckOnToolStripMenuItem, "diffuserCheckOnToolStripMenuItem");
			this.diffuserCheckOnToolStripMenuItem.Name = "diffuserCheckOnToolStripMenuItem";
			this.diffuserCheckOnToolStripMenuItem.Click += new System.EventHandler(this.DiffuserCheckOnToolStripMenuItem_Click);
			// 
			// diffuserCheckOffToolStripMenuItem
			// 
			resources.ApplyResources(this.diffuserCheckOffToolStripMenuItem, "diffuserCheckOffToolStripMenuItem");
			this.diffuserCheckOffToolStripMenuItem.Name = "diffuserCheckOffToolStripMenuItem";
			this.diffuserCheckOffToolStripMenuItem.Click += new System.EventHandler(this.DiffuserCheckOffToolStripMenuItem_Click);
			// 
			// toolStripMenuItem5
			// 
			resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			// 
			// referenceSpaceSelectionToolStripMenuItem
			// 
			resources.ApplyResources(this.referenceSpaceSelectionToolStripMenuItem, "referenceSpaceSelectionToolStripMenuItem");
			this.referenceSpaceSelectionToolStripMenuItem.Name = "referenceSpaceSelectionToolStripMenuItem";
			this.referenceSpaceSelectionToolStripMenuItem.Click += new System.EventHandler(this.ReferenceSpaceSelectionToolStripMenuItem_Click);
			// 
			// adjacentAreaSelectionToolStripMenuItem
			// 
			resources.ApplyResources(this.adjacentAreaSelectionToolStripMenuItem, "adjacentAreaSelectionToolStripMenuItem");
			this.adjacentAreaSelectionToolStripMenuItem.Name = "adjacentAreaSelectionToolStripMenuItem";
			this.adjacentAreaSelectionToolStripMenuItem.Click += new System.EventHandler(this.AdjacentAreaSelectionToolStripMenuItem_Click);
			// 
			// adjacentAreaClearToolStripMenuItem
			// 
			resources.ApplyResources(this.adjacentAreaClearToolStripMenuItem, "adjacentAreaClearToolStripMenuItem");
			this.adjacentAreaClearToolStripMenuItem.Name = "adjacentAreaClearToolStripMenuItem";
			this.adjacentAreaClearToolStripMenuItem.Click += new System.EventHandler(this.AdjacentAreaClearToolStripMenuItem_Click);
			// 
			// synchronousAreaClearToolStripMenuItem
			// 
			resources.ApplyResources(this.synchronousAreaClearToolStripMenuItem, "synchronousAreaClearToolStripMenuItem");
			this.synchronousAreaClearToolStripMenuItem.Name = "synchronousAreaClearToolStripMenuItem";
			this.synchronousAreaClearToolStripMenuItem.Click += new System.EventHandler(this.SynchronousAreaClearToolStripMenuItem_Click);
			// 
			// toolStripMenuItem3
			// 
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			// 
			// simulationAddToolStripMenuItem
			// 
			resources.ApplyResources(this.simulationAddToolStripMenuItem, "simulationAddToolStripMenuItem");
			this.simulationAddToolStripMenuItem.Name = "simulationAddToolStripMenuItem";
			this.simulationAddToolStripMenuItem.Click += new System.EventHandler(this.SimulationAddToolStripMenuItem_Click);
			// 
			// areaTableGroupContextMenuStrip
			// 
			resources.ApplyResources(this.areaTableGroupContextMenuStrip, "areaTableGroupContextMenuStrip");
			this.areaTableGroupContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.areaGroupEditToolStripMenuItem,
            this.areaGroupAdd2ToolStripMenuItem,
            this.areaGroupRemoveToolStripMenuItem,
            this.toolStripMenuItem2,
            this.areaAdd3ToolStripMenuItem,
            this.toolStripMenuItem6,
            this.simulationAdd2ToolStripMenuItem});
			this.areaTableGroupContextMenuStrip.Name = "areaTableGroupContextMenuStrip";
			// 
			// areaGroupEditToolStripMenuItem
			// 
			resources.ApplyResources(this.areaGroupEditToolStripMenuItem, "areaGroupEditToolStripMenuItem");
			this.areaGroupEditToolStripMenuItem.Name = "areaGroupEditToolStripMenuItem";
			this.areaGroupEditToolStripMenuItem.Click += new System.EventHandler(this.AreaGroupEditToolStripMenuItem_Click);
			// 
			// areaGroupAdd2ToolStripMenuItem
			// 
			resources.ApplyResources(this.areaGroupAdd2ToolStripMenuItem, "areaGroupAdd2ToolStripMenuItem");
			this.areaGroupAdd2ToolStripMenuItem.Name = "areaGroupAdd2ToolStripMenuItem";
			this.areaGroupAdd2ToolStripMenuItem.Click += new System.EventHandler(this.AreaGroupAddToolStripMenuItem_Click);
			// 
			// areaGroupRemoveToolStripMenuItem
			// 
			resources.ApplyResources(this.areaGroupRemoveToolStripMenuItem, "areaGroupRemoveToolStripMenuItem");
			this.areaGroupRemoveToolStripMenuItem.Name = "areaGroupRemoveToolStripMenuItem";
			this.areaGroupRemoveToolStripMenuItem.Click += new System.EventHandler(this.AreaGroupRemoveToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			// 
			// areaAdd3ToolStripMenuItem
			// 
			resources.ApplyResources(this.areaAdd3ToolStripMenuItem, "areaAdd3ToolStripMenuItem");
			this.areaAdd3ToolStripMenuItem.Name = "areaAdd3ToolStripMenuItem";
			this.areaAdd3ToolStripMenuItem.Click += new System.EventHandler(this.AreaAddToolStripMenuItem_Click);
			// 
			// toolStripMenuItem6
			// 
			resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			// 
			// simulationAdd2ToolStripMenuItem
			// 
			resources.ApplyResources(this.simulationAdd2ToolStripMenuItem, "simulationAdd2ToolStripMenuItem");
			this.simulationAdd2ToolStripMenuItem.Name = "simulationAdd2ToolStripMenuItem";
			this.simulationAdd2ToolStripMenuItem.Click += new System.EventHandler(this.SimulationAddToolStripMenuItem_Click);
			// 
			// displaySettingSplitButton
			// 
			resources.ApplyResources(this.displaySettingSplitButton, "displaySettingSplitButton");
			this.displaySettingSplitButton.ButtonImageKey = "BlinkingDisplay";
			this.displaySettingSplitButton.CheckOnClick = true;
			this.displaySettingSplitButton.FlatStyle = false;
			this.displaySettingSplitButton.HelpTopic = null;
			this.displaySettingSplitButton.Name = "displaySettingSplitButton";
			this.displaySettingSplitButton.ShowImage = true;
			this.displaySettingSplitButton.ShowText = false;
			this.displaySettingSplitButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.displaySettingSplitButton.DropDownButtonClick += new System.EventHandler(this.DisplaySettingSplitButton_DropDownButtonClick);
			this.displaySettingSplitButton.ButtonClick += new System.EventHandler(this.DisplaySettingSplitButton_ButtonClick);
			// 
			// excelExportButton
			// 
			resources.ApplyResources(this.excelExportButton, "excelExportButton");
			this.excelExportButton.ButtonImageKey = "SimulationPanel.Excel";
			this.excelExportButton.FlatStyle = false;
			this.excelExportButton.Name = "excelExportButton";
			this.excelExportButton.ShowImage = true;
			this.excelExportButton.ButtonClick += new System.EventHandler(this.ExcelExportButton_ButtonClick);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.excelExportButton);
			this.Controls.Add(this.displaySettingSplitButton);
			this.Controls.Add(this.adjacentAreaSelectionButton);
			this.Controls.Add(this.areaGroupAddSplitButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.areaCreateSplitButton);
			this.Controls.Add(this.diffusersMultipleSelectionButton);
			this.Controls.Add(this.smokeExhaustDiffuserSelectionTableButton);
			this.Controls.Add(this.itemUpButton);
			this.Controls.Add(this.itemDownButton);
			this.Controls.Add(this.areaDataGridView);
			this.Name = "SmokeExhaustAreaPanel";
			((System.ComponentModel.ISupportInitialize)(this.areaDataGridView)).EndInit();
			this.areaCreateContextMenuStrip.ResumeLayout(false);
			this.areaGroupContextMenuStrip.ResumeLayout(false);
			this.areaTableContextMenuStrip.ResumeLayout(false);
			this.areaTableGroupContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
