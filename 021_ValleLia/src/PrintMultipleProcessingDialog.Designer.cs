namespace ValleLia
{
		partial class PrintMultipleProcessingDialog
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintMultipleProcessingDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxPrinter = new System.Windows.Forms.ComboBox();
			this.buttonProperty = new System.Windows.Forms.Button();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.checkBoxPrintFloating = new System.Windows.Forms.CheckBox();
			this.checkBoxFlowDirection = new System.Windows.Forms.CheckBox();
			this.checkBoxExternalColor = new System.Windows.Forms.CheckBox();
			this.checkBoxPrintOriginalColor = new System.Windows.Forms.CheckBox();
			this.checkBoxChangeScale = new System.Windows.Forms.CheckBox();
			this.imageButtonGrayScale = new ValleLia.Forms.Controls.ImageButton();
			this.radioButtonGrayScale = new System.Windows.Forms.RadioButton();
			this.imageButtonColor = new ValleLia.Forms.Controls.ImageButton();
			this.imageButtonBlack = new ValleLia.Forms.Controls.ImageButton();
			this.radioButtonColor = new System.Windows.Forms.RadioButton();
			this.checkBoxPaint = new System.Windows.Forms.CheckBox();
			this.radioButtonBlack = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioButtonYoko = new System.Windows.Forms.RadioButton();
			this.radioButtonTate = new System.Windows.Forms.RadioButton();
			this.label5 = new System.Windows.Forms.Label();
			this.numericUpDownNum = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxTray = new System.Windows.Forms.ComboBox();
			this.comboBoxSize = new System.Windows.Forms.ComboBox();
			this.label14 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButtonScale3 = new System.Windows.Forms.RadioButton();
			this.radioButtonScale0 = new System.Windows.Forms.RadioButton();
			this.dataGridViewPlan = new ValleLia.Forms.Controls.DataGridView();
			this.ColumnCheck = new System.Windows.Forms.DataGridViewImageColumn();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnLayout = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnPaper = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnMark = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonAdd = new ValleLia.Forms.Controls.SplitFlatButton();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.checkBoxMark1 = new System.Windows.Forms.CheckBox();
			this.checkBoxMark2 = new System.Windows.Forms.CheckBox();
			this.checkBoxMark3 = new System.Windows.Forms.CheckBox();
			this.checkBoxMark4 = new System.Windows.Forms.CheckBox();
			this.buttonClear = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
			this.checkBoxSortSize = new System.Windows.Forms.CheckBox();
			this.comboBoxSortSize = new System.Windows.Forms.ComboBox();
			this.buttonSetOffset = new System.Windows.Forms.Button();
			this.contextMenuStripAdd = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemAddFolder = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonSelectAllOff = new System.Windows.Forms.Button();
			this.buttonSelectAll = new System.Windows.Forms.Button();
			this.labelProgressMessage2 = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.labelProgressMessage = new System.Windows.Forms.Label();
			this.labelPlanNum = new System.Windows.Forms.Label();
			this.buttonSetPen = new System.Windows.Forms.Button();
			this.groupBox5.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPlan)).BeginInit();
			this.groupBox3.SuspendLayout();
			this.contextMenuStripAdd.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxPrinter
			// 
			resources.ApplyResources(this.comboBoxPrinter, "comboBoxPrinter");
			this.comboBoxPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPrinter.FormattingEnabled = true;
			this.comboBoxPrinter.Name = "comboBoxPrinter";
			this.comboBoxPrinter.SelectedIndexChanged += new System.EventHandler(this.comboBoxPrinter_SelectedIndexChanged);
			// 
			// buttonProperty
			// 
			resources.ApplyResources(this.buttonProperty, "buttonProperty");
			this.buttonProperty.Name = "buttonProperty";
			this.buttonProperty.UseVisualStyleBackColor = true;
			this.buttonProperty.Click += new System.EventHandler(this.buttonProperty_Click);
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.checkBoxPrintFloating);
			this.groupBox5.Controls.Add(this.checkBoxFlowDirection);
			this.groupBox5.Controls.Add(this.checkBoxExternalColor);
			this.groupBox5.Controls.Add(this.checkBoxPrintOriginalColor);
			this.groupBox5.Controls.Add(this.checkBoxChangeScale);
			this.groupBox5.Controls.Add(this.imageButtonGrayScale);
			this.groupBox5.Controls.Add(this.radioButtonGrayScale);
			this.groupBox5.Controls.Add(this.imageButtonColor);
			this.groupBox5.Controls.Add(this.imageButtonBlack);
			this.groupBox5.Controls.Add(this.radioButtonColor);
			this.groupBox5.Controls.Add(this.checkBoxPaint);
			this.groupBox5.Controls.Add(this.radioButtonBlack);
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// checkBoxPrintFloating
			// 
			resources.ApplyResources(this.checkBoxPrintFloating, "checkBoxPrintFloating");
			this.checkBoxPrintFloating.Checked = true;
			this.checkBoxPrintFloating.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxPrintFloating.Name = "checkBoxPrintFloating";
			this.checkBoxPrintFloating.UseVisualStyleBackColor = true;
			// 
			// checkBoxFlowDirection
			// 
			resources.ApplyResources(this.checkBoxFlowDirection, "checkBoxFlowDirection");
			this.checkBoxFlowDirection.Name = "checkBoxFlowDirection";
			this.checkBoxFlowDirection.UseVisualStyleBackColor = true;
			// 
			// checkBoxExternalColor
			// 
			resources.ApplyResources(this.checkBoxExternalColor, "checkBoxExternalColor");
			this.checkBoxExternalColor.Checked = true;
			this.checkBoxExternalColor.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxExternalColor.Name = "checkBoxExternalColor";
			this.checkBoxExternalColor.UseVisualStyleBackColor = true;
			// 
			// checkBoxPrintOriginalColor
			// 
			resources.ApplyResources(this.checkBoxPrintOriginalColor, "checkBoxPrintOriginalColor");
			this.checkBoxPrintOriginalColor.Checked = true;
			this.checkBoxPrintOriginalColor.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxPrintOriginalColor.Name = "checkBoxPrintOriginalColor";
			this.checkBoxPrintOriginalColor.UseVisualStyleBackColor = true;
			// 
			// checkBoxChangeScale
			// 
			resources.ApplyResources(this.checkBoxChangeScale, "checkBoxChangeScale");
			this.checkBoxChangeScale.Checked = true;
			this.checkBoxChangeScale.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxChangeScale.Name = "checkBoxChangeScale";
			this.checkBoxChangeScale.UseVisualStyleBackColor = true;
			// 
			// imageButtonGrayScale
			// 
			resources.ApplyResources(this.imageButtonGrayScale, "imageButtonGrayScale");
			this.imageButtonGrayScale.Name = "imageButtonGrayScale";
			this.imageButtonGrayScale.ButtonClick += new System.EventHandler(this.imageButtonGrayScale_Click);
			// 
			// radioButtonGrayScale
			// 
			resources.ApplyResources(this.radioButtonGrayScale, "radioButtonGrayScale");
			this.radioButtonGrayScale.Name = "radioButtonGrayScale";
			this.radioButtonGrayScale.UseVisualStyleBackColor = true;
			this.radioButtonGrayScale.CheckedChanged += new System.EventHandler(this.RadioButtonPrintColor_CheckedChanged);
			// 
			// imageButtonColor
			// 
			resources.ApplyResources(this.imageButtonColor, "imageButtonColor");
			this.imageButtonColor.Name = "imageButtonColor";
			this.imageButtonColor.ButtonClick += new System.EventHandler(this.imageButtonColor_Click);
			// 
			// imageButtonBlack
			// 
			resources.ApplyResources(this.imageButtonBlack, "imageButtonBlack");
			this.imageButtonBlack.Name = "imageButtonBlack";
			this.imageButtonBlack.ButtonClick += new System.EventHandler(this.imageButtonBlack_Click);
			// 
			// radioButtonColor
			// 
			resources.ApplyResources(this.radioButtonColor, "radioButtonColor");
			this.radioButtonColor.Name = "radioButtonColor";
			this.radioButtonColor.UseVisualStyleBackColor = true;
			this.radioButtonColor.CheckedChanged += new System.EventHandler(this.RadioButtonPrintColor_CheckedChanged);
			// 
			// checkBoxPaint
			// 
			resources.ApplyResources(this.checkBoxPaint, "checkBoxPaint");
			this.checkBoxPaint.Checked = true;
			this.checkBoxPaint.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxPaint.Name = "checkBoxPaint";
			this.checkBoxPaint.UseVisualStyleBackColor = true;
			// 
			// radioButtonBlack
			// 
			resources.ApplyResources(this.radioButtonBlack, "radioButtonBlack");
			this.radioButtonBlack.Checked = true;
			this.radioButtonBlack.Name = "radioButtonBlack";
			this.radioButtonBlack.TabStop = true;
			this.radioButtonBlack.UseVisualStyleBackColor = true;
			this.radioButtonBlack.CheckedChanged += new System.EventHandler(this.RadioButtonPrintColor_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioButtonYoko);
			this.groupBox2.Controls.Add(this.radioButtonTate);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.numericUpDownNum);
			this.groupBox2.Controls.Add(this.comboBoxTray);
			this.groupBox2.Controls.Add(this.comboBoxSize);
			this.groupBox2.Controls.Add(this.label14);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label6);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// radioButtonYoko
			// 
			resources.ApplyResources(this.radioButtonYoko, "radioButtonYoko");
			this.radioButtonYoko.Checked = true;
			this.radioButtonYoko.Name = "radioButtonYoko";
			this.radioButtonYoko.TabStop = true;
			this.radioButtonYoko.UseVisualStyleBackColor = true;
			// 
			// radioButtonTate
			// 
			resources.ApplyResources(this.radioButtonTate, "radioButtonTate");
			this.radioButtonTate.Name = "radioButtonTate";
			this.radioButtonTate.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// numericUpDownNum
			// 
			resources.ApplyResources(this.numericUpDownNum, "numericUpDownNum");
			this.numericUpDownNum.BoxOnly = true;
			this.numericUpDownNum.Name = "numericUpDownNum";
			this.numericUpDownNum.Style = ValleLia.Forms.Controls.ValueBoxStyle.IntegerStyleUpDown;
			this.numericUpDownNum.UpDownMaximum = 999;
			this.numericUpDownNum.UpDownMinimum = 1;
			this.numericUpDownNum.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			// 
			// comboBoxTray
			// 
			resources.ApplyResources(this.comboBoxTray, "comboBoxTray");
			this.comboBoxTray.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTray.FormattingEnabled = true;
			this.comboBoxTray.Name = "comboBoxTray";
			// 
			// comboBoxSize
			// 
			resources.ApplyResources(this.comboBoxSize, "comboBoxSize");
			this.comboBoxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSize.FormattingEnabled = true;
			this.comboBoxSize.Name = "comboBoxSize";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButtonScale3);
			this.groupBox1.Controls.Add(this.radioButtonScale0);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// radioButtonScale3
			// 
			resources.ApplyResources(this.radioButtonScale3, "radioButtonScale3");
			this.radioButtonScale3.Name = "radioButtonScale3";
			this.radioButtonScale3.UseVisualStyleBackColor = true;
			// 
			// radioButtonScale0
			// 
			resources.ApplyResources(this.radioButtonScale0, "radioButtonScale0");
			this.radioButtonScale0.Checked = true;
			this.radioButtonScale0.Name = "radioButtonScale0";
			this.radioButtonScale0.TabStop = true;
			this.radioButtonScale0.UseVisualStyleBackColor = true;
			// 
			// dataGridViewPlan
			// 
			this.dataGridViewPlan.AllowUserToAddRows = false;
			this.dataGridViewPlan.AllowUserToDeleteRows = false;
			this.dataGridViewPlan.AllowUserToResizeRows = false;
			this.dataGridViewPlan.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			this.dataGridViewPlan.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewPlan.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnCheck,
            this.Column1,
            this.ColumnPath,
            this.ColumnFileName,
            this.ColumnLayout,
            this.ColumnPaper,
            this.ColumnMark,
            this.Column3,
            this.Column4,
            this.Column2});
			this.dataGridViewPlan.DisplayDisabled = false;
			resources.ApplyResources(this.dataGridViewPlan, "dataGridViewPlan");
			this.dataGridViewPlan.Name = "dataGridViewPlan";
			this.dataGridViewPlan.NotSelectColumns = new int[] {
        0};
			this.dataGridViewPlan.RowHeadersVisible = false;
			this.dataGridViewPlan.RowHeightTemplate = 21;
			this.dataGridViewPlan.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewPlan.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewPlan_NotSelectColumnCellClick);
			this.dataGridViewPlan.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewPlan_CellPainting);
			// 
			// ColumnCheck
			// 
			this.ColumnCheck.Frozen = true;
			resources.ApplyResources(this.ColumnCheck, "ColumnCheck");
			this.ColumnCheck.Name = "ColumnCheck";
			this.ColumnCheck.ReadOnly = true;
			this.ColumnCheck.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			// 
			// ColumnPath
			// 
			this.ColumnPath.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
			resources.ApplyResources(this.ColumnPath, "ColumnPath");
			this.ColumnPath.Name = "ColumnPath";
			this.ColumnPath.ReadOnly = true;
			// 
			// ColumnFileName
			// 
			resources.ApplyResources(this.ColumnFileName, "ColumnFileName");
			this.ColumnFileName.Name = "ColumnFileName";
			this.ColumnFileName.ReadOnly = true;
			// 
			// ColumnLayout
			// 
			resources.ApplyResources(this.ColumnLayout, "ColumnLayout");
			this.ColumnLayout.Name = "ColumnLayout";
			this.ColumnLayout.ReadOnly = true;
			// 
			// ColumnPaper
			// 
			this.ColumnPaper.FillWeight = 80F;
			resources.ApplyResources(this.ColumnPaper, "ColumnPaper");
			this.ColumnPaper.Name = "ColumnPaper";
			this.ColumnPaper.ReadOnly = true;
			// 
			// ColumnMark
			// 
			this.ColumnMark.FillWeight = 60F;
			resources.ApplyResources(this.ColumnMark, "ColumnMark");
			this.ColumnMark.Name = "ColumnMark";
			this.ColumnMark.ReadOnly = true;
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// 
			// Column4
			// 
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// buttonClose
			// 
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.FlatStyle = false;
			this.buttonAdd.HelpTopic = null;
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.center;
			this.buttonAdd.DropDownButtonClick += new System.EventHandler(this.buttonAdd_DropDownButtonClick);
			this.buttonAdd.ButtonClick += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonDelete
			// 
			resources.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// checkBoxMark1
			// 
			resources.ApplyResources(this.checkBoxMark1, "checkBoxMark1");
			this.checkBoxMark1.Checked = true;
			this.checkBoxMark1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMark1.Name = "checkBoxMark1";
			this.checkBoxMark1.UseVisualStyleBackColor = true;
			this.checkBoxMark1.CheckedChanged += new System.EventHandler(this.checkBoxMark1_CheckedChanged);
			// 
			// checkBoxMark2
			// 
			resources.ApplyResources(this.checkBoxMark2, "checkBoxMark2");
			this.checkBoxMark2.Checked = true;
			this.checkBoxMark2.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMark2.Name = "checkBoxMark2";
			this.checkBoxMark2.UseVisualStyleBackColor = true;
			this.checkBoxMark2.CheckedChanged += new System.EventHandler(this.checkBoxMark2_CheckedChanged);
			// 
			// checkBoxMark3
			// 
			resources.ApplyResources(this.checkBoxMark3, "checkBoxMark3");
			this.checkBoxMark3.Checked = true;
			this.checkBoxMark3.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMark3.Name = "checkBoxMark3";
			this.checkBoxMark3.UseVisualStyleBackColor = true;
			this.checkBoxMark3.CheckedChanged += new System.EventHandler(this.checkBoxMark3_CheckedChanged);
			// 
			// checkBoxMark4
			// 
			resources.ApplyResources(this.checkBoxMark4, "checkBoxMark4");
			this.checkBoxMark4.Checked = true;
			this.checkBoxMark4.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMark4.Name = "checkBoxMark4";
			this.checkBoxMark4.UseVisualStyleBackColor = true;
			this.checkBoxMark4.CheckedChanged += new System.EventHandler(this.checkBoxMark4_CheckedChanged);
			// 
			// buttonClear
			// 
			resources.ApplyResources(this.buttonClear, "buttonClear");
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.UseVisualStyleBackColor = true;
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.helpIcon2);
			this.groupBox3.Controls.Add(this.checkBoxSortSize);
			this.groupBox3.Controls.Add(this.checkBoxMark4);
			this.groupBox3.Controls.Add(this.checkBoxMark2);
			this.groupBox3.Controls.Add(this.checkBoxMark1);
			this.groupBox3.Controls.Add(this.checkBoxMark3);
			this.groupBox3.Controls.Add(this.comboBoxSortSize);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// helpIcon2
			// 
			resources.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "PrintMultipleProcessingDialog_1";
			// 
			// checkBoxSortSize
			// 
			resources.ApplyResources(this.checkBoxSortSize, "checkBoxSortSize");
			this.checkBoxSortSize.Name = "checkBoxSortSize";
			this.checkBoxSortSize.UseVisualStyleBackColor = true;
			this.checkBoxSortSize.CheckedChanged += new System.EventHandler(this.checkBoxSortSize_CheckedChanged);
			// 
			// comboBoxSortSize
			// 
			resources.ApplyResources(this.comboBoxSortSize, "comboBoxSortSize");
			this.comboBoxSortSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSortSize.FormattingEnabled = true;
			this.comboBoxSortSize.Name = "comboBoxSortSize";
			this.comboBoxSortSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxSortSize_SelectedIndexChanged);
			// 
			// buttonSetOffset
			// 
			resources.ApplyResources(this.buttonSetOffset, "buttonSetOffset");
			this.buttonSetOffset.Name = "buttonSetOffset";
			this.buttonSetOffset.UseVisualStyleBackColor = true;
			this.buttonSetOffset.Click += new System.EventHandler(this.buttonSetOffset_Click);
			// 
			// contextMenuStripAdd
			// 
			resources.ApplyResources(this.contextMenuStripAdd, "contextMenuStripAdd");
			this.contextMenuStripAdd.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemAddFolder});
			this.contextMenuStripAdd.Name = "contextMenuStripAdd";
			// 
			// toolStripMenuItemAddFolder
			// 
			resources.ApplyResources(this.toolStripMenuItemAddFolder, "toolStripMenuItemAddFolder");
			this.toolStripMenuItemAddFolder.Name = "toolStripMenuItemAddFolder";
			this.toolStripMenuItemAddFolder.Click += new System.EventHandler(this.toolStripMenuItemAddFolder_Click);
			// 
			// buttonSelectAllOff
			// 
			resources.ApplyResources(this.buttonSelectAllOff, "buttonSelectAllOff");
			this.buttonSelectAllOff.Name = "buttonSelectAllOff";
			this.buttonSelectAllOff.UseVisualStyleBackColor = true;
			this.buttonSelectAllOff.Click += new System.EventHandler(this.ButtonSelectAllOff_Click);
			// 
			// buttonSelectAll
			// 
			resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.UseVisualStyleBackColor = true;
			this.buttonSelectAll.Click += new System.EventHandler(this.ButtonSelectAll_Click);
			// 
			// labelProgressMessage2
			// 
			resources.ApplyResources(this.labelProgressMessage2, "labelProgressMessage2");
			this.labelProgressMessage2.Name = "labelProgressMessage2";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			// 
			// labelProgressMessage
			// 
			resources.ApplyResources(this.labelProgressMessage, "labelProgressMessage");
			this.labelProgressMessage.Name = "labelProgressMessage";
			// 
			// labelPlanNum
			// 
			resources.ApplyResources(this.labelPlanNum, "labelPlanNum");
			this.labelPlanNum.Name = "labelPlanNum";
			// 
			// buttonSetPen
			// 
			resources.ApplyResources(this.buttonSetPen, "buttonSetPen");
			this.buttonSetPen.Name = "buttonSetPen";
			this.buttonSetPen.UseVisualStyleBackColor = true;
			this.buttonSetPen.Click += new System.EventHandler(this.ButtonSetPen_Click);
			// 
			// PrintMultipleProcessingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AllowDrop = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonClose;
			this.Controls.Add(this.buttonSetPen);
			this.Controls.Add(this.labelPlanNum);
			this.Controls.Add(this.labelProgressMessage2);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelProgressMessage);
			this.Controls.Add(this.buttonSelectAllOff);
			this.Controls.Add(this.buttonSelectAll);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonSetOffset);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.dataGridViewPlan);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.buttonProperty);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxPrinter);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PrintMultipleProcessingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PrintMultipleProcessingDialog_FormClosing);
			this.Load += new System.EventHandler(this.PrintMultipleProcessingDialog_Load);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.PrintMultipleProcessingDialog_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.PrintMultipleProcessingDialog_DragEnter);
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewPlan)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.contextMenuStripAdd.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBoxPrinter;
		private System.Windows.Forms.Button buttonProperty;
		private System.Windows.Forms.GroupBox groupBox5;
		private Forms.Controls.ImageButton imageButtonColor;
		private Forms.Controls.ImageButton imageButtonBlack;
		private System.Windows.Forms.RadioButton radioButtonColor;
		private System.Windows.Forms.CheckBox checkBoxPaint;
		private System.Windows.Forms.RadioButton radioButtonBlack;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ComboBox comboBoxTray;
		private System.Windows.Forms.ComboBox comboBoxSize;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioButtonScale3;
		private System.Windows.Forms.RadioButton radioButtonScale0;
		private Forms.Controls.DataGridView dataGridViewPlan;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label label2;
		private Forms.Controls.SplitFlatButton buttonAdd;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.CheckBox checkBoxMark1;
		private System.Windows.Forms.CheckBox checkBoxMark2;
		private System.Windows.Forms.CheckBox checkBoxMark3;
		private System.Windows.Forms.CheckBox checkBoxMark4;
		private Forms.Controls.ValueBox numericUpDownNum;
		private System.Windows.Forms.RadioButton radioButtonYoko;
		private System.Windows.Forms.RadioButton radioButtonTate;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ComboBox comboBoxSortSize;
		private System.Windows.Forms.CheckBox checkBoxSortSize;
		private ValleLia.Forms.Controls.HelpIcon helpIcon2;
		private System.Windows.Forms.Button buttonSetOffset;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripAdd;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAddFolder;
		private System.Windows.Forms.CheckBox checkBoxPrintOriginalColor;
		private System.Windows.Forms.CheckBox checkBoxChangeScale;
		private Forms.Controls.ImageButton imageButtonGrayScale;
		private System.Windows.Forms.RadioButton radioButtonGrayScale;
		private System.Windows.Forms.Button buttonSelectAllOff;
		private System.Windows.Forms.Button buttonSelectAll;
		private System.Windows.Forms.Label labelProgressMessage2;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelProgressMessage;
		private System.Windows.Forms.Label labelPlanNum;
		private System.Windows.Forms.Button buttonSetPen;
		private System.Windows.Forms.CheckBox checkBoxExternalColor;
		private System.Windows.Forms.DataGridViewImageColumn ColumnCheck;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnPath;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnFileName;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnLayout;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnPaper;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnMark;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.CheckBox checkBoxFlowDirection;
		private System.Windows.Forms.CheckBox checkBoxPrintFloating;
	}
}
