namespace ValleLia.Commands.Architecture
{
    partial class SleeveSettingPanel
    {
        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SleeveSettingPanel));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer13 = new ValleLia.Forms.Controls.SplitContainer();
            this.groupBox14 = new System.Windows.Forms.GroupBox();
            this.valueBoxConduitPipe = new ValleLia.Forms.Controls.ValueBox();
            this.buttonRowAddConduitPipe = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRowDeleteConduitPipe = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridViewConduitPipe = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumnConduitPipe1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumnConduitPipe2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox15 = new System.Windows.Forms.GroupBox();
            this.valueBoxCable = new ValleLia.Forms.Controls.ValueBox();
            this.buttonRowAddCable = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRowDeleteCable = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridViewCable = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumnCable1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumnCable2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPagePipe = new System.Windows.Forms.TabPage();
            this.splitFlatButtonAddPipe = new ValleLia.Forms.Controls.SplitFlatButton();
            this.valueBoxPipeName = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonRowAddPipe = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRowDeletePipe = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxPipeRemarks = new ValleLia.Forms.Controls.ValueBox();
            this.dataGridViewPipe = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumnPipe1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumnPipe2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonPurposeAssignmentPipe = new ValleLia.Forms.Controls.FlatButton();
            this.tabPageRefrigerant = new System.Windows.Forms.TabPage();
            this.buttonPurposeAssignmentRefrigerantPipe = new ValleLia.Forms.Controls.FlatButton();
            this.splitFlatButtonAddRefrigerantPipe = new ValleLia.Forms.Controls.SplitFlatButton();
            this.valueBoxRefrigerantPipeName = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.buttonRowAddRefrigerantPipe = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRowDeleteRefrigerantPipe = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxRefrigerantPipeRemarks = new ValleLia.Forms.Controls.ValueBox();
            this.dataGridViewRefrigerantPipe = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumnRefrigerantPipe1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumnRefrigerantPipe2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumnRefrigerantPipe3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPageTwoWallPipe = new System.Windows.Forms.TabPage();
            this.valueBoxTwoWallPipe = new ValleLia.Forms.Controls.ValueBox();
            this.buttonRowAddTwoWallPipe = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRowDeleteTwoWallPipe = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridViewTwoWallPipe = new ValleLia.Forms.Controls.DataGridView();
            this.tabPageDuct = new System.Windows.Forms.TabPage();
            this.label18 = new System.Windows.Forms.Label();
            this.buttonPurposeAssignmentDuct = new ValleLia.Forms.Controls.FlatButton();
            this.splitFlatButtonAddDuct = new ValleLia.Forms.Controls.SplitFlatButton();
            this.valueBoxDuctName = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.valueBoxPolygon = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.valueBoxRectangular = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.valueBoxDuctRemarks = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxDuctSize = new ValleLia.Forms.Controls.ValueBox();
            this.tabPageSpiralDuct = new System.Windows.Forms.TabPage();
            this.buttonPurposeAssignmentSpiralDuct = new ValleLia.Forms.Controls.FlatButton();
            this.splitFlatButtonAddSpiralDuct = new ValleLia.Forms.Controls.SplitFlatButton();
            this.valueBoxSpiralDuctName = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonRowAddSpiralDuct = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRowDeleteSpiralDuct = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxSpiralDuctRemarks = new ValleLia.Forms.Controls.ValueBox();
            this.dataGridViewSpiralDuct = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumnSpiralDuct1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumnSpiralDuct2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPageElectric = new System.Windows.Forms.TabPage();
            this.label21 = new System.Windows.Forms.Label();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.valueBoxCableRack = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.valueBoxRaceway = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.valueBoxCableDuct = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.valueBoxBusDuct = new ValleLia.Forms.Controls.ValueBox();
            this.contextMenuStripPipe = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemCopyPipe = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditPipe = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeletePipe = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSortPipe = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripDuct = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemCopyDuct = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditDuct = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteDuct = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSortDuct = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripRefrigerantPipe = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemCopyRefrigerantPipe = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditRefrigerantPipe = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteRefrigerantPipe = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSortRefrigerantPipe = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripSpiralDuct = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemCopySpiralDuct = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEditSpiralDuct = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteSpiralDuct = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSortSpiralDuct = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridViewTextBoxColumnTwoWallPipe1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumnTwoWallPipe2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer13)).BeginInit();
            this.splitContainer13.Panel1.SuspendLayout();
            this.splitContainer13.Panel2.SuspendLayout();
            this.splitContainer13.SuspendLayout();
            this.groupBox14.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewConduitPipe)).BeginInit();
            this.groupBox15.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCable)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPagePipe.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPipe)).BeginInit();
            this.tabPageRefrigerant.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRefrigerantPipe)).BeginInit();
            this.tabPageTwoWallPipe.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTwoWallPipe)).BeginInit();
            this.tabPageDuct.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.tabPageSpiralDuct.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSpiralDuct)).BeginInit();
            this.tabPageElectric.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.groupBox13.SuspendLayout();
            this.contextMenuStripPipe.SuspendLayout();
            this.contextMenuStripDuct.SuspendLayout();
            this.contextMenuStripRefrigerantPipe.SuspendLayout();
            this.contextMenuStripSpiralDuct.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer13
            // 
            resources.ApplyResources(this.splitContainer13, "splitContainer13");
            this.splitContainer13.Name = "splitContainer13";
            // 
            // splitContainer13.Panel1
            // 
            resources.ApplyResources(this.splitContainer13.Panel1, "splitContainer13.Panel1");
            this.splitContainer13.Panel1.Controls.Add(this.groupBox14);
            // 
            // splitContainer13.Panel2
            // 
            resources.ApplyResources(this.splitContainer13.Panel2, "splitContainer13.Panel2");
            this.splitContainer13.Panel2.Controls.Add(this.groupBox15);
            // 
            // groupBox14
            // 
            resources.ApplyResources(this.groupBox14, "groupBox14");
            this.groupBox14.Controls.Add(this.valueBoxConduitPipe);
            this.groupBox14.Controls.Add(this.buttonRowAddConduitPipe);
            this.groupBox14.Controls.Add(this.buttonRowDeleteConduitPipe);
            this.groupBox14.Controls.Add(this.dataGridViewConduitPipe);
            this.groupBox14.Name = "groupBox14";
            this.groupBox14.TabStop = false;
            // 
            // valueBoxConduitPipe
            // 
            resources.ApplyResources(this.valueBoxConduitPipe, "valueBoxConduitPipe");
            this.valueBoxConduitPipe.Name = "valueBoxConduitPipe";
            this.valueBoxConduitPipe.ValueChanged += new System.EventHandler(this.valueBoxConduitPipe_ValueChanged);
            // 
            // buttonRowAddConduitPipe
            // 
            resources.ApplyResources(this.buttonRowAddConduitPipe, "buttonRowAddConduitPipe");
            this.buttonRowAddConduitPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowAddConduitPipe.FlatStyle = false;
            this.buttonRowAddConduitPipe.Name = "buttonRowAddConduitPipe";
            this.buttonRowAddConduitPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowAddConduitPipe.ButtonClick += new System.EventHandler(this.buttonRowAddConduitPipe_ButtonClick);
            // 
            // buttonRowDeleteConduitPipe
            // 
            resources.ApplyResources(this.buttonRowDeleteConduitPipe, "buttonRowDeleteConduitPipe");
            this.buttonRowDeleteConduitPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowDeleteConduitPipe.FlatStyle = false;
            this.buttonRowDeleteConduitPipe.Name = "buttonRowDeleteConduitPipe";
            this.buttonRowDeleteConduitPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowDeleteConduitPipe.ButtonClick += new System.EventHandler(this.buttonRowDeleteConduitPipe_ButtonClick);
            // 
            // dataGridViewConduitPipe
            // 
            resources.ApplyResources(this.dataGridViewConduitPipe, "dataGridViewConduitPipe");
            this.dataGridViewConduitPipe.AllowUserToAddRows = false;
            this.dataGridViewConduitPipe.AllowUserToResizeRows = false;
            this.dataGridViewConduitPipe.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewConduitPipe.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumnConduitPipe1,
            this.dataGridViewTextBoxColumnConduitPipe2});
            this.dataGridViewConduitPipe.Name = "dataGridViewConduitPipe";
            this.dataGridViewConduitPipe.RowHeadersVisible = false;
            this.dataGridViewConduitPipe.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewConduitPipe_CellEndEdit);
            this.dataGridViewConduitPipe.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewConduitPipe_CellValidating);
            this.dataGridViewConduitPipe.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewConduitPipe_EditingControlShowing);
            this.dataGridViewConduitPipe.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewConduitPipe_KeyDown);
            this.dataGridViewConduitPipe.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridViewTable_CellBeginEdit);
            // 
            // dataGridViewTextBoxColumnConduitPipe1
            // 
            this.dataGridViewTextBoxColumnConduitPipe1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Format = "N0";
            this.dataGridViewTextBoxColumnConduitPipe1.DefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewTextBoxColumnConduitPipe1.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnConduitPipe1, "dataGridViewTextBoxColumnConduitPipe1");
            this.dataGridViewTextBoxColumnConduitPipe1.Name = "dataGridViewTextBoxColumnConduitPipe1";
            this.dataGridViewTextBoxColumnConduitPipe1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumnConduitPipe2
            // 
            this.dataGridViewTextBoxColumnConduitPipe2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Format = "N0";
            this.dataGridViewTextBoxColumnConduitPipe2.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewTextBoxColumnConduitPipe2.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnConduitPipe2, "dataGridViewTextBoxColumnConduitPipe2");
            this.dataGridViewTextBoxColumnConduitPipe2.Name = "dataGridViewTextBoxColumnConduitPipe2";
            this.dataGridViewTextBoxColumnConduitPipe2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // groupBox15
            // 
            resources.ApplyResources(this.groupBox15, "groupBox15");
            this.groupBox15.Controls.Add(this.valueBoxCable);
            this.groupBox15.Controls.Add(this.buttonRowAddCable);
            this.groupBox15.Controls.Add(this.buttonRowDeleteCable);
            this.groupBox15.Controls.Add(this.dataGridViewCable);
            this.groupBox15.Name = "groupBox15";
            this.groupBox15.TabStop = false;
            // 
            // valueBoxCable
            // 
            resources.ApplyResources(this.valueBoxCable, "valueBoxCable");
            this.valueBoxCable.Name = "valueBoxCable";
            this.valueBoxCable.ValueChanged += new System.EventHandler(this.valueBoxCable_ValueChanged);
            // 
            // buttonRowAddCable
            // 
            resources.ApplyResources(this.buttonRowAddCable, "buttonRowAddCable");
            this.buttonRowAddCable.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowAddCable.FlatStyle = false;
            this.buttonRowAddCable.Name = "buttonRowAddCable";
            this.buttonRowAddCable.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowAddCable.ButtonClick += new System.EventHandler(this.buttonRowAddCable_ButtonClick);
            // 
            // buttonRowDeleteCable
            // 
            resources.ApplyResources(this.buttonRowDeleteCable, "buttonRowDeleteCable");
            this.buttonRowDeleteCable.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowDeleteCable.FlatStyle = false;
            this.buttonRowDeleteCable.Name = "buttonRowDeleteCable";
            this.buttonRowDeleteCable.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowDeleteCable.ButtonClick += new System.EventHandler(this.buttonRowDeleteCable_ButtonClick);
            // 
            // dataGridViewCable
            // 
            resources.ApplyResources(this.dataGridViewCable, "dataGridViewCable");
            this.dataGridViewCable.AllowUserToAddRows = false;
            this.dataGridViewCable.AllowUserToResizeRows = false;
            this.dataGridViewCable.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewCable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumnCable1,
            this.dataGridViewTextBoxColumnCable2});
            this.dataGridViewCable.Name = "dataGridViewCable";
            this.dataGridViewCable.RowHeadersVisible = false;
            this.dataGridViewCable.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewCable_CellEndEdit);
            this.dataGridViewCable.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewCable_CellValidating);
            this.dataGridViewCable.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewCable_EditingControlShowing);
            this.dataGridViewCable.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewCable_KeyDown);
            this.dataGridViewCable.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridViewTable_CellBeginEdit);
            // 
            // dataGridViewTextBoxColumnCable1
            // 
            this.dataGridViewTextBoxColumnCable1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.Format = "N0";
            this.dataGridViewTextBoxColumnCable1.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewTextBoxColumnCable1.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnCable1, "dataGridViewTextBoxColumnCable1");
            this.dataGridViewTextBoxColumnCable1.Name = "dataGridViewTextBoxColumnCable1";
            this.dataGridViewTextBoxColumnCable1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumnCable2
            // 
            this.dataGridViewTextBoxColumnCable2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.Format = "N0";
            this.dataGridViewTextBoxColumnCable2.DefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewTextBoxColumnCable2.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnCable2, "dataGridViewTextBoxColumnCable2");
            this.dataGridViewTextBoxColumnCable2.Name = "dataGridViewTextBoxColumnCable2";
            this.dataGridViewTextBoxColumnCable2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPagePipe);
            this.tabControl1.Controls.Add(this.tabPageRefrigerant);
            this.tabControl1.Controls.Add(this.tabPageTwoWallPipe);
            this.tabControl1.Controls.Add(this.tabPageDuct);
            this.tabControl1.Controls.Add(this.tabPageSpiralDuct);
            this.tabControl1.Controls.Add(this.tabPageElectric);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Tag = "";
            // 
            // tabPagePipe
            // 
            resources.ApplyResources(this.tabPagePipe, "tabPagePipe");
            this.tabPagePipe.Controls.Add(this.splitFlatButtonAddPipe);
            this.tabPagePipe.Controls.Add(this.valueBoxPipeName);
            this.tabPagePipe.Controls.Add(this.groupBox1);
            this.tabPagePipe.Controls.Add(this.buttonPurposeAssignmentPipe);
            this.tabPagePipe.Name = "tabPagePipe";
            this.tabPagePipe.UseVisualStyleBackColor = true;
            // 
            // splitFlatButtonAddPipe
            // 
            resources.ApplyResources(this.splitFlatButtonAddPipe, "splitFlatButtonAddPipe");
            this.splitFlatButtonAddPipe.FlatStyle = false;
            this.splitFlatButtonAddPipe.HelpTopic = null;
            this.splitFlatButtonAddPipe.Name = "splitFlatButtonAddPipe";
            this.splitFlatButtonAddPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.splitFlatButtonAddPipe.DropDownButtonClick += new System.EventHandler(this.splitFlatButtonAddPipe_DropDownButtonClick);
            this.splitFlatButtonAddPipe.ButtonClick += new System.EventHandler(this.splitFlatButtonAddPipe_ButtonClick);
            // 
            // valueBoxPipeName
            // 
            resources.ApplyResources(this.valueBoxPipeName, "valueBoxPipeName");
            this.valueBoxPipeName.ItemHeight = 20;
            this.valueBoxPipeName.Name = "valueBoxPipeName";
            this.valueBoxPipeName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxPipeName.SelectedIndexChanged += new System.EventHandler(this.valueBoxPipeName_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonRowAddPipe);
            this.groupBox1.Controls.Add(this.buttonRowDeletePipe);
            this.groupBox1.Controls.Add(this.valueBoxPipeRemarks);
            this.groupBox1.Controls.Add(this.dataGridViewPipe);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonRowAddPipe
            // 
            resources.ApplyResources(this.buttonRowAddPipe, "buttonRowAddPipe");
            this.buttonRowAddPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowAddPipe.FlatStyle = false;
            this.buttonRowAddPipe.Name = "buttonRowAddPipe";
            this.buttonRowAddPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowAddPipe.ButtonClick += new System.EventHandler(this.buttonRowAddPipe_ButtonClick);
            // 
            // buttonRowDeletePipe
            // 
            resources.ApplyResources(this.buttonRowDeletePipe, "buttonRowDeletePipe");
            this.buttonRowDeletePipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowDeletePipe.FlatStyle = false;
            this.buttonRowDeletePipe.Name = "buttonRowDeletePipe";
            this.buttonRowDeletePipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowDeletePipe.ButtonClick += new System.EventHandler(this.buttonRowDeletePipe_ButtonClick);
            // 
            // valueBoxPipeRemarks
            // 
            resources.ApplyResources(this.valueBoxPipeRemarks, "valueBoxPipeRemarks");
            this.valueBoxPipeRemarks.ItemHeight = 20;
            this.valueBoxPipeRemarks.Name = "valueBoxPipeRemarks";
            this.valueBoxPipeRemarks.ValueChanged += new System.EventHandler(this.valueBoxPipeRemarks_ValueChanged);
            // 
            // dataGridViewPipe
            // 
            resources.ApplyResources(this.dataGridViewPipe, "dataGridViewPipe");
            this.dataGridViewPipe.AllowUserToAddRows = false;
            this.dataGridViewPipe.AllowUserToResizeRows = false;
            this.dataGridViewPipe.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewPipe.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewPipe.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumnPipe1,
            this.dataGridViewTextBoxColumnPipe2});
            this.dataGridViewPipe.Name = "dataGridViewPipe";
            this.dataGridViewPipe.RowHeadersVisible = false;
            this.dataGridViewPipe.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPipe_CellEndEdit);
            this.dataGridViewPipe.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewPipe_CellValidating);
            this.dataGridViewPipe.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewPipe_EditingControlShowing);
            this.dataGridViewPipe.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewPipe_KeyDown);
            this.dataGridViewPipe.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridViewTable_CellBeginEdit);
            // 
            // dataGridViewTextBoxColumnPipe1
            // 
            this.dataGridViewTextBoxColumnPipe1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.Format = "N0";
            dataGridViewCellStyle5.NullValue = null;
            this.dataGridViewTextBoxColumnPipe1.DefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridViewTextBoxColumnPipe1.FillWeight = 34.46701F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnPipe1, "dataGridViewTextBoxColumnPipe1");
            this.dataGridViewTextBoxColumnPipe1.Name = "dataGridViewTextBoxColumnPipe1";
            this.dataGridViewTextBoxColumnPipe1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumnPipe2
            // 
            this.dataGridViewTextBoxColumnPipe2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle6.Format = "N0";
            dataGridViewCellStyle6.NullValue = null;
            this.dataGridViewTextBoxColumnPipe2.DefaultCellStyle = dataGridViewCellStyle6;
            this.dataGridViewTextBoxColumnPipe2.FillWeight = 35.53299F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnPipe2, "dataGridViewTextBoxColumnPipe2");
            this.dataGridViewTextBoxColumnPipe2.Name = "dataGridViewTextBoxColumnPipe2";
            this.dataGridViewTextBoxColumnPipe2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // buttonPurposeAssignmentPipe
            // 
            resources.ApplyResources(this.buttonPurposeAssignmentPipe, "buttonPurposeAssignmentPipe");
            this.buttonPurposeAssignmentPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPurposeAssignmentPipe.FlatStyle = false;
            this.buttonPurposeAssignmentPipe.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonPurposeAssignmentPipe.Name = "buttonPurposeAssignmentPipe";
            this.buttonPurposeAssignmentPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPurposeAssignmentPipe.ButtonClick += new System.EventHandler(this.buttonPurposeAssignmentPipe_Click);
            // 
            // tabPageRefrigerant
            // 
            resources.ApplyResources(this.tabPageRefrigerant, "tabPageRefrigerant");
            this.tabPageRefrigerant.Controls.Add(this.buttonPurposeAssignmentRefrigerantPipe);
            this.tabPageRefrigerant.Controls.Add(this.splitFlatButtonAddRefrigerantPipe);
            this.tabPageRefrigerant.Controls.Add(this.valueBoxRefrigerantPipeName);
            this.tabPageRefrigerant.Controls.Add(this.groupBox3);
            this.tabPageRefrigerant.Name = "tabPageRefrigerant";
            this.tabPageRefrigerant.UseVisualStyleBackColor = true;
            // 
            // buttonPurposeAssignmentRefrigerantPipe
            // 
            resources.ApplyResources(this.buttonPurposeAssignmentRefrigerantPipe, "buttonPurposeAssignmentRefrigerantPipe");
            this.buttonPurposeAssignmentRefrigerantPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPurposeAssignmentRefrigerantPipe.FlatStyle = false;
            this.buttonPurposeAssignmentRefrigerantPipe.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonPurposeAssignmentRefrigerantPipe.Name = "buttonPurposeAssignmentRefrigerantPipe";
            this.buttonPurposeAssignmentRefrigerantPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPurposeAssignmentRefrigerantPipe.ButtonClick += new System.EventHandler(this.buttonPurposeAssignmentRefrigerantPipe_Click);
            // 
            // splitFlatButtonAddRefrigerantPipe
            // 
            resources.ApplyResources(this.splitFlatButtonAddRefrigerantPipe, "splitFlatButtonAddRefrigerantPipe");
            this.splitFlatButtonAddRefrigerantPipe.FlatStyle = false;
            this.splitFlatButtonAddRefrigerantPipe.HelpTopic = null;
            this.splitFlatButtonAddRefrigerantPipe.Name = "splitFlatButtonAddRefrigerantPipe";
            this.splitFlatButtonAddRefrigerantPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.splitFlatButtonAddRefrigerantPipe.DropDownButtonClick += new System.EventHandler(this.splitFlatButtonAddRefrigerantPipe_DropDownButtonClick);
            this.splitFlatButtonAddRefrigerantPipe.ButtonClick += new System.EventHandler(this.splitFlatButtonAddRefrigerantPipe_ButtonClick);
            // 
            // valueBoxRefrigerantPipeName
            // 
            resources.ApplyResources(this.valueBoxRefrigerantPipeName, "valueBoxRefrigerantPipeName");
            this.valueBoxRefrigerantPipeName.ItemHeight = 20;
            this.valueBoxRefrigerantPipeName.Name = "valueBoxRefrigerantPipeName";
            this.valueBoxRefrigerantPipeName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxRefrigerantPipeName.SelectedIndexChanged += new System.EventHandler(this.valueBoxRefrigerantPipeName_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.helpIcon);
            this.groupBox3.Controls.Add(this.buttonRowAddRefrigerantPipe);
            this.groupBox3.Controls.Add(this.buttonRowDeleteRefrigerantPipe);
            this.groupBox3.Controls.Add(this.valueBoxRefrigerantPipeRemarks);
            this.groupBox3.Controls.Add(this.dataGridViewRefrigerantPipe);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // helpIcon
            // 
            resources.ApplyResources(this.helpIcon, "helpIcon");
            this.helpIcon.Name = "helpIcon";
            this.helpIcon.PageName = "SleevePurposeSettingDialog";
            // 
            // buttonRowAddRefrigerantPipe
            // 
            resources.ApplyResources(this.buttonRowAddRefrigerantPipe, "buttonRowAddRefrigerantPipe");
            this.buttonRowAddRefrigerantPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowAddRefrigerantPipe.FlatStyle = false;
            this.buttonRowAddRefrigerantPipe.Name = "buttonRowAddRefrigerantPipe";
            this.buttonRowAddRefrigerantPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowAddRefrigerantPipe.ButtonClick += new System.EventHandler(this.buttonRowAddRefrigerantPipe_ButtonClick);
            // 
            // buttonRowDeleteRefrigerantPipe
            // 
            resources.ApplyResources(this.buttonRowDeleteRefrigerantPipe, "buttonRowDeleteRefrigerantPipe");
            this.buttonRowDeleteRefrigerantPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowDeleteRefrigerantPipe.FlatStyle = false;
            this.buttonRowDeleteRefrigerantPipe.Name = "buttonRowDeleteRefrigerantPipe";
            this.buttonRowDeleteRefrigerantPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowDeleteRefrigerantPipe.ButtonClick += new System.EventHandler(this.buttonRowDeleteRefrigerantPipe_ButtonClick);
            // 
            // valueBoxRefrigerantPipeRemarks
            // 
            resources.ApplyResources(this.valueBoxRefrigerantPipeRemarks, "valueBoxRefrigerantPipeRemarks");
            this.valueBoxRefrigerantPipeRemarks.ItemHeight = 20;
            this.valueBoxRefrigerantPipeRemarks.Name = "valueBoxRefrigerantPipeRemarks";
            this.valueBoxRefrigerantPipeRemarks.ValueChanged += new System.EventHandler(this.valueBoxRefrigerantPipeRemarks_ValueChanged);
            // 
            // dataGridViewRefrigerantPipe
            // 
            resources.ApplyResources(this.dataGridViewRefrigerantPipe, "dataGridViewRefrigerantPipe");
            this.dataGridViewRefrigerantPipe.AllowUserToAddRows = false;
            this.dataGridViewRefrigerantPipe.AllowUserToResizeRows = false;
            this.dataGridViewRefrigerantPipe.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewRefrigerantPipe.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewRefrigerantPipe.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumnRefrigerantPipe1,
            this.dataGridViewTextBoxColumnRefrigerantPipe2,
            this.dataGridViewTextBoxColumnRefrigerantPipe3});
            this.dataGridViewRefrigerantPipe.Name = "dataGridViewRefrigerantPipe";
            this.dataGridViewRefrigerantPipe.RowHeadersVisible = false;
            this.dataGridViewRefrigerantPipe.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewRefrigerantPipe_CellEndEdit);
            this.dataGridViewRefrigerantPipe.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewRefrigerantPipe_CellValidating);
            this.dataGridViewRefrigerantPipe.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewRefrigerantPipe_EditingControlShowing);
            this.dataGridViewRefrigerantPipe.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewRefrigerantPipe_KeyDown);
            this.dataGridViewRefrigerantPipe.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridViewTable_CellBeginEdit);
            // 
            // dataGridViewTextBoxColumnRefrigerantPipe1
            // 
            this.dataGridViewTextBoxColumnRefrigerantPipe1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle7.Format = "N1";
            this.dataGridViewTextBoxColumnRefrigerantPipe1.DefaultCellStyle = dataGridViewCellStyle7;
            this.dataGridViewTextBoxColumnRefrigerantPipe1.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnRefrigerantPipe1, "dataGridViewTextBoxColumnRefrigerantPipe1");
            this.dataGridViewTextBoxColumnRefrigerantPipe1.Name = "dataGridViewTextBoxColumnRefrigerantPipe1";
            this.dataGridViewTextBoxColumnRefrigerantPipe1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumnRefrigerantPipe2
            // 
            this.dataGridViewTextBoxColumnRefrigerantPipe2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle8.Format = "N1";
            this.dataGridViewTextBoxColumnRefrigerantPipe2.DefaultCellStyle = dataGridViewCellStyle8;
            this.dataGridViewTextBoxColumnRefrigerantPipe2.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnRefrigerantPipe2, "dataGridViewTextBoxColumnRefrigerantPipe2");
            this.dataGridViewTextBoxColumnRefrigerantPipe2.Name = "dataGridViewTextBoxColumnRefrigerantPipe2";
            this.dataGridViewTextBoxColumnRefrigerantPipe2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumnRefrigerantPipe3
            // 
            this.dataGridViewTextBoxColumnRefrigerantPipe3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle9.Format = "N0";
            this.dataGridViewTextBoxColumnRefrigerantPipe3.DefaultCellStyle = dataGridViewCellStyle9;
            this.dataGridViewTextBoxColumnRefrigerantPipe3.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnRefrigerantPipe3, "dataGridViewTextBoxColumnRefrigerantPipe3");
            this.dataGridViewTextBoxColumnRefrigerantPipe3.Name = "dataGridViewTextBoxColumnRefrigerantPipe3";
            this.dataGridViewTextBoxColumnRefrigerantPipe3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // tabPageTwoWallPipe
            // 
            resources.ApplyResources(this.tabPageTwoWallPipe, "tabPageTwoWallPipe");
            this.tabPageTwoWallPipe.Controls.Add(this.valueBoxTwoWallPipe);
            this.tabPageTwoWallPipe.Controls.Add(this.buttonRowAddTwoWallPipe);
            this.tabPageTwoWallPipe.Controls.Add(this.buttonRowDeleteTwoWallPipe);
            this.tabPageTwoWallPipe.Controls.Add(this.dataGridViewTwoWallPipe);
            this.tabPageTwoWallPipe.Name = "tabPageTwoWallPipe";
            this.tabPageTwoWallPipe.UseVisualStyleBackColor = true;
            // 
            // valueBoxTwoWallPipe
            // 
            resources.ApplyResources(this.valueBoxTwoWallPipe, "valueBoxTwoWallPipe");
            this.valueBoxTwoWallPipe.ItemHeight = 20;
            this.valueBoxTwoWallPipe.Name = "valueBoxTwoWallPipe";
            this.valueBoxTwoWallPipe.ValueChanged += new System.EventHandler(this.valueBoxTwoWallPipe_ValueChanged);
            // 
            // buttonRowAddTwoWallPipe
            // 
            resources.ApplyResources(this.buttonRowAddTwoWallPipe, "buttonRowAddTwoWallPipe");
            this.buttonRowAddTwoWallPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowAddTwoWallPipe.FlatStyle = false;
            this.buttonRowAddTwoWallPipe.Name = "buttonRowAddTwoWallPipe";
            this.buttonRowAddTwoWallPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowAddTwoWallPipe.ButtonClick += new System.EventHandler(this.buttonRowAddTwoWallPipe_ButtonClick);
            // 
            // buttonRowDeleteTwoWallPipe
            // 
            resources.ApplyResources(this.buttonRowDeleteTwoWallPipe, "buttonRowDeleteTwoWallPipe");
            this.buttonRowDeleteTwoWallPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowDeleteTwoWallPipe.FlatStyle = false;
            this.buttonRowDeleteTwoWallPipe.Name = "buttonRowDeleteTwoWallPipe";
            this.buttonRowDeleteTwoWallPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowDeleteTwoWallPipe.ButtonClick += new System.EventHandler(this.buttonRowDeleteTwoWallPipe_ButtonClick);
            // 
            // dataGridViewTwoWallPipe
            // 
            resources.ApplyResources(this.dataGridViewTwoWallPipe, "dataGridViewTwoWallPipe");
            this.dataGridViewTwoWallPipe.AllowUserToAddRows = false;
            this.dataGridViewTwoWallPipe.AllowUserToResizeRows = false;
            this.dataGridViewTwoWallPipe.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewTwoWallPipe.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTwoWallPipe.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumnTwoWallPipe1,
            this.dataGridViewTextBoxColumnTwoWallPipe2});
            this.dataGridViewTwoWallPipe.Name = "dataGridViewTwoWallPipe";
            this.dataGridViewTwoWallPipe.RowHeadersVisible = false;
            this.dataGridViewTwoWallPipe.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTwoWallPipe_CellEndEdit);
            this.dataGridViewTwoWallPipe.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewTwoWallPipe_CellValidating);
            this.dataGridViewTwoWallPipe.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewTwoWallPipe_EditingControlShowing);
            this.dataGridViewTwoWallPipe.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewTwoWallPipe_KeyDown);
            this.dataGridViewTwoWallPipe.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridViewTable_CellBeginEdit);
            // 
            // tabPageDuct
            // 
            resources.ApplyResources(this.tabPageDuct, "tabPageDuct");
            this.tabPageDuct.Controls.Add(this.label18);
            this.tabPageDuct.Controls.Add(this.buttonPurposeAssignmentDuct);
            this.tabPageDuct.Controls.Add(this.splitFlatButtonAddDuct);
            this.tabPageDuct.Controls.Add(this.valueBoxDuctName);
            this.tabPageDuct.Controls.Add(this.groupBox5);
            this.tabPageDuct.Controls.Add(this.groupBox4);
            this.tabPageDuct.Controls.Add(this.groupBox8);
            this.tabPageDuct.Name = "tabPageDuct";
            this.tabPageDuct.UseVisualStyleBackColor = true;
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.BackColor = System.Drawing.SystemColors.WindowText;
            this.label18.Name = "label18";
            // 
            // buttonPurposeAssignmentDuct
            // 
            resources.ApplyResources(this.buttonPurposeAssignmentDuct, "buttonPurposeAssignmentDuct");
            this.buttonPurposeAssignmentDuct.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPurposeAssignmentDuct.FlatStyle = false;
            this.buttonPurposeAssignmentDuct.Name = "buttonPurposeAssignmentDuct";
            this.buttonPurposeAssignmentDuct.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPurposeAssignmentDuct.ButtonClick += new System.EventHandler(this.buttonPurposeAssignmentDuct_Click);
            // 
            // splitFlatButtonAddDuct
            // 
            resources.ApplyResources(this.splitFlatButtonAddDuct, "splitFlatButtonAddDuct");
            this.splitFlatButtonAddDuct.FlatStyle = false;
            this.splitFlatButtonAddDuct.HelpTopic = null;
            this.splitFlatButtonAddDuct.Name = "splitFlatButtonAddDuct";
            this.splitFlatButtonAddDuct.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.splitFlatButtonAddDuct.DropDownButtonClick += new System.EventHandler(this.splitFlatButtonAddDuct_DropDownButtonClick);
            this.splitFlatButtonAddDuct.ButtonClick += new System.EventHandler(this.splitFlatButtonAddDuct_ButtonClick);
            // 
            // valueBoxDuctName
            // 
            resources.ApplyResources(this.valueBoxDuctName, "valueBoxDuctName");
            this.valueBoxDuctName.ItemHeight = 20;
            this.valueBoxDuctName.Name = "valueBoxDuctName";
            this.valueBoxDuctName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxDuctName.SelectedIndexChanged += new System.EventHandler(this.valueBoxDuctName_SelectedIndexChanged);
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.valueBoxPolygon);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // valueBoxPolygon
            // 
            resources.ApplyResources(this.valueBoxPolygon, "valueBoxPolygon");
            this.valueBoxPolygon.ItemHeight = 20;
            this.valueBoxPolygon.Name = "valueBoxPolygon";
            this.valueBoxPolygon.ValueChanged += new System.EventHandler(this.valueBoxPolygon_ValueChanged);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.valueBoxRectangular);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // valueBoxRectangular
            // 
            resources.ApplyResources(this.valueBoxRectangular, "valueBoxRectangular");
            this.valueBoxRectangular.ItemHeight = 20;
            this.valueBoxRectangular.Name = "valueBoxRectangular";
            this.valueBoxRectangular.ValueChanged += new System.EventHandler(this.valueBoxRectangular_ValueChanged);
            // 
            // groupBox8
            // 
            resources.ApplyResources(this.groupBox8, "groupBox8");
            this.groupBox8.Controls.Add(this.valueBoxDuctRemarks);
            this.groupBox8.Controls.Add(this.valueBoxDuctSize);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.TabStop = false;
            // 
            // valueBoxDuctRemarks
            // 
            resources.ApplyResources(this.valueBoxDuctRemarks, "valueBoxDuctRemarks");
            this.valueBoxDuctRemarks.ItemHeight = 20;
            this.valueBoxDuctRemarks.Name = "valueBoxDuctRemarks";
            this.valueBoxDuctRemarks.ValueChanged += new System.EventHandler(this.valueBoxDuctRemarks_ValueChanged);
            // 
            // valueBoxDuctSize
            // 
            resources.ApplyResources(this.valueBoxDuctSize, "valueBoxDuctSize");
            this.valueBoxDuctSize.ItemHeight = 20;
            this.valueBoxDuctSize.Name = "valueBoxDuctSize";
            this.valueBoxDuctSize.ValueChanged += new System.EventHandler(this.valueBoxDuctSize_ValueChanged);
            // 
            // tabPageSpiralDuct
            // 
            resources.ApplyResources(this.tabPageSpiralDuct, "tabPageSpiralDuct");
            this.tabPageSpiralDuct.Controls.Add(this.buttonPurposeAssignmentSpiralDuct);
            this.tabPageSpiralDuct.Controls.Add(this.splitFlatButtonAddSpiralDuct);
            this.tabPageSpiralDuct.Controls.Add(this.valueBoxSpiralDuctName);
            this.tabPageSpiralDuct.Controls.Add(this.groupBox2);
            this.tabPageSpiralDuct.Name = "tabPageSpiralDuct";
            this.tabPageSpiralDuct.UseVisualStyleBackColor = true;
            // 
            // buttonPurposeAssignmentSpiralDuct
            // 
            resources.ApplyResources(this.buttonPurposeAssignmentSpiralDuct, "buttonPurposeAssignmentSpiralDuct");
            this.buttonPurposeAssignmentSpiralDuct.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPurposeAssignmentSpiralDuct.FlatStyle = false;
            this.buttonPurposeAssignmentSpiralDuct.Name = "buttonPurposeAssignmentSpiralDuct";
            this.buttonPurposeAssignmentSpiralDuct.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPurposeAssignmentSpiralDuct.ButtonClick += new System.EventHandler(this.buttonPurposeAssignmentSpiralDuct_Click);
            // 
            // splitFlatButtonAddSpiralDuct
            // 
            resources.ApplyResources(this.splitFlatButtonAddSpiralDuct, "splitFlatButtonAddSpiralDuct");
            this.splitFlatButtonAddSpiralDuct.FlatStyle = false;
            this.splitFlatButtonAddSpiralDuct.HelpTopic = null;
            this.splitFlatButtonAddSpiralDuct.Name = "splitFlatButtonAddSpiralDuct";
            this.splitFlatButtonAddSpiralDuct.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.splitFlatButtonAddSpiralDuct.DropDownButtonClick += new System.EventHandler(this.splitFlatButtonAddSpiralDuct_DropDownButtonClick);
            this.splitFlatButtonAddSpiralDuct.ButtonClick += new System.EventHandler(this.splitFlatButtonAddSpiralDuct_ButtonClick);
            // 
            // valueBoxSpiralDuctName
            // 
            resources.ApplyResources(this.valueBoxSpiralDuctName, "valueBoxSpiralDuctName");
            this.valueBoxSpiralDuctName.ItemHeight = 20;
            this.valueBoxSpiralDuctName.Name = "valueBoxSpiralDuctName";
            this.valueBoxSpiralDuctName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxSpiralDuctName.SelectedIndexChanged += new System.EventHandler(this.valueBoxSpiralDuctName_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.buttonRowAddSpiralDuct);
            this.groupBox2.Controls.Add(this.buttonRowDeleteSpiralDuct);
            this.groupBox2.Controls.Add(this.valueBoxSpiralDuctRemarks);
            this.groupBox2.Controls.Add(this.dataGridViewSpiralDuct);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // buttonRowAddSpiralDuct
            // 
            resources.ApplyResources(this.buttonRowAddSpiralDuct, "buttonRowAddSpiralDuct");
            this.buttonRowAddSpiralDuct.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowAddSpiralDuct.FlatStyle = false;
            this.buttonRowAddSpiralDuct.Name = "buttonRowAddSpiralDuct";
            this.buttonRowAddSpiralDuct.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowAddSpiralDuct.ButtonClick += new System.EventHandler(this.buttonRowAddSpiralDuct_ButtonClick);
            // 
            // buttonRowDeleteSpiralDuct
            // 
            resources.ApplyResources(this.buttonRowDeleteSpiralDuct, "buttonRowDeleteSpiralDuct");
            this.buttonRowDeleteSpiralDuct.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowDeleteSpiralDuct.FlatStyle = false;
            this.buttonRowDeleteSpiralDuct.Name = "buttonRowDeleteSpiralDuct";
            this.buttonRowDeleteSpiralDuct.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonRowDeleteSpiralDuct.ButtonClick += new System.EventHandler(this.buttonRowDeleteSpiralDuct_ButtonClick);
            // 
            // valueBoxSpiralDuctRemarks
            // 
            resources.ApplyResources(this.valueBoxSpiralDuctRemarks, "valueBoxSpiralDuctRemarks");
            this.valueBoxSpiralDuctRemarks.ItemHeight = 20;
            this.valueBoxSpiralDuctRemarks.Name = "valueBoxSpiralDuctRemarks";
            this.valueBoxSpiralDuctRemarks.ValueChanged += new System.EventHandler(this.valueBoxSpiralDuctRemarks_ValueChanged);
            // 
            // dataGridViewSpiralDuct
            // 
            resources.ApplyResources(this.dataGridViewSpiralDuct, "dataGridViewSpiralDuct");
            this.dataGridViewSpiralDuct.AllowUserToAddRows = false;
            this.dataGridViewSpiralDuct.AllowUserToResizeRows = false;
            this.dataGridViewSpiralDuct.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewSpiralDuct.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewSpiralDuct.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumnSpiralDuct1,
            this.dataGridViewTextBoxColumnSpiralDuct2});
            this.dataGridViewSpiralDuct.Name = "dataGridViewSpiralDuct";
            this.dataGridViewSpiralDuct.RowHeadersVisible = false;
            this.dataGridViewSpiralDuct.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewSpiralDuct_CellEndEdit);
            this.dataGridViewSpiralDuct.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewSpiralDuct_CellValidating);
            this.dataGridViewSpiralDuct.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewSpiralDuct_EditingControlShowing);
            this.dataGridViewSpiralDuct.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewSpiralDuct_KeyDown);
            this.dataGridViewSpiralDuct.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridViewTable_CellBeginEdit);
            // 
            // dataGridViewTextBoxColumnSpiralDuct1
            // 
            this.dataGridViewTextBoxColumnSpiralDuct1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle10.Format = "N0";
            dataGridViewCellStyle10.NullValue = null;
            this.dataGridViewTextBoxColumnSpiralDuct1.DefaultCellStyle = dataGridViewCellStyle10;
            this.dataGridViewTextBoxColumnSpiralDuct1.FillWeight = 35.53299F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnSpiralDuct1, "dataGridViewTextBoxColumnSpiralDuct1");
            this.dataGridViewTextBoxColumnSpiralDuct1.Name = "dataGridViewTextBoxColumnSpiralDuct1";
            this.dataGridViewTextBoxColumnSpiralDuct1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumnSpiralDuct2
            // 
            this.dataGridViewTextBoxColumnSpiralDuct2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle11.Format = "N0";
            dataGridViewCellStyle11.NullValue = null;
            this.dataGridViewTextBoxColumnSpiralDuct2.DefaultCellStyle = dataGridViewCellStyle11;
            this.dataGridViewTextBoxColumnSpiralDuct2.FillWeight = 34.46701F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnSpiralDuct2, "dataGridViewTextBoxColumnSpiralDuct2");
            this.dataGridViewTextBoxColumnSpiralDuct2.Name = "dataGridViewTextBoxColumnSpiralDuct2";
            this.dataGridViewTextBoxColumnSpiralDuct2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // tabPageElectric
            // 
            resources.ApplyResources(this.tabPageElectric, "tabPageElectric");
            this.tabPageElectric.Controls.Add(this.label21);
            this.tabPageElectric.Controls.Add(this.groupBox10);
            this.tabPageElectric.Controls.Add(this.groupBox11);
            this.tabPageElectric.Controls.Add(this.groupBox12);
            this.tabPageElectric.Controls.Add(this.groupBox13);
            this.tabPageElectric.Controls.Add(this.splitContainer13);
            this.tabPageElectric.Name = "tabPageElectric";
            this.tabPageElectric.UseVisualStyleBackColor = true;
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.BackColor = System.Drawing.SystemColors.WindowText;
            this.label21.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label21.Name = "label21";
            // 
            // groupBox10
            // 
            resources.ApplyResources(this.groupBox10, "groupBox10");
            this.groupBox10.Controls.Add(this.valueBoxCableRack);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.TabStop = false;
            // 
            // valueBoxCableRack
            // 
            resources.ApplyResources(this.valueBoxCableRack, "valueBoxCableRack");
            this.valueBoxCableRack.ItemHeight = 20;
            this.valueBoxCableRack.Name = "valueBoxCableRack";
            this.valueBoxCableRack.ValueChanged += new System.EventHandler(this.valueBoxCableRack_ValueChanged);
            // 
            // groupBox11
            // 
            resources.ApplyResources(this.groupBox11, "groupBox11");
            this.groupBox11.Controls.Add(this.valueBoxRaceway);
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.TabStop = false;
            // 
            // valueBoxRaceway
            // 
            resources.ApplyResources(this.valueBoxRaceway, "valueBoxRaceway");
            this.valueBoxRaceway.ItemHeight = 20;
            this.valueBoxRaceway.Name = "valueBoxRaceway";
            this.valueBoxRaceway.ValueChanged += new System.EventHandler(this.valueBoxRaceway_ValueChanged);
            // 
            // groupBox12
            // 
            resources.ApplyResources(this.groupBox12, "groupBox12");
            this.groupBox12.Controls.Add(this.valueBoxCableDuct);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.TabStop = false;
            // 
            // valueBoxCableDuct
            // 
            resources.ApplyResources(this.valueBoxCableDuct, "valueBoxCableDuct");
            this.valueBoxCableDuct.ItemHeight = 20;
            this.valueBoxCableDuct.Name = "valueBoxCableDuct";
            this.valueBoxCableDuct.ValueChanged += new System.EventHandler(this.valueBoxCableDuct_ValueChanged);
            // 
            // groupBox13
            // 
            resources.ApplyResources(this.groupBox13, "groupBox13");
            this.groupBox13.Controls.Add(this.valueBoxBusDuct);
            this.groupBox13.Name = "groupBox13";
            this.groupBox13.TabStop = false;
            // 
            // valueBoxBusDuct
            // 
            resources.ApplyResources(this.valueBoxBusDuct, "valueBoxBusDuct");
            this.valueBoxBusDuct.ItemHeight = 20;
            this.valueBoxBusDuct.Name = "valueBoxBusDuct";
            this.valueBoxBusDuct.ValueChanged += new System.EventHandler(this.valueBoxBusDuct_ValueChanged);
            // 
            // contextMenuStripPipe
            // 
            resources.ApplyResources(this.contextMenuStripPipe, "contextMenuStripPipe");
            this.contextMenuStripPipe.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCopyPipe,
            this.menuItemEditPipe,
            this.menuItemDeletePipe,
            this.menuItemSortPipe});
            this.contextMenuStripPipe.Name = "contextMenuStripSetting";
            // 
            // menuItemCopyPipe
            // 
            resources.ApplyResources(this.menuItemCopyPipe, "menuItemCopyPipe");
            this.menuItemCopyPipe.Name = "menuItemCopyPipe";
            this.menuItemCopyPipe.Click += new System.EventHandler(this.menuItemCopyPipe_Click);
            // 
            // menuItemEditPipe
            // 
            resources.ApplyResources(this.menuItemEditPipe, "menuItemEditPipe");
            this.menuItemEditPipe.Name = "menuItemEditPipe";
            this.menuItemEditPipe.Click += new System.EventHandler(this.menuItemEditPipe_Click);
            // 
            // menuItemDeletePipe
            // 
            resources.ApplyResources(this.menuItemDeletePipe, "menuItemDeletePipe");
            this.menuItemDeletePipe.Name = "menuItemDeletePipe";
            this.menuItemDeletePipe.Click += new System.EventHandler(this.menuItemDeletePipe_Click);
            // 
            // menuItemSortPipe
            // 
            resources.ApplyResources(this.menuItemSortPipe, "menuItemSortPipe");
            this.menuItemSortPipe.Name = "menuItemSortPipe";
            this.menuItemSortPipe.Click += new System.EventHandler(this.menuItemSortPipe_Click);
            // 
            // contextMenuStripDuct
            // 
            resources.ApplyResources(this.contextMenuStripDuct, "contextMenuStripDuct");
            this.contextMenuStripDuct.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCopyDuct,
            this.menuItemEditDuct,
            this.menuItemDeleteDuct,
            this.menuItemSortDuct});
            this.contextMenuStripDuct.Name = "contextMenuStripSetting";
            // 
            // menuItemCopyDuct
            // 
            resources.ApplyResources(this.menuItemCopyDuct, "menuItemCopyDuct");
            this.menuItemCopyDuct.Name = "menuItemCopyDuct";
            this.menuItemCopyDuct.Click += new System.EventHandler(this.menuItemCopyDuct_Click);
            // 
            // menuItemEditDuct
            // 
            resources.ApplyResources(this.menuItemEditDuct, "menuItemEditDuct");
            this.menuItemEditDuct.Name = "menuItemEditDuct";
            this.menuItemEditDuct.Click += new System.EventHandler(this.menuItemEditDuct_Click);
            // 
            // menuItemDeleteDuct
            // 
            resources.ApplyResources(this.menuItemDeleteDuct, "menuItemDeleteDuct");
            this.menuItemDeleteDuct.Name = "menuItemDeleteDuct";
            this.menuItemDeleteDuct.Click += new System.EventHandler(this.menuItemDeleteDuct_Click);
            // 
            // menuItemSortDuct
            // 
            resources.ApplyResources(this.menuItemSortDuct, "menuItemSortDuct");
            this.menuItemSortDuct.Name = "menuItemSortDuct";
            this.menuItemSortDuct.Click += new System.EventHandler(this.menuItemSortDuct_Click);
            // 
            // contextMenuStripRefrigerantPipe
            // 
            resources.ApplyResources(this.contextMenuStripRefrigerantPipe, "contextMenuStripRefrigerantPipe");
            this.contextMenuStripRefrigerantPipe.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCopyRefrigerantPipe,
            this.menuItemEditRefrigerantPipe,
            this.menuItemDeleteRefrigerantPipe,
            this.menuItemSortRefrigerantPipe});
            this.contextMenuStripRefrigerantPipe.Name = "contextMenuStripSetting";
            // 
            // menuItemCopyRefrigerantPipe
            // 
            resources.ApplyResources(this.menuItemCopyRefrigerantPipe, "menuItemCopyRefrigerantPipe");
            this.menuItemCopyRefrigerantPipe.Name = "menuItemCopyRefrigerantPipe";
            this.menuItemCopyRefrigerantPipe.Click += new System.EventHandler(this.menuItemCopyRefrigerantPipe_Click);
            // 
            // menuItemEditRefrigerantPipe
            // 
            resources.ApplyResources(this.menuItemEditRefrigerantPipe, "menuItemEditRefrigerantPipe");
            this.menuItemEditRefrigerantPipe.Name = "menuItemEditRefrigerantPipe";
            this.menuItemEditRefrigerantPipe.Click += new System.EventHandler(this.menuItemEditRefrigerantPipe_Click);
            // 
            // menuItemDeleteRefrigerantPipe
            // 
            resources.ApplyResources(this.menuItemDeleteRefrigerantPipe, "menuItemDeleteRefrigerantPipe");
            this.menuItemDeleteRefrigerantPipe.Name = "menuItemDeleteRefrigerantPipe";
            this.menuItemDeleteRefrigerantPipe.Click += new System.EventHandler(this.menuItemDeleteRefrigerantPipe_Click);
            // 
            // menuItemSortRefrigerantPipe
            // 
            resources.ApplyResources(this.menuItemSortRefrigerantPipe, "menuItemSortRefrigerantPipe");
            this.menuItemSortRefrigerantPipe.Name = "menuItemSortRefrigerantPipe";
            this.menuItemSortRefrigerantPipe.Click += new System.EventHandler(this.menuItemSortRefrigerantPipe_Click);
            // 
            // contextMenuStripSpiralDuct
            // 
            resources.ApplyResources(this.contextMenuStripSpiralDuct, "contextMenuStripSpiralDuct");
            this.contextMenuStripSpiralDuct.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCopySpiralDuct,
            this.menuItemEditSpiralDuct,
            this.menuItemDeleteSpiralDuct,
            this.menuItemSortSpiralDuct});
            this.contextMenuStripSpiralDuct.Name = "contextMenuStripSetting";
            // 
            // menuItemCopySpiralDuct
            // 
            resources.ApplyResources(this.menuItemCopySpiralDuct, "menuItemCopySpiralDuct");
            this.menuItemCopySpiralDuct.Name = "menuItemCopySpiralDuct";
            this.menuItemCopySpiralDuct.Click += new System.EventHandler(this.menuItemCopySpiralDuct_Click);
            // 
            // menuItemEditSpiralDuct
            // 
            resources.ApplyResources(this.menuItemEditSpiralDuct, "menuItemEditSpiralDuct");
            this.menuItemEditSpiralDuct.Name = "menuItemEditSpiralDuct";
            this.menuItemEditSpiralDuct.Click += new System.EventHandler(this.menuItemEditSpiralDuct_Click);
            // 
            // menuItemDeleteSpiralDuct
            // 
            resources.ApplyResources(this.menuItemDeleteSpiralDuct, "menuItemDeleteSpiralDuct");
            this.menuItemDeleteSpiralDuct.Name = "menuItemDeleteSpiralDuct";
            this.menuItemDeleteSpiralDuct.Click += new System.EventHandler(this.menuItemDeleteSpiralDuct_Click);
            // 
            // menuItemSortSpiralDuct
            // 
            resources.ApplyResources(this.menuItemSortSpiralDuct, "menuItemSortSpiralDuct");
            this.menuItemSortSpiralDuct.Name = "menuItemSortSpiralDuct";
            this.menuItemSortSpiralDuct.Click += new System.EventHandler(this.menuItemSortSpiralDuct_Click);
            // 
            // dataGridViewTextBoxColumnTwoWallPipe1
            // 
            this.dataGridViewTextBoxColumnTwoWallPipe1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle12.Format = "N0";
            dataGridViewCellStyle12.NullValue = null;
            this.dataGridViewTextBoxColumnTwoWallPipe1.DefaultCellStyle = dataGridViewCellStyle12;
            this.dataGridViewTextBoxColumnTwoWallPipe1.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnTwoWallPipe1, "dataGridViewTextBoxColumnTwoWallPipe1");
            this.dataGridViewTextBoxColumnTwoWallPipe1.Name = "dataGridViewTextBoxColumnTwoWallPipe1";
            this.dataGridViewTextBoxColumnTwoWallPipe1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumnTwoWallPipe2
            // 
            this.dataGridViewTextBoxColumnTwoWallPipe2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle13.Format = "N0";
            dataGridViewCellStyle13.NullValue = null;
            this.dataGridViewTextBoxColumnTwoWallPipe2.DefaultCellStyle = dataGridViewCellStyle13;
            this.dataGridViewTextBoxColumnTwoWallPipe2.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumnTwoWallPipe2, "dataGridViewTextBoxColumnTwoWallPipe2");
            this.dataGridViewTextBoxColumnTwoWallPipe2.Name = "dataGridViewTextBoxColumnTwoWallPipe2";
            this.dataGridViewTextBoxColumnTwoWallPipe2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // SleeveSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControl1);
            this.Name = "SleeveSettingPanel";
            this.splitContainer13.Panel1.ResumeLayout(false);
            this.splitContainer13.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer13)).EndInit();
            this.splitContainer13.ResumeLayout(false);
            this.groupBox14.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewConduitPipe)).EndInit();
            this.groupBox15.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCable)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPagePipe.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPipe)).EndInit();
            this.tabPageRefrigerant.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRefrigerantPipe)).EndInit();
            this.tabPageTwoWallPipe.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTwoWallPipe)).EndInit();
            this.tabPageDuct.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox8.ResumeLayout(false);
            this.tabPageSpiralDuct.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSpiralDuct)).EndInit();
            this.tabPageElectric.ResumeLayout(false);
            this.groupBox10.ResumeLayout(false);
            this.groupBox11.ResumeLayout(false);
            this.groupBox12.ResumeLayout(false);
            this.groupBox13.ResumeLayout(false);
            this.contextMenuStripPipe.ResumeLayout(false);
            this.contextMenuStripDuct.ResumeLayout(false);
            this.contextMenuStripRefrigerantPipe.ResumeLayout(false);
            this.contextMenuStripSpiralDuct.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
