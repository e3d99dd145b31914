namespace ValleLia.Commands.Drawing
{
    partial class OptionLayersSettingPanel
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Drawing.OptionLayersSettingPanel));
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column14 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column16 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column17 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PastetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editLayerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.GeneralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ArchitectrueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AirPipeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AirDuctToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SanitaryPipeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExtinctionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ElectricToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createLayerButton = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonGeneral = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonArchitecture = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonFacility = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonGroup = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonAir = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonSanitary = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonElectric = new ValleLia.Forms.Controls.FlatRadioButton();
            this.buttonPlus = new ValleLia.Forms.Controls.FlatButton();
            this.buttonMinus = new ValleLia.Forms.Controls.FlatButton();
            this.buttonEditGroup = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDel = new ValleLia.Forms.Controls.FlatButton();
            this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.panel1 = new System.Windows.Forms.Panel();
            this.addSetButton = new ValleLia.Forms.Controls.SplitFlatButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.layerSetContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copySetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.loadSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.dataGridViewContextMenuStrip.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.layerSetContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column4,
            this.Column5,
            this.Column9,
            this.Column14,
            this.Column6,
            this.Column7,
            this.Column16,
            this.Column17,
            this.Column12});
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView.EnabledCellDrag = true;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.CellDrag += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDrag);
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView_CellBeginEdit);
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
            this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
            this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseClick);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
            this.dataGridView.ColumnDividerDoubleClick += new System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(this.dataGridView_ColumnDividerDoubleClick);
            this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseClick);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            this.dataGridView.DragDrop += new System.Windows.Forms.DragEventHandler(this.dataGridView_DragDrop);
            this.dataGridView.DragEnter += new System.Windows.Forms.DragEventHandler(this.dataGridView_DragEnter);
            this.dataGridView.DragOver += new System.Windows.Forms.DragEventHandler(this.dataGridView_DragOver);
            this.dataGridView.DragLeave += new System.EventHandler(this.dataGridView_DragLeave);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
            // 
            // Column1
            // 
            this.Column1.FillWeight = 11.66353F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column4
            // 
            this.Column4.FillWeight = 5.831767F;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column5
            // 
            this.Column5.FillWeight = 5.831767F;
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column9
            // 
            resources.ApplyResources(this.Column9, "Column9");
            this.Column9.Name = "Column9";
            this.Column9.ReadOnly = true;
            this.Column9.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column14
            // 
            resources.ApplyResources(this.Column14, "Column14");
            this.Column14.Name = "Column14";
            this.Column14.ReadOnly = true;
            this.Column14.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column6
            // 
            this.Column6.FillWeight = 11.66353F;
            resources.ApplyResources(this.Column6, "Column6");
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            this.Column6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column7
            // 
            this.Column7.FillWeight = 11.66353F;
            resources.ApplyResources(this.Column7, "Column7");
            this.Column7.Name = "Column7";
            this.Column7.ReadOnly = true;
            this.Column7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column16
            // 
            resources.ApplyResources(this.Column16, "Column16");
            this.Column16.Name = "Column16";
            this.Column16.ReadOnly = true;
            this.Column16.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column17
            // 
            resources.ApplyResources(this.Column17, "Column17");
            this.Column17.Name = "Column17";
            this.Column17.ReadOnly = true;
            this.Column17.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Column12
            // 
            resources.ApplyResources(this.Column12, "Column12");
            this.Column12.Name = "Column12";
            this.Column12.ReadOnly = true;
            this.Column12.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // dataGridViewContextMenuStrip
            // 
            resources.ApplyResources(this.dataGridViewContextMenuStrip, "dataGridViewContextMenuStrip");
            this.dataGridViewContextMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dataGridViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CopyToolStripMenuItem,
            this.PastetoolStripMenuItem,
            this.editLayerMenuItem,
            this.ToolStripMenuItemGroup,
            this.deleteMenuItem,
            this.toolStripSeparator5,
            this.GeneralToolStripMenuItem,
            this.ArchitectrueToolStripMenuItem,
            this.AirPipeToolStripMenuItem,
            this.AirDuctToolStripMenuItem,
            this.SanitaryPipeToolStripMenuItem,
            this.ExtinctionToolStripMenuItem,
            this.GasToolStripMenuItem,
            this.ElectricToolStripMenuItem});
            this.dataGridViewContextMenuStrip.Name = "contextMenuStrip";
            this.dataGridViewContextMenuStrip.ShowImageMargin = false;
            this.dataGridViewContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.dataGridViewContextMenuStrip_Opening);
            // 
            // CopyToolStripMenuItem
            // 
            resources.ApplyResources(this.CopyToolStripMenuItem, "CopyToolStripMenuItem");
            this.CopyToolStripMenuItem.Name = "CopyToolStripMenuItem";
            this.CopyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
            // 
            // PastetoolStripMenuItem
            // 
            resources.ApplyResources(this.PastetoolStripMenuItem, "PastetoolStripMenuItem");
            this.PastetoolStripMenuItem.Name = "PastetoolStripMenuItem";
            this.PastetoolStripMenuItem.Click += new System.EventHandler(this.PastetoolStripMenuItem_Click);
            // 
            // editLayerMenuItem
            // 
            resources.ApplyResources(this.editLayerMenuItem, "editLayerMenuItem");
            this.editLayerMenuItem.Name = "editLayerMenuItem";
            this.editLayerMenuItem.Click += new System.EventHandler(this.editLayerMenuItem_Click);
            // 
            // ToolStripMenuItemGroup
            // 
            resources.ApplyResources(this.ToolStripMenuItemGroup, "ToolStripMenuItemGroup");
            this.ToolStripMenuItemGroup.Name = "ToolStripMenuItemGroup";
            this.ToolStripMenuItemGroup.Click += new System.EventHandler(this.ToolStripMenuItemGroup_Click);
            // 
            // deleteMenuItem
            // 
            resources.ApplyResources(this.deleteMenuItem, "deleteMenuItem");
            this.deleteMenuItem.Name = "deleteMenuItem";
            this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // GeneralToolStripMenuItem
            // 
            resources.ApplyResources(this.GeneralToolStripMenuItem, "GeneralToolStripMenuItem");
            this.GeneralToolStripMenuItem.Name = "GeneralToolStripMenuItem";
            this.GeneralToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // ArchitectrueToolStripMenuItem
            // 
            resources.ApplyResources(this.ArchitectrueToolStripMenuItem, "ArchitectrueToolStripMenuItem");
            this.ArchitectrueToolStripMenuItem.Name = "ArchitectrueToolStripMenuItem";
            this.ArchitectrueToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // AirPipeToolStripMenuItem
            // 
            resources.ApplyResources(this.AirPipeToolStripMenuItem, "AirPipeToolStripMenuItem");
            this.AirPipeToolStripMenuItem.Name = "AirPipeToolStripMenuItem";
            this.AirPipeToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // AirDuctToolStripMenuItem
            // 
            resources.ApplyResources(this.AirDuctToolStripMenuItem, "AirDuctToolStripMenuItem");
            this.AirDuctToolStripMenuItem.Name = "AirDuctToolStripMenuItem";
            this.AirDuctToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // SanitaryPipeToolStripMenuItem
            // 
            resources.ApplyResources(this.SanitaryPipeToolStripMenuItem, "SanitaryPipeToolStripMenuItem");
            this.SanitaryPipeToolStripMenuItem.Name = "SanitaryPipeToolStripMenuItem";
            this.SanitaryPipeToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // ExtinctionToolStripMenuItem
            // 
            resources.ApplyResources(this.ExtinctionToolStripMenuItem, "ExtinctionToolStripMenuItem");
            this.ExtinctionToolStripMenuItem.Name = "ExtinctionToolStripMenuItem";
            this.ExtinctionToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // GasToolStripMenuItem
            // 
            resources.ApplyResources(this.GasToolStripMenuItem, "GasToolStripMenuItem");
            this.GasToolStripMenuItem.Name = "GasToolStripMenuItem";
            this.GasToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // ElectricToolStripMenuItem
            // 
            resources.ApplyResources(this.ElectricToolStripMenuItem, "ElectricToolStripMenuItem");
            this.ElectricToolStripMenuItem.Name = "ElectricToolStripMenuItem";
            this.ElectricToolStripMenuItem.Click += new System.EventHandler(this.dataGridViewContextMenuStripDivision_Click);
            // 
            // createLayerButton
            // 
            resources.ApplyResources(this.createLayerButton, "createLayerButton");
            this.createLayerButton.ButtonImageKey = "CreateLayer";
            this.createLayerButton.FlatStyle = false;
            this.createLayerButton.Name = "createLayerButton";
            this.createLayerButton.ShowImage = true;
            this.createLayerButton.ButtonClick += new System.EventHandler(this.createLayerButton_Click);
            // 
            // radioButtonGeneral
            // 
            resources.ApplyResources(this.radioButtonGeneral, "radioButtonGeneral");
            this.radioButtonGeneral.Name = "radioButtonGeneral";
            this.radioButtonGeneral.TabStop = true;
            this.radioButtonGeneral.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonArchitecture
            // 
            resources.ApplyResources(this.radioButtonArchitecture, "radioButtonArchitecture");
            this.radioButtonArchitecture.Name = "radioButtonArchitecture";
            this.radioButtonArchitecture.TabStop = true;
            this.radioButtonArchitecture.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonFacility
            // 
            resources.ApplyResources(this.radioButtonFacility, "radioButtonFacility");
            this.radioButtonFacility.Name = "radioButtonFacility";
            this.radioButtonFacility.TabStop = true;
            this.radioButtonFacility.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonGroup
            // 
            resources.ApplyResources(this.radioButtonGroup, "radioButtonGroup");
            this.radioButtonGroup.ButtonImageKey = "Group";
            this.radioButtonGroup.Checked = true;
            this.radioButtonGroup.ImageOffset = 6;
            this.radioButtonGroup.Name = "radioButtonGroup";
            this.radioButtonGroup.ShowImage = true;
            this.radioButtonGroup.TabStop = true;
            this.radioButtonGroup.TextAlignmentedLeft = true;
            this.radioButtonGroup.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonAir
            // 
            resources.ApplyResources(this.radioButtonAir, "radioButtonAir");
            this.radioButtonAir.Name = "radioButtonAir";
            this.radioButtonAir.TabStop = true;
            this.radioButtonAir.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonSanitary
            // 
            resources.ApplyResources(this.radioButtonSanitary, "radioButtonSanitary");
            this.radioButtonSanitary.Name = "radioButtonSanitary";
            this.radioButtonSanitary.TabStop = true;
            this.radioButtonSanitary.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonElectric
            // 
            resources.ApplyResources(this.radioButtonElectric, "radioButtonElectric");
            this.radioButtonElectric.Name = "radioButtonElectric";
            this.radioButtonElectric.TabStop = true;
            this.radioButtonElectric.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // buttonPlus
            // 
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.ButtonImageKey = "FolderPlus";
            this.buttonPlus.FlatStyle = false;
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.ShowImage = true;
            this.buttonPlus.ShowText = false;
            this.buttonPlus.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonPlus.ButtonClick += new System.EventHandler(this.buttonPlus_Click);
            // 
            // buttonMinus
            // 
            resources.ApplyResources(this.buttonMinus, "buttonMinus");
            this.buttonMinus.ButtonImageKey = "FolderMinus";
            this.buttonMinus.FlatStyle = false;
            this.buttonMinus.Name = "buttonMinus";
            this.buttonMinus.ShowImage = true;
            this.buttonMinus.ShowText = false;
            this.buttonMinus.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonMinus.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonMinus.ButtonClick += new System.EventHandler(this.buttonMinus_Click);
            // 
            // buttonEditGroup
            // 
            resources.ApplyResources(this.buttonEditGroup, "buttonEditGroup");
            this.buttonEditGroup.FlatStyle = false;
            this.buttonEditGroup.Name = "buttonEditGroup";
            this.buttonEditGroup.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEditGroup.ButtonClick += new System.EventHandler(this.buttonEditGroup_Click);
            // 
            // flatButtonDel
            // 
            resources.ApplyResources(this.flatButtonDel, "flatButtonDel");
            this.flatButtonDel.ButtonImageKey = "Delete";
            this.flatButtonDel.FlatStyle = false;
            this.flatButtonDel.Name = "flatButtonDel";
            this.flatButtonDel.ShowImage = true;
            this.flatButtonDel.ButtonClick += new System.EventHandler(this.flatButtonDel_ButtonClick);
            // 
            // comboBoxWithHeadline1
            // 
            resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
            this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
            this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline1_SelectedIndexChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.addSetButton);
            this.panel1.Controls.Add(this.comboBoxWithHeadline1);
            this.panel1.Name = "panel1";
            // 
            // addSetButton
            // 
            resources.ApplyResources(this.addSetButton, "addSetButton");
            this.addSetButton.FlatStyle = false;
            this.addSetButton.HelpTopic = null;
            this.addSetButton.Name = "addSetButton";
            this.addSetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.addSetButton.DropDownButtonClick += new System.EventHandler(this.AddSetButton_DropDownButtonClick);
            this.addSetButton.ButtonClick += new System.EventHandler(this.AddSetButton_ButtonClick);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.dataGridView);
            this.groupBox1.Controls.Add(this.radioButtonGeneral);
            this.groupBox1.Controls.Add(this.radioButtonSanitary);
            this.groupBox1.Controls.Add(this.flatButtonDel);
            this.groupBox1.Controls.Add(this.radioButtonAir);
            this.groupBox1.Controls.Add(this.createLayerButton);
            this.groupBox1.Controls.Add(this.buttonMinus);
            this.groupBox1.Controls.Add(this.radioButtonFacility);
            this.groupBox1.Controls.Add(this.buttonPlus);
            this.groupBox1.Controls.Add(this.radioButtonGroup);
            this.groupBox1.Controls.Add(this.buttonEditGroup);
            this.groupBox1.Controls.Add(this.radioButtonElectric);
            this.groupBox1.Controls.Add(this.radioButtonArchitecture);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // layerSetContextMenuStrip
            // 
            resources.ApplyResources(this.layerSetContextMenuStrip, "layerSetContextMenuStrip");
            this.layerSetContextMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.layerSetContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copySetToolStripMenuItem,
            this.editSetToolStripMenuItem,
            this.sortSetToolStripMenuItem,
            this.deleteSetToolStripMenuItem,
            this.toolStripMenuItem1,
            this.loadSetToolStripMenuItem,
            this.saveSetToolStripMenuItem});
            this.layerSetContextMenuStrip.Name = "contextMenuStripSetting";
            // 
            // copySetToolStripMenuItem
            // 
            resources.ApplyResources(this.copySetToolStripMenuItem, "copySetToolStripMenuItem");
            this.copySetToolStripMenuItem.Name = "copySetToolStripMenuItem";
            this.copySetToolStripMenuItem.Click += new System.EventHandler(this.CopySetToolStripMenuItem_Click);
            // 
            // editSetToolStripMenuItem
            // 
            resources.ApplyResources(this.editSetToolStripMenuItem, "editSetToolStripMenuItem");
            this.editSetToolStripMenuItem.Name = "editSetToolStripMenuItem";
            this.editSetToolStripMenuItem.Click += new System.EventHandler(this.EditSetToolStripMenuItem_Click);
            // 
            // sortSetToolStripMenuItem
            // 
            resources.ApplyResources(this.sortSetToolStripMenuItem, "sortSetToolStripMenuItem");
            this.sortSetToolStripMenuItem.Name = "sortSetToolStripMenuItem";
            this.sortSetToolStripMenuItem.Click += new System.EventHandler(this.sortSetToolStripMenuItem_Click);
            // 
            // deleteSetToolStripMenuItem
            // 
            resources.ApplyResources(this.deleteSetToolStripMenuItem, "deleteSetToolStripMenuItem");
            this.deleteSetToolStripMenuItem.Name = "deleteSetToolStripMenuItem";
            this.deleteSetToolStripMenuItem.Click += new System.EventHandler(this.DeleteSetToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // loadSetToolStripMenuItem
            // 
            resources.ApplyResources(this.loadSetToolStripMenuItem, "loadSetToolStripMenuItem");
            this.loadSetToolStripMenuItem.Name = "loadSetToolStripMenuItem";
            this.loadSetToolStripMenuItem.Click += new System.EventHandler(this.LoadSetToolStripMenuItem_Click);
            // 
            // saveSetToolStripMenuItem
            // 
            resources.ApplyResources(this.saveSetToolStripMenuItem, "saveSetToolStripMenuItem");
            this.saveSetToolStripMenuItem.Name = "saveSetToolStripMenuItem";
            this.saveSetToolStripMenuItem.Click += new System.EventHandler(this.SaveSetToolStripMenuItem_Click);
            // 
            // OptionLayersSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox1);
            this.Name = "OptionLayersSettingPanel";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.dataGridViewContextMenuStrip.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.layerSetContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
