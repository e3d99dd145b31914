namespace ValleLia.Shading
{
    using System.Runtime.CompilerServices;

    public partial class ShadingMarkupPanel
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager res = new global::System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Shading.ShadingMarkupPanel));
            this.splitContainer = new global::ValleLia.Forms.Controls.SplitContainer();
            this.groupBox4 = new global::System.Windows.Forms.GroupBox();
            this.richTextBoxComment = new global::System.Windows.Forms.RichTextBox();
            this.groupBox3 = new global::System.Windows.Forms.GroupBox();
            this.labelCommentGUID = new global::System.Windows.Forms.Label();
            this.label7 = new global::System.Windows.Forms.Label();
            this.label5 = new global::System.Windows.Forms.Label();
            this.label6 = new global::System.Windows.Forms.Label();
            this.labelCommentDate = new global::System.Windows.Forms.Label();
            this.labelCommentAuthor = new global::System.Windows.Forms.Label();
            this.flatButtonZoom = new global::ValleLia.Forms.Controls.FlatButton();
            this.dataGridViewComments = new global::ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnViewpoint = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pictureBoxCommentThumbnail = new global::System.Windows.Forms.PictureBox();
            this.flatButtonCommentAdd = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonCommentEdit = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonCommentDelete = new global::ValleLia.Forms.Controls.FlatButton();
            this.groupBox1 = new global::System.Windows.Forms.GroupBox();
            this.flatButtonTgtUncheckAll = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonTgtCheckAll = new global::ValleLia.Forms.Controls.FlatButton();
            this.dataGridViewTargetEntity = new global::ValleLia.Forms.Controls.DataGridView();
            this.Column6 = new global::System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewTextBoxColumn1 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.flatButtonEntityDelete = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonEntityAdd = new global::ValleLia.Forms.Controls.FlatButton();
            this.splitContainerMarkupSubPanel = new global::ValleLia.Forms.Controls.SplitContainer();
            this.subPanel = new global::System.Windows.Forms.Panel();
            this.viewButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonChangeViewpointComment = new global::ValleLia.Forms.Controls.FlatButton();
            this.toolTip = new global::System.Windows.Forms.ToolTip(this.components);
            this.sceneNameTextBox = new global::ValleLia.Forms.Controls.ValueBox();
            this.label1 = new global::System.Windows.Forms.Label();
            this.label2 = new global::System.Windows.Forms.Label();
            this.commentTextBox = new global::ValleLia.Forms.Controls.MultilineTextBox();
            this.tabControl = new global::System.Windows.Forms.TabControl();
            this.tabPage1 = new global::System.Windows.Forms.TabPage();
            this.textButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.selectButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.measureButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.lineButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.rectangleButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.ellipseButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.lineTextButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.roundedRectangleButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.redoButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.arrowButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.undoButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.largeArrowButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.cloudButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.tabPage2 = new global::System.Windows.Forms.TabPage();
            this.tabPage3 = new global::System.Windows.Forms.TabPage();
            this.label15 = new global::System.Windows.Forms.Label();
            this.label14 = new global::System.Windows.Forms.Label();
            this.label13 = new global::System.Windows.Forms.Label();
            this.viewButtonImage360 = new global::ValleLia.Forms.Controls.FlatButton();
            this.groupBoxImage360Control = new global::System.Windows.Forms.GroupBox();
            this.label12 = new global::System.Windows.Forms.Label();
            this.label11 = new global::System.Windows.Forms.Label();
            this.label10 = new global::System.Windows.Forms.Label();
            this.label9 = new global::System.Windows.Forms.Label();
            this.comboBoxWithHeadlineAnglePitch = new global::ValleLia.Forms.Controls.ValueBox();
            this.flatButtonSlopeB = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonSlopeT = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonSlopeR = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonSlopeL = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonRotateR = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonRotateL = new global::ValleLia.Forms.Controls.FlatButton();
            this.labelAngle = new global::System.Windows.Forms.Label();
            this.comboBoxWithHeadlinePitch = new global::ValleLia.Forms.Controls.ValueBox();
            this.flatButtonDn = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonUp = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAxisB = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAxisT = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAxisR = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAxisL = new global::ValleLia.Forms.Controls.FlatButton();
            this.comboBoxWithHeadlineImage360DirectionY = new global::ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineImage360DirectionX = new global::ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineImage360Rotation = new global::ValleLia.Forms.Controls.ValueBox();
            this.flatButtonImage360Delete = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonImage360Load = new global::ValleLia.Forms.Controls.FlatButton();
            this.pictureBoxImage360 = new global::System.Windows.Forms.PictureBox();
            this.flatButtonChangeViewpoint = new global::ValleLia.Forms.Controls.FlatButton();
            this.dateTimePicker = new global::System.Windows.Forms.DateTimePicker();
            this.labelDate = new global::System.Windows.Forms.Label();
            this.groupBoxViewPoint = new global::System.Windows.Forms.GroupBox();
            this.flatButtonVpOrder = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonUndoViewpoint = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonVpDel = new global::ValleLia.Forms.Controls.FlatButton();
            this.flatButtonVpAdd = new global::ValleLia.Forms.Controls.FlatButton();
            this.viewpointsBar = new global::ValleLia.Forms.Controls.PaginationButtonsBar();
            this.flatButtonViewpoint = new global::ValleLia.Forms.Controls.FlatButton();
            this.comboBoxWithHeadlineDirection = new global::ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineElevation = new global::ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineHeight = new global::ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineX = new global::ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineFloor = new global::ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineY = new global::ValleLia.Forms.Controls.ValueBox();
            this.groupBox2 = new global::System.Windows.Forms.GroupBox();
            this.flatButtonBCF = new global::ValleLia.Forms.Controls.FlatButton();
            this.labelGUID = new global::System.Windows.Forms.Label();
            this.label8 = new global::System.Windows.Forms.Label();
            this.comboBoxWithHeadlineStatus = new global::ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineAuthor = new global::ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlineBCFStatus = new global::ValleLia.Forms.Controls.ValueBox();
            this.okButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.panel1 = new global::System.Windows.Forms.Panel();
            this.panelOuter = new global::System.Windows.Forms.Panel();
            this.cancelButton = new global::ValleLia.Forms.Controls.FlatButton();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewComments)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxCommentThumbnail)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewTargetEntity)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMarkupSubPanel)).BeginInit();
            this.splitContainerMarkupSubPanel.Panel1.SuspendLayout();
            this.splitContainerMarkupSubPanel.Panel2.SuspendLayout();
            this.splitContainerMarkupSubPanel.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBoxImage360Control.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxImage360)).BeginInit();
            this.groupBoxViewPoint.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelOuter.SuspendLayout();
            this.SuspendLayout();
            //
            // splitContainer
            //
            res.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            //
            // splitContainer.Panel1
            //
            res.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
            this.splitContainer.Panel1.Controls.Add(this.groupBox4);
            this.toolTip.SetToolTip(this.splitContainer.Panel1, res.GetString("splitContainer.Panel1.ToolTip"));
            //
            // splitContainer.Panel2
            //
            res.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
            this.splitContainer.Panel2.Controls.Add(this.groupBox1);
            this.toolTip.SetToolTip(this.splitContainer.Panel2, res.GetString("splitContainer.Panel2.ToolTip"));
            this.toolTip.SetToolTip(this.splitContainer, res.GetString("splitContainer.ToolTip"));
            //
            // groupBox4
            //
            res.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.richTextBoxComment);
            this.groupBox4.Controls.Add(this.groupBox3);
            this.groupBox4.Controls.Add(this.flatButtonZoom);
            this.groupBox4.Controls.Add(this.dataGridViewComments);
            this.groupBox4.Controls.Add(this.pictureBoxCommentThumbnail);
            this.groupBox4.Controls.Add(this.flatButtonCommentAdd);
            this.groupBox4.Controls.Add(this.flatButtonCommentEdit);
            this.groupBox4.Controls.Add(this.flatButtonCommentDelete);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox4, res.GetString("groupBox4.ToolTip"));
            //
            // richTextBoxComment
            //
            res.ApplyResources(this.richTextBoxComment, "richTextBoxComment");
            this.richTextBoxComment.BackColor = global::System.Drawing.Color.White;
            this.richTextBoxComment.BorderStyle = global::System.Windows.Forms.BorderStyle.None;
            this.richTextBoxComment.Name = "richTextBoxComment";
            this.richTextBoxComment.ReadOnly = true;
            this.richTextBoxComment.TabStop = false;
            this.toolTip.SetToolTip(this.richTextBoxComment, res.GetString("richTextBoxComment.ToolTip"));
            //
            // groupBox3
            //
            res.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.labelCommentGUID);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.labelCommentDate);
            this.groupBox3.Controls.Add(this.labelCommentAuthor);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox3, res.GetString("groupBox3.ToolTip"));
            //
            // labelCommentGUID
            //
            res.ApplyResources(this.labelCommentGUID, "labelCommentGUID");
            this.labelCommentGUID.AutoEllipsis = true;
            this.labelCommentGUID.Name = "labelCommentGUID";
            this.toolTip.SetToolTip(this.labelCommentGUID, res.GetString("labelCommentGUID.ToolTip"));
            //
            // label7
            //
            res.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            this.toolTip.SetToolTip(this.label7, res.GetString("label7.ToolTip"));
            //
            // label5
            //
            res.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.toolTip.SetToolTip(this.label5, res.GetString("label5.ToolTip"));
            //
            // label6
            //
            res.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.toolTip.SetToolTip(this.label6, res.GetString("label6.ToolTip"));
            //
            // labelCommentDate
            //
            res.ApplyResources(this.labelCommentDate, "labelCommentDate");
            this.labelCommentDate.AutoEllipsis = true;
            this.labelCommentDate.Name = "labelCommentDate";
            this.toolTip.SetToolTip(this.labelCommentDate, res.GetString("labelCommentDate.ToolTip"));
            //
            // labelCommentAuthor
            //
            res.ApplyResources(this.labelCommentAuthor, "labelCommentAuthor");
            this.labelCommentAuthor.AutoEllipsis = true;
            this.labelCommentAuthor.Name = "labelCommentAuthor";
            this.toolTip.SetToolTip(this.labelCommentAuthor, res.GetString("labelCommentAuthor.ToolTip"));
            //
            // flatButtonZoom
            //
            res.ApplyResources(this.flatButtonZoom, "flatButtonZoom");
            this.flatButtonZoom.FlatStyle = false;
            this.flatButtonZoom.Name = "flatButtonZoom";
            this.flatButtonZoom.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonZoom, res.GetString("flatButtonZoom.ToolTip"));
            this.flatButtonZoom.ButtonClick += new global::System.EventHandler(this.flatButtonZoom_ButtonClick);
            //
            // dataGridViewComments
            //
            res.ApplyResources(this.dataGridViewComments, "dataGridViewComments");
            this.dataGridViewComments.AllowUserToAddRows = false;
            this.dataGridViewComments.AllowUserToDeleteRows = false;
            this.dataGridViewComments.AllowUserToResizeRows = false;
            this.dataGridViewComments.BackgroundColor = global::System.Drawing.SystemColors.Window;
            this.dataGridViewComments.ColumnHeadersHeightSizeMode = global::System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewComments.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.ColumnViewpoint});
            this.dataGridViewComments.DisplayDisabled = false;
            this.dataGridViewComments.MultiSelect = false;
            this.dataGridViewComments.Name = "dataGridViewComments";
            this.dataGridViewComments.RowHeadersVisible = false;
            this.dataGridViewComments.RowHeightTemplate = 21;
            this.dataGridViewComments.SelectionMode = global::System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.toolTip.SetToolTip(this.dataGridViewComments, res.GetString("dataGridViewComments.ToolTip"));
            this.dataGridViewComments.CellDoubleClick += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewComments_CellDoubleClick);
            this.dataGridViewComments.SelectionChanged += new global::System.EventHandler(this.dataGridViewComments_SelectionChanged);
            this.dataGridViewComments.SortCompare += new global::System.Windows.Forms.DataGridViewSortCompareEventHandler(this.dataGridViewComments_SortCompare);
            //
            // Column1
            //
            this.Column1.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.FillWeight = 85.27919f;
            res.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            //
            // Column2
            //
            this.Column2.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.FillWeight = 38.46504f;
            res.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            //
            // ColumnViewpoint
            //
            this.ColumnViewpoint.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnViewpoint.FillWeight = 16.25577f;
            res.ApplyResources(this.ColumnViewpoint, "ColumnViewpoint");
            this.ColumnViewpoint.Name = "ColumnViewpoint";
            this.ColumnViewpoint.ReadOnly = true;
            //
            // pictureBoxCommentThumbnail
            //
            res.ApplyResources(this.pictureBoxCommentThumbnail, "pictureBoxCommentThumbnail");
            this.pictureBoxCommentThumbnail.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxCommentThumbnail.Name = "pictureBoxCommentThumbnail";
            this.pictureBoxCommentThumbnail.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBoxCommentThumbnail, res.GetString("pictureBoxCommentThumbnail.ToolTip"));
            //
            // flatButtonCommentAdd
            //
            res.ApplyResources(this.flatButtonCommentAdd, "flatButtonCommentAdd");
            this.flatButtonCommentAdd.FlatStyle = false;
            this.flatButtonCommentAdd.Name = "flatButtonCommentAdd";
            this.flatButtonCommentAdd.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonCommentAdd, res.GetString("flatButtonCommentAdd.ToolTip"));
            this.flatButtonCommentAdd.ButtonClick += new global::System.EventHandler(this.flatButtonCommentAdd_ButtonClick);
            //
            // flatButtonCommentEdit
            //
            res.ApplyResources(this.flatButtonCommentEdit, "flatButtonCommentEdit");
            this.flatButtonCommentEdit.FlatStyle = false;
            this.flatButtonCommentEdit.Name = "flatButtonCommentEdit";
            this.flatButtonCommentEdit.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonCommentEdit, res.GetString("flatButtonCommentEdit.ToolTip"));
            this.flatButtonCommentEdit.ButtonClick += new global::System.EventHandler(this.flatButtonCommentEdit_ButtonClick);
            //
            // flatButtonCommentDelete
            //
            res.ApplyResources(this.flatButtonCommentDelete, "flatButtonCommentDelete");
            this.flatButtonCommentDelete.FlatStyle = false;
            this.flatButtonCommentDelete.Name = "flatButtonCommentDelete";
            this.flatButtonCommentDelete.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonCommentDelete, res.GetString("flatButtonCommentDelete.ToolTip"));
            this.flatButtonCommentDelete.ButtonClick += new global::System.EventHandler(this.flatButtonCommentDelete_ButtonClick);
            //
            // groupBox1
            //
            res.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.flatButtonTgtUncheckAll);
            this.groupBox1.Controls.Add(this.flatButtonTgtCheckAll);
            this.groupBox1.Controls.Add(this.dataGridViewTargetEntity);
            this.groupBox1.Controls.Add(this.flatButtonEntityDelete);
            this.groupBox1.Controls.Add(this.flatButtonEntityAdd);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, res.GetString("groupBox1.ToolTip"));
            //
            // flatButtonTgtUncheckAll
            //
            res.ApplyResources(this.flatButtonTgtUncheckAll, "flatButtonTgtUncheckAll");
            this.flatButtonTgtUncheckAll.FlatStyle = false;
            this.flatButtonTgtUncheckAll.Name = "flatButtonTgtUncheckAll";
            this.flatButtonTgtUncheckAll.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonTgtUncheckAll, res.GetString("flatButtonTgtUncheckAll.ToolTip"));
            this.flatButtonTgtUncheckAll.ButtonClick += new global::System.EventHandler(this.flatButtonTgtUncheckAll_ButtonClick);
            //
            // flatButtonTgtCheckAll
            //
            res.ApplyResources(this.flatButtonTgtCheckAll, "flatButtonTgtCheckAll");
            this.flatButtonTgtCheckAll.FlatStyle = false;
            this.flatButtonTgtCheckAll.Name = "flatButtonTgtCheckAll";
            this.flatButtonTgtCheckAll.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonTgtCheckAll, res.GetString("flatButtonTgtCheckAll.ToolTip"));
            this.flatButtonTgtCheckAll.ButtonClick += new global::System.EventHandler(this.flatButtonTgtCheckAll_ButtonClick);
            //
            // dataGridViewTargetEntity
            //
            res.ApplyResources(this.dataGridViewTargetEntity, "dataGridViewTargetEntity");
            this.dataGridViewTargetEntity.AllowUserToAddRows = false;
            this.dataGridViewTargetEntity.AllowUserToDeleteRows = false;
            this.dataGridViewTargetEntity.AllowUserToResizeRows = false;
            this.dataGridViewTargetEntity.BackgroundColor = global::System.Drawing.SystemColors.Window;
            this.dataGridViewTargetEntity.ColumnHeadersHeightSizeMode = global::System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTargetEntity.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
            this.Column6,
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.Column5,
            this.Column3,
            this.Column4});
            this.dataGridViewTargetEntity.DisplayDisabled = false;
            this.dataGridViewTargetEntity.Name = "dataGridViewTargetEntity";
            this.dataGridViewTargetEntity.NotSelectColumns = new int[] {
            0};
            this.dataGridViewTargetEntity.RowHeadersVisible = false;
            this.dataGridViewTargetEntity.RowHeightTemplate = 21;
            this.dataGridViewTargetEntity.SelectionMode = global::System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.toolTip.SetToolTip(this.dataGridViewTargetEntity, res.GetString("dataGridViewTargetEntity.ToolTip"));
            this.dataGridViewTargetEntity.NotSelectColumnCellClick += new global::System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewTargetEntity_NotSelectColumnCellClick);
            this.dataGridViewTargetEntity.CellClick += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTargetEntity_CellClick);
            this.dataGridViewTargetEntity.CellValueChanged += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTargetEntity_CellValueChanged);
            //
            // Column6
            //
            res.ApplyResources(this.Column6, "Column6");
            this.Column6.Name = "Column6";
            //
            // dataGridViewTextBoxColumn1
            //
            res.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            //
            // dataGridViewTextBoxColumn2
            //
            res.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            //
            // Column5
            //
            res.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            //
            // Column3
            //
            res.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            //
            // Column4
            //
            res.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            //
            // flatButtonEntityDelete
            //
            res.ApplyResources(this.flatButtonEntityDelete, "flatButtonEntityDelete");
            this.flatButtonEntityDelete.FlatStyle = false;
            this.flatButtonEntityDelete.Name = "flatButtonEntityDelete";
            this.flatButtonEntityDelete.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonEntityDelete, res.GetString("flatButtonEntityDelete.ToolTip"));
            this.flatButtonEntityDelete.ButtonClick += new global::System.EventHandler(this.flatButtonEntityDelete_ButtonClick);
            //
            // flatButtonEntityAdd
            //
            res.ApplyResources(this.flatButtonEntityAdd, "flatButtonEntityAdd");
            this.flatButtonEntityAdd.FlatStyle = false;
            this.flatButtonEntityAdd.Name = "flatButtonEntityAdd";
            this.flatButtonEntityAdd.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonEntityAdd, res.GetString("flatButtonEntityAdd.ToolTip"));
            this.flatButtonEntityAdd.ButtonClick += new global::System.EventHandler(this.flatButtonEntityAdd_ButtonClick);
            //
            // splitContainerMarkupSubPanel
            //
            res.ApplyResources(this.splitContainerMarkupSubPanel, "splitContainerMarkupSubPanel");
            this.splitContainerMarkupSubPanel.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerMarkupSubPanel.Name = "splitContainerMarkupSubPanel";
            //
            // splitContainerMarkupSubPanel.Panel1
            //
            res.ApplyResources(this.splitContainerMarkupSubPanel.Panel1, "splitContainerMarkupSubPanel.Panel1");
            this.splitContainerMarkupSubPanel.Panel1.Controls.Add(this.subPanel);
            this.toolTip.SetToolTip(this.splitContainerMarkupSubPanel.Panel1, res.GetString("splitContainerMarkupSubPanel.Panel1.ToolTip"));
            //
            // splitContainerMarkupSubPanel.Panel2
            //
            res.ApplyResources(this.splitContainerMarkupSubPanel.Panel2, "splitContainerMarkupSubPanel.Panel2");
            this.splitContainerMarkupSubPanel.Panel2.Controls.Add(this.viewButton);
            this.toolTip.SetToolTip(this.splitContainerMarkupSubPanel.Panel2, res.GetString("splitContainerMarkupSubPanel.Panel2.ToolTip"));
            this.toolTip.SetToolTip(this.splitContainerMarkupSubPanel, res.GetString("splitContainerMarkupSubPanel.ToolTip"));
            //
            // subPanel
            //
            res.ApplyResources(this.subPanel, "subPanel");
            this.subPanel.Name = "subPanel";
            this.toolTip.SetToolTip(this.subPanel, res.GetString("subPanel.ToolTip"));
            //
            // viewButton
            //
            res.ApplyResources(this.viewButton, "viewButton");
            this.viewButton.ButtonImageKey = "Shading.Markup.ViewUnLock";
            this.viewButton.CheckOnClick = true;
            this.viewButton.FlatStyle = false;
            this.viewButton.Name = "viewButton";
            this.viewButton.ShowImage = true;
            this.toolTip.SetToolTip(this.viewButton, res.GetString("viewButton.ToolTip"));
            this.viewButton.CheckedChange += new global::System.EventHandler(this.ViewButton_CheckedChange);
            //
            // flatButtonChangeViewpointComment
            //
            res.ApplyResources(this.flatButtonChangeViewpointComment, "flatButtonChangeViewpointComment");
            this.flatButtonChangeViewpointComment.CheckOnClick = true;
            this.flatButtonChangeViewpointComment.FlatStyle = false;
            this.flatButtonChangeViewpointComment.Name = "flatButtonChangeViewpointComment";
            this.flatButtonChangeViewpointComment.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonChangeViewpointComment, res.GetString("flatButtonChangeViewpointComment.ToolTip"));
            //
            // sceneNameTextBox
            //
            res.ApplyResources(this.sceneNameTextBox, "sceneNameTextBox");
            this.sceneNameTextBox.Name = "sceneNameTextBox";
            this.toolTip.SetToolTip(this.sceneNameTextBox, res.GetString("sceneNameTextBox.ToolTip"));
            //
            // label1
            //
            res.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip.SetToolTip(this.label1, res.GetString("label1.ToolTip"));
            //
            // label2
            //
            res.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.toolTip.SetToolTip(this.label2, res.GetString("label2.ToolTip"));
            //
            // commentTextBox
            //
            res.ApplyResources(this.commentTextBox, "commentTextBox");
            this.commentTextBox.Name = "commentTextBox";
            this.toolTip.SetToolTip(this.commentTextBox, res.GetString("commentTextBox.ToolTip"));
            //
            // tabControl
            //
            res.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Controls.Add(this.tabPage3);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.toolTip.SetToolTip(this.tabControl, res.GetString("tabControl.ToolTip"));
            //
            // tabPage1
            //
            res.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.splitContainerMarkupSubPanel);
            this.tabPage1.Controls.Add(this.textButton);
            this.tabPage1.Controls.Add(this.selectButton);
            this.tabPage1.Controls.Add(this.measureButton);
            this.tabPage1.Controls.Add(this.lineButton);
            this.tabPage1.Controls.Add(this.rectangleButton);
            this.tabPage1.Controls.Add(this.ellipseButton);
            this.tabPage1.Controls.Add(this.lineTextButton);
            this.tabPage1.Controls.Add(this.roundedRectangleButton);
            this.tabPage1.Controls.Add(this.redoButton);
            this.tabPage1.Controls.Add(this.arrowButton);
            this.tabPage1.Controls.Add(this.undoButton);
            this.tabPage1.Controls.Add(this.largeArrowButton);
            this.tabPage1.Controls.Add(this.cloudButton);
            this.tabPage1.Name = "tabPage1";
            this.toolTip.SetToolTip(this.tabPage1, res.GetString("tabPage1.ToolTip"));
            this.tabPage1.UseVisualStyleBackColor = true;
            //
            // textButton
            //
            res.ApplyResources(this.textButton, "textButton");
            this.textButton.ButtonImageKey = "Shading.Markup.Text";
            this.textButton.LargeImage = true;
            this.textButton.Name = "textButton";
            this.textButton.ShowImage = true;
            this.textButton.ShowText = false;
            this.toolTip.SetToolTip(this.textButton, res.GetString("textButton.ToolTip"));
            this.textButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // selectButton
            //
            res.ApplyResources(this.selectButton, "selectButton");
            this.selectButton.ButtonImageKey = "Shading.Markup.Select";
            this.selectButton.Checked = true;
            this.selectButton.LargeImage = true;
            this.selectButton.Name = "selectButton";
            this.selectButton.ShowImage = true;
            this.selectButton.ShowText = false;
            this.toolTip.SetToolTip(this.selectButton, res.GetString("selectButton.ToolTip"));
            this.selectButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // measureButton
            //
            res.ApplyResources(this.measureButton, "measureButton");
            this.measureButton.ButtonImageKey = "Shading.Markup.Measure";
            this.measureButton.LargeImage = true;
            this.measureButton.Name = "measureButton";
            this.measureButton.ShowImage = true;
            this.measureButton.ShowText = false;
            this.toolTip.SetToolTip(this.measureButton, res.GetString("measureButton.ToolTip"));
            this.measureButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // lineButton
            //
            res.ApplyResources(this.lineButton, "lineButton");
            this.lineButton.ButtonImageKey = "Shading.Markup.Line";
            this.lineButton.LargeImage = true;
            this.lineButton.Name = "lineButton";
            this.lineButton.ShowDisableChecked = true;
            this.lineButton.ShowImage = true;
            this.toolTip.SetToolTip(this.lineButton, res.GetString("lineButton.ToolTip"));
            this.lineButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // rectangleButton
            //
            res.ApplyResources(this.rectangleButton, "rectangleButton");
            this.rectangleButton.ButtonImageKey = "Shading.Markup.Rectangle";
            this.rectangleButton.LargeImage = true;
            this.rectangleButton.Name = "rectangleButton";
            this.rectangleButton.ShowImage = true;
            this.rectangleButton.ShowText = false;
            this.toolTip.SetToolTip(this.rectangleButton, res.GetString("rectangleButton.ToolTip"));
            this.rectangleButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // ellipseButton
            //
            res.ApplyResources(this.ellipseButton, "ellipseButton");
            this.ellipseButton.ButtonImageKey = "Shading.Markup.Ellipse";
            this.ellipseButton.LargeImage = true;
            this.ellipseButton.Name = "ellipseButton";
            this.ellipseButton.ShowImage = true;
            this.ellipseButton.ShowText = false;
            this.toolTip.SetToolTip(this.ellipseButton, res.GetString("ellipseButton.ToolTip"));
            this.ellipseButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // lineTextButton
            //
            res.ApplyResources(this.lineTextButton, "lineTextButton");
            this.lineTextButton.ButtonImageKey = "Shading.Markup.LineText";
            this.lineTextButton.LargeImage = true;
            this.lineTextButton.Name = "lineTextButton";
            this.lineTextButton.ShowImage = true;
            this.lineTextButton.ShowText = false;
            this.toolTip.SetToolTip(this.lineTextButton, res.GetString("lineTextButton.ToolTip"));
            this.lineTextButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // roundedRectangleButton
            //
            res.ApplyResources(this.roundedRectangleButton, "roundedRectangleButton");
            this.roundedRectangleButton.ButtonImageKey = "Shading.Markup.RoundedRectangle";
            this.roundedRectangleButton.LargeImage = true;
            this.roundedRectangleButton.Name = "roundedRectangleButton";
            this.roundedRectangleButton.ShowImage = true;
            this.roundedRectangleButton.ShowText = false;
            this.toolTip.SetToolTip(this.roundedRectangleButton, res.GetString("roundedRectangleButton.ToolTip"));
            this.roundedRectangleButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // redoButton
            //
            res.ApplyResources(this.redoButton, "redoButton");
            this.redoButton.ButtonImageKey = "Doc.Redo";
            this.redoButton.Name = "redoButton";
            this.redoButton.ShowImage = true;
            this.redoButton.ShowText = false;
            this.toolTip.SetToolTip(this.redoButton, res.GetString("redoButton.ToolTip"));
            this.redoButton.ButtonClick += new global::System.EventHandler(this.RedoButton_ButtonClick);
            //
            // arrowButton
            //
            res.ApplyResources(this.arrowButton, "arrowButton");
            this.arrowButton.ButtonImageKey = "Shading.Markup.Arrow";
            this.arrowButton.LargeImage = true;
            this.arrowButton.Name = "arrowButton";
            this.arrowButton.ShowImage = true;
            this.arrowButton.ShowText = false;
            this.toolTip.SetToolTip(this.arrowButton, res.GetString("arrowButton.ToolTip"));
            this.arrowButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // undoButton
            //
            res.ApplyResources(this.undoButton, "undoButton");
            this.undoButton.ButtonImageKey = "Doc.Undo";
            this.undoButton.Name = "undoButton";
            this.undoButton.ShowImage = true;
            this.undoButton.ShowText = false;
            this.toolTip.SetToolTip(this.undoButton, res.GetString("undoButton.ToolTip"));
            this.undoButton.ButtonClick += new global::System.EventHandler(this.UndoButton_ButtonClick);
            //
            // largeArrowButton
            //
            res.ApplyResources(this.largeArrowButton, "largeArrowButton");
            this.largeArrowButton.ButtonImageKey = "Shading.Markup.LargeArrow";
            this.largeArrowButton.LargeImage = true;
            this.largeArrowButton.Name = "largeArrowButton";
            this.largeArrowButton.ShowImage = true;
            this.largeArrowButton.ShowText = false;
            this.toolTip.SetToolTip(this.largeArrowButton, res.GetString("largeArrowButton.ToolTip"));
            this.largeArrowButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // cloudButton
            //
            res.ApplyResources(this.cloudButton, "cloudButton");
            this.cloudButton.ButtonImageKey = "Shading.Markup.Cloud";
            this.cloudButton.LargeImage = true;
            this.cloudButton.Name = "cloudButton";
            this.cloudButton.ShowImage = true;
            this.cloudButton.ShowText = false;
            this.toolTip.SetToolTip(this.cloudButton, res.GetString("cloudButton.ToolTip"));
            this.cloudButton.ButtonClick += new global::System.EventHandler(this.MarkupButton_ButtonClick);
            //
            // tabPage2
            //
            res.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.flatButtonChangeViewpointComment);
            this.tabPage2.Controls.Add(this.splitContainer);
            this.tabPage2.Name = "tabPage2";
            this.toolTip.SetToolTip(this.tabPage2, res.GetString("tabPage2.ToolTip"));
            this.tabPage2.UseVisualStyleBackColor = true;
            //
            // tabPage3
            //
            res.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.label15);
            this.tabPage3.Controls.Add(this.label14);
            this.tabPage3.Controls.Add(this.label13);
            this.tabPage3.Controls.Add(this.viewButtonImage360);
            this.tabPage3.Controls.Add(this.groupBoxImage360Control);
            this.tabPage3.Controls.Add(this.comboBoxWithHeadlineImage360DirectionY);
            this.tabPage3.Controls.Add(this.comboBoxWithHeadlineImage360DirectionX);
            this.tabPage3.Controls.Add(this.comboBoxWithHeadlineImage360Rotation);
            this.tabPage3.Controls.Add(this.flatButtonImage360Delete);
            this.tabPage3.Controls.Add(this.flatButtonImage360Load);
            this.tabPage3.Controls.Add(this.pictureBoxImage360);
            this.tabPage3.Name = "tabPage3";
            this.toolTip.SetToolTip(this.tabPage3, res.GetString("tabPage3.ToolTip"));
            this.tabPage3.UseVisualStyleBackColor = true;
            //
            // label15
            //
            res.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            this.toolTip.SetToolTip(this.label15, res.GetString("label15.ToolTip"));
            //
            // label14
            //
            res.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            this.toolTip.SetToolTip(this.label14, res.GetString("label14.ToolTip"));
            //
            // label13
            //
            res.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            this.toolTip.SetToolTip(this.label13, res.GetString("label13.ToolTip"));
            //
            // viewButtonImage360
            //
            res.ApplyResources(this.viewButtonImage360, "viewButtonImage360");
            this.viewButtonImage360.ButtonImageKey = "Shading.Markup.ViewUnLock";
            this.viewButtonImage360.CheckOnClick = true;
            this.viewButtonImage360.FlatStyle = false;
            this.viewButtonImage360.Name = "viewButtonImage360";
            this.viewButtonImage360.ShowImage = true;
            this.toolTip.SetToolTip(this.viewButtonImage360, res.GetString("viewButtonImage360.ToolTip"));
            this.viewButtonImage360.CheckedChange += new global::System.EventHandler(this.ViewButtonImage360_CheckedChange);
            //
            // groupBoxImage360Control
            //
            res.ApplyResources(this.groupBoxImage360Control, "groupBoxImage360Control");
            this.groupBoxImage360Control.Controls.Add(this.label12);
            this.groupBoxImage360Control.Controls.Add(this.label11);
            this.groupBoxImage360Control.Controls.Add(this.label10);
            this.groupBoxImage360Control.Controls.Add(this.label9);
            this.groupBoxImage360Control.Controls.Add(this.comboBoxWithHeadlineAnglePitch);
            this.groupBoxImage360Control.Controls.Add(this.flatButtonSlopeB);
            this.groupBoxImage360Control.Controls.Add(this.flatButtonSlopeT);
            this.groupBoxImage360Control.Controls.Add(this.flatButtonSlopeR);
            this.groupBoxImage360Control.Controls.Add(this.flatButtonSlopeL);
            this.groupBoxImage360Control.Controls.Add(this.flatButtonRotateR);
            this.groupBoxImage360Control.Controls.Add(this.flatButtonRotateL);
            this.groupBoxImage360Control.Controls.Add(this.labelAngle);
            this.groupBoxImage360Control.Controls.Add(this.comboBoxWithHeadlinePitch);
            this.groupBoxImage360Control.Controls.Add(this.flatButtonDn);
            this.groupBoxImage360Control.Controls.Add(this.flatButtonUp);
            this.groupBoxImage360Control.Controls.Add(this.buttonAxisB);
            this.groupBoxImage360Control.Controls.Add(this.buttonAxisT);
            this.groupBoxImage360Control.Controls.Add(this.buttonAxisR);
            this.groupBoxImage360Control.Controls.Add(this.buttonAxisL);
            this.groupBoxImage360Control.Name = "groupBoxImage360Control";
            this.groupBoxImage360Control.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxImage360Control, res.GetString("groupBoxImage360Control.ToolTip"));
            //
            // label12
            //
            res.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            this.toolTip.SetToolTip(this.label12, res.GetString("label12.ToolTip"));
            //
            // label11
            //
            res.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            this.toolTip.SetToolTip(this.label11, res.GetString("label11.ToolTip"));
            //
            // label10
            //
            res.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            this.toolTip.SetToolTip(this.label10, res.GetString("label10.ToolTip"));
            //
            // label9
            //
            res.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.toolTip.SetToolTip(this.label9, res.GetString("label9.ToolTip"));
            //
            // comboBoxWithHeadlineAnglePitch
            //
            res.ApplyResources(this.comboBoxWithHeadlineAnglePitch, "comboBoxWithHeadlineAnglePitch");
            this.comboBoxWithHeadlineAnglePitch.Name = "comboBoxWithHeadlineAnglePitch";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineAnglePitch, res.GetString("comboBoxWithHeadlineAnglePitch.ToolTip"));
            this.comboBoxWithHeadlineAnglePitch.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            //
            // flatButtonSlopeB
            //
            res.ApplyResources(this.flatButtonSlopeB, "flatButtonSlopeB");
            this.flatButtonSlopeB.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.flatButtonSlopeB.FlatStyle = false;
            this.flatButtonSlopeB.Name = "flatButtonSlopeB";
            this.flatButtonSlopeB.ShowImage = true;
            this.flatButtonSlopeB.ShowText = false;
            this.toolTip.SetToolTip(this.flatButtonSlopeB, res.GetString("flatButtonSlopeB.ToolTip"));
            this.flatButtonSlopeB.ButtonClick += new global::System.EventHandler(this.FlatButtonSlopeB_ButtonClick);
            //
            // flatButtonSlopeT
            //
            res.ApplyResources(this.flatButtonSlopeT, "flatButtonSlopeT");
            this.flatButtonSlopeT.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.flatButtonSlopeT.FlatStyle = false;
            this.flatButtonSlopeT.Name = "flatButtonSlopeT";
            this.flatButtonSlopeT.ShowImage = true;
            this.flatButtonSlopeT.ShowText = false;
            this.toolTip.SetToolTip(this.flatButtonSlopeT, res.GetString("flatButtonSlopeT.ToolTip"));
            this.flatButtonSlopeT.ButtonClick += new global::System.EventHandler(this.FlatButtonSlopeT_ButtonClick);
            //
            // flatButtonSlopeR
            //
            res.ApplyResources(this.flatButtonSlopeR, "flatButtonSlopeR");
            this.flatButtonSlopeR.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.flatButtonSlopeR.FlatStyle = false;
            this.flatButtonSlopeR.Name = "flatButtonSlopeR";
            this.flatButtonSlopeR.ShowImage = true;
            this.flatButtonSlopeR.ShowText = false;
            this.toolTip.SetToolTip(this.flatButtonSlopeR, res.GetString("flatButtonSlopeR.ToolTip"));
            this.flatButtonSlopeR.ButtonClick += new global::System.EventHandler(this.FlatButtonSlopeR_ButtonClick);
            //
            // flatButtonSlopeL
            //
            res.ApplyResources(this.flatButtonSlopeL, "flatButtonSlopeL");
            this.flatButtonSlopeL.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.flatButtonSlopeL.FlatStyle = false;
            this.flatButtonSlopeL.Name = "flatButtonSlopeL";
            this.flatButtonSlopeL.ShowImage = true;
            this.flatButtonSlopeL.ShowText = false;
            this.toolTip.SetToolTip(this.flatButtonSlopeL, res.GetString("flatButtonSlopeL.ToolTip"));
            this.flatButtonSlopeL.ButtonClick += new global::System.EventHandler(this.FlatButtonSlopeL_ButtonClick);
            //
            // flatButtonRotateR
            //
            res.ApplyResources(this.flatButtonRotateR, "flatButtonRotateR");
            this.flatButtonRotateR.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.flatButtonRotateR.FlatStyle = false;
            this.flatButtonRotateR.Name = "flatButtonRotateR";
            this.flatButtonRotateR.ShowImage = true;
            this.flatButtonRotateR.ShowText = false;
            this.toolTip.SetToolTip(this.flatButtonRotateR, res.GetString("flatButtonRotateR.ToolTip"));
            this.flatButtonRotateR.ButtonClick += new global::System.EventHandler(this.FlatButtonRotateR_ButtonClick);
            //
            // flatButtonRotateL
            //
            res.ApplyResources(this.flatButtonRotateL, "flatButtonRotateL");
            this.flatButtonRotateL.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.flatButtonRotateL.FlatStyle = false;
            this.flatButtonRotateL.Name = "flatButtonRotateL";
            this.flatButtonRotateL.ShowImage = true;
            this.flatButtonRotateL.ShowText = false;
            this.toolTip.SetToolTip(this.flatButtonRotateL, res.GetString("flatButtonRotateL.ToolTip"));
            this.flatButtonRotateL.ButtonClick += new global::System.EventHandler(this.FlatButtonRotateL_ButtonClick);
            //
            // labelAngle
            //
            res.ApplyResources(this.labelAngle, "labelAngle");
            this.labelAngle.Name = "labelAngle";
            this.toolTip.SetToolTip(this.labelAngle, res.GetString("labelAngle.ToolTip"));
            //
            // comboBoxWithHeadlinePitch
            //
            res.ApplyResources(this.comboBoxWithHeadlinePitch, "comboBoxWithHeadlinePitch");
            this.comboBoxWithHeadlinePitch.Name = "comboBoxWithHeadlinePitch";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlinePitch, res.GetString("comboBoxWithHeadlinePitch.ToolTip"));
            this.comboBoxWithHeadlinePitch.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            //
            // flatButtonDn
            //
            res.ApplyResources(this.flatButtonDn, "flatButtonDn");
            this.flatButtonDn.FlatStyle = false;
            this.flatButtonDn.Name = "flatButtonDn";
            this.flatButtonDn.ShowImage = true;
            this.toolTip.SetToolTip(this.flatButtonDn, res.GetString("flatButtonDn.ToolTip"));
            this.flatButtonDn.ButtonClick += new global::System.EventHandler(this.FlatButtonDn_ButtonClick);
            //
            // flatButtonUp
            //
            res.ApplyResources(this.flatButtonUp, "flatButtonUp");
            this.flatButtonUp.FlatStyle = false;
            this.flatButtonUp.Name = "flatButtonUp";
            this.flatButtonUp.ShowImage = true;
            this.toolTip.SetToolTip(this.flatButtonUp, res.GetString("flatButtonUp.ToolTip"));
            this.flatButtonUp.ButtonClick += new global::System.EventHandler(this.FlatButtonUp_ButtonClick);
            //
            // buttonAxisB
            //
            res.ApplyResources(this.buttonAxisB, "buttonAxisB");
            this.buttonAxisB.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.buttonAxisB.FlatStyle = false;
            this.buttonAxisB.Name = "buttonAxisB";
            this.buttonAxisB.ShowImage = true;
            this.buttonAxisB.ShowText = false;
            this.toolTip.SetToolTip(this.buttonAxisB, res.GetString("buttonAxisB.ToolTip"));
            this.buttonAxisB.ButtonClick += new global::System.EventHandler(this.ButtonAxisB_ButtonClick);
            //
            // buttonAxisT
            //
            res.ApplyResources(this.buttonAxisT, "buttonAxisT");
            this.buttonAxisT.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.buttonAxisT.FlatStyle = false;
            this.buttonAxisT.Name = "buttonAxisT";
            this.buttonAxisT.ShowImage = true;
            this.buttonAxisT.ShowText = false;
            this.toolTip.SetToolTip(this.buttonAxisT, res.GetString("buttonAxisT.ToolTip"));
            this.buttonAxisT.ButtonClick += new global::System.EventHandler(this.ButtonAxisT_ButtonClick);
            //
            // buttonAxisR
            //
            res.ApplyResources(this.buttonAxisR, "buttonAxisR");
            this.buttonAxisR.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.buttonAxisR.FlatStyle = false;
            this.buttonAxisR.Name = "buttonAxisR";
            this.buttonAxisR.ShowImage = true;
            this.buttonAxisR.ShowText = false;
            this.toolTip.SetToolTip(this.buttonAxisR, res.GetString("buttonAxisR.ToolTip"));
            this.buttonAxisR.ButtonClick += new global::System.EventHandler(this.ButtonAxisR_ButtonClick);
            //
            // buttonAxisL
            //
            res.ApplyResources(this.buttonAxisL, "buttonAxisL");
            this.buttonAxisL.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.buttonAxisL.FlatStyle = false;
            this.buttonAxisL.Name = "buttonAxisL";
            this.buttonAxisL.ShowImage = true;
            this.buttonAxisL.ShowText = false;
            this.toolTip.SetToolTip(this.buttonAxisL, res.GetString("buttonAxisL.ToolTip"));
            this.buttonAxisL.ButtonClick += new global::System.EventHandler(this.ButtonAxisL_ButtonClick);
            //
            // comboBoxWithHeadlineImage360DirectionY
            //
            res.ApplyResources(this.comboBoxWithHeadlineImage360DirectionY, "comboBoxWithHeadlineImage360DirectionY");
            this.comboBoxWithHeadlineImage360DirectionY.Name = "comboBoxWithHeadlineImage360DirectionY";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineImage360DirectionY, res.GetString("comboBoxWithHeadlineImage360DirectionY.ToolTip"));
            this.comboBoxWithHeadlineImage360DirectionY.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineImage360DirectionY.Leave += new global::System.EventHandler(this.ComboBoxWithHeadlineImage360DirectionY_Leave);
            //
            // comboBoxWithHeadlineImage360DirectionX
            //
            res.ApplyResources(this.comboBoxWithHeadlineImage360DirectionX, "comboBoxWithHeadlineImage360DirectionX");
            this.comboBoxWithHeadlineImage360DirectionX.Name = "comboBoxWithHeadlineImage360DirectionX";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineImage360DirectionX, res.GetString("comboBoxWithHeadlineImage360DirectionX.ToolTip"));
            this.comboBoxWithHeadlineImage360DirectionX.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineImage360DirectionX.Leave += new global::System.EventHandler(this.ComboBoxWithHeadlineImage360DirectionX_Leave);
            //
            // comboBoxWithHeadlineImage360Rotation
            //
            res.ApplyResources(this.comboBoxWithHeadlineImage360Rotation, "comboBoxWithHeadlineImage360Rotation");
            this.comboBoxWithHeadlineImage360Rotation.Name = "comboBoxWithHeadlineImage360Rotation";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineImage360Rotation, res.GetString("comboBoxWithHeadlineImage360Rotation.ToolTip"));
            this.comboBoxWithHeadlineImage360Rotation.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineImage360Rotation.Leave += new global::System.EventHandler(this.ComboBoxWithHeadlineImage360Rotation_Leave);
            //
            // flatButtonImage360Delete
            //
            res.ApplyResources(this.flatButtonImage360Delete, "flatButtonImage360Delete");
            this.flatButtonImage360Delete.FlatStyle = false;
            this.flatButtonImage360Delete.Name = "flatButtonImage360Delete";
            this.flatButtonImage360Delete.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonImage360Delete, res.GetString("flatButtonImage360Delete.ToolTip"));
            this.flatButtonImage360Delete.ButtonClick += new global::System.EventHandler(this.FlatButtonImage360Delete_ButtonClick);
            //
            // flatButtonImage360Load
            //
            res.ApplyResources(this.flatButtonImage360Load, "flatButtonImage360Load");
            this.flatButtonImage360Load.FlatStyle = false;
            this.flatButtonImage360Load.Name = "flatButtonImage360Load";
            this.flatButtonImage360Load.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonImage360Load, res.GetString("flatButtonImage360Load.ToolTip"));
            this.flatButtonImage360Load.ButtonClick += new global::System.EventHandler(this.FlatButtonImage360Load_ButtonClick);
            //
            // pictureBoxImage360
            //
            res.ApplyResources(this.pictureBoxImage360, "pictureBoxImage360");
            this.pictureBoxImage360.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxImage360.Name = "pictureBoxImage360";
            this.pictureBoxImage360.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBoxImage360, res.GetString("pictureBoxImage360.ToolTip"));
            //
            // flatButtonChangeViewpoint
            //
            res.ApplyResources(this.flatButtonChangeViewpoint, "flatButtonChangeViewpoint");
            this.flatButtonChangeViewpoint.CheckOnClick = true;
            this.flatButtonChangeViewpoint.FlatStyle = false;
            this.flatButtonChangeViewpoint.Name = "flatButtonChangeViewpoint";
            this.flatButtonChangeViewpoint.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonChangeViewpoint, res.GetString("flatButtonChangeViewpoint.ToolTip"));
            this.flatButtonChangeViewpoint.CheckedChange += new global::System.EventHandler(this.FlatButtonChangeViewpoint_CheckedChange);
            //
            // dateTimePicker
            //
            res.ApplyResources(this.dateTimePicker, "dateTimePicker");
            this.dateTimePicker.Format = global::System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker.Name = "dateTimePicker";
            this.toolTip.SetToolTip(this.dateTimePicker, res.GetString("dateTimePicker.ToolTip"));
            //
            // labelDate
            //
            res.ApplyResources(this.labelDate, "labelDate");
            this.labelDate.Name = "labelDate";
            this.toolTip.SetToolTip(this.labelDate, res.GetString("labelDate.ToolTip"));
            //
            // groupBoxViewPoint
            //
            res.ApplyResources(this.groupBoxViewPoint, "groupBoxViewPoint");
            this.groupBoxViewPoint.Controls.Add(this.flatButtonVpOrder);
            this.groupBoxViewPoint.Controls.Add(this.flatButtonUndoViewpoint);
            this.groupBoxViewPoint.Controls.Add(this.flatButtonVpDel);
            this.groupBoxViewPoint.Controls.Add(this.flatButtonVpAdd);
            this.groupBoxViewPoint.Controls.Add(this.viewpointsBar);
            this.groupBoxViewPoint.Controls.Add(this.flatButtonViewpoint);
            this.groupBoxViewPoint.Controls.Add(this.comboBoxWithHeadlineDirection);
            this.groupBoxViewPoint.Controls.Add(this.flatButtonChangeViewpoint);
            this.groupBoxViewPoint.Controls.Add(this.comboBoxWithHeadlineElevation);
            this.groupBoxViewPoint.Controls.Add(this.comboBoxWithHeadlineHeight);
            this.groupBoxViewPoint.Controls.Add(this.comboBoxWithHeadlineX);
            this.groupBoxViewPoint.Controls.Add(this.comboBoxWithHeadlineFloor);
            this.groupBoxViewPoint.Controls.Add(this.comboBoxWithHeadlineY);
            this.groupBoxViewPoint.Name = "groupBoxViewPoint";
            this.groupBoxViewPoint.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxViewPoint, res.GetString("groupBoxViewPoint.ToolTip"));
            //
            // flatButtonVpOrder
            //
            res.ApplyResources(this.flatButtonVpOrder, "flatButtonVpOrder");
            this.flatButtonVpOrder.FlatStyle = false;
            this.flatButtonVpOrder.Name = "flatButtonVpOrder";
            this.flatButtonVpOrder.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonVpOrder.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonVpOrder, res.GetString("flatButtonVpOrder.ToolTip"));
            this.flatButtonVpOrder.ButtonClick += new global::System.EventHandler(this.FlatButtonVpOrder_ButtonClick);
            //
            // flatButtonUndoViewpoint
            //
            res.ApplyResources(this.flatButtonUndoViewpoint, "flatButtonUndoViewpoint");
            this.flatButtonUndoViewpoint.FlatStyle = false;
            this.flatButtonUndoViewpoint.Name = "flatButtonUndoViewpoint";
            this.flatButtonUndoViewpoint.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonUndoViewpoint, res.GetString("flatButtonUndoViewpoint.ToolTip"));
            this.flatButtonUndoViewpoint.ButtonClick += new global::System.EventHandler(this.FlatButtonUndoViewpoint_ButtonClick);
            //
            // flatButtonVpDel
            //
            res.ApplyResources(this.flatButtonVpDel, "flatButtonVpDel");
            this.flatButtonVpDel.FlatStyle = false;
            this.flatButtonVpDel.Name = "flatButtonVpDel";
            this.flatButtonVpDel.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonVpDel, res.GetString("flatButtonVpDel.ToolTip"));
            this.flatButtonVpDel.ButtonClick += new global::System.EventHandler(this.FlatButtonVpDel_ButtonClick);
            //
            // flatButtonVpAdd
            //
            res.ApplyResources(this.flatButtonVpAdd, "flatButtonVpAdd");
            this.flatButtonVpAdd.FlatStyle = false;
            this.flatButtonVpAdd.Name = "flatButtonVpAdd";
            this.flatButtonVpAdd.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.flatButtonVpAdd, res.GetString("flatButtonVpAdd.ToolTip"));
            this.flatButtonVpAdd.ButtonClick += new global::System.EventHandler(this.FlatButtonVpAdd_ButtonClick);
            //
            // viewpointsBar
            //
            res.ApplyResources(this.viewpointsBar, "viewpointsBar");
            this.viewpointsBar.ButtonCount = 1;
            this.viewpointsBar.Name = "viewpointsBar";
            this.toolTip.SetToolTip(this.viewpointsBar, res.GetString("viewpointsBar.ToolTip"));
            this.viewpointsBar.SelectChanged += new global::ValleLia.Forms.Controls.SelectNumberButtonEventHandler(this.ViewpointsBar_SelectChanged);
            //
            // flatButtonViewpoint
            //
            res.ApplyResources(this.flatButtonViewpoint, "flatButtonViewpoint");
            this.flatButtonViewpoint.ButtonImageKey = "CollapsePanel";
            this.flatButtonViewpoint.Checked = true;
            this.flatButtonViewpoint.FlatStyle = false;
            this.flatButtonViewpoint.ImageToRight = true;
            this.flatButtonViewpoint.Name = "flatButtonViewpoint";
            this.flatButtonViewpoint.ShowImage = true;
            this.toolTip.SetToolTip(this.flatButtonViewpoint, res.GetString("flatButtonViewpoint.ToolTip"));
            this.flatButtonViewpoint.ButtonClick += new global::System.EventHandler(this.FlatButtonViewpoint_ButtonClick);
            //
            // comboBoxWithHeadlineDirection
            //
            res.ApplyResources(this.comboBoxWithHeadlineDirection, "comboBoxWithHeadlineDirection");
            this.comboBoxWithHeadlineDirection.Name = "comboBoxWithHeadlineDirection";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineDirection, res.GetString("comboBoxWithHeadlineDirection.ToolTip"));
            this.comboBoxWithHeadlineDirection.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineDirection.Leave += new global::System.EventHandler(this.ComboBoxWithHeadlineDirection_Leave);
            //
            // comboBoxWithHeadlineElevation
            //
            res.ApplyResources(this.comboBoxWithHeadlineElevation, "comboBoxWithHeadlineElevation");
            this.comboBoxWithHeadlineElevation.Name = "comboBoxWithHeadlineElevation";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineElevation, res.GetString("comboBoxWithHeadlineElevation.ToolTip"));
            this.comboBoxWithHeadlineElevation.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineElevation.Leave += new global::System.EventHandler(this.ComboBoxWithHeadlineElevation_Leave);
            //
            // comboBoxWithHeadlineHeight
            //
            res.ApplyResources(this.comboBoxWithHeadlineHeight, "comboBoxWithHeadlineHeight");
            this.comboBoxWithHeadlineHeight.Name = "comboBoxWithHeadlineHeight";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineHeight, res.GetString("comboBoxWithHeadlineHeight.ToolTip"));
            this.comboBoxWithHeadlineHeight.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineHeight.Leave += new global::System.EventHandler(this.ComboBoxWithHeadlinePosition_Leave);
            //
            // comboBoxWithHeadlineX
            //
            res.ApplyResources(this.comboBoxWithHeadlineX, "comboBoxWithHeadlineX");
            this.comboBoxWithHeadlineX.Name = "comboBoxWithHeadlineX";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineX, res.GetString("comboBoxWithHeadlineX.ToolTip"));
            this.comboBoxWithHeadlineX.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineX.Leave += new global::System.EventHandler(this.ComboBoxWithHeadlinePosition_Leave);
            //
            // comboBoxWithHeadlineFloor
            //
            res.ApplyResources(this.comboBoxWithHeadlineFloor, "comboBoxWithHeadlineFloor");
            this.comboBoxWithHeadlineFloor.Name = "comboBoxWithHeadlineFloor";
            this.comboBoxWithHeadlineFloor.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineFloor, res.GetString("comboBoxWithHeadlineFloor.ToolTip"));
            this.comboBoxWithHeadlineFloor.SelectedIndexChanged += new global::System.EventHandler(this.ComboBoxWithHeadlineFloor_SelectedIndexChanged);
            this.comboBoxWithHeadlineFloor.Leave += new global::System.EventHandler(this.ComboBoxWithHeadlineFloor_Leave);
            //
            // comboBoxWithHeadlineY
            //
            res.ApplyResources(this.comboBoxWithHeadlineY, "comboBoxWithHeadlineY");
            this.comboBoxWithHeadlineY.Name = "comboBoxWithHeadlineY";
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineY, res.GetString("comboBoxWithHeadlineY.ToolTip"));
            this.comboBoxWithHeadlineY.ValueType = global::ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxWithHeadlineY.Leave += new global::System.EventHandler(this.ComboBoxWithHeadlinePosition_Leave);
            //
            // groupBox2
            //
            res.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.flatButtonBCF);
            this.groupBox2.Controls.Add(this.labelGUID);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.dateTimePicker);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineStatus);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineAuthor);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineBCFStatus);
            this.groupBox2.Controls.Add(this.labelDate);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox2, res.GetString("groupBox2.ToolTip"));
            //
            // flatButtonBCF
            //
            res.ApplyResources(this.flatButtonBCF, "flatButtonBCF");
            this.flatButtonBCF.ButtonImageKey = "CollapsePanel";
            this.flatButtonBCF.Checked = true;
            this.flatButtonBCF.FlatStyle = false;
            this.flatButtonBCF.ImageToRight = true;
            this.flatButtonBCF.Name = "flatButtonBCF";
            this.flatButtonBCF.ShowImage = true;
            this.toolTip.SetToolTip(this.flatButtonBCF, res.GetString("flatButtonBCF.ToolTip"));
            this.flatButtonBCF.ButtonClick += new global::System.EventHandler(this.FlatButtonBCF_ButtonClick);
            //
            // labelGUID
            //
            res.ApplyResources(this.labelGUID, "labelGUID");
            this.labelGUID.AutoEllipsis = true;
            this.labelGUID.Name = "labelGUID";
            this.toolTip.SetToolTip(this.labelGUID, res.GetString("labelGUID.ToolTip"));
            //
            // label8
            //
            res.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            this.toolTip.SetToolTip(this.label8, res.GetString("label8.ToolTip"));
            //
            // comboBoxWithHeadlineStatus
            //
            res.ApplyResources(this.comboBoxWithHeadlineStatus, "comboBoxWithHeadlineStatus");
            this.comboBoxWithHeadlineStatus.Items.AddRange(new object[] {
            res.GetString("comboBoxWithHeadlineStatus.Items"),
            res.GetString("comboBoxWithHeadlineStatus.Items1")});
            this.comboBoxWithHeadlineStatus.Name = "comboBoxWithHeadlineStatus";
            this.comboBoxWithHeadlineStatus.SelectedIndex = 0;
            this.comboBoxWithHeadlineStatus.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineStatus, res.GetString("comboBoxWithHeadlineStatus.ToolTip"));
            //
            // comboBoxWithHeadlineAuthor
            //
            res.ApplyResources(this.comboBoxWithHeadlineAuthor, "comboBoxWithHeadlineAuthor");
            this.comboBoxWithHeadlineAuthor.Name = "comboBoxWithHeadlineAuthor";
            this.comboBoxWithHeadlineAuthor.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineAuthor, res.GetString("comboBoxWithHeadlineAuthor.ToolTip"));
            //
            // comboBoxWithHeadlineBCFStatus
            //
            res.ApplyResources(this.comboBoxWithHeadlineBCFStatus, "comboBoxWithHeadlineBCFStatus");
            this.comboBoxWithHeadlineBCFStatus.Name = "comboBoxWithHeadlineBCFStatus";
            this.comboBoxWithHeadlineBCFStatus.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.toolTip.SetToolTip(this.comboBoxWithHeadlineBCFStatus, res.GetString("comboBoxWithHeadlineBCFStatus.ToolTip"));
            //
            // okButton
            //
            res.ApplyResources(this.okButton, "okButton");
            this.okButton.FlatStyle = false;
            this.okButton.Name = "okButton";
            this.okButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.okButton, res.GetString("okButton.ToolTip"));
            this.okButton.ButtonClick += new global::System.EventHandler(this.OkButton_ButtonClick);
            //
            // panel1
            //
            res.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBoxViewPoint);
            this.panel1.Controls.Add(this.sceneNameTextBox);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.tabControl);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.commentTextBox);
            this.panel1.Name = "panel1";
            this.toolTip.SetToolTip(this.panel1, res.GetString("panel1.ToolTip"));
            //
            // panelOuter
            //
            res.ApplyResources(this.panelOuter, "panelOuter");
            this.panelOuter.Controls.Add(this.panel1);
            this.panelOuter.Name = "panelOuter";
            this.toolTip.SetToolTip(this.panelOuter, res.GetString("panelOuter.ToolTip"));
            //
            // cancelButton
            //
            res.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.FlatStyle = false;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.toolTip.SetToolTip(this.cancelButton, res.GetString("cancelButton.ToolTip"));
            this.cancelButton.ButtonClick += new global::System.EventHandler(this.CancelButton_ButtonClick);
            //
            // $this
            //
            res.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.panelOuter);
            this.Controls.Add(this.okButton);
            this.Name = "ShadingMarkupPanel";
            this.toolTip.SetToolTip(this, res.GetString("$this.ToolTip"));
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewComments)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxCommentThumbnail)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridViewTargetEntity)).EndInit();
            this.splitContainerMarkupSubPanel.Panel1.ResumeLayout(false);
            this.splitContainerMarkupSubPanel.Panel2.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.splitContainerMarkupSubPanel)).EndInit();
            this.splitContainerMarkupSubPanel.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.groupBoxImage360Control.ResumeLayout(false);
            this.groupBoxImage360Control.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBoxImage360)).EndInit();
            this.groupBoxViewPoint.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelOuter.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region コントロール



        #endregion

    }
}
