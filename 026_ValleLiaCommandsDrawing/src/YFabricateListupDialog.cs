/*
 * Lets the user choose which systems in a caller-supplied YSystematic list to output, pick an
 * Excel template and CSV options, and edit a key/value table, then writes those choices back into
 * the same list and dictionary on OK. The systems appear either as a reorderable grid or as a tree
 * grouped by name stem and numbering type. Three check boxes filter both views by numbering type,
 * and each filter change rebuilds both. The grid rebuild first sorts the list into the grid's
 * current row order, and the tree rebuild keeps check and expand state in two dictionaries keyed
 * by node name. The noEvent flag mutes the filter and cell-change handlers while the code changes
 * controls itself, and cancelClose lets the OK handler veto the close.
 */
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.Drawing
{
	public partial class YFabricateListupDialog : Form
	{
		private Button cancelButton;
		private Button okButton;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private Label nameLabel;
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private CheckBox checkBoxExcel;
		private ComboBoxWithHeadline comboBoxWithHeadline1;
		private Button buttonFileNew;
		private Button buttonFileEdit;
		private Button buttonFileDel;
		private Button buttonFileImp;
		private Button buttonFileExp;
		private Button buttonEdit;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem selectAllToolStripMenuItem;
		private ToolStripMenuItem unselectAllToolStripMenuItem;
		private Button buttonUnselect;
		private Button buttonSelect;
		private FlatButton downButton;
		private FlatButton upButton;
		private DataGridViewTextBoxColumn DataGridViewTextBoxColumnIndex;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private CheckBox checkBoxCSV;
		private ComboBoxWithHeadline comboBoxCharset;
		private Label labelKind;
		private CheckBox checkBoxPipeGroup;
		private CheckBox checkBoxPipeUnit;
		private CheckBox checkBoxPipeFabricate;
		private DataGridViewCheckBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column3;
		private FlatButton minusButtonTreeView;
		private FlatButton plusButtonTreeview;
		private Panel panel;
		private Label label2;
		private RadioButton radioButtonTree;
		private RadioButton radioButtonList;
		private ThreeStateCheckTreeViewEx treeView;
		/// <summary>
		/// 必要なデザイナ変数
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Shared with the caller: the dialog sets each system's Output and reorders this list in
		/// place, so the caller reads the result from its own list.
		/// </summary>
		private List<YSystematic> systematicList = null;
		/// <summary>
		/// Key/value pairs shown in dataGridView1; OK writes edited values back into this same
		/// dictionary, so the caller sees them.
		/// </summary>
		private Dictionary<string, string> inputDic = null;

		/// <summary>
		/// Set by the OK handler when nothing is chosen; FormClosing then cancels the close that
		/// okButton's DialogResult starts, and clears the flag.
		/// </summary>
		private bool cancelClose;
		/// <summary>
		/// Custom templates only. The new, import and delete handlers keep it in step with the
		/// entries that follow the four built-in ones in comboBoxWithHeadline1.
		/// </summary>
		private List<YFabricateTemplate> customTemplates = null;
		/// <summary>
		/// Set after a rename so the SelectedIndexChanged it triggers does not raise
		/// TemplateChanged; the handler clears it again.
		/// </summary>
		private bool nameChanged;
		/// <summary>
		/// Cached so the same delegate instance can be removed and re-added on each editing
		/// control.
		/// </summary>
		private PreviewKeyDownEventHandler previewKeyDownDelegate;
		/// <summary>
		/// While true, the numbering-type filter handlers and the grid's CellValueChanged handler
		/// do nothing; set during setup and while a check is copied to other selected rows.
		/// </summary>
		private bool noEvent;
		/// <summary>
		/// Last check state of each tree leaf, keyed by leaf name (system name plus "(type name)"),
		/// so a rebuilt tree restores it.
		/// </summary>
		private Dictionary<string, bool> checkDic = null;
		/// <summary>
		/// Last expanded state of each tree group node, keyed by group name.
		/// </summary>
		private Dictionary<string, bool> expandDic = null;

		public YFabricateListupDialog(List<YSystematic> systematicList)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.systematicList = systematicList;

			nameChanged = false;
			noEvent = false;
			checkDic = new Dictionary<string, bool>();
			expandDic = new Dictionary<string, bool>();

			upButton.Image = SmallImages["ArrowUp"];
			downButton.Image = SmallImages["ArrowDown"];

			comboBoxCharset.Items.AddRange(ValueLists["CharacterCodeSet"]);
			comboBoxCharset.SelectedIndex = 0;

			string key = "StaticSettings.Drawing.YFabricateListupDialog.ListMode";
			// Reads the saved view mode, which defaults to list. Setting radioButtonList to false
			// does not check its sibling, so the tree button is set to the opposite explicitly.
			radioButtonList.Checked = Parameters.GetBoolean(key, true);
			if (radioButtonTree.Checked != !radioButtonList.Checked)
			{
				radioButtonTree.Checked = !radioButtonList.Checked;
			}

			// TreeViewの位置とサイズはDataGridViewに合わせる.
			treeView.Size = dataGridView.Size;
			treeView.Location = dataGridView.Location;

			// Loading these three boxes fires their CheckedChanged handlers; noEvent keeps those
			// handlers from rebuilding the views before any data is loaded.
			noEvent = true;
			key = "StaticSettings.Drawing.YFabricateListupDialog.PipeFabricate";
			checkBoxPipeFabricate.Checked = Parameters.GetBoolean(key, true);
			key = "StaticSettings.Drawing.YFabricateListupDialog.PipeUnit";
			checkBoxPipeUnit.Checked = Parameters.GetBoolean(key, true);
			key = "StaticSettings.Drawing.YFabricateListupDialog.PipeGroup";
			checkBoxPipeGroup.Checked = Parameters.GetBoolean(key, true);
			noEvent = false;

			SetTemplate();
			// Every system starts marked for output, so every grid row starts checked. Tree leaves
			// start checked through the defaults in SetTreeViewCheckAndExpand.
			foreach (YSystematic systematic in systematicList)
			{
				systematic.Output = true;
			}
			SetDataGridSystematics();
			SetTreeViewSystematics();

			// Applies the show/hide state for the initial mode now that both views hold data; any
			// CheckedChanged fired earlier ran against empty views.
			RadioButtonList_CheckedChanged(null, null);
		}
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateListupDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
            this.DataGridViewTextBoxColumnIndex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.checkBoxExcel = new System.Windows.Forms.CheckBox();
            this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.buttonFileNew = new System.Windows.Forms.Button();
            this.buttonFileEdit = new System.Windows.Forms.Button();
            this.buttonFileDel = new System.Windows.Forms.Button();
            this.buttonFileImp = new System.Windows.Forms.Button();
            this.buttonFileExp = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonUnselect = new System.Windows.Forms.Button();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.checkBoxCSV = new System.Windows.Forms.CheckBox();
            this.comboBoxCharset = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.labelKind = new System.Windows.Forms.Label();
            this.checkBoxPipeGroup = new System.Windows.Forms.CheckBox();
            this.checkBoxPipeUnit = new System.Windows.Forms.CheckBox();
            this.checkBoxPipeFabricate = new System.Windows.Forms.CheckBox();
            this.minusButtonTreeView = new ValleLia.Forms.Controls.FlatButton();
            this.plusButtonTreeview = new ValleLia.Forms.Controls.FlatButton();
            this.panel = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButtonTree = new System.Windows.Forms.RadioButton();
            this.radioButtonList = new System.Windows.Forms.RadioButton();
            this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeViewEx();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] {
        0};
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle.NullValue = false;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.Column1.DefaultCellStyle = dataGridViewCellStyle;
            this.Column1.FillWeight = 25F;
            this.Column1.Frozen = true;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column2.FillWeight = 75F;
            this.Column2.Frozen = true;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.FillWeight = 43.18484F;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllToolStripMenuItem,
            this.unselectAllToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // unselectAllToolStripMenuItem
            // 
            this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
            resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
            this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.unselectAllToolStripMenuItem_Click);
            // 
            // downButton
            // 
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            // 
            // upButton
            // 
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DataGridViewTextBoxColumnIndex,
            this.dataGridViewTextBoxColumn1});
            this.dataGridView1.DisplayDisabled = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
            // 
            // DataGridViewTextBoxColumnIndex
            // 
            this.DataGridViewTextBoxColumnIndex.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.DataGridViewTextBoxColumnIndex.FillWeight = 40F;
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
            // checkBoxExcel
            // 
            resources.ApplyResources(this.checkBoxExcel, "checkBoxExcel");
            this.checkBoxExcel.Name = "checkBoxExcel";
            this.checkBoxExcel.UseVisualStyleBackColor = true;
            // 
            // comboBoxWithHeadline1
            // 
            resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
            this.comboBoxWithHeadline1.MaxLength = 32766;
            this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
            this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline1_SelectedIndexChanged);
            // 
            // buttonFileNew
            // 
            resources.ApplyResources(this.buttonFileNew, "buttonFileNew");
            this.buttonFileNew.Name = "buttonFileNew";
            this.buttonFileNew.UseVisualStyleBackColor = true;
            this.buttonFileNew.Click += new System.EventHandler(this.buttonFileNew_Click);
            // 
            // buttonFileEdit
            // 
            resources.ApplyResources(this.buttonFileEdit, "buttonFileEdit");
            this.buttonFileEdit.Name = "buttonFileEdit";
            this.buttonFileEdit.UseVisualStyleBackColor = true;
            this.buttonFileEdit.Click += new System.EventHandler(this.buttonFileEdit_Click);
            // 
            // buttonFileDel
            // 
            resources.ApplyResources(this.buttonFileDel, "buttonFileDel");
            this.buttonFileDel.Name = "buttonFileDel";
            this.buttonFileDel.UseVisualStyleBackColor = true;
            this.buttonFileDel.Click += new System.EventHandler(this.buttonFileDel_Click);
            // 
            // buttonFileImp
            // 
            resources.ApplyResources(this.buttonFileImp, "buttonFileImp");
            this.buttonFileImp.Name = "buttonFileImp";
            this.buttonFileImp.UseVisualStyleBackColor = true;
            this.buttonFileImp.Click += new System.EventHandler(this.buttonFileImp_Click);
            // 
            // buttonFileExp
            // 
            resources.ApplyResources(this.buttonFileExp, "buttonFileExp");
            this.buttonFileExp.Name = "buttonFileExp";
            this.buttonFileExp.UseVisualStyleBackColor = true;
            this.buttonFileExp.Click += new System.EventHandler(this.buttonFileExp_Click);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonUnselect
            // 
            resources.ApplyResources(this.buttonUnselect, "buttonUnselect");
            this.buttonUnselect.Name = "buttonUnselect";
            this.buttonUnselect.UseVisualStyleBackColor = true;
            this.buttonUnselect.Click += new System.EventHandler(this.buttonUnselect_Click);
            // 
            // buttonSelect
            // 
            resources.ApplyResources(this.buttonSelect, "buttonSelect");
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // checkBoxCSV
            // 
            resources.ApplyResources(this.checkBoxCSV, "checkBoxCSV");
            this.checkBoxCSV.Name = "checkBoxCSV";
            this.checkBoxCSV.UseVisualStyleBackColor = true;
            this.checkBoxCSV.CheckedChanged += new System.EventHandler(this.checkBoxCSV_CheckedChanged);
            // 
            // comboBoxCharset
            // 
            resources.ApplyResources(this.comboBoxCharset, "comboBoxCharset");
            this.comboBoxCharset.MaxLength = 32766;
            this.comboBoxCharset.Name = "comboBoxCharset";
            this.comboBoxCharset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // labelKind
            // 
            resources.ApplyResources(this.labelKind, "labelKind");
            this.labelKind.Name = "labelKind";
            // 
            // checkBoxPipeGroup
            // 
            resources.ApplyResources(this.checkBoxPipeGroup, "checkBoxPipeGroup");
            this.checkBoxPipeGroup.Name = "checkBoxPipeGroup";
            this.checkBoxPipeGroup.UseVisualStyleBackColor = true;
            this.checkBoxPipeGroup.CheckedChanged += new System.EventHandler(this.CheckBoxPipeGroup_CheckedChanged);
            // 
            // checkBoxPipeUnit
            // 
            resources.ApplyResources(this.checkBoxPipeUnit, "checkBoxPipeUnit");
            this.checkBoxPipeUnit.Name = "checkBoxPipeUnit";
            this.checkBoxPipeUnit.UseVisualStyleBackColor = true;
            this.checkBoxPipeUnit.CheckedChanged += new System.EventHandler(this.CheckBoxPipeUnit_CheckedChanged);
            // 
            // checkBoxPipeFabricate
            // 
            resources.ApplyResources(this.checkBoxPipeFabricate, "checkBoxPipeFabricate");
            this.checkBoxPipeFabricate.Name = "checkBoxPipeFabricate";
            this.checkBoxPipeFabricate.UseVisualStyleBackColor = true;
            this.checkBoxPipeFabricate.CheckedChanged += new System.EventHandler(this.CheckBoxPipeFabricate_CheckedChanged);
            // 
            // minusButtonTreeView
            // 
            resources.ApplyResources(this.minusButtonTreeView, "minusButtonTreeView");
            this.minusButtonTreeView.ButtonImageKey = "FolderMinus";
            this.minusButtonTreeView.FlatStyle = false;
            this.minusButtonTreeView.Name = "minusButtonTreeView";
            this.minusButtonTreeView.ShowImage = true;
            this.minusButtonTreeView.ShowText = false;
            this.minusButtonTreeView.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButtonTreeView.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // plusButtonTreeview
            // 
            resources.ApplyResources(this.plusButtonTreeview, "plusButtonTreeview");
            this.plusButtonTreeview.ButtonImageKey = "FolderPlus";
            this.plusButtonTreeview.FlatStyle = false;
            this.plusButtonTreeview.Name = "plusButtonTreeview";
            this.plusButtonTreeview.ShowImage = true;
            this.plusButtonTreeview.ShowText = false;
            this.plusButtonTreeview.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButtonTreeview.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // panel
            // 
            this.panel.Controls.Add(this.label2);
            this.panel.Controls.Add(this.radioButtonTree);
            this.panel.Controls.Add(this.radioButtonList);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            this.panel.TabStop = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // radioButtonTree
            // 
            resources.ApplyResources(this.radioButtonTree, "radioButtonTree");
            this.radioButtonTree.Name = "radioButtonTree";
            this.radioButtonTree.TabStop = true;
            this.radioButtonTree.UseVisualStyleBackColor = true;
            // 
            // radioButtonList
            // 
            resources.ApplyResources(this.radioButtonList, "radioButtonList");
            this.radioButtonList.Name = "radioButtonList";
            this.radioButtonList.TabStop = true;
            this.radioButtonList.UseVisualStyleBackColor = true;
            this.radioButtonList.CheckedChanged += new System.EventHandler(this.RadioButtonList_CheckedChanged);
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.CollapseAllButton = this.minusButtonTreeView;
            this.treeView.ContextMenuStrip = this.contextMenuStrip;
            this.treeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeView.EnabledMultiSelect = true;
            this.treeView.ExpandAllButton = this.plusButtonTreeview;
            this.treeView.KeepSelectAfterCollapseAll = true;
            this.treeView.Name = "treeView";
            this.treeView.RowsDownButton = null;
            this.treeView.RowsUpButton = null;
            // 
            // YFabricateListupDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.minusButtonTreeView);
            this.Controls.Add(this.plusButtonTreeview);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.labelKind);
            this.Controls.Add(this.checkBoxPipeGroup);
            this.Controls.Add(this.checkBoxPipeUnit);
            this.Controls.Add(this.checkBoxPipeFabricate);
            this.Controls.Add(this.comboBoxCharset);
            this.Controls.Add(this.checkBoxCSV);
            this.Controls.Add(this.buttonUnselect);
            this.Controls.Add(this.buttonSelect);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonFileExp);
            this.Controls.Add(this.buttonFileImp);
            this.Controls.Add(this.buttonFileDel);
            this.Controls.Add(this.buttonFileEdit);
            this.Controls.Add(this.buttonFileNew);
            this.Controls.Add(this.comboBoxWithHeadline1);
            this.Controls.Add(this.checkBoxExcel);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "YFabricateListupDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FabricateListupDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// True when the grid is the active view and false when the tree is. Selection, select-all
		/// and OK all read whichever view this names.
		/// </summary>
		public bool IsListMode
		{
			get { return radioButtonList.Checked; }
		}

		/// <summary>
		/// Reports false whenever the Excel box is disabled, whatever its check state.
		/// </summary>
		public bool DispExcel
		{
			get
			{
				if (this.checkBoxExcel.Enabled)
				{
					return this.checkBoxExcel.Checked;
				}
				else
				{
					return false;
				}
			}
			set
			{
				this.checkBoxExcel.Checked = value;
			}
		}

		/// <summary>
		/// The selected combo entry cast to a template, or null when nothing is selected.
		/// </summary>
		public YFabricateTemplate CurrentTemplate
		{
			get
			{
				if (this.comboBoxWithHeadline1.SelectedIndex >= 0)
				{
					return (YFabricateTemplate)this.comboBoxWithHeadline1.Items[this.comboBoxWithHeadline1.SelectedIndex];
				}
				else
				{
					return null;
				}
			}
		}

		public event EventHandler TemplateChanged;

		/// <summary>
		/// Copies the delegate to a local before testing it, so a handler removed between the test
		/// and the call cannot cause a null call.
		/// </summary>
		protected void OnTemplateChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.TemplateChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public bool OutputCSV
		{
			get { return this.checkBoxCSV.Checked; }
			set { this.checkBoxCSV.Checked = value; }
		}

		/// <summary>
		/// Takes the selected charset entry and passes its Value text to Encoding.GetEncoding;
		/// returns null if the entry is not a ValueListItem.
		/// </summary>
		public System.Text.Encoding CharacterCodeForCSV
		{
			get
			{
				ValleLia.Tools.ValueListItem vli = ((this.comboBoxCharset.Items[this.comboBoxCharset.SelectedIndex])) as ValleLia.Tools.ValueListItem;
				if (vli == null)
				{
					return null;
				}
				else
				{
					return System.Text.Encoding.GetEncoding(vli.Value.ToString());
				}
			}
		}

		/// <summary>
		/// Keeps a reference to the dictionary and refills dataGridView1 with one key/value row per
		/// entry. A null dictionary leaves the existing rows as they were.
		/// </summary>
		public void SetDataGridData(Dictionary<string, string> dic)
		{
			this.inputDic = dic;
			if (dic != null)
			{
				this.dataGridView1.Rows.Clear();
				object[] row;
				foreach (string key in this.inputDic.Keys)
				{
					row = new object[2];
					row[0] = key;
					row[1] = this.inputDic[key];
					this.dataGridView1.Rows.Add(row);
				}
			}
		}

		/// <summary>
		/// Rebuilds the grid from systematicList under the three type filters. If rows already
		/// exist, it first sorts the list to match their current order, so moves made with the
		/// up/down buttons or drag and drop survive a filter change.
		/// </summary>
		private void SetDataGridSystematics()
		{
			if (this.dataGridView.Rows.Count > 0)
			{
				string text;
				// Each sort key is the row's name cell plus the dictionary key for its numbering
				// type, the same key form the OK handler builds.
				string[] order = new string[this.dataGridView.Rows.Count];
				for (int i = 0; i < this.dataGridView.Rows.Count; i++)
				{
					text = "";
					if (this.dataGridView.Rows[i].Tag != null)
					{
						text = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(((YSystematic)this.dataGridView.Rows[i].Tag).NumberingType);
					}
					order[i] = this.dataGridView.Rows[i].Cells[1].Value.ToString() + text;
				}
				YSystematics.Sort(this.systematicList, false, order);
			}
			this.dataGridView.Rows.Clear();
			if (this.systematicList != null)
			{
				int rowIndex;
				foreach (YSystematic systematic in this.systematicList)
				{
					// Traced by type: PipeFabricate rows need the fabricate box, PipeUnit rows
					// need the unit box, PipeGroup rows need the group box, and None rows need
					// either fabricate or unit. Any other type always shows. For example, with
					// only the group box checked, the None, PipeFabricate and PipeUnit rows are
					// dropped.
					if (this.checkBoxPipeFabricate.Checked || ((systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeFabricate) && (this.checkBoxPipeUnit.Checked || (systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None))))
					{
						if (this.checkBoxPipeUnit.Checked || ((systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeUnit) && (this.checkBoxPipeFabricate.Checked || (systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None))))
						{
							if (this.checkBoxPipeGroup.Checked || (systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeGroup))
							{
								// The columns are the output check, the name and the
								// numbering-type name. The row's Tag holds the system for the
								// other handlers.
								rowIndex = this.dataGridView.Rows.Add(new object[] { systematic.Output, systematic.Name, ValleLia.Entities.Facility.YFabricateData.GetNumberingTypeName(systematic.NumberingType) });
								if (rowIndex >= 0)
								{
									this.dataGridView.Rows[rowIndex].Tag = systematic;
								}
								// With AcademicOption on, the loop stops once the row at index 2
								// is added, so at most three rows appear.
								if ((ValleLia.Application.Info.AcademicOption == true) && ((rowIndex + 1) > 2))
								{
									break;
								}
							}
						}
					}
				}
				// The select and unselect buttons are enabled only when at least one row is shown.
				if (this.dataGridView.Rows.Count > 0)
				{
					this.buttonSelect.Enabled = true;
					this.buttonUnselect.Enabled = true;
				}
				else
				{
					this.buttonSelect.Enabled = false;
					this.buttonUnselect.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Rebuilds the tree under the same filters. It saves group expansion and leaf checks
		/// first, then sorts the list with CompareSystematics to group the leaves. Afterwards it
		/// restores the list's earlier order from the order captured by GetOrder, so the grid order
		/// is not disturbed.
		/// </summary>
		private void SetTreeViewSystematics()
		{
			string typeName;
			TreeNode parentNode;
			TreeNode childNode;
			string[] order = YSystematics.GetOrder(this.systematicList);
			// Only top-level groups and their direct leaves are recorded, matching the two levels
			// built below.
			foreach (TreeNode groupNode in this.treeView.Nodes)
			{
				if (!this.expandDic.ContainsKey(groupNode.Name))
				{
					this.expandDic.Add(groupNode.Name, groupNode.IsExpanded);
				}
				else
				{
					this.expandDic[groupNode.Name] = groupNode.IsExpanded;
				}
				foreach (TreeNode subNode in groupNode.Nodes)
				{
					if (!this.checkDic.ContainsKey(subNode.Name))
					{
						this.checkDic.Add(subNode.Name, this.treeView.IsCheckBoxChecked(subNode));
						continue;
					}
					this.checkDic[subNode.Name] = this.treeView.IsCheckBoxChecked(subNode);
				}
			}
			this.systematicList.Sort(new Comparison<YSystematic>(YSystematics.CompareSystematics));
			this.treeView.Nodes.Clear();
			if (this.systematicList != null)
			{
				this.treeView.BeginUpdate();
				int count = 0;
				string name = null;
				foreach (YSystematic systematic in this.systematicList)
				{
					if (this.checkBoxPipeFabricate.Checked || ((systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeFabricate) && (this.checkBoxPipeUnit.Checked || (systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None))))
					{
						if (this.checkBoxPipeUnit.Checked || ((systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeUnit) && (this.checkBoxPipeFabricate.Checked || (systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None))))
						{
							if (this.checkBoxPipeGroup.Checked || (systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeGroup))
							{
								name = systematic.Name;
								// Group names drop the last '-' part for every type except
								// PipeFabricate. For example, "A-1-2" of a type named "X" gives
								// group "A-1(X)", holding a leaf shown as "A-1-2" and named
								// "A-1-2(X)". With an empty type name, the group is "A-1" and the
								// leaf name is "A-1-2()".
								if (systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeFabricate)
								{
									if (name.Contains("-"))
									{
										name = systematic.Name.Substring(0, name.LastIndexOf("-"));
									}
								}
								typeName = ValleLia.Entities.Facility.YFabricateData.GetNumberingTypeName(systematic.NumberingType);
								if (!string.IsNullOrEmpty(typeName))
								{
									name = name + "(" + typeName + ")";
								}
								parentNode = null;
								// A linear search by name among existing groups, so systems that
								// share a group name land under one node.
								foreach (TreeNode node in this.treeView.Nodes)
								{
									if (node.Name == name)
									{
										parentNode = node;
										break;
									}
								}
								if (parentNode == null)
								{
									TreeNode newParentNode = new TreeNode();
									newParentNode.Text = name;
									newParentNode.Name = name;
									this.treeView.Nodes.Add(newParentNode);
									childNode = new TreeNode();
									childNode.Text = systematic.Name;
									childNode.Name = systematic.Name + "(" + typeName + ")";
									childNode.Tag = systematic;
									newParentNode.Nodes.Add(childNode);
								}
								else
								{
									childNode = new TreeNode();
									childNode.Text = systematic.Name;
									childNode.Name = systematic.Name + "(" + typeName + ")";
									childNode.Tag = systematic;
									parentNode.Nodes.Add(childNode);
								}
								count++;
								// The same AcademicOption cap as the grid: the loop stops after
								// the third leaf is added.
								if ((ValleLia.Application.Info.AcademicOption == true) && (count > 2))
								{
									break;
								}
							}
						}
					}
				}
				// Runs after all nodes exist so the saved states apply to the new nodes; the view
				// then scrolls to the first group.
				this.SetTreeViewCheckAndExpand(this.treeView.Nodes);
				if (this.treeView.Nodes.Count > 0)
				{
					this.treeView.TopNode = this.treeView.Nodes[0];
				}
				this.treeView.EndUpdate();
				YSystematics.Sort(this.systematicList, true, order);
			}
		}

		/// <summary>
		/// Expands each group unless expandDic records it as collapsed, and checks each leaf unless
		/// checkDic records it as unchecked, so nodes seen for the first time are expanded and
		/// checked. Then it has the tree update group check boxes from their leaves.
		/// </summary>
		private void SetTreeViewCheckAndExpand(TreeNodeCollection nodes)
		{
			bool flag;
			foreach (TreeNode node in nodes)
			{
				flag = true;
				if (this.expandDic.ContainsKey(node.Name))
				{
					flag = this.expandDic[node.Name];
				}
				if (flag)
				{
					node.Expand();
				}
				else
				{
					node.Collapse();
				}
				foreach (TreeNode node2 in node.Nodes)
				{
					flag = true;
					if (this.checkDic.ContainsKey(node2.Name))
					{
						flag = this.checkDic[node2.Name];
					}
					this.treeView.SetCheckBox(node2, flag);
				}
			}
			this.treeView.UpdateCheckBoxByChildNode();
		}

		/// <summary>
		/// In list mode, true when any row's check cell is true; in tree mode, true when any group
		/// is checked or partly checked. A view with no rows or nodes gives false.
		/// </summary>
		private bool IsEnableOK()
		{
			if (this.IsListMode)
			{
				for (int i = 0; i < this.dataGridView.Rows.Count; i++)
				{
					if ((bool)this.dataGridView.Rows[i].Cells[0].Value)
					{
						return true;
					}
				}
				return false;
			}
			foreach (TreeNode node in this.treeView.Nodes)
			{
				if (this.treeView.IsCheckBoxCheckedOrIndeterminate(node))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fills the template combo with the four built-in templates at indices 0 to 3 and the
		/// custom ones after them. It then restores the saved template, CSV choice and charset.
		/// </summary>
		private void SetTemplate()
		{
			this.comboBoxWithHeadline1.Items.Clear();
			this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplateXlsx1());
			this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplateXlsx2());
			this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplateXls1());
			this.comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplateXls2());
			List<YFabricateTemplate> customTemplates = YFabricateTemplate.GetCustomTemplates();
			this.customTemplates = customTemplates;
			foreach (YFabricateTemplate current in customTemplates)
			{
				this.comboBoxWithHeadline1.Items.Add(current);
			}
			string key = "StaticSettings.Drawing.FabricateListupDialog.TemplateNo";
			int templateNo = Parameters.GetInt32(key, 0);
			// A saved index outside 1 to count-1 falls back to 0, the first built-in template. For
			// example, a saved 5 with only four entries selects 0.
			if ((templateNo > 0) && (templateNo < this.comboBoxWithHeadline1.Items.Count))
			{
				this.comboBoxWithHeadline1.SelectedIndex = templateNo;
			}
			else
			{
				this.comboBoxWithHeadline1.SelectedIndex = 0;
			}
			key = "StaticSettings.Drawing.FabricateListupDialog.CSV";
			this.OutputCSV = Parameters.GetBoolean(key, true);
			key = "StaticSettings.Drawing.FabricateListupDialog.CharSetIndex";
			int charSetIndex = Parameters.GetInt32(key, 1);
			// The charset index defaults to 1 and also falls back to 1 when the saved value is out
			// of range.
			if ((charSetIndex < 0) || (this.comboBoxCharset.Items.Count <= charSetIndex))
			{
				charSetIndex = 1;
			}
			this.comboBoxCharset.SelectedIndex = charSetIndex;
		}

		/// <summary>
		/// Re-runs the selection handler, which refreshes the template buttons and raises
		/// TemplateChanged as if the selection had changed.
		/// </summary>
		private void ExcelClosed(object sender, EventArgs e)
		{
			this.comboBoxWithHeadline1_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// In list mode, sets each row's check cell and its system's Output together. In tree mode,
		/// checks every node recursively and leaves Output to the OK handler.
		/// </summary>
		private void CheckAll()
		{
			if (this.IsListMode)
			{
				for (int i = 0; i < this.dataGridView.Rows.Count; i++)
				{
					this.dataGridView.Rows[i].Cells[0].Value = true;
					((YSystematic)this.dataGridView.Rows[i].Tag).Output = true;
				}
			}
			else
			{
				this.CheckAllNodes(this.treeView.Nodes, true);
			}
		}

		/// <summary>
		/// Mirror of CheckAll, with false.
		/// </summary>
		private void UncheckAll()
		{
			if (this.IsListMode)
			{
				for (int i = 0; i < this.dataGridView.Rows.Count; i++)
				{
					this.dataGridView.Rows[i].Cells[0].Value = false;
					((YSystematic)this.dataGridView.Rows[i].Tag).Output = false;
				}
			}
			else
			{
				this.CheckAllNodes(this.treeView.Nodes, false);
			}
		}

		/// <summary>
		/// Depth-first over the whole subtree below the given nodes.
		/// </summary>
		private void CheckAllNodes(TreeNodeCollection nodes, bool check)
		{
			foreach (TreeNode node in nodes)
			{
				this.treeView.SetCheckBox(node, check);
				this.CheckAllNodes(node.Nodes, check);
			}
		}

		/// <summary>
		/// Enables each menu item as soon as any node is in the matching state. Both items start
		/// disabled in contextMenuStrip_Opening, so a mixed tree enables both.
		/// </summary>
		private void SetContextMenuStripEnabledForTreeView(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				if (this.treeView.IsCheckBoxChecked(node))
				{
					this.unselectAllToolStripMenuItem.Enabled = true;
				}
				else
				{
					this.selectAllToolStripMenuItem.Enabled = true;
				}
				this.SetContextMenuStripEnabledForTreeView(node.Nodes);
			}
		}

		/// <summary>
		/// Rebuilds both views after a filter box changes and keeps the grid selection on the same
		/// system where possible. It remembers the first selected row's system and deselects all
		/// rows before the rebuild. Afterwards it selects the row with the same name and numbering
		/// type again.
		/// </summary>
		private void UpdateSystematicVisible_NumberingType(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType)
		{
			if (!this.noEvent)
			{
				int index;
				YSystematic tag = null;
				for (int i = 0; i < this.dataGridView.Rows.Count; i++)
				{
					if (this.dataGridView.Rows[i].Selected)
					{
						if (tag == null)
						{
							tag = (YSystematic)this.dataGridView.Rows[i].Tag;
						}
						this.dataGridView.Rows[i].Selected = false;
					}
				}
				this.SetDataGridSystematics();
				if (tag != null)
				{
					// The scan starts at row 1 and clears row 0's selection on a match, so a match
					// at row 0 is not reselected by this loop.
					for (index = 1; index < this.dataGridView.Rows.Count; index++)
					{
						if ((((YSystematic)this.dataGridView.Rows[index].Tag).Name == tag.Name) && (((YSystematic)this.dataGridView.Rows[index].Tag).NumberingType == tag.NumberingType))
						{
							this.dataGridView.Rows[index].Selected = true;
							this.dataGridView.Rows[0].Selected = false;
						}
					}
				}
				this.SetTreeViewSystematics();
				// In tree mode, the show/hide state is applied again after the rebuild.
				if (this.IsListMode != true)
				{
					this.RadioButtonList_CheckedChanged(null, null);
				}
			}
		}

		/// <summary>
		/// Writes the choices back before the dialog closes with OK: each shown system's Output from
		/// its check (list rows or tree leaves; a system not shown is not output), in list mode the
		/// systems in the rows' order, and the edited input values. With no system checked the
		/// close is cancelled once so the user can choose.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (this.systematicList != null)
			{
				foreach (YSystematic systematic in this.systematicList)
				{
					// Cleared first so systems filtered out of the current view end with Output
					// false.
					systematic.Output = false;
				}
				bool anyOutput = false;
				if (this.IsListMode)
				{
					// Uses the same name-plus-type keys as SetDataGridSystematics. The list takes
					// the rows' order only when at least one system is chosen.
					string[] order = new string[this.dataGridView.Rows.Count];
					for (int i = 0; i < this.dataGridView.Rows.Count; i++)
					{
						string text = "";
						YSystematic systematic = this.dataGridView.Rows[i].Tag as YSystematic;
						if (systematic != null)
						{
							// A hidden row counts as unchecked.
							systematic.Output = this.dataGridView.Rows[i].Visible && (bool)this.dataGridView.Rows[i].Cells[0].Value;
							anyOutput |= systematic.Output;
							text = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(systematic.NumberingType);
						}
						order[i] = this.dataGridView.Rows[i].Cells[1].Value.ToString() + text;
					}
					if (anyOutput)
					{
						YSystematics.Sort(this.systematicList, false, order);
					}
				}
				else
				{
					// Only the leaves under the groups carry systems; group check states are not
					// read.
					foreach (TreeNode groupNode in this.treeView.Nodes)
					{
						foreach (TreeNode subNode in groupNode.Nodes)
						{
							YSystematic systematic = subNode.Tag as YSystematic;
							if (systematic != null && this.treeView.IsCheckBoxChecked(subNode))
							{
								systematic.Output = true;
								anyOutput = true;
							}
						}
					}
				}
				if (!anyOutput)
				{
					ValleLia.Application.MessageBox.ShowError("请选择要输出系统");
					this.cancelClose = true;
				}
			}
			// Writes every dataGridView1 row back under its key; an empty value cell becomes an
			// empty string.
			if (this.inputDic != null)
			{
				for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
				{
					string key = this.dataGridView1[0, i].Value.ToString();
					this.inputDic[key] = this.dataGridView1[1, i].Value != null ? this.dataGridView1[1, i].Value.ToString() : "";
				}
			}
		}

		/// <summary>
		/// Runs after the OK click, because okButton's DialogResult closes the form. It consumes
		/// cancelClose so the next close goes through.
		/// </summary>
		private void FabricateListupDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.cancelClose)
			{
				this.cancelClose = false;
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Creates a custom template by copying the file of the template chosen in the new-file
		/// dialog, which is seeded with the current template's name. On success, the new template
		/// is added to customTemplates and the combo and then selected, which raises
		/// TemplateChanged. On failure, an error is shown and nothing is added.
		/// </summary>
		private void buttonFileNew_Click(object sender, EventArgs e)
		{
			YFabricateListupNewFileDialog dialog = new YFabricateListupNewFileDialog(this.customTemplates, YFabricateListupNewFileDialog.TemplateMode.FablicateList);
			YFabricateTemplate currentTemplate = this.CurrentTemplate;
			if (currentTemplate != null)
			{
				dialog.TemplateName = currentTemplate.Name;
			}
			if (ValleLia.Application.ModalDialog.Show(dialog, this, "Cmd.FabricateListupDialog.FabricateListupNewFileDialog.FormSise") == DialogResult.OK)
			{
				YFabricateTemplate item = new YFabricateTemplate();
				YFabricateTemplate baseTemplate = dialog.CurrentTemplate;
				if (baseTemplate == null)
				{
					ValleLia.Application.MessageBox.ShowError("基となるテンプレートを取得することができませんでした。");
				}
				else if (!item.CreateNewTemplateFile(baseTemplate.FullPath))
				{
					ValleLia.Application.MessageBox.ShowError("基となるテンプレートをコピーすることができませんでした。");
				}
				else
				{
					item.Name = dialog.NewName;
					this.customTemplates.Add(item);
					this.comboBoxWithHeadline1.Items.Add(item);
					int index = this.comboBoxWithHeadline1.Items.Count - 1;
					this.comboBoxWithHeadline1.SelectedIndex = index;
				}
			}
		}

		/// <summary>
		/// Renames a custom template; built-in templates are ignored. The names of all other
		/// entries are passed to the rename dialog.
		/// </summary>
		private void buttonFileEdit_Click(object sender, EventArgs e)
		{
			YFabricateTemplate currentTemplate = this.CurrentTemplate;
			if ((currentTemplate != null) && !currentTemplate.SystemTemplate)
			{
				int index;
				YFabricateListupEditNameDialog dialog;
				List<string> names = new List<string>();
				for (index = 0; index < this.comboBoxWithHeadline1.Items.Count; index++)
				{
					if (index != this.comboBoxWithHeadline1.SelectedIndex)
					{
						names.Add(this.comboBoxWithHeadline1.Items[index].ToString());
					}
				}
				dialog = new YFabricateListupEditNameDialog(names);
				dialog.NewName = currentTemplate.Name;
				if (ValleLia.Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
				{
					currentTemplate.Name = dialog.NewName;
					index = this.comboBoxWithHeadline1.SelectedIndex;
					// Removing and re-inserting the same object at its index makes the combo show
					// the new name. When it was the last entry, Add puts it back at that same
					// index. nameChanged is set before reselecting, so that selection change skips
					// TemplateChanged.
					this.comboBoxWithHeadline1.Items.RemoveAt(index);
					if (index < this.comboBoxWithHeadline1.Items.Count)
					{
						this.comboBoxWithHeadline1.Items.Insert(index, currentTemplate);
					}
					else
					{
						this.comboBoxWithHeadline1.Items.Add(currentTemplate);
					}
					this.nameChanged = true;
					this.comboBoxWithHeadline1.SelectedIndex = index;
				}
			}
		}

		/// <summary>
		/// Opens a custom template's file with the program registered for its type, and only if the
		/// file exists.
		/// </summary>
		private void buttonEdit_Click(object sender, EventArgs e)
		{
			YFabricateTemplate currentTemplate = this.CurrentTemplate;
			if ((currentTemplate != null) && !currentTemplate.SystemTemplate)
			{
				if (File.Exists(currentTemplate.FullPath))
				{
					Process.Start(currentTemplate.FullPath);
				}
			}
		}

		/// <summary>
		/// After confirmation, deletes a custom template's file, removes the template from both
		/// lists and selects the first built-in template.
		/// </summary>
		private void buttonFileDel_Click(object sender, EventArgs e)
		{
			YFabricateTemplate currentTemplate = this.CurrentTemplate;
			if ((currentTemplate != null) && !currentTemplate.SystemTemplate)
			{
				string caption = "テンプレートの削除";
				if (ValleLia.Application.MessageBox.ShowInformationYesNo(string.Format("{0}を削除します。よろしいですか", currentTemplate.Name), caption) == DialogResult.Yes)
				{
					currentTemplate.DeleteTemplateFile();
					this.customTemplates.Remove(currentTemplate);
					this.comboBoxWithHeadline1.Items.Remove(currentTemplate);
					this.comboBoxWithHeadline1.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Imports an Excel file as a custom template. It remembers the folder and asks for a name,
		/// starting from the file name without extension and passing every entry's name to the
		/// dialog. It then copies the file through CreateNewTemplateFile.
		/// </summary>
		private void buttonFileImp_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.InitialDirectory = Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
			dialog.Filter = "Microsoft Excelファイル (*.xlsx, *.xls)|*.xlsx;*.xls|Microsoft Excelファイル (*.xlsx)|*.xlsx|Microsoft Excelファイル (*.xls)|*.xls";
			dialog.RestoreDirectory = true;
			dialog.Title = "ファイルから読み込み";
			if (ModalDialog.Show(dialog) == DialogResult.OK)
			{
				Parameters.set_String("StaticSettings.Drawing.FabricateTemplate.OpenFolder", Path.GetDirectoryName(dialog.FileName));
				YFabricateTemplate item = new YFabricateTemplate();
				List<string> names = new List<string>();
				for (int i = 0; i < this.comboBoxWithHeadline1.Items.Count; i++)
				{
					names.Add(this.comboBoxWithHeadline1.Items[i].ToString());
				}
				YFabricateListupEditNameDialog nameDialog = new YFabricateListupEditNameDialog(names);
				nameDialog.NewName = Path.GetFileNameWithoutExtension(dialog.FileName);
				nameDialog.Text = "ファイルから読み込み";
				if (ValleLia.Application.ModalDialog.Show(nameDialog, this) == DialogResult.OK)
				{
					item.Name = nameDialog.NewName;
					if (!item.CreateNewTemplateFile(dialog.FileName))
					{
						ValleLia.Application.MessageBox.ShowError("基となるテンプレートをコピーすることができませんでした。");
					}
					else
					{
						this.customTemplates.Add(item);
						this.comboBoxWithHeadline1.Items.Add(item);
						int index = this.comboBoxWithHeadline1.Items.Count - 1;
						this.comboBoxWithHeadline1.SelectedIndex = index;
					}
				}
			}
		}

		/// <summary>
		/// Saves a copy of a custom template's file. The filter follows the template's extension.
		/// The suggested name combines a fixed prefix, the template name and today's date as six
		/// digits (yyMMdd), then goes through GetUniqueFileName.
		/// </summary>
		private void buttonFileExp_Click(object sender, EventArgs e)
		{
			YFabricateTemplate currentTemplate = this.CurrentTemplate;
			if ((currentTemplate != null) && !currentTemplate.SystemTemplate)
			{
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.InitialDirectory = Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
				dialog.DefaultExt = "xlsx";
				if (currentTemplate.FullPath.ToLower().EndsWith(".xlsx"))
				{
					dialog.Filter = "加工集計ファイル (*.xlsx)|*.xlsx";
				}
				else
				{
					dialog.Filter = "加工集計ファイル (*.xls)|*.xls";
				}
				dialog.RestoreDirectory = true;
				dialog.FileName = currentTemplate.Name;
				DateTime today = DateTime.Today;
				string dateFormat = "yyMMdd";
				dialog.FileName = "加工集計" + "（" + currentTemplate.Name + "）- " + today.ToString(dateFormat);
				dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
				dialog.Title = "ファイルに保存";
				dialog.FileOk += ValleLia.Application.Tools.CheckExcelFileName;
				if (ModalDialog.Show(dialog) == DialogResult.OK)
				{
					string key = "StaticSettings.Drawing.FabricateTemplate.OpenFolder";
					Parameters.set_String(key, Path.GetDirectoryName(dialog.FileName));
					try
					{
						// Overwrites an existing target; any copy error shows a message instead of
						// propagating.
						File.Copy(currentTemplate.FullPath, dialog.FileName, true);
					}
					catch (Exception)
					{
						ValleLia.Application.MessageBox.ShowError("ファイルに保存できませんでした。");
					}
				}
			}
		}

		/// <summary>
		/// The edit, delete, export and open buttons work only for a selected custom template.
		/// TemplateChanged is raised unless the change came from a rename.
		/// </summary>
		private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool isEditable;
			YFabricateTemplate currentTemplate = this.CurrentTemplate;
			isEditable = true;
			if ((currentTemplate == null) || currentTemplate.SystemTemplate)
			{
				isEditable = false;
			}
			this.buttonFileEdit.Enabled = isEditable;
			this.buttonFileDel.Enabled = isEditable;
			this.buttonFileExp.Enabled = isEditable;
			this.buttonEdit.Enabled = isEditable;
			if (!this.nameChanged)
			{
				this.OnTemplateChanged(sender, e);
			}
			this.nameChanged = false;
		}

		/// <summary>
		/// Wired to dataGridView1. Removing the handler before adding it keeps a single
		/// subscription when the grid reuses the same editing control.
		/// </summary>
		private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control != null)
			{
				if (this.previewKeyDownDelegate == null)
				{
					this.previewKeyDownDelegate = new PreviewKeyDownEventHandler(this.dataGridViewEditing_PreviewKeyDown);
				}
				e.Control.PreviewKeyDown -= this.previewKeyDownDelegate;
				e.Control.PreviewKeyDown += this.previewKeyDownDelegate;
			}
		}

		/// <summary>
		/// When the whole cell text is selected, the grid's text editing control leaves Home and
		/// End to the grid for cell navigation. Clearing the selection lets the text box keep the
		/// key and move the caret.
		/// </summary>
		private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (((e.KeyCode == Keys.Home) || (e.KeyCode == Keys.End)))
			{
				DataGridViewTextBoxEditingControl control = this.dataGridView1.EditingControl as DataGridViewTextBoxEditingControl;
				if ((control != null) && (control.SelectionLength == control.TextLength))
				{
					control.DeselectAll();
				}
			}
		}

		private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.CheckAll();
		}

		private void unselectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.UncheckAll();
		}

		/// <summary>
		/// Enables select all when any item is unchecked and unselect all when any is checked.
		/// EndEdit first commits a pending check-cell edit so the loop reads current values.
		/// </summary>
		private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			this.unselectAllToolStripMenuItem.Enabled = false;
			this.selectAllToolStripMenuItem.Enabled = false;
			if (this.IsListMode)
			{
				this.dataGridView.EndEdit();
				for (int i = 0; i < this.dataGridView.Rows.Count; i++)
				{
					if ((bool)this.dataGridView.Rows[i].Cells[0].Value)
					{
						this.unselectAllToolStripMenuItem.Enabled = true;
					}
					else
					{
						this.selectAllToolStripMenuItem.Enabled = true;
					}
				}
			}
			else
			{
				this.SetContextMenuStripEnabledForTreeView(this.treeView.Nodes);
			}
		}

		private void buttonSelect_Click(object sender, EventArgs e)
		{
			this.CheckAll();
		}

		private void buttonUnselect_Click(object sender, EventArgs e)
		{
			this.UncheckAll();
		}

		/// <summary>
		/// Copies a check change on a selected row to every other selected row and its system, so
		/// one click sets a whole selection. noEvent is raised around the loop because each
		/// assignment fires this handler again. The clicked row's own Output is set by the code
		/// that changed the cell, such as dataGridView_NotSelectColumnCellClick.
		/// </summary>
		private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (!this.noEvent)
			{
				if ((e.RowIndex >= 0) && (e.ColumnIndex == 0))
				{
					if (this.dataGridView[e.ColumnIndex, e.RowIndex].Selected)
					{
						this.noEvent = true;
						bool isOutput = (bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
						for (int i = 0; i < this.dataGridView.SelectedRows.Count; i++)
						{
							if (this.dataGridView.SelectedRows[i].Index != e.RowIndex)
							{
								this.dataGridView.SelectedRows[i].Cells[0].Value = isOutput;
								((YSystematic)this.dataGridView.SelectedRows[i].Tag).Output = isOutput;
							}
						}
						this.noEvent = false;
					}
				}
			}
		}

		/// <summary>
		/// A click in the check column flips the row's check and its system's Output together. If
		/// the current cell is in that column, it is first moved to column 1 of the same row. For
		/// example, a checked row becomes unchecked with Output false.
		/// </summary>
		private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if ((e.RowIndex >= 0) && (e.ColumnIndex == 0))
			{
				if ((this.dataGridView.CurrentCell != null) && (this.dataGridView.CurrentCell.ColumnIndex == 0))
				{
					this.dataGridView.CurrentCell = this.dataGridView[1, this.dataGridView.CurrentCell.RowIndex];
				}
				bool isOutput = !(bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
				((YSystematic)this.dataGridView.Rows[e.RowIndex].Tag).Output = isOutput;
				this.dataGridView[e.ColumnIndex, e.RowIndex].Value = !(bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
			}
		}

		private void checkBoxCSV_CheckedChanged(object sender, EventArgs e)
		{
			this.comboBoxCharset.Enabled = this.checkBoxCSV.Checked;
		}

		/// <summary>
		/// Each of the three filter boxes rebuilds both views through
		/// UpdateSystematicVisible_NumberingType, which does nothing while noEvent is set.
		/// </summary>
		private void CheckBoxPipeFabricate_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateSystematicVisible_NumberingType(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeFabricate);
		}

		private void CheckBoxPipeUnit_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateSystematicVisible_NumberingType(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeUnit);
		}

		private void CheckBoxPipeGroup_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateSystematicVisible_NumberingType(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeGroup);
		}

		/// <summary>
		/// Shows either the grid or the tree. List mode selects the first row. Tree mode disables
		/// the row up/down buttons, which only reorder grid rows, and enables expand/collapse. Only
		/// radioButtonList is wired to this handler, which is enough because switching modes always
		/// changes its state.
		/// </summary>
		private void RadioButtonList_CheckedChanged(object sender, EventArgs e)
		{
			if (this.IsListMode)
			{
				this.dataGridView.Visible = true;
				this.treeView.Visible = false;
				this.plusButtonTreeview.Enabled = false;
				this.minusButtonTreeView.Enabled = false;
				if (this.dataGridView.Rows.Count > 0)
				{
					this.dataGridView.ClearSelection();
					this.dataGridView.Rows[0].Selected = true;
				}
			}
			else
			{
				this.dataGridView.Visible = false;
				this.upButton.Enabled = false;
				this.downButton.Enabled = false;
				this.treeView.Visible = true;
				this.plusButtonTreeview.Enabled = true;
				this.minusButtonTreeView.Enabled = true;
			}
		}
	}
}
