/*
 * Shows a modal dialog that lets the user choose which duct systematics to output, the number
 * range for each, and an output template. The template list holds one system template plus the
 * user's custom templates, which can be created, renamed, deleted, imported and exported as files.
 * The constructor loads the templates and the stored settings, then fills the route grid from the
 * systematics. When OK is clicked, each row's check state, range and grid order are written back
 * to the systematics, and the key/value table is written back to the caller's dictionary. On
 * close, the custom templates and the settings are saved unless the dialog was cancelled, and a
 * failed OK check stops the close through a flag.
 */
using System;
using ValleLia.Math;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using MessageBox = ValleLia.Application.MessageBox;
using CheckBox = System.Windows.Forms.CheckBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolTip = System.Windows.Forms.ToolTip;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ユニットチャート(ダクト)の保存ダイアログフォーム
	/// </summary>
	public class YUnitChartDuctSaveDialog : Form
	{
		private Button cancelButton;
		private Button okButton;
		/// <summary>
		/// Route grid with columns 0 output check, 1 name, 2 minimum combo, 3 fixed separator text
		/// and 4 maximum combo; each row's Tag holds its YSystematicDuct.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private Label nameLabel;
		/// <summary>
		/// Key/value table filled from inputDic by SetDataGridData and read back in okButton_Click.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		/// <summary>
		/// Template combo: index 0 is the system template and index n+1 is customTemplates[n], as
		/// long as every add and remove touches both lists.
		/// </summary>
		private ValueBox comboBoxWithHeadline1;
		private Button buttonFileNew;
		private Button buttonFileEdit;
		private Button buttonFileDel;
		private Button buttonFileImp;
		private Button buttonFileExp;
		private Button buttonEdit;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem selectAllToolStripMenuItem;
		private ToolStripMenuItem unselectAllToolStripMenuItem;
		private ToolTip toolTip1;
		private GroupBox groupBox1;
		private Button buttonSelect;
		private Button buttonUnselect;
		private Label label1;
		private DataGridViewTextBoxColumn DataGridViewTextBoxColumnIndex;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private FlatButton upButton;
		private FlatButton downButton;
		private DataGridViewCheckBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewComboBoxColumn Column3;
		private DataGridViewTextBoxColumn Column4;
		private DataGridViewComboBoxColumn Column5;
		private GroupBox groupBox2;
		private GroupBox groupBox3;
		private Label labelPage;
		private CheckBox checkBoxCSV;
		/// <summary>
		/// Index 0 is Shift JIS and index 1 is UTF-8, in the order the constructor adds them;
		/// IsShiftJIS relies on index 0.
		/// </summary>
		private ValueBox comboBoxCharset;
		private IContainer components;

		private YSystematicsDuct systematics;
		/// <summary>
		/// Caller's dictionary, held by reference and overwritten in place when OK is clicked.
		/// </summary>
		private Dictionary<string, string> inputDic;
		/// <summary>
		/// Set by okButton_Click when no row is checked; FormClosing then cancels that one close
		/// and clears it.
		/// </summary>
		private bool cancelClose;
		private List<YFabricateTemplate> customTemplates;
		/// <summary>
		/// Set just before a rename reselects the combo, so that single SelectedIndexChanged skips
		/// raising TemplateChanged.
		/// </summary>
		private bool nameChanged;
		/// <summary>
		/// One cached delegate instance, so the -= in dataGridView_EditingControlShowing removes
		/// the earlier subscription and a reused editing control is never hooked twice.
		/// </summary>
		private PreviewKeyDownEventHandler previewKeyDownDelegate;

		private Dictionary<string, List<string> > files;

		/// <summary>
		/// Display string to full path map, filled as a side effect of FileNameToDisplayName; a
		/// repeated display string overwrites the earlier path.
		/// </summary>
		private Dictionary<string, string > filenames;

		private Dictionary<string, Dictionary<string, string> > systematicNames;

		private int hideCount;
		
		/// <summary>
		/// While true, dataGridView_CellValueChanged returns at once; it is set while one check
		/// state is copied to the other selected rows.
		/// </summary>
		private bool noEvent;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="systematics">経路リスト</param>
		/// <param name="systematicNames">系統名リスト</param>
		public YUnitChartDuctSaveDialog(YSystematicsDuct systematics, Dictionary<string, Dictionary<string, string> > systematicNames)
		{
			// The controls must exist before anything below touches them.
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.systematics = systematics;
			this.systematicNames = systematicNames;

			this.filenames = new Dictionary<string, string>();
			this.upButton.Image = SmallImages["ArrowUp"];
			this.downButton.Image = SmallImages["ArrowDown"];
			this.nameChanged = false;
			this.noEvent = false;
			// The charset items must be added before SetTemplate, because it checks the stored
			// index against Items.Count.
			this.comboBoxCharset.Items.Add("シフトJIS");
			this.comboBoxCharset.Items.Add("ユニコード(UTF-8)");

			// Selecting a template here raises SelectedIndexChanged, which only reaches the empty
			// default TemplateChanged handler because no caller can subscribe yet.
			this.SetTemplate();

			this.SetDataGridSystematics();
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout loaded from resources. okButton has DialogResult OK, so its Click
		/// handler runs and then the form closes unless FormClosing cancels. Column 0 is listed in
		/// NotSelectColumns, so clicks on it go to dataGridView_NotSelectColumnCellClick. The
		/// up/down buttons and drag-drop reorder rows, and that order is what okButton_Click passes
		/// to Sort.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YUnitChartDuctSaveDialog));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.unselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.DataGridViewTextBoxColumnIndex = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ValueBox();
			this.buttonFileNew = new System.Windows.Forms.Button();
			this.buttonFileEdit = new System.Windows.Forms.Button();
			this.buttonFileDel = new System.Windows.Forms.Button();
			this.buttonFileImp = new System.Windows.Forms.Button();
			this.buttonFileExp = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxCharset = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxCSV = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.buttonSelect = new System.Windows.Forms.Button();
			this.buttonUnselect = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labelPage = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.contextMenuStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.toolTip1.SetToolTip(this.cancelButton, resources.GetString("cancelButton.ToolTip"));
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.toolTip1.SetToolTip(this.okButton, resources.GetString("okButton.ToolTip"));
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.Column2,
			this.Column3,
			this.Column4,
			this.Column5});
			this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[] {
			0};
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.toolTip1.SetToolTip(this.dataGridView, resources.GetString("dataGridView.ToolTip"));
			this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
			this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
			this.dataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing_1);
			// 
			// Column1
			// 
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle1.NullValue = false;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
			this.Column1.DefaultCellStyle = dataGridViewCellStyle1;
			this.Column1.FillWeight = 25F;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column2.FillWeight = 50F;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column3.DisplayStyleForCurrentCellOnly = true;
			this.Column3.FillWeight = 25F;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			// 
			// Column4
			// 
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column5
			// 
			this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column5.DisplayStyleForCurrentCellOnly = true;
			this.Column5.FillWeight = 25F;
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			// 
			// contextMenuStrip
			// 
			resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.selectAllToolStripMenuItem,
			this.unselectAllToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.toolTip1.SetToolTip(this.contextMenuStrip, resources.GetString("contextMenuStrip.ToolTip"));
			this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
			// 
			// selectAllToolStripMenuItem
			// 
			resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
			// 
			// unselectAllToolStripMenuItem
			// 
			resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
			this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
			this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.unselectAllToolStripMenuItem_Click);
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			this.toolTip1.SetToolTip(this.downButton, resources.GetString("downButton.ToolTip"));
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			this.toolTip1.SetToolTip(this.upButton, resources.GetString("upButton.ToolTip"));
			// 
			// dataGridView1
			// 
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.DataGridViewTextBoxColumnIndex,
			this.dataGridViewTextBoxColumn1});
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.toolTip1.SetToolTip(this.dataGridView1, resources.GetString("dataGridView1.ToolTip"));
			this.dataGridView1.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
			// 
			// DataGridViewTextBoxColumnIndex
			// 
			this.DataGridViewTextBoxColumnIndex.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.DataGridViewTextBoxColumnIndex.FillWeight = 30F;
			resources.ApplyResources(this.DataGridViewTextBoxColumnIndex, "DataGridViewTextBoxColumnIndex");
			this.DataGridViewTextBoxColumnIndex.Name = "DataGridViewTextBoxColumnIndex";
			this.DataGridViewTextBoxColumnIndex.ReadOnly = true;
			this.DataGridViewTextBoxColumnIndex.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn1.FillWeight = 70F;
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			// 
			// comboBoxWithHeadline1
			// 
			resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
			this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
			this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.toolTip1.SetToolTip(this.comboBoxWithHeadline1, resources.GetString("comboBoxWithHeadline1.ToolTip"));
			this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline1_SelectedIndexChanged);
			// 
			// buttonFileNew
			// 
			resources.ApplyResources(this.buttonFileNew, "buttonFileNew");
			this.buttonFileNew.Name = "buttonFileNew";
			this.toolTip1.SetToolTip(this.buttonFileNew, resources.GetString("buttonFileNew.ToolTip"));
			this.buttonFileNew.UseVisualStyleBackColor = true;
			this.buttonFileNew.Click += new System.EventHandler(this.buttonFileNew_Click);
			// 
			// buttonFileEdit
			// 
			resources.ApplyResources(this.buttonFileEdit, "buttonFileEdit");
			this.buttonFileEdit.Name = "buttonFileEdit";
			this.toolTip1.SetToolTip(this.buttonFileEdit, resources.GetString("buttonFileEdit.ToolTip"));
			this.buttonFileEdit.UseVisualStyleBackColor = true;
			this.buttonFileEdit.Click += new System.EventHandler(this.buttonFileEdit_Click);
			// 
			// buttonFileDel
			// 
			resources.ApplyResources(this.buttonFileDel, "buttonFileDel");
			this.buttonFileDel.Name = "buttonFileDel";
			this.toolTip1.SetToolTip(this.buttonFileDel, resources.GetString("buttonFileDel.ToolTip"));
			this.buttonFileDel.UseVisualStyleBackColor = true;
			this.buttonFileDel.Click += new System.EventHandler(this.buttonFileDel_Click);
			// 
			// buttonFileImp
			// 
			resources.ApplyResources(this.buttonFileImp, "buttonFileImp");
			this.buttonFileImp.Name = "buttonFileImp";
			this.toolTip1.SetToolTip(this.buttonFileImp, resources.GetString("buttonFileImp.ToolTip"));
			this.buttonFileImp.UseVisualStyleBackColor = true;
			this.buttonFileImp.Click += new System.EventHandler(this.buttonFileImp_Click);
			// 
			// buttonFileExp
			// 
			resources.ApplyResources(this.buttonFileExp, "buttonFileExp");
			this.buttonFileExp.Name = "buttonFileExp";
			this.toolTip1.SetToolTip(this.buttonFileExp, resources.GetString("buttonFileExp.ToolTip"));
			this.buttonFileExp.UseVisualStyleBackColor = true;
			this.buttonFileExp.Click += new System.EventHandler(this.buttonFileExp_Click);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.toolTip1.SetToolTip(this.buttonEdit, resources.GetString("buttonEdit.ToolTip"));
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxCharset);
			this.groupBox1.Controls.Add(this.checkBoxCSV);
			this.groupBox1.Controls.Add(this.comboBoxWithHeadline1);
			this.groupBox1.Controls.Add(this.buttonFileImp);
			this.groupBox1.Controls.Add(this.buttonFileNew);
			this.groupBox1.Controls.Add(this.buttonFileEdit);
			this.groupBox1.Controls.Add(this.buttonFileExp);
			this.groupBox1.Controls.Add(this.buttonFileDel);
			this.groupBox1.Controls.Add(this.buttonEdit);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.toolTip1.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// comboBoxCharset
			// 
			resources.ApplyResources(this.comboBoxCharset, "comboBoxCharset");
			this.comboBoxCharset.Name = "comboBoxCharset";
			this.comboBoxCharset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.toolTip1.SetToolTip(this.comboBoxCharset, resources.GetString("comboBoxCharset.ToolTip"));
			// 
			// checkBoxCSV
			// 
			resources.ApplyResources(this.checkBoxCSV, "checkBoxCSV");
			this.checkBoxCSV.Name = "checkBoxCSV";
			this.toolTip1.SetToolTip(this.checkBoxCSV, resources.GetString("checkBoxCSV.ToolTip"));
			this.checkBoxCSV.UseVisualStyleBackColor = true;
			this.checkBoxCSV.CheckedChanged += new System.EventHandler(this.CheckBoxCSV_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// buttonSelect
			// 
			resources.ApplyResources(this.buttonSelect, "buttonSelect");
			this.buttonSelect.Name = "buttonSelect";
			this.toolTip1.SetToolTip(this.buttonSelect, resources.GetString("buttonSelect.ToolTip"));
			this.buttonSelect.UseVisualStyleBackColor = true;
			this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
			// 
			// buttonUnselect
			// 
			resources.ApplyResources(this.buttonUnselect, "buttonUnselect");
			this.buttonUnselect.Name = "buttonUnselect";
			this.toolTip1.SetToolTip(this.buttonUnselect, resources.GetString("buttonUnselect.ToolTip"));
			this.buttonUnselect.UseVisualStyleBackColor = true;
			this.buttonUnselect.Click += new System.EventHandler(this.buttonUnselect_Click);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.labelPage);
			this.groupBox2.Controls.Add(this.upButton);
			this.groupBox2.Controls.Add(this.downButton);
			this.groupBox2.Controls.Add(this.buttonUnselect);
			this.groupBox2.Controls.Add(this.dataGridView);
			this.groupBox2.Controls.Add(this.buttonSelect);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.toolTip1.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
			// 
			// labelPage
			// 
			resources.ApplyResources(this.labelPage, "labelPage");
			this.labelPage.Name = "labelPage";
			this.toolTip1.SetToolTip(this.labelPage, resources.GetString("labelPage.ToolTip"));
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.dataGridView1);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			this.toolTip1.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
			// 
			// YUnitChartDuctSaveDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "YUnitChartDuctSaveDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UnitChartDuctSaveDialog_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.contextMenuStrip.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 図面ファイルに出力するかどうかを取得・設定します(falseの場合は表示する）
		/// </summary>
		public bool DispExcel
		{
			// Always reports false, and assigning a value has no effect.
			get { return false; }
			set {}
		}
		/// <summary>
		/// CSVに出力するかどうかを取得・設定します
		/// </summary>
		public bool OutputCSV
		{
			get {  return checkBoxCSV.Checked; }
			// Setting this raises CheckedChanged, which enables or disables the charset combo.
			set { checkBoxCSV.Checked = value; }
		}
		/// <summary>
		/// 現在のテンプレート名を取得します
		/// </summary>
		public YFabricateTemplate CurrentTemplate
		{
			get 
			{
				// Returns null when nothing is selected (SelectedIndex -1).
				if (comboBoxWithHeadline1.SelectedIndex >= 0) return (YFabricateTemplate)comboBoxWithHeadline1.Items[comboBoxWithHeadline1.SelectedIndex];

				return null;
			}
		}
		/// <summary>
		/// テンプレート変化イベント
		/// </summary>
		public event EventHandler TemplateChanged = delegate {  };
		/// <summary>
		/// シフトJISで出力するかどうかを取得します(falseの場合はUnicodeに変換する）
		/// </summary>
		public bool IsShiftJIS
		{ get { return comboBoxCharset.SelectedIndex == 0; } }
		/// <summary>
		/// 表管理リストを設定します
		/// </summary>
		public void SetDataGridData(Dictionary<string,string> dic)
		{
			// The reference is stored even when null; a null value makes okButton_Click skip the
			// write-back and leaves the grid unchanged.
			inputDic = dic;
			if (dic != null)
			{
				dataGridView1.Rows.Clear();
				// Adds one row per key in the dictionary's enumeration order, with the key in
				// column 0 and the value in column 1.
				foreach (string item in inputDic.Keys)
				{
					object[] objs = new object[2];
					objs[0] = item;
					objs[1] = inputDic[item];
					dataGridView1.Rows.Add(objs);
				}
			}
		}
		/// <summary>
		/// 経路リストを設定します
		/// </summary>
		private void SetDataGridSystematics()
		{
			this.dataGridView.Rows.Clear();

			// A null systematics leaves the grid empty, which disables the select/unselect buttons
			// below.
			if (this.systematics != null)
			{
				foreach (YSystematicDuct systematic in systematics.SystematicsDic.Values)
				{
                    List<short> numbers = systematic.GetNumbers();
                    // A systematic with no numbers gets no row, so every combo in the grid has at
                    // least one item; CheckAll relies on that.
                    if (numbers.Count > 0)
                    {
                        int index = this.dataGridView.Rows.Add();
                        if (index >= 0)
                        {
                            bool output = systematic.Output;
                            // Column 0 is always set to a bool here; IsEnableOK and UpdatePages
                            // cast it without a null check.
                            this.dataGridView.Rows[index].Cells[0].Value = output;
                            this.dataGridView.Rows[index].Cells[1].Value = systematic.Name;

                            const string space_text = "～";
                            this.dataGridView.Rows[index].Cells[3].Value = space_text;

                            // The combo items are number strings, so the cell value must be one of
                            // those strings. A stored OutputMin that is missing from the list
                            // falls back to the first number. Example: numbers 1, 2, 5 with
                            // OutputMin 3 shows "1".
                            DataGridViewComboBoxCell combobox = (DataGridViewComboBoxCell)this.dataGridView.Rows[index].Cells[2];
                            foreach (short num in numbers)
                            {
                                combobox.Items.Add(num.ToString());
                            }

                            if (numbers.Contains(systematic.OutputMin))
                            {
                                combobox.Value = systematic.OutputMin.ToString();
                            }
                            else
                            {
                                combobox.Value = numbers[0].ToString();
                            }

                            combobox = (DataGridViewComboBoxCell)this.dataGridView.Rows[index].Cells[4];
                            foreach (short num in numbers)
                            {
                                combobox.Items.Add(num.ToString());
                            }
                            // Likewise, a missing OutputMax falls back to the last number.
                            // Example: numbers 1, 2, 5 with OutputMax 7 shows "5".
                            if (numbers.Contains(systematic.OutputMax))
                            {
                                combobox.Value = systematic.OutputMax.ToString();
                            }
                            else
                            {
                                combobox.Value = numbers[numbers.Count - 1].ToString();
                            }
                            // okButton_Click uses this Tag to find the object that the row's
                            // values are written back to.
                            this.dataGridView.Rows[index].Tag = systematic;
                        }
                    }
				}
			}
			// Selects the first row and enables bulk check/uncheck only when at least one row
			// exists.
			if (this.dataGridView.Rows.Count > 0)
			{
				this.dataGridView.Rows[0].Selected = true;
				this.buttonSelect.Enabled = true;
				this.buttonUnselect.Enabled = true;
			}
			else
			{
				this.buttonSelect.Enabled = false;
				this.buttonUnselect.Enabled = false;
			}
		}
		/// <summary>
		/// ＯＫボタンの有効状態を判定します
		/// </summary>
		/// <returns>Trueは有効、falseは無効</returns>
		private bool IsEnableOK()
		{
			// Stops at the first checked row; an empty grid returns false.
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				// 出力チェックボックスのチェック
				if ((bool)this.dataGridView.Rows[i].Cells[0].Value) 
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// テンプレートリストを設定します
		/// </summary>
		private void SetTemplate()
		{
			int index;
			// Items are added as the system template first, then the custom ones in list order,
			// which keeps the index mapping described at the field.
			this.comboBoxWithHeadline1.Items.Clear();
			this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemDuctUnitTemplate());
			this.customTemplates = YFabricateTemplate.GetCustomDuctUnitTemplates();
			foreach (YFabricateTemplate temp in this.customTemplates)
			{
				this.comboBoxWithHeadline1.Items.Add(temp);
			}

			// Assigning OutputCSV also sets the charset combo's enabled state through
			// CheckedChanged.
			this.OutputCSV = Parameters.GetBoolean("StaticSettings.Drawing.UnitChartDuctSaveDialog.CSV", true);
			index = Parameters.GetInt32("StaticSettings.Drawing.UnitChartDuctSaveDialog.TemplateNo", 0);
			// Index 0 and out-of-range values both select the system template. Example: a stored
			// value of 3 with only two custom templates (Count 3) selects 0.
			if (index > 0 && index < this.comboBoxWithHeadline1.Items.Count)
			{
				this.comboBoxWithHeadline1.SelectedIndex = index;
			}
			else
			{
				this.comboBoxWithHeadline1.SelectedIndex = 0;
			}

			index = Parameters.GetInt32("StaticSettings.Drawing.UnitChartDuctSaveDialog.CharSetIndex", 1);
			// An out-of-range charset index falls back to 1, which is UTF-8.
			if (index < 0 || comboBoxCharset.Items.Count <= index)
			{
				index = 1;
			}
			comboBoxCharset.SelectedIndex = index;
        }

		private void ExcelClosed(object sender, EventArgs e)
		{
			// Re-runs the selection handler with null arguments, which refreshes the button states
			// and raises TemplateChanged unless a rename is pending.
			this.comboBoxWithHeadline1_SelectedIndexChanged(null, null);
		}
		/// <summary>
		/// 全てのチェックボックスにチェックを入れます
		/// </summary>
		private void CheckAll()
		{
			// Checks every row, hidden ones included, and resets each range to the full span from
			// the first item to the last. Each assignment raises CellValueChanged, so the page
			// count is recomputed as rows change.
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				this.dataGridView.Rows[i].Cells[0].Value = true;
				DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)this.dataGridView.Rows[i].Cells[2];
				cell.Value = cell.Items[0];
				cell = (DataGridViewComboBoxCell)this.dataGridView.Rows[i].Cells[4];
				int index = cell.Items.Count - 1;
				cell.Value = cell.Items[index];
			}
		}
		/// <summary>
		/// 全てのチェックボックスからチェックを取ります
		/// </summary>
		private void UncheckAll()
		{
			// Unchecks every row and leaves the chosen ranges as they are.
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				this.dataGridView.Rows[i].Cells[0].Value = false;
			}
        }
		/// <summary>
		/// ファイルフルパスを、コンボボックス表示文字列に変換します
		/// </summary>
		/// <param name="fileName">ファイルフルパス</param>
		/// <returns>コンボボックス表示文字列</returns>
		private string FileNameToDisplayName(string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) return "";
			string disp = Path.GetFileNameWithoutExtension(fileName);
			// Builds the string "name(directory)", so "C:\a\b.reb" becomes "b(C:\a)", and records
			// it for DisplayNameToFileName.
			disp = disp + "(" + Path.GetDirectoryName(fileName) + ")";
			filenames[disp] = fileName;
			return disp;
		}
		/// <summary>
		/// コンボボックス表示文字列をファイルフルパスに変換します
		/// </summary>
		/// <param name="displayName">コンボボックス表示文字列</param>
		/// <returns>ファイルフルパス</returns>
		private string DisplayNameToFileName(string displayName)
		{
			// Returns an empty string for empty input and for any display string never produced by
			// FileNameToDisplayName.
			if (string.IsNullOrEmpty(displayName)) return "";
			if (filenames.ContainsKey(displayName))
			{
				return filenames[displayName];
			}
			return "";
		}

		/// <summary>
		/// 経路の領域を更新します()
		/// </summary>
		private void UpdateSystematicVisible()
		{
			// Makes every row visible and hides and clears label1. Visibility matters in
			// okButton_Click, where hidden rows are forced to Output false.
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				this.dataGridView.Rows[i].Visible = true;
			}
			this.label1.Visible = false;
			this.label1.Text = "";
		}
		/// <summary>
		/// ページ数を更新します
		/// </summary>
		private void UpdatePages()
		{
			int pages = 0;

			// Adds up the pages over checked rows only. Each row counts |index of min - index of
			// max| + 1, using positions in the item list rather than the numbers themselves, so a
			// reversed range counts the same.
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				if ((bool)this.dataGridView.Rows[i].Cells[0].Value)
				{
					DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)this.dataGridView.Rows[i].Cells[2];
					// The Items.Count checks skip a row whose combos are still empty, which can
					// happen while SetDataGridSystematics is still filling rows and setting cell
					// values.
					if (cell.Items.Count != 0)
					{
						int no1 = cell.Items.IndexOf(cell.Value);
						DataGridViewComboBoxCell cell2 = (DataGridViewComboBoxCell)this.dataGridView.Rows[i].Cells[4];
						if (cell2.Items.Count != 0)
						{
							int no2 = cell2.Items.IndexOf(cell2.Value);
							// Example: items "1", "2", "5" with the minimum at "5" and the maximum
							// at "1" gives |2 - 0| + 1 = 3 pages.
							pages += System.Math.Abs(no1 - no2) + 1;
						}
					}
				}
			}
			this.labelPage.Text = string.Format("(ページ数 {0})", pages);
		}
		/// <summary>
		/// ＯＫボタン状態変更時の処理
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (this.systematics != null)
			{
				YSystematicDuct systematic;
				short min, max;
				// Filled in the current row order, which the user may have changed with up/down or
				// drag-drop, and then handed to Sort.
				string[] sortedSystematicName = new string[this.dataGridView.Rows.Count];
				if (this.IsEnableOK())
				{
					for (int i = 0; i < this.dataGridView.Rows.Count; i++)
					{
						if (this.dataGridView.Rows[i].Tag != null)
						{
							systematic = (YSystematicDuct)this.dataGridView.Rows[i].Tag;
							// Hidden rows never output, whatever their checkbox shows.
							if (this.dataGridView.Rows[i].Visible)
							{
								systematic.Output = (bool)this.dataGridView.Rows[i].Cells[0].Value;
							}
							else
							{
								systematic.Output = false;
							}
							// The cell values are number strings taken from the combo items and
							// are parsed back to short.
							systematic.OutputMin = StringConvert.ToInt16(this.dataGridView.Rows[i].Cells[2].Value.ToString());
							max = StringConvert.ToInt16(this.dataGridView.Rows[i].Cells[4].Value.ToString());
							systematic.OutputMax = max;

							min = systematic.OutputMin;
							// Swaps so OutputMin is never greater than OutputMax. Example: a
							// minimum of "5" and a maximum of "2" store Min 2 and Max 5.
							if (min > max)
							{
								short temp = min;
								systematic.OutputMin = max;
								systematic.OutputMax = temp;
							}
						}
						sortedSystematicName[i] = this.dataGridView.Rows[i].Cells[1].Value.ToString();
					}
					this.systematics.Sort(sortedSystematicName);
				}
				else
				{
					// The flag makes FormClosing cancel this close, so the dialog stays open.
					MessageBox.ShowError("出力する系統を選択してください");
					this.cancelClose = true;
				}
			}
			// This write-back runs whether or not the route check above passed.
			if (inputDic != null)
			{
				for (int i = 0; i < dataGridView1.Rows.Count; i++)
				{
					string key = dataGridView1[0, i].Value.ToString();
					// An empty value cell is stored as an empty string rather than null.
					if (dataGridView1[1, i].Value != null)
					{
						inputDic[key] = dataGridView1[1, i].Value.ToString();
					}
					else
					{
						inputDic[key] = "";
					}
				}
			}
        }
		/// <summary>
		/// フォームが閉じられた際、設定情報を保存します。
		/// </summary>
		private void UnitChartDuctSaveDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Consumes the flag so that only this one close attempt is cancelled.
			if (this.cancelClose)
			{
				this.cancelClose = false;
				e.Cancel = true;
			}
            // Saving runs on every close whose DialogResult is not Cancel, including the close
            // just cancelled above and the Abort set by buttonEdit_Click.
            if (this.DialogResult != DialogResult.Cancel)
            {
                YFabricateTemplate.SaveCustomDuctUnitTemplates(this.customTemplates);
                Parameters.set_Int32("StaticSettings.Drawing.UnitChartDuctSaveDialog.TemplateNo", comboBoxWithHeadline1.SelectedIndex);
                Parameters.set_Boolean("StaticSettings.Drawing.UnitChartDuctSaveDialog.CSV", this.OutputCSV);
                Parameters.set_Int32("StaticSettings.Drawing.UnitChartDuctSaveDialog.CharSetIndex", comboBoxCharset.SelectedIndex);
            }
		}
		/// <summary>
		/// 新規作成ボタンのクリックイベント
		/// </summary>
		private void buttonFileNew_Click(object sender, EventArgs e)
		{
			// The dialog receives the custom template list and starts with the currently selected
			// template's name.
			YFabricateListupNewFileDialog dialog = new YFabricateListupNewFileDialog(this.customTemplates, YFabricateListupNewFileDialog.TemplateMode.DuctUnitChart);
			YFabricateTemplate current = this.CurrentTemplate;
			if (current != null)
			{
				dialog.TemplateName = current.Name;
			}
			if (ModalDialog.Show(dialog, this, "Cmd.UnitChartDuctSaveDialog.FabricateListupNewFileDialog.FormSize") == DialogResult.OK)
            {
                YFabricateTemplate temp = new YFabricateTemplate();
                YFabricateTemplate baseTemplate = dialog.CurrentTemplate;
                if (baseTemplate == null)
                {
                    MessageBox.ShowError("基となるテンプレートを取得することができませんでした。");
                    return;
                }
                // The new template gets its own copy of the base template's file; if the copy
                // fails, nothing is added to either list.
                if (!temp.CreateNewDuctUnitTemplateFile(baseTemplate.FullPath))
                {
                    MessageBox.ShowError("基となるテンプレートをコピーすることができませんでした。");
                    return;
                }
                temp.Name = dialog.NewName;
                // The template is added to both lists to keep them aligned, then selected, which
                // raises TemplateChanged.
                this.customTemplates.Add(temp);
                this.comboBoxWithHeadline1.Items.Add(temp);
                int index = this.comboBoxWithHeadline1.Items.Count - 1;
                this.comboBoxWithHeadline1.SelectedIndex = index;
            }
        }
		/// <summary>
		/// 編集ボタンのクリックイベント
		/// </summary>
		private void buttonFileEdit_Click(object sender, EventArgs e)
		{
			YFabricateTemplate template = this.CurrentTemplate;
			// System templates cannot be renamed.
			if (template != null && !template.SystemTemplate)
			{
				List<string> items = new List<string>();
				// Passes the dialog every template name except the one being renamed.
				for (int i = 0; i < this.comboBoxWithHeadline1.Items.Count; i++)
				{
					if (i != this.comboBoxWithHeadline1.SelectedIndex)
					{
						items.Add(this.comboBoxWithHeadline1.Items[i].ToString());
					}
				}
				YFabricateListupEditNameDialog renameDialog = new YFabricateListupEditNameDialog(items);
				renameDialog.NewName = template.Name;
				if (ModalDialog.Show(renameDialog, this) == DialogResult.OK)
				{
					template.Name = renameDialog.NewName;
					int index = this.comboBoxWithHeadline1.SelectedIndex;
					// Removes the entry and inserts it again at the same position, or appends it
					// if it was last, so the combo shows the new text. customTemplates holds the
					// same object, so the new name is saved on close.
					this.comboBoxWithHeadline1.Items.RemoveAt(index);
					if (index < this.comboBoxWithHeadline1.Items.Count)
					{
						this.comboBoxWithHeadline1.Items.Insert(index, template);
					}
					else
					{
						this.comboBoxWithHeadline1.Items.Add(template);
					}
					// Set before reselecting, so the SelectedIndexChanged caused by the rename
					// does not raise TemplateChanged.
					this.nameChanged = true;
					this.comboBoxWithHeadline1.SelectedIndex = index;
				}
			}
        }
		/// <summary>
		/// 図面として編集するボタンのクリックイベント
		/// </summary>
		private void buttonEdit_Click(object sender, EventArgs e)
		{
			YFabricateTemplate current = this.CurrentTemplate;
			// Only a custom template whose file exists can be opened.
			if (current != null && !current.SystemTemplate && System.IO.File.Exists(current.FullPath))
			{
				MainForm.OnCommand("Main.OpenDocument.YUnitChartTemplate" + "|" + current.FullPath);
				// Setting Abort closes the modal dialog after the main form has been asked to open
				// the template as a document.
				this.DialogResult = DialogResult.Abort;
			}
			
        }
		/// <summary>
		/// 削除ボタンのクリックイベント
		/// </summary>
		private void buttonFileDel_Click(object sender, EventArgs e)
		{
			YFabricateTemplate current = this.CurrentTemplate;
			if (current != null && !current.SystemTemplate)
			{
				string title = "テンプレートの削除";
				// Asks for confirmation; the file is deleted and the template removed from both
				// lists only on Yes, and then the system template is selected.
				if (MessageBox.ShowInformationYesNo(string.Format("{0}を削除します。よろしいですか", current.Name), title) == DialogResult.Yes)
				{
					current.DeleteTemplateFile();
					this.customTemplates.Remove(current);
					this.comboBoxWithHeadline1.Items.Remove(current);
					this.comboBoxWithHeadline1.SelectedIndex = 0;
				}
			}
		}
		/// <summary>
		/// ファイルから読み込みボタンのクリックイベント
		/// </summary>
		private void buttonFileImp_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
			openFileDialog.Filter = "Rebro図面ファイル (*.reb)|*.reb";
			if (Info.AcademicOption)
			{
				// With AcademicOption set, the filter also accepts the alternate extension.
				openFileDialog.Filter = openFileDialog.Filter.Replace("*.reb", "*.areb;*.reb");
			}
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Title = "ファイルから読み込み";
			if (ModalDialog.Show(openFileDialog) == DialogResult.OK)
			{
				// Remembers the chosen folder for the next import or export.
				Parameters.set_String("StaticSettings.Drawing.FabricateTemplate.OpenFolder", System.IO.Path.GetDirectoryName(openFileDialog.FileName));
				YFabricateTemplate relation = new YFabricateTemplate();
				List<string> names = new List<string>();
				// Every existing name is passed to the rename dialog, the selected one included.
				for (int i = 0; i < this.comboBoxWithHeadline1.Items.Count; i++)
				{
					names.Add(this.comboBoxWithHeadline1.Items[i].ToString());
				}
				YFabricateListupEditNameDialog renameDialog = new YFabricateListupEditNameDialog(names);
				renameDialog.NewName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
				renameDialog.Text = "ファイルから読み込み";
				if (ModalDialog.Show(renameDialog, this) == DialogResult.OK)
				{
					relation.Name = renameDialog.NewName;
					// The file is copied into a new custom template; if the copy fails, nothing is
					// added to either list.
					if (!relation.CreateNewDuctUnitTemplateFile(openFileDialog.FileName))
					{
						MessageBox.ShowError("基となるテンプレートをコピーすることができませんでした。");
						return;
					}
					else
					{
						this.customTemplates.Add(relation);
						this.comboBoxWithHeadline1.Items.Add(relation);
						int index = this.comboBoxWithHeadline1.Items.Count - 1;
						this.comboBoxWithHeadline1.SelectedIndex = index;
					}
				}
			}
        }
		/// <summary>
		/// ファイルに保存ボタンのクリックイベント
		/// </summary>
		private void buttonFileExp_Click(object sender, EventArgs e)
		{
			string ext;
			YFabricateTemplate current = this.CurrentTemplate;
			if (current != null && !current.SystemTemplate)
			{
				// The extension depends on AcademicOption and is used for the filter, the default
				// name and the final path.
				if (Info.AcademicOption)
				{
					ext = "areb";
				}
				else
				{
					ext = "reb";
				}
				using (var dialog = new SaveFileDialog())
				{
					dialog.InitialDirectory = Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
					dialog.DefaultExt = ext;
					// Replaces every lowercase "reb" in the filter with the chosen extension.
					dialog.Filter = "Rebro図面ファイル (*.reb)|*.reb".Replace("reb", ext);
					dialog.RestoreDirectory = true;
					dialog.FileName = current.Name;
					// The final suggested name is built from the template name and today's date in
					// yyMMdd form, then made unique within the starting folder.
					dialog.FileName = "ダクト部材図（" + current.Name + "）- " + DateTime.Today.ToString("yyMMdd");
					dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
					dialog.Title = "ファイルに保存";
					if (ModalDialog.Show(dialog) == DialogResult.OK)
					{
						Parameters.set_String("StaticSettings.Drawing.FabricateTemplate.OpenFolder", System.IO.Path.GetDirectoryName(dialog.FileName));
						string path = dialog.FileName;
						// Appends the extension when the chosen path lacks it, comparing without
						// regard to case.
						if (!path.ToLowerInvariant().EndsWith("." + ext))
						{
							path = path + "." + ext;
						}
						try
						{
							// Any exception from the copy is reported to the user instead of being
							// thrown.
							YFabricateTemplate.FileCopy(current.FullPath, path);
						}
						catch (Exception)
						{
							MessageBox.ShowError("ファイルに保存できませんでした。");
						}
					}
				}
			}
        }
		/// <summary>
		/// コンボボックスの値変更イベント
		/// </summary>
		private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool enable;
			YFabricateTemplate current = this.CurrentTemplate;
			enable = true;
			// The edit, delete, export and open buttons are enabled only for a selected custom
			// template.
			if (current == null || current.SystemTemplate)
			{
				enable = false;
			}
			this.buttonFileEdit.Enabled = enable;
			this.buttonFileDel.Enabled = enable;
			this.buttonFileExp.Enabled = enable;
			this.buttonEdit.Enabled = enable;
			if (!nameChanged)
			{
				this.TemplateChanged(sender, e);
			}
			// The flag is cleared on every call, so it suppresses at most one event.
			nameChanged = false;
		}
		/// <summary>
		/// 日本語入力可能なブロックの編集の、入力状態変化イベント
		/// </summary>
		private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control == null) return;

			// The handler is attached to dataGridView1 editing controls.
			if (this.previewKeyDownDelegate == null)
			{
				this.previewKeyDownDelegate = new PreviewKeyDownEventHandler(dataGridViewEditing_PreviewKeyDown);
			}
			e.Control.PreviewKeyDown -= this.previewKeyDownDelegate;
			e.Control.PreviewKeyDown += this.previewKeyDownDelegate;
        }
		private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
			{
				// Always reads dataGridView1's editing control rather than the sender. When the
				// whole text is selected, Home or End first clears that selection.
				DataGridViewTextBoxEditingControl dataGridViewTextBoxEditingControl = (this.dataGridView1.EditingControl as DataGridViewTextBoxEditingControl);
				if (dataGridViewTextBoxEditingControl == null) return;

				if (dataGridViewTextBoxEditingControl.SelectionLength == dataGridViewTextBoxEditingControl.TextLength)
				{
					dataGridViewTextBoxEditingControl.DeselectAll();
				}
			}
		}
		/// <summary>
		/// 全てにチェック入れ
		/// </summary>
		private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.CheckAll();
		}
		/// <summary>
		/// 全てのチェック外し
		/// </summary>
		private void unselectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.UncheckAll();
		}
		/// <summary>
		/// コンテキストメニュー開く時、直前の変更を確定
		/// </summary>
		private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// Commits a pending edit so the menu actions work on current cell values.
			this.dataGridView.EndEdit();
        }
		/// <summary>
		/// 全てにチェック入れ
		/// </summary>
		private void buttonSelect_Click(object sender, EventArgs e)
		{
			this.CheckAll();
		}
		/// <summary>
		/// 全てのチェック外し
		/// </summary>
		private void buttonUnselect_Click(object sender, EventArgs e)
		{
			UncheckAll();
		}
		/// <summary>
		/// セルの値変更時の処理
		/// </summary>
		private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (this.noEvent) return;

			if (e.RowIndex >= 0 && e.ColumnIndex == 0)
			{
				// 選択された行ではない場合
				if (!this.dataGridView[e.ColumnIndex, e.RowIndex].Selected)
				{
					// ページ数を更新
					this.UpdatePages();
				}
				else
				{
					// 一括選択中は無視する
					this.noEvent = true;

					// 変更イベントを発行した行のチェック状態を一括反映する
					bool check = (bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
					for (int i = 0; i < this.dataGridView.SelectedRows.Count; i++)
					{
						if (this.dataGridView.SelectedRows[i].Index != e.RowIndex)
						{
							this.dataGridView.SelectedRows[i].Cells[0].Value = check;
						}
					}
					this.noEvent = false;

					// ページ数を更新
					this.UpdatePages();
				}
			}
			else
			{
				// ページ数を更新
				this.UpdatePages();
			}
		}
		/// <summary>
		/// チェックボックスのクリック時の処理
		/// </summary>
		private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex == 0)
            {
                // The scroll position is saved and restored, because changing the current cell can
                // scroll the grid.
                var firstRowIndex = this.dataGridView.FirstDisplayedScrollingRowIndex;
                if (this.dataGridView.CurrentCell != null && this.dataGridView.CurrentCell.ColumnIndex == 0)
                {
                    // Moves the current cell to column 1 of the same row, so the checkbox cell is
                    // not the current cell while its value is set directly.
                    this.dataGridView.CurrentCell = this.dataGridView[1, this.dataGridView.CurrentCell.RowIndex];
                }
                var value = !(bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
                // Setting the value raises CellValueChanged, which can copy the new state to other
                // selected rows and updates the page count.
                this.dataGridView[e.ColumnIndex, e.RowIndex].Value = value;
                this.dataGridView.FirstDisplayedScrollingRowIndex = firstRowIndex;
            }
		}
		/// <summary>
		/// 出力Ｎｏの変更時のイベント
		/// </summary>
		private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{

		}
		/// <summary>
		/// 入力モードの変化イベント
		/// </summary>
		private void dataGridView_EditingControlShowing_1(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
			if (e.Control is DataGridViewComboBoxEditingControl comboBox)
			{
				// Method-group delegates compare equal, so -= then += leaves exactly one
				// subscription on a reused editing control.
				comboBox.SelectedIndexChanged -= this.ComboBoxEditing_SelectedIndexChanged;
				comboBox.SelectedIndexChanged += this.ComboBoxEditing_SelectedIndexChanged;
			}
		}
		private void ComboBoxEditing_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (sender is DataGridViewComboBoxEditingControl comboBoxEditingControl)
			{
				if (this.dataGridView.CurrentCell != null)
				{
					// Writes the chosen item into the cell at once, so UpdatePages sees the new
					// range without waiting for the edit to end.
					this.dataGridView.CurrentCell.Value = comboBoxEditingControl.SelectedItem;
				}
			}
			this.UpdatePages();
		}

		private void CheckBoxCSV_CheckedChanged(object sender, EventArgs e)
		{
			// The charset choice is enabled only while CSV output is on.
			this.comboBoxCharset.Enabled = this.OutputCSV;
		}
	}
}
