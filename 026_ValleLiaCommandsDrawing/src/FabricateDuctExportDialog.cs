/*
 * Collects the options for a duct fabrication export in one of several modes (single-item chart,
 * straight-pipe list, flange list, CAM link) and exposes them through read-only properties that
 * the caller reads after the dialog closes. The constructor builds the controls and reshapes the
 * layout for the mode in SetControls. It then restores remembered values from
 * Application.Parameters under keys built from PreviousValueKey, and fills the template list, the
 * other-drawing list and the systematics grid. While the dialog is open, user actions change
 * fields shared by many handlers: the custom template list, the filter setting items, and the
 * order and steel material objects that the drop-down dialogs edit in place. When the dialog
 * closes with any result other than Cancel, FormClosing saves the custom templates for the mode
 * and writes the remembered values back through UpdateParameters.
 */
using ValleLia.Commands.DWGdirect;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FabricateDuctExportSettings = ValleLia.Tools.FabricateDuctExportSettings;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
// The steel material drop-down stands once, under its Y name.
using FabricateDuctExportSteelMaterialSettingDialog = ValleLia.Commands.Drawing.YFabricateDuctExportSteelMaterialSettingDialog;

namespace ValleLia.Commands.Drawing
{
	public partial class FabricateDuctExportDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.DataGridView dataGridViewSystematics;
		private System.Windows.Forms.Label nameLabel;
		private ValleLia.Forms.Controls.DataGridView dataGridViewData;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline1;
		private System.Windows.Forms.Button buttonFileNew;
		private System.Windows.Forms.Button buttonFileEdit;
		private System.Windows.Forms.Button buttonFileDel;
		private System.Windows.Forms.Button buttonFileImp;
		private System.Windows.Forms.Button buttonFileExp;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem unselectAllToolStripMenuItem;
		private System.Windows.Forms.RadioButton radioButtonNew;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioButtonAdd;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithUnitOtherDB;
		private System.Windows.Forms.Button buttonSelect;
		private System.Windows.Forms.Button buttonUnselect;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.FlatButton buttonSetting;
		private ValleLia.Forms.Controls.FlatButton upButton;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumnIndex;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private System.Windows.Forms.CheckBox checkBoxCSV;
		private ValleLia.Forms.Controls.ValueBox comboBoxCharset;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelFabricateMethod;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.RadioButton radioButtonPermeationMethod;
		private System.Windows.Forms.RadioButton radioButtonTrigonometry;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox checkBoxExcel;
		private ValleLia.Forms.Controls.FlatButton buttonOutputOrder;
		private ValleLia.Forms.Controls.FlatButton buttonSteelMaterial;
		private ValleLia.Forms.Controls.HelpIcon helpIconOutputMethodForOpening;
		private ValleLia.Forms.Controls.ValueBox valueBoxFilter;
		private ValleLia.Forms.Controls.SplitFlatButton splitFlatButtonEditFilter;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem addNewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sortToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem readFromFileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveToFileToolStripMenuItem;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Fixed by the constructor. It selects the layout, the template kinds, the file filters,
		/// the entity type lists for filter settings, and the key suffix in PreviousValueKey.
		/// </summary>
		private FabricateDuctExportSettings.ExportModes exportMode;
		/// <summary>
		/// Set while DataGridViewSystematics_CellValueChanged copies a check value to other
		/// selected rows, so the changes it makes do not start the copy again.
		/// </summary>
		private bool noEvent;
		/// <summary>
		/// Set by the template rename so that the selection change it causes does not raise
		/// TemplateChanged; ComboBoxWithHeadline1_SelectedIndexChanged clears it again.
		/// </summary>
		private bool nameChanged;
		/// <summary>
		/// Set by OkButton_Click when no systematic is checked; FormClosing reads it once to cancel
		/// that close and then resets it.
		/// </summary>
		private bool cancelClose;
		private SystematicsDuct systematics;
		/// <summary>
		/// Keyed by other-drawing file name. The inner dictionary's keys are systematic names
		/// already present in that file, and UpdateSystematicVisible hides the matching grid rows.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> systematicNames;
		/// <summary>
		/// Last dictionary given to SetDataGridData; its keys and values fill the two columns of
		/// the data grid.
		/// </summary>
		private Dictionary<string, string> inputDic;
		/// <summary>
		/// Keyed by full file name. Each list holds the names shown in the data grid when that file
		/// is chosen in chart mode.
		/// </summary>
		private Dictionary<string, List<string>> files;
		/// <summary>
		/// Maps each display name made by FileNameToDisplayName back to its full path, so the
		/// drop-down can show short text and OtherDBFilename can still return the path.
		/// </summary>
		private Dictionary<string, string> fileNames;
		/// <summary>
		/// Custom templates for the current mode, kept in step with the combo items after the
		/// system entries. FormClosing saves this list.
		/// </summary>
		private List<FabricateTemplate> customTemplates;
		/// <summary>
		/// Named filter items shown in valueBoxFilter; loaded from and saved to
		/// Application.Settings under the mode's key.
		/// </summary>
		private FabricateDuctExportSettings.OutputFilterSettings outputFilterSettings;
		/// <summary>
		/// Shared with the output order drop-down dialog, which receives this same object, so its
		/// changes are read by the OutputSystemOrder and OutputNotMaxLengthLater properties.
		/// </summary>
		private FabricateDuctExportSettings.OutputOrderSettings outputOrderSettings;
		/// <summary>
		/// Handed to the steel material drop-down dialog as the object it edits; AcquireParameters
		/// and UpdateParameters load and store its four strings.
		/// </summary>
		private FabricateDuctExportSettings.OutputSteelMaterialSettings outputSteelMaterialSettings;

		public FabricateDuctExportDialog(SystematicsDuct systematics, Dictionary<string, List<string>> files, Dictionary<string, Dictionary<string, string>> systematicNames, FabricateDuctExportSettings.ExportModes mode)
		{
			// Stays false if any step below throws, so the finally block disposes the half-built
			// form before the exception leaves the constructor.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				// The designer sets the border style to None; this makes the dialog resizable
				// again.
				this.FormBorderStyle = FormBorderStyle.Sizable;
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				this.files = files;
				this.systematics = systematics;
				this.systematicNames = systematicNames;
				this.fileNames = new Dictionary<string, string>();
				this.exportMode = mode;
				this.outputFilterSettings = new FabricateDuctExportSettings.OutputFilterSettings();
				this.outputOrderSettings = new FabricateDuctExportSettings.OutputOrderSettings();
				this.outputSteelMaterialSettings = new FabricateDuctExportSettings.OutputSteelMaterialSettings();
				this.nameChanged = false;
				this.noEvent = false;
				// SetControls changes the form size, so MinimumSize is taken only afterwards and
				// keeps the layout chosen for this mode as the smallest size.
				this.SetControls(mode);
				this.MinimumSize = this.Size;
				// Restores the remembered control states before the lists are filled; SetTemplate
				// then reapplies the template and charset indexes once the items exist.
				AcquireParameters();
				// Applies the visibility for the restored radio state, because setting Checked in
				// AcquireParameters may not have changed the value and so may not have raised the
				// event.
				this.RadioButtonAdd_CheckedChanged(this, null);
				this.comboBoxCharset.Items.AddRange(ValleLia.Application.ValueLists["CharacterCodeSet"]);
				// Sets a starting charset; SetTemplate replaces it with the remembered,
				// range-checked index in every mode except CAM link.
				comboBoxCharset.SelectedIndex = 1;
				// Templates come first because SetFiles and the grid steps do not depend on them,
				// but the template combo must hold items before its selection is applied.
				SetTemplate();
				SetFiles();
				// The grid is filled before UpdateSystematicVisible, which hides rows by comparing
				// the name in column 1 with the chosen file's systematics.
				SetDataGridSystematics();
				UpdateSystematicVisible();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					// Runs only on a failed construction; the Dispose override is bypassed so only
					// the base form cleanup runs here.
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Frees the designer container, which owns the tooltip and both context menus.
		/// </summary>
		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

		/// <summary>
		/// Designer layout: each control gets its text and geometry from the resources and has its
		/// events wired here. The form is created borderless, which the constructor then overrides.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FabricateDuctExportDialog));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.dataGridViewSystematics = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.unselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.dataGridViewData = new ValleLia.Forms.Controls.DataGridView();
			this.DataGridViewTextBoxColumnIndex = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ValueBox();
			this.buttonFileNew = new System.Windows.Forms.Button();
			this.buttonFileEdit = new System.Windows.Forms.Button();
			this.buttonFileDel = new System.Windows.Forms.Button();
			this.buttonFileImp = new System.Windows.Forms.Button();
			this.buttonFileExp = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.radioButtonNew = new System.Windows.Forms.RadioButton();
			this.radioButtonAdd = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxCharset = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxCSV = new System.Windows.Forms.CheckBox();
			this.comboBoxWithUnitOtherDB = new ValleLia.Forms.Controls.ValueBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.splitFlatButtonEditFilter = new ValleLia.Forms.Controls.SplitFlatButton();
			this.valueBoxFilter = new ValleLia.Forms.Controls.ValueBox();
			this.helpIconOutputMethodForOpening = new ValleLia.Forms.Controls.HelpIcon();
			this.buttonSteelMaterial = new ValleLia.Forms.Controls.FlatButton();
			this.buttonOutputOrder = new ValleLia.Forms.Controls.FlatButton();
			this.radioButtonPermeationMethod = new System.Windows.Forms.RadioButton();
			this.radioButtonTrigonometry = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.labelFabricateMethod = new System.Windows.Forms.Label();
			this.buttonSetting = new ValleLia.Forms.Controls.FlatButton();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.buttonSelect = new System.Windows.Forms.Button();
			this.buttonUnselect = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxExcel = new System.Windows.Forms.CheckBox();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.readFromFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewSystematics)).BeginInit();
			this.contextMenuStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewData)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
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
			this.okButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// dataGridViewSystematics
			// 
			resources.ApplyResources(this.dataGridViewSystematics, "dataGridViewSystematics");
			this.dataGridViewSystematics.AllowDrop = true;
			this.dataGridViewSystematics.AllowUserToAddRows = false;
			this.dataGridViewSystematics.AllowUserToDeleteRows = false;
			this.dataGridViewSystematics.AllowUserToResizeRows = false;
			this.dataGridViewSystematics.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewSystematics.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewSystematics.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.Column2});
			this.dataGridViewSystematics.ContextMenuStrip = this.contextMenuStrip;
			this.dataGridViewSystematics.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridViewSystematics.Name = "dataGridViewSystematics";
			this.dataGridViewSystematics.NotSelectColumns = new int[] {
			0};
			this.dataGridViewSystematics.RowHeadersVisible = false;
			this.dataGridViewSystematics.RowsDownButton = this.downButton;
			this.dataGridViewSystematics.RowsUpButton = this.upButton;
			this.dataGridViewSystematics.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.toolTip1.SetToolTip(this.dataGridViewSystematics, resources.GetString("dataGridViewSystematics.ToolTip"));
			this.dataGridViewSystematics.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
			this.dataGridViewSystematics.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewSystematics_CellValueChanged);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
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
			this.Column2.FillWeight = 75F;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// contextMenuStrip
			// 
			resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.selectAllToolStripMenuItem,
			this.unselectAllToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.toolTip1.SetToolTip(this.contextMenuStrip, resources.GetString("contextMenuStrip.ToolTip"));
			// 
			// selectAllToolStripMenuItem
			// 
			resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.SelectAllToolStripMenuItem_Click);
			// 
			// unselectAllToolStripMenuItem
			// 
			resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
			this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
			this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.UnselectAllToolStripMenuItem_Click);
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
			// dataGridViewData
			// 
			resources.ApplyResources(this.dataGridViewData, "dataGridViewData");
			this.dataGridViewData.AllowUserToAddRows = false;
			this.dataGridViewData.AllowUserToDeleteRows = false;
			this.dataGridViewData.AllowUserToResizeRows = false;
			this.dataGridViewData.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewData.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.DataGridViewTextBoxColumnIndex,
			this.dataGridViewTextBoxColumn1});
			this.dataGridViewData.Name = "dataGridViewData";
			this.dataGridViewData.RowHeadersVisible = false;
			this.dataGridViewData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.toolTip1.SetToolTip(this.dataGridViewData, resources.GetString("dataGridViewData.ToolTip"));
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
			this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadline1_SelectedIndexChanged);
			// 
			// buttonFileNew
			// 
			resources.ApplyResources(this.buttonFileNew, "buttonFileNew");
			this.buttonFileNew.Name = "buttonFileNew";
			this.toolTip1.SetToolTip(this.buttonFileNew, resources.GetString("buttonFileNew.ToolTip"));
			this.buttonFileNew.UseVisualStyleBackColor = true;
			this.buttonFileNew.Click += new System.EventHandler(this.ButtonFileNew_Click);
			// 
			// buttonFileEdit
			// 
			resources.ApplyResources(this.buttonFileEdit, "buttonFileEdit");
			this.buttonFileEdit.Name = "buttonFileEdit";
			this.toolTip1.SetToolTip(this.buttonFileEdit, resources.GetString("buttonFileEdit.ToolTip"));
			this.buttonFileEdit.UseVisualStyleBackColor = true;
			this.buttonFileEdit.Click += new System.EventHandler(this.ButtonFileEdit_Click);
			// 
			// buttonFileDel
			// 
			resources.ApplyResources(this.buttonFileDel, "buttonFileDel");
			this.buttonFileDel.Name = "buttonFileDel";
			this.toolTip1.SetToolTip(this.buttonFileDel, resources.GetString("buttonFileDel.ToolTip"));
			this.buttonFileDel.UseVisualStyleBackColor = true;
			this.buttonFileDel.Click += new System.EventHandler(this.ButtonFileDel_Click);
			// 
			// buttonFileImp
			// 
			resources.ApplyResources(this.buttonFileImp, "buttonFileImp");
			this.buttonFileImp.Name = "buttonFileImp";
			this.toolTip1.SetToolTip(this.buttonFileImp, resources.GetString("buttonFileImp.ToolTip"));
			this.buttonFileImp.UseVisualStyleBackColor = true;
			this.buttonFileImp.Click += new System.EventHandler(this.ButtonFileImp_Click);
			// 
			// buttonFileExp
			// 
			resources.ApplyResources(this.buttonFileExp, "buttonFileExp");
			this.buttonFileExp.Name = "buttonFileExp";
			this.toolTip1.SetToolTip(this.buttonFileExp, resources.GetString("buttonFileExp.ToolTip"));
			this.buttonFileExp.UseVisualStyleBackColor = true;
			this.buttonFileExp.Click += new System.EventHandler(this.ButtonFileExp_Click);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.toolTip1.SetToolTip(this.buttonEdit, resources.GetString("buttonEdit.ToolTip"));
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.ButtonEdit_Click);
			// 
			// radioButtonNew
			// 
			resources.ApplyResources(this.radioButtonNew, "radioButtonNew");
			this.radioButtonNew.Name = "radioButtonNew";
			this.toolTip1.SetToolTip(this.radioButtonNew, resources.GetString("radioButtonNew.ToolTip"));
			this.radioButtonNew.UseVisualStyleBackColor = true;
			// 
			// radioButtonAdd
			// 
			resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
			this.radioButtonAdd.Checked = true;
			this.radioButtonAdd.Name = "radioButtonAdd";
			this.radioButtonAdd.TabStop = true;
			this.toolTip1.SetToolTip(this.radioButtonAdd, resources.GetString("radioButtonAdd.ToolTip"));
			this.radioButtonAdd.UseVisualStyleBackColor = true;
			this.radioButtonAdd.CheckedChanged += new System.EventHandler(this.RadioButtonAdd_CheckedChanged);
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
			this.groupBox1.Controls.Add(this.comboBoxWithUnitOtherDB);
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
			// comboBoxWithUnitOtherDB
			// 
			resources.ApplyResources(this.comboBoxWithUnitOtherDB, "comboBoxWithUnitOtherDB");
			this.comboBoxWithUnitOtherDB.Name = "comboBoxWithUnitOtherDB";
			this.comboBoxWithUnitOtherDB.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.toolTip1.SetToolTip(this.comboBoxWithUnitOtherDB, resources.GetString("comboBoxWithUnitOtherDB.ToolTip"));
			this.comboBoxWithUnitOtherDB.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithUnitOtherDB_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.splitFlatButtonEditFilter);
			this.groupBox2.Controls.Add(this.valueBoxFilter);
			this.groupBox2.Controls.Add(this.helpIconOutputMethodForOpening);
			this.groupBox2.Controls.Add(this.buttonSteelMaterial);
			this.groupBox2.Controls.Add(this.buttonOutputOrder);
			this.groupBox2.Controls.Add(this.radioButtonPermeationMethod);
			this.groupBox2.Controls.Add(this.radioButtonTrigonometry);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.labelFabricateMethod);
			this.groupBox2.Controls.Add(this.buttonSetting);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.toolTip1.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
			// 
			// splitFlatButtonEditFilter
			// 
			resources.ApplyResources(this.splitFlatButtonEditFilter, "splitFlatButtonEditFilter");
			this.splitFlatButtonEditFilter.FlatStyle = false;
			this.splitFlatButtonEditFilter.HelpTopic = null;
			this.splitFlatButtonEditFilter.Name = "splitFlatButtonEditFilter";
			this.splitFlatButtonEditFilter.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.splitFlatButtonEditFilter.TextVerticalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.toolTip1.SetToolTip(this.splitFlatButtonEditFilter, resources.GetString("splitFlatButtonEditFilter.ToolTip"));
			this.splitFlatButtonEditFilter.DropDownButtonClick += new System.EventHandler(this.SplitFlatButtonEditFilter_DropDownButtonClick);
			this.splitFlatButtonEditFilter.ButtonClick += new System.EventHandler(this.SplitFlatButtonEditFilter_ButtonClick);
			// 
			// valueBoxFilter
			// 
			resources.ApplyResources(this.valueBoxFilter, "valueBoxFilter");
			this.valueBoxFilter.Name = "valueBoxFilter";
			this.valueBoxFilter.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.toolTip1.SetToolTip(this.valueBoxFilter, resources.GetString("valueBoxFilter.ToolTip"));
			// 
			// helpIconOutputMethodForOpening
			// 
			resources.ApplyResources(this.helpIconOutputMethodForOpening, "helpIconOutputMethodForOpening");
			this.helpIconOutputMethodForOpening.Name = "helpIconOutputMethodForOpening";
			this.helpIconOutputMethodForOpening.PageName = "FabricateDuctOutputMethodForOpening";
			this.toolTip1.SetToolTip(this.helpIconOutputMethodForOpening, resources.GetString("helpIconOutputMethodForOpening.ToolTip"));
			// 
			// buttonSteelMaterial
			// 
			resources.ApplyResources(this.buttonSteelMaterial, "buttonSteelMaterial");
			this.buttonSteelMaterial.DropDownButton = true;
			this.buttonSteelMaterial.FlatStyle = false;
			this.buttonSteelMaterial.Name = "buttonSteelMaterial";
			this.buttonSteelMaterial.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.toolTip1.SetToolTip(this.buttonSteelMaterial, resources.GetString("buttonSteelMaterial.ToolTip"));
			this.buttonSteelMaterial.ButtonClick += new System.EventHandler(this.ButtonSteelMaterial_Click);
			// 
			// buttonOutputOrder
			// 
			resources.ApplyResources(this.buttonOutputOrder, "buttonOutputOrder");
			this.buttonOutputOrder.DropDownButton = true;
			this.buttonOutputOrder.FlatStyle = false;
			this.buttonOutputOrder.Name = "buttonOutputOrder";
			this.buttonOutputOrder.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.toolTip1.SetToolTip(this.buttonOutputOrder, resources.GetString("buttonOutputOrder.ToolTip"));
			this.buttonOutputOrder.ButtonClick += new System.EventHandler(this.ButtonOutputOrder_Click);
			// 
			// radioButtonPermeationMethod
			// 
			resources.ApplyResources(this.radioButtonPermeationMethod, "radioButtonPermeationMethod");
			this.radioButtonPermeationMethod.Checked = true;
			this.radioButtonPermeationMethod.Name = "radioButtonPermeationMethod";
			this.radioButtonPermeationMethod.TabStop = true;
			this.toolTip1.SetToolTip(this.radioButtonPermeationMethod, resources.GetString("radioButtonPermeationMethod.ToolTip"));
			this.radioButtonPermeationMethod.UseVisualStyleBackColor = true;
			// 
			// radioButtonTrigonometry
			// 
			resources.ApplyResources(this.radioButtonTrigonometry, "radioButtonTrigonometry");
			this.radioButtonTrigonometry.Name = "radioButtonTrigonometry";
			this.toolTip1.SetToolTip(this.radioButtonTrigonometry, resources.GetString("radioButtonTrigonometry.ToolTip"));
			this.radioButtonTrigonometry.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.toolTip1.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			this.toolTip1.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
			// 
			// labelFabricateMethod
			// 
			resources.ApplyResources(this.labelFabricateMethod, "labelFabricateMethod");
			this.labelFabricateMethod.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelFabricateMethod.Name = "labelFabricateMethod";
			this.toolTip1.SetToolTip(this.labelFabricateMethod, resources.GetString("labelFabricateMethod.ToolTip"));
			// 
			// buttonSetting
			// 
			resources.ApplyResources(this.buttonSetting, "buttonSetting");
			this.buttonSetting.ButtonImageKey = "Main.LocalSettings";
			this.buttonSetting.FlatStyle = false;
			this.buttonSetting.Name = "buttonSetting";
			this.buttonSetting.ShowImage = true;
			this.toolTip1.SetToolTip(this.buttonSetting, resources.GetString("buttonSetting.ToolTip"));
			this.buttonSetting.ButtonClick += new System.EventHandler(this.ButtonSetting_Click);
			// 
			// buttonSelect
			// 
			resources.ApplyResources(this.buttonSelect, "buttonSelect");
			this.buttonSelect.Name = "buttonSelect";
			this.toolTip1.SetToolTip(this.buttonSelect, resources.GetString("buttonSelect.ToolTip"));
			this.buttonSelect.UseVisualStyleBackColor = true;
			this.buttonSelect.Click += new System.EventHandler(this.ButtonSelect_Click);
			// 
			// buttonUnselect
			// 
			resources.ApplyResources(this.buttonUnselect, "buttonUnselect");
			this.buttonUnselect.Name = "buttonUnselect";
			this.toolTip1.SetToolTip(this.buttonUnselect, resources.GetString("buttonUnselect.ToolTip"));
			this.buttonUnselect.UseVisualStyleBackColor = true;
			this.buttonUnselect.Click += new System.EventHandler(this.ButtonUnselect_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// checkBoxExcel
			// 
			resources.ApplyResources(this.checkBoxExcel, "checkBoxExcel");
			this.checkBoxExcel.Name = "checkBoxExcel";
			this.toolTip1.SetToolTip(this.checkBoxExcel, resources.GetString("checkBoxExcel.ToolTip"));
			this.checkBoxExcel.UseVisualStyleBackColor = true;
			// 
			// contextMenuStrip1
			// 
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.addNewToolStripMenuItem,
			this.sortToolStripMenuItem,
			this.deleteToolStripMenuItem,
			this.readFromFileToolStripMenuItem,
			this.saveToFileToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.toolTip1.SetToolTip(this.contextMenuStrip1, resources.GetString("contextMenuStrip1.ToolTip"));
			// 
			// addNewToolStripMenuItem
			// 
			resources.ApplyResources(this.addNewToolStripMenuItem, "addNewToolStripMenuItem");
			this.addNewToolStripMenuItem.Name = "addNewToolStripMenuItem";
			this.addNewToolStripMenuItem.Click += new System.EventHandler(this.AddNewToolStripMenuItem_Click);
			// 
			// sortToolStripMenuItem
			// 
			resources.ApplyResources(this.sortToolStripMenuItem, "sortToolStripMenuItem");
			this.sortToolStripMenuItem.Name = "sortToolStripMenuItem";
			this.sortToolStripMenuItem.Click += new System.EventHandler(this.SortToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
			// 
			// readFromFileToolStripMenuItem
			// 
			resources.ApplyResources(this.readFromFileToolStripMenuItem, "readFromFileToolStripMenuItem");
			this.readFromFileToolStripMenuItem.Name = "readFromFileToolStripMenuItem";
			this.readFromFileToolStripMenuItem.Click += new System.EventHandler(this.ReadFromFileToolStripMenuItem_Click);
			// 
			// saveToFileToolStripMenuItem
			// 
			resources.ApplyResources(this.saveToFileToolStripMenuItem, "saveToFileToolStripMenuItem");
			this.saveToFileToolStripMenuItem.Name = "saveToFileToolStripMenuItem";
			this.saveToFileToolStripMenuItem.Click += new System.EventHandler(this.SaveToFileToolStripMenuItem_Click);
			// 
			// FabricateDuctExportDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.checkBoxExcel);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.buttonUnselect);
			this.Controls.Add(this.buttonSelect);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.radioButtonAdd);
			this.Controls.Add(this.radioButtonNew);
			this.Controls.Add(this.dataGridViewData);
			this.Controls.Add(this.dataGridViewSystematics);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FabricateDuctExportDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FabricateDuctExportDialog_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewSystematics)).EndInit();
			this.contextMenuStrip.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewData)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// True only when the add option is both enabled and checked. SetFiles disables that option
		/// when there are no other drawings, so this is then false even if it was last remembered
		/// as checked.
		/// </summary>
		public bool AddOtherDB
		{
			get
			{
				int addChecked;
				if (this.radioButtonAdd.Enabled && this.radioButtonAdd.Checked)
				{
					addChecked = 1;
				}
				else
				{
					addChecked = 0;
				}
				// Converts the 1 or 0 chosen above into the bool result.
				return (byte)addChecked != 0;
			}
		}

		/// <summary>
		/// Full path of the chosen other drawing, or an empty string when the shown text has no
		/// entry in fileNames.
		/// </summary>
		public string OtherDBFilename
		{
			get
			{
				return this.DisplayNameToFileName(this.comboBoxWithUnitOtherDB.Text);
			}
		}

		/// <summary>
		/// The selected combo item cast to a template, or null when nothing is selected.
		/// </summary>
		public FabricateTemplate CurrentTemplate
		{
			get
			{
				if (comboBoxWithHeadline1.SelectedIndex >= 0)
				{
					return (FabricateTemplate)comboBoxWithHeadline1.Items[comboBoxWithHeadline1.SelectedIndex];
				}
				return null;
			}
		}

		public bool OutputCSV
		{
			get
			{
				return checkBoxCSV.Checked;
			}
			set
			{
				checkBoxCSV.Checked = value;
			}
		}

		/// <summary>
		/// True exactly when the first charset entry is selected; any other index, including -1,
		/// gives false.
		/// </summary>
		public bool IsShiftJIS
		{
			get
			{
				return (byte)((comboBoxCharset.SelectedIndex != 0) ? 0 : 1) != 0;
			}
		}

		/// <summary>
		/// Builds the CSV encoding from the selected list item's Value, passed as a name to
		/// Encoding.GetEncoding. The result is null when the item is not a ValueListItem.
		/// </summary>
		public Encoding CharacterCodeForCSV
		{
			get
			{
				ValueListItem valueListItem = comboBoxCharset.Items[comboBoxCharset.SelectedIndex] as ValueListItem;
				if (valueListItem == null)
				{
					return null;
				}
				return Encoding.GetEncoding(valueListItem.Value.ToString());
			}
		}

		public string PreviousValueKey
		{
			get
			{
				// This prefix, ended by the mode's enum name, keeps every remembered value separate
				// per export mode. For example, the chart mode stores its template index under this
				// key followed by ".TemplateNo".
				return "Cmd.Drawing.FabricateDuctExportDialog." + ((FabricateDuctExportSettings.ExportModes)exportMode).ToString();
			}
		}

		/// <summary>
		/// Never returns null. With no selection it returns a new default item that belongs to no
		/// list, so edits made through it are not kept.
		/// </summary>
		public FabricateDuctExportSettings.OutputFilterSettings.Item SelectedFilterSettingsItem
		{
			get
			{
				FabricateDuctExportSettings.OutputFilterSettings.Item item = this.valueBoxFilter.SelectedItem as FabricateDuctExportSettings.OutputFilterSettings.Item;
				if (item == null)
				{
					item = new FabricateDuctExportSettings.OutputFilterSettings.Item();
				}
				return item;
			}
		}

		/// <summary>
		/// This and the following filter properties each read SelectedFilterSettingsItem again, so
		/// they follow whatever filter is selected at the moment of the call.
		/// </summary>
		public bool OutputDuctMaxLengthNotHaveOpening
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputDuctMaxLengthNotHaveOpening;
			}
		}

		public bool OutputDuctMaxLengthHaveOpening
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputDuctMaxLengthHaveOpening;
			}
		}

		public bool OutputDuctNotMaxLengthNotHaveOpening
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputDuctNotMaxLengthNotHaveOpening;
			}
		}

		public bool OutputDuctNotMaxLengthHaveOpening
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputDuctNotMaxLengthHaveOpening;
			}
		}

		public bool OutputDuctThicknessNormal
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputDuctThicknessNormal;
			}
		}

		public bool OutputDuctT16
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputDuctT16;
			}
		}

		public StringCollection OutputPartsTargetEntities
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputPartsTargetEntities;
			}
		}

		public bool OutputShortPipe
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputShortPipe;
			}
		}

		public bool OutputPartsThicknessNormal
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputPartsThicknessNormal;
			}
		}

		public bool OutputPartsT16
		{
			get
			{
				return this.SelectedFilterSettingsItem.OutputPartsT16;
			}
		}

		/// <summary>
		/// Both order flags come from the shared order settings object that AcquireParameters loads
		/// and the order drop-down edits.
		/// </summary>
		public bool OutputSystemOrder
		{
			get
			{
				return this.outputOrderSettings.OutputSystemOrder;
			}
		}

		public bool OutputNotMaxLengthLater
		{
			get
			{
				return this.outputOrderSettings.OutputNotMaxLengthLater;
			}
		}

		public bool DispExcel
		{
			get
			{
				return checkBoxExcel.Checked;
			}
			set
			{
				checkBoxExcel.Checked = value;
			}
		}

		public event EventHandler TemplateChanged;
        /// <summary>
        /// Raised by ComboBoxWithHeadline1_SelectedIndexChanged for every template change except
        /// the one caused by a rename.
        /// </summary>
        protected void raise_TemplateChanged(object value0, EventArgs value1)
        {
            if (TemplateChanged != null)
            {
                TemplateChanged(value0, value1);
            }
        }

		/// <summary>
		/// Restores the remembered values for this mode. Each key is PreviousValueKey plus a
		/// suffix, and the second argument is the value used when nothing has been stored yet.
		/// </summary>
		public void AcquireParameters()
		{
            comboBoxWithHeadline1.SelectedIndex = ValleLia.Application.Parameters.GetInt32(PreviousValueKey + ".TemplateNo", 0);
			this.OutputCSV = ValleLia.Application.Parameters.GetBoolean(PreviousValueKey + ".CSV", true);
            comboBoxCharset.SelectedIndex = ValleLia.Application.Parameters.GetInt32(PreviousValueKey + ".CharSetIndex", 0);
            radioButtonNew.Checked = ValleLia.Application.Parameters.GetBoolean(PreviousValueKey + ".CreateNew", true);
            radioButtonTrigonometry.Checked = ValleLia.Application.Parameters.GetBoolean(PreviousValueKey + ".Trigonometry", true);
			this.DispExcel = ValleLia.Application.Parameters.GetBoolean(this.PreviousValueKey + ".DispExcel", true);
			List<string> list = new List<string>();
			// Selects the entity type list that the filter settings are loaded against. The
			// straight list mode matches no branch and keeps the empty list.
			FabricateDuctExportSettings.ExportModes exportModes = exportMode;
			if (exportModes != FabricateDuctExportSettings.ExportModes.FabricationPipingCamLink)
			{
				if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
				{
					if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
					{
						list = ValleLia.Application.EntityInfos.GetFabricateDuctFlangeListTypes();
					}
				}
				else
				{
					list = ValleLia.Application.EntityInfos.GetFabricateDuctChartTypes();
				}
			}
			else
			{
				list = ValleLia.Application.EntityInfos.GetFabricateDuctFPCExportTypes();
			}
			// UpdateParameters saves with the same key, mode and type list, so what is stored here
			// comes back in the same shape.
			outputFilterSettings.Load(ValleLia.Application.Settings, PreviousValueKey + ".OutputFilterSettings", exportMode, list);
			if (outputFilterSettings.Count > 0)
			{
				// The stored index is range-checked: for example, a stored 5 with three items
				// falls back to 0, and a stored 2 is kept.
				int selectedIndex = ValleLia.Application.Parameters.GetInt32(PreviousValueKey + ".OutputFilterSettings.SelectedIndex", 0);
				int validIndex;
				if (selectedIndex < outputFilterSettings.Count)
				{
					validIndex = selectedIndex;
				}
				else
				{
					validIndex = 0;
				}
				selectedIndex = validIndex;
				SetOutputFilterSettings(outputFilterSettings[selectedIndex]);
			}
			// Runs after SetOutputFilterSettings because the enabled states depend on how many
			// items valueBoxFilter now holds.
			SetEnabledToolStripMenuItem();
			// Both order flags default to true when nothing is stored.
			this.outputOrderSettings.OutputSystemOrder = ValleLia.Application.Parameters.GetBoolean(this.PreviousValueKey + ".OutputSystemOrder", true);
			this.outputOrderSettings.OutputNotMaxLengthLater = ValleLia.Application.Parameters.GetBoolean(this.PreviousValueKey + ".OutputNotMaxLengthLater", true);
			// Default steel material names used until the steel material dialog has stored values
			// for this mode.
			this.outputSteelMaterialSettings.SteelMaterial_GalvanizedIron = ValleLia.Application.Parameters.GetString(this.PreviousValueKey + ".SteelMaterial_GalvanizedIron", "铁");
			this.outputSteelMaterialSettings.SteelMaterial_StainlessSteel = ValleLia.Application.Parameters.GetString(this.PreviousValueKey + ".SteelMaterial_StainlessSteel", "SUS");
			this.outputSteelMaterialSettings.SteelMaterial_GalvalumeSteel = ValleLia.Application.Parameters.GetString(this.PreviousValueKey + ".SteelMaterial_GalvalumeSteel", "SUS");
			this.outputSteelMaterialSettings.SteelMaterial_PVCLiningSteel = ValleLia.Application.Parameters.GetString(this.PreviousValueKey + ".SteelMaterial_PVCLiningSteel", "SUS");
		}

		/// <summary>
		/// Writes back every value that AcquireParameters restores, under the same keys, so the
		/// next dialog in the same mode opens the same way.
		/// </summary>
		public void UpdateParameters()
		{
            ValleLia.Application.Parameters.set_Int32(PreviousValueKey + ".TemplateNo", comboBoxWithHeadline1.SelectedIndex);
			ValleLia.Application.Parameters.set_Boolean(PreviousValueKey + ".CSV", OutputCSV);
            ValleLia.Application.Parameters.set_Int32(PreviousValueKey + ".CharSetIndex", comboBoxCharset.SelectedIndex);
			ValleLia.Application.Parameters.set_Boolean(PreviousValueKey + ".CreateNew", radioButtonNew.Checked);
			ValleLia.Application.Parameters.set_Boolean(PreviousValueKey + ".Trigonometry", radioButtonTrigonometry.Checked);
			ValleLia.Application.Parameters.set_Boolean(PreviousValueKey + ".DispExcel", this.DispExcel);
			// Stores the position in the list as shown, which is the order the list is saved in
			// below.
			ValleLia.Application.Parameters.set_Int32(PreviousValueKey + ".OutputFilterSettings.SelectedIndex", valueBoxFilter.SelectedIndex);
			// Rebuilds the settings from the combo items, so the saved list is exactly what the
			// user last saw, including sorting, adding and deleting.
			outputFilterSettings.Clear();
			foreach (object obj in valueBoxFilter.Items)
			{
				FabricateDuctExportSettings.OutputFilterSettings.Item item = obj as FabricateDuctExportSettings.OutputFilterSettings.Item;
				if (item != null)
				{
					outputFilterSettings.Add(item);
				}
			}
			// Same mode-to-type-list choice as in AcquireParameters; the two must match for a
			// saved list to load back unchanged.
			List<string> list = new List<string>();
			FabricateDuctExportSettings.ExportModes exportModes = exportMode;
			if (exportModes != FabricateDuctExportSettings.ExportModes.FabricationPipingCamLink)
			{
				if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
				{
					if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
					{
						list = ValleLia.Application.EntityInfos.GetFabricateDuctFlangeListTypes();
					}
				}
				else
				{
					list = ValleLia.Application.EntityInfos.GetFabricateDuctChartTypes();
				}
			}
			else
			{
				list = ValleLia.Application.EntityInfos.GetFabricateDuctFPCExportTypes();
			}
			outputFilterSettings.Save(ValleLia.Application.Settings, PreviousValueKey + ".OutputFilterSettings", exportMode, list);
			ValleLia.Application.Parameters.set_Boolean(this.PreviousValueKey + ".OutputSystemOrder", this.outputOrderSettings.OutputSystemOrder);
			ValleLia.Application.Parameters.set_Boolean(this.PreviousValueKey + ".OutputNotMaxLengthLater", this.outputOrderSettings.OutputNotMaxLengthLater);
			ValleLia.Application.Parameters.set_String(this.PreviousValueKey + ".SteelMaterial_GalvanizedIron", this.outputSteelMaterialSettings.SteelMaterial_GalvanizedIron);
			ValleLia.Application.Parameters.set_String(this.PreviousValueKey + ".SteelMaterial_StainlessSteel", this.outputSteelMaterialSettings.SteelMaterial_StainlessSteel);
			ValleLia.Application.Parameters.set_String(this.PreviousValueKey + ".SteelMaterial_GalvalumeSteel", this.outputSteelMaterialSettings.SteelMaterial_GalvalumeSteel);
			ValleLia.Application.Parameters.set_String(this.PreviousValueKey + ".SteelMaterial_PVCLiningSteel", this.outputSteelMaterialSettings.SteelMaterial_PVCLiningSteel);
		}

		/// <summary>
		/// Fills the data grid with one row per key and value. A null argument clears the stored
		/// dictionary but leaves the rows already shown.
		/// </summary>
		public void SetDataGridData(Dictionary<string, string> dic)
		{
			this.inputDic = dic;
			if (dic != null)
			{
				dataGridViewData.Rows.Clear();
				object[] array;
				foreach (string text in this.inputDic.Keys)
				{
					array = new object[2];
					array[0] = text;
					array[1] = this.inputDic[text];
					this.dataGridViewData.Rows.Add(array);
				}
			}
		}

		/// <summary>
		/// Hides controls the mode does not use and moves or resizes the rest into the freed space.
		/// Every offset is taken from the current control positions, so this must run once, right
		/// after InitializeComponent.
		/// </summary>
		private void SetControls(FabricateDuctExportSettings.ExportModes mode)
		{
			// CAM link uses no templates, no other drawings, no data grid, no method choice and no
			// Excel option, so the systematics grid takes over that space.
			if (mode == FabricateDuctExportSettings.ExportModes.FabricationPipingCamLink)
			{
				this.Text = "CAM链接(Fukagawa)";
				radioButtonAdd.Visible = false;
				radioButtonNew.Visible = false;
				this.groupBox1.Visible = false;
				dataGridViewData.Visible = false;
				this.buttonOutputOrder.Visible = false;
				this.buttonSteelMaterial.Visible = false;
				this.label3.Visible = false;
				this.radioButtonTrigonometry.Visible = false;
				this.radioButtonPermeationMethod.Visible = false;
				Size size = this.groupBox2.Size;
				Size size2 = this.groupBox2.Size;
				// groupBox2 loses the height of the hidden method row, measured by label3's
				// height.
				Size size3 = new Size(size2.Width, size.Height - this.label3.Height);
				this.groupBox2.Size = size3;
				// rightShift is the horizontal gap between the data grid and the arrow buttons. Once the
				// data grid is hidden, the arrows move right by this gap so they stay beside the
				// widened systematics grid.
				int rightShift = dataGridViewData.Right - upButton.Right;
				// groupBoxShift is the vertical gap from the radio row down to groupBox2.
				// groupBox2 moves up by this gap because the radio row and groupBox1 above it are
				// hidden.
				int groupBoxShift = this.groupBox2.Top - this.radioButtonAdd.Top;
				// Example: with label3 20 high and a 150 gap, the grid moves up 170 and the form
				// shrinks by 170 plus the Excel checkbox height.
				int heightReduction = this.label3.Height + groupBoxShift;
				Size pt = this.Size;
				Size size4 = this.Size;
				Size size5 = new Size(size4.Width, pt.Height - heightReduction - this.checkBoxExcel.Height);
				this.Size = size5;
				this.dataGridViewSystematics.Width = this.groupBox2.Width;
				upButton.Left = upButton.Left + rightShift;
				downButton.Left = downButton.Left + rightShift;
				this.groupBox2.Top = this.groupBox2.Top - groupBoxShift;
				this.dataGridViewSystematics.Top = this.dataGridViewSystematics.Top - heightReduction;
				// The grid gets back both the raised space and the hidden checkbox row, so its
				// bottom edge stays where it was.
				this.dataGridViewSystematics.Height = this.dataGridViewSystematics.Height + this.checkBoxExcel.Height + heightReduction;
				this.buttonSelect.Top = this.buttonSelect.Top + this.checkBoxExcel.Height;
				this.buttonUnselect.Top = this.buttonUnselect.Top + this.checkBoxExcel.Height;
				upButton.Top = upButton.Top - heightReduction;
				downButton.Top = downButton.Top - heightReduction;
				// Anchored on all sides so that this grid alone grows when the now resizable form
				// is enlarged.
				this.dataGridViewSystematics.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
				upButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
				downButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
				this.checkBoxExcel.Visible = false;
				this.helpIconOutputMethodForOpening.Visible = false;
			}
			else
			{
				// Uses the field rather than the parameter; the constructor sets it before calling
				// this, so the two are equal.
				FabricateDuctExportSettings.ExportModes exportModes = exportMode;
				if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
				{
					if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList || exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
					{
						if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList)
						{
							this.Text = "直管清单";
							// The order button moves to label3's spot, indented by its left
							// padding, because label3 and the method radios are hidden in list
							// modes.
							Point location = this.label3.Location;
							Point location2 = this.label3.Location;
							Padding padding = this.label3.Padding;
							Point location3 = new Point(padding.Left + location2.X, location.Y);
							this.buttonOutputOrder.Location = location3;
							this.buttonSteelMaterial.Visible = false;
						}
						else
						{
							this.Text = "法兰、加固、扁铁清单";
							Point location4 = this.buttonSteelMaterial.Location;
							Point location5 = this.buttonOutputOrder.Location;
							// Keeps the original horizontal gap between the two buttons once the
							// order button has moved, so the steel button follows it.
							int buttonSpacing = location4.X - location5.X;
							Point location6 = this.label3.Location;
							Point location7 = this.label3.Location;
							Padding padding2 = this.label3.Padding;
							Point location8 = new Point(padding2.Left + location7.X, location6.Y);
							this.buttonOutputOrder.Location = location8;
							Point location9 = this.label3.Location;
							Point location10 = this.buttonOutputOrder.Location;
							Point location11 = new Point(location10.X + buttonSpacing, location9.Y);
							this.buttonSteelMaterial.Location = location11;
						}
						this.radioButtonAdd.Visible = false;
						this.radioButtonNew.Visible = false;
						this.label3.Visible = false;
						this.radioButtonTrigonometry.Visible = false;
						this.radioButtonPermeationMethod.Visible = false;
						// The add/new radio row is hidden, so the groups, grids and arrow buttons
						// all move up by its height and the form shrinks by the same amount.
						this.groupBox1.Top = this.groupBox1.Top - this.radioButtonAdd.Height;
						this.groupBox2.Top = this.groupBox2.Top - this.radioButtonAdd.Height;
						int radioHeight = this.radioButtonAdd.Height;
						Size size6 = this.Size;
						Size size7 = this.Size;
						Size size8 = new Size(size7.Width, size6.Height - radioHeight);
						this.Size = size8;
						this.dataGridViewSystematics.Top = this.dataGridViewSystematics.Top - radioHeight;
						this.dataGridViewSystematics.Height = this.dataGridViewSystematics.Height + radioHeight;
						dataGridViewData.Top = dataGridViewData.Top - radioHeight;
						dataGridViewData.Height = dataGridViewData.Height + radioHeight;
						upButton.Top = upButton.Top - radioHeight;
						downButton.Top = downButton.Top - radioHeight;
						this.helpIconOutputMethodForOpening.Visible = false;
					}
				}
				else
				{
					// Chart mode keeps the method choice but has no order, steel material or Excel
					// output, so the grids grow into the checkbox row and the select buttons move
					// down.
					this.Text = "风管单品图";
					this.buttonOutputOrder.Visible = false;
					this.buttonSteelMaterial.Visible = false;
					this.checkBoxExcel.Visible = false;
					this.dataGridViewSystematics.Height = this.dataGridViewSystematics.Height + this.checkBoxExcel.Height;
					dataGridViewData.Height = this.checkBoxExcel.Height + dataGridViewData.Height;
					this.buttonSelect.Top = this.buttonSelect.Top + this.checkBoxExcel.Height;
					this.buttonUnselect.Top = this.buttonUnselect.Top + this.checkBoxExcel.Height;
				}
			}
			// The method label is filled in every mode, including CAM link, where it stays
			// visible.
			this.SetLabelFabricateMethod();
		}

		/// <summary>
		/// Shows the name of the current set from the stored fabrication method settings; the
		/// settings button calls this again after the options dialog closes.
		/// </summary>
		private void SetLabelFabricateMethod()
		{
			FabricateDuctMethodSettings fabricateDuctMethodSettings = new FabricateDuctMethodSettings();
			fabricateDuctMethodSettings.Load(ValleLia.Application.Settings);
			this.labelFabricateMethod.Text = fabricateDuctMethodSettings.CurrentSetName;
		}

		/// <summary>
		/// Fills the template combo with the mode's system templates first and its custom templates
		/// after them, then selects the remembered template and charset. CAM link has no template
		/// list.
		/// </summary>
		private void SetTemplate()
		{
			if (exportMode != FabricateDuctExportSettings.ExportModes.FabricationPipingCamLink)
			{
                comboBoxWithHeadline1.Items.Clear();
				FabricateDuctExportSettings.ExportModes exportModes = exportMode;
				if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
				{
					if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList)
					{
						if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
						{
							this.comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemFabricateDuctFlangeListTemplate());
							this.customTemplates = FabricateTemplate.GetCustomFabricateDuctFlangeListTemplates();
						}
					}
					else
					{
						this.comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemFabricateDuctStraightListTemplate());
						this.customTemplates = FabricateTemplate.GetCustomFabricateDuctStraightListTemplates();
					}
				}
				else
				{
					this.comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemFabricateDuctTemplate1());
					this.comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemFabricateDuctTemplate2());
					this.customTemplates = FabricateTemplate.GetCustomFabricateDuctTemplates();
				}
				foreach (FabricateTemplate fabricateTemplate in this.customTemplates)
				{
					this.comboBoxWithHeadline1.Items.Add(fabricateTemplate);
				}
				// Reapplies the remembered CSV flag, as AcquireParameters does.
				this.OutputCSV = ValleLia.Application.Parameters.GetBoolean(PreviousValueKey + ".CSV", true);
                int templateIndex = ValleLia.Application.Parameters.GetInt32(PreviousValueKey + ".TemplateNo", 0);
                // Only an index inside the list is used, otherwise the first entry. For example, a
                // stored 4 with three items selects index 0.
                if (templateIndex > 0 && templateIndex < comboBoxWithHeadline1.Items.Count)
                {
                    comboBoxWithHeadline1.SelectedIndex = templateIndex;
                }
                else
                {
                    comboBoxWithHeadline1.SelectedIndex = 0;
                }
                // The charset default here is 1, and an index outside the item range is replaced
                // by 1.
                int charsetIndex = ValleLia.Application.Parameters.GetInt32(PreviousValueKey + ".CharSetIndex", 1);
                if (charsetIndex < 0 || comboBoxCharset.Items.Count <= charsetIndex)
                {
                    charsetIndex = 1;
                }
                comboBoxCharset.SelectedIndex = charsetIndex;
			}
		}

		/// <summary>
		/// Only chart mode can add to another drawing, so the list is filled only there. Each path
		/// is shown by its display name, and the first one is selected.
		/// </summary>
		private void SetFiles()
		{
			if (exportMode == FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
			{
				this.comboBoxWithUnitOtherDB.Items.Clear();
				Dictionary<string, List<string>> dictionary = this.files;
				if (dictionary != null && dictionary.Count > 0)
				{
					foreach (string text in this.files.Keys)
					{
						this.comboBoxWithUnitOtherDB.Items.Add(this.FileNameToDisplayName(text));
					}
				}
				if (this.comboBoxWithUnitOtherDB.Items.Count == 0)
				{
                    // With no other drawing to add to, the add option is disabled and new-drawing
                    // output is forced.
                    radioButtonAdd.Enabled = false;
                    radioButtonNew.Checked = true;
				}
				else
				{
					this.comboBoxWithUnitOtherDB.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Rebuilds the filter combo from outputFilterSettings in list order, then selects the
		/// given item. If the item is no longer in the list, for example after deletion, the first
		/// entry is selected instead. A null argument leaves nothing selected.
		/// </summary>
		private void SetOutputFilterSettings(FabricateDuctExportSettings.OutputFilterSettings.Item selectedItem)
		{
			this.valueBoxFilter.Items.Clear();
            // Clears the shown text, so a stale name does not remain when the list ends up empty.
            valueBoxFilter.Value = "";
			foreach (object obj in this.outputFilterSettings)
			{
				FabricateDuctExportSettings.OutputFilterSettings.Item item = (FabricateDuctExportSettings.OutputFilterSettings.Item)obj;
				this.valueBoxFilter.Items.Add(item);
			}
			if (selectedItem != null)
			{
				this.valueBoxFilter.SelectedItem = selectedItem;
				if (this.valueBoxFilter.SelectedIndex == -1 && this.valueBoxFilter.Items.Count > 0)
				{
					this.valueBoxFilter.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// One row per systematic, checked by default, with the SystematicDuct kept in the row Tag.
		/// The select buttons are enabled only when there are rows.
		/// </summary>
		private void SetDataGridSystematics()
		{
			dataGridViewSystematics.Rows.Clear();
			object[] array;
			if (this.systematics != null)
			{
				foreach (SystematicDuct systematicDuct in this.systematics.SystematicsDic.Values)
				{
					array = new object[2];
					array[0] = true;
					array[1] = systematicDuct.Name;
					int rowIndex = this.dataGridViewSystematics.Rows.Add(array);
					if (rowIndex >= 0)
					{
						this.dataGridViewSystematics.Rows[rowIndex].Tag = systematicDuct;
					}
				}
				if (this.dataGridViewSystematics.Rows.Count > 0)
				{
					// Selecting the first row gives the select-all and check-copy logic a starting
					// selection.
					this.dataGridViewSystematics.Rows[0].Selected = true;
					buttonSelect.Enabled = true;
					buttonUnselect.Enabled = true;
				}
				else
				{
					buttonSelect.Enabled = false;
					buttonUnselect.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Builds the text shown in the other-drawing list as the file name without its extension
		/// followed by the folder in brackets, and records the mapping back to the full path. If
		/// two paths give the same text, the later one replaces the earlier.
		/// </summary>
		private string FileNameToDisplayName(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return "";
			}
			string text = Path.GetFileNameWithoutExtension(fileName);
			// For example, a file b.ext in folder D:\x is shown as b(D:\x).
			text += "(" + Path.GetDirectoryName(fileName) + ")";
			fileNames[text] = fileName;
			return text;
		}

		/// <summary>
		/// Reverses FileNameToDisplayName through fileNames; an empty or unregistered name gives an
		/// empty string, which callers treat as "no file".
		/// </summary>
		private string DisplayNameToFileName(string displayName)
		{
			if (string.IsNullOrEmpty(displayName))
			{
				return "";
			}
			if (fileNames.ContainsKey(displayName))
			{
				return fileNames[displayName];
			}
			return "";
		}

		/// <summary>
		/// Chart mode only. Switches the group between the template controls (new drawing) and the
		/// other-drawing drop-down (add), then refreshes the data grid or the template state to
		/// match. This also runs when the new radio is checked, because both radios share the form
		/// as container and checking one unchecks the other.
		/// </summary>
		private void RadioButtonAdd_CheckedChanged(object sender, EventArgs e)
		{
			if (exportMode == FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
			{
				string text;
				if (radioButtonAdd.Checked)
				{
					text = "单品图";
				}
				else
				{
					text = "模板";
				}
				this.groupBox1.Text = text;
                comboBoxWithHeadline1.Visible = !radioButtonAdd.Checked;
                buttonFileNew.Visible = !radioButtonAdd.Checked;
                buttonEdit.Visible = !radioButtonAdd.Checked;
                buttonFileImp.Visible = !radioButtonAdd.Checked;
                buttonFileEdit.Visible = !radioButtonAdd.Checked;
                buttonFileDel.Visible = !radioButtonAdd.Checked;
                buttonFileExp.Visible = !radioButtonAdd.Checked;
				this.comboBoxWithUnitOtherDB.Visible = radioButtonAdd.Checked;
                if (radioButtonAdd.Checked)
                {
                    // Null arguments mark an internal refresh; these handlers do not use them
                    // except to pass them on to TemplateChanged.
                    ComboBoxWithUnitOtherDB_SelectedIndexChanged(null, null);
                }
                else
                {
                    ComboBoxWithHeadline1_SelectedIndexChanged(null, null);
                }
				UpdateSystematicVisible();
			}
		}

		/// <summary>
		/// Chart mode only. Lists the names recorded for the chosen drawing, each with the value
		/// stored in Application.Settings under the "FabricateDuctChartSave." prefix plus that
		/// name, or an empty string if none is stored.
		/// </summary>
		private void ComboBoxWithUnitOtherDB_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (exportMode == FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
			{
				if (this.toolTip1 != null)
				{
					// The tooltip repeats the full display text, which may be too wide for the
					// drop-down.
					this.toolTip1.SetToolTip(comboBoxWithUnitOtherDB, comboBoxWithUnitOtherDB.Text);
				}
				dataGridViewData.Rows.Clear();
				string text = this.DisplayNameToFileName(comboBoxWithUnitOtherDB.Text);
				if (!string.IsNullOrEmpty(text) && this.files.ContainsKey(text))
				{
					object[] array;
					foreach (string fileName in this.files[text])
					{
						array = new object[2];
						array[0] = fileName;
						array[1] = ValleLia.Application.Settings.GetString("FabricateDuctChartSave." + fileName, "");
						this.dataGridViewData.Rows.Add(array);
					}
					// Row visibility is refreshed only when the file is known; otherwise the
					// earlier visibility stays.
					UpdateSystematicVisible();
				}
			}
		}

		/// <summary>
		/// Enables the rename, delete, export and edit buttons only for custom templates, since
		/// system templates cannot be changed. It then tells listeners the template changed, except
		/// directly after a rename.
		/// </summary>
		private void ComboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool editable;
			FabricateTemplate currentTemplate = CurrentTemplate;
			editable = true;
			if (currentTemplate == null || currentTemplate.SystemTemplate)
			{
				editable = false;
			}
			buttonFileEdit.Enabled = editable;
			buttonFileDel.Enabled = editable;
			buttonFileExp.Enabled = editable;
			buttonEdit.Enabled = editable;
			if (!nameChanged)
			{
                raise_TemplateChanged(sender, e);
			}
			// Reset in both cases, so the suppression covers only one selection change.
			nameChanged = false;
		}

        /// <summary>
        /// Creates a custom template by copying the base template chosen in the new-file dialog.
        /// The new template is appended after the existing items and selected. CAM link has no
        /// templates and returns at once.
        /// </summary>
        private void ButtonFileNew_Click(object sender, EventArgs e)
        {
            FabricateListupNewFileDialog.TemplateMode mode;
            switch (exportMode)
            {
                case FabricateDuctExportSettings.ExportModes.FabricateDuctChart:
                    mode = FabricateListupNewFileDialog.TemplateMode.FabricateDuctChart;
                    break;
                case FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList:
                    mode = FabricateListupNewFileDialog.TemplateMode.FabricateDuctStraightList;
                    break;
                case FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList:
                    mode = FabricateListupNewFileDialog.TemplateMode.FabricateDuctFlangeList;
                    break;
                default:
                    return;
            }
            FabricateListupNewFileDialog fabricateListupNewFileDialog = new FabricateListupNewFileDialog(this.customTemplates, mode);
            FabricateTemplate currentTemplate = CurrentTemplate;
            if (currentTemplate != null)
            {
                fabricateListupNewFileDialog.TemplateName = currentTemplate.Name;
            }
            // The string argument names where the modal helper keeps the dialog size.
            if (ValleLia.Application.ModalDialog.Show(fabricateListupNewFileDialog, this, "Cmd.FabricateDuctExportDialog.FabricateListupNewFileDialog.FormSize") == DialogResult.OK)
            {
                // The template object is built before the copy so that a failed copy leaves
                // customTemplates and the combo unchanged.
                FabricateTemplate fabricateTemplate = new FabricateTemplate();
                FabricateTemplate currentTemplate2 = fabricateListupNewFileDialog.CurrentTemplate;
                if (currentTemplate2 == null)
                {
                    ValleLia.Application.MessageBox.ShowError("无法获取基本模版");
                    return;
                }
                bool created = false;
                switch (exportMode)
                {
                    case FabricateDuctExportSettings.ExportModes.FabricateDuctChart:
                        created = fabricateTemplate.CreateNewFabricateDuctTemplateFile(currentTemplate2.FullPath);
                        break;
                    case FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList:
                        created = fabricateTemplate.CreateNewFabricateDuctStraightListTemplateFile(currentTemplate2.FullPath);
                        break;
                    case FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList:
                        created = fabricateTemplate.CreateNewFabricateDuctFlangeListTemplateFile(currentTemplate2.FullPath);
                        break;
                }
                if (created)
                {
                    fabricateTemplate.Name = fabricateListupNewFileDialog.NewName;
                    this.customTemplates.Add(fabricateTemplate);
                    this.comboBoxWithHeadline1.Items.Add(fabricateTemplate);
                    this.comboBoxWithHeadline1.SelectedIndex = this.comboBoxWithHeadline1.Items.Count - 1;
                }
                else
                {
                    ValleLia.Application.MessageBox.ShowError("无法复制基本模版");
                }
            }
        }

		/// <summary>
		/// Renames the selected custom template. The name dialog receives the names of all other
		/// entries, and the item is removed and put back at the same index.
		/// </summary>
		private void ButtonFileEdit_Click(object sender, EventArgs e)
		{
			FabricateTemplate currentTemplate = CurrentTemplate;
			if (currentTemplate != null && !currentTemplate.SystemTemplate)
			{
				List<string> list = new List<string>();
				for (int i = 0; i < comboBoxWithHeadline1.Items.Count; i++)
				{
					if (i != comboBoxWithHeadline1.SelectedIndex)
					{
						list.Add(comboBoxWithHeadline1.Items[i].ToString());
					}
				}
				FabricateListupEditNameDialog fabricateListupEditNameDialog = new FabricateListupEditNameDialog(list);
				fabricateListupEditNameDialog.NewName = currentTemplate.Name;
				if (ValleLia.Application.ModalDialog.Show(fabricateListupEditNameDialog, this) == DialogResult.OK)
				{
					currentTemplate.Name = fabricateListupEditNameDialog.NewName;
					int selectedIndex = comboBoxWithHeadline1.SelectedIndex;
					comboBoxWithHeadline1.Items.RemoveAt(selectedIndex);
					// If the item was the last one, removal leaves its index past the end, so it
					// is added at the end instead of inserted.
					if (selectedIndex < comboBoxWithHeadline1.Items.Count)
					{
						comboBoxWithHeadline1.Items.Insert(selectedIndex, currentTemplate);
					}
					else
					{
						comboBoxWithHeadline1.Items.Add(currentTemplate);
					}
					// Set just before the reselect so that this one selection change does not
					// raise TemplateChanged.
					this.nameChanged = true;
					comboBoxWithHeadline1.SelectedIndex = selectedIndex;
				}
			}
		}

		/// <summary>
		/// Opens the selected custom template for editing. List templates are opened with the
		/// shell's default program for the file. A chart template is opened as a document by a main
		/// form command, and the dialog is then closed with Abort.
		/// </summary>
		private void ButtonEdit_Click(object sender, EventArgs e)
		{
			FabricateTemplate currentTemplate = CurrentTemplate;
			if (currentTemplate != null && !currentTemplate.SystemTemplate)
			{
				FabricateDuctExportSettings.ExportModes exportModes = exportMode;
				if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
				{
					if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList || exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
					{
						if (File.Exists(currentTemplate.FullPath))
						{
							System.Diagnostics.Process.Start(currentTemplate.FullPath);
						}
					}
				}
				else if (File.Exists(currentTemplate.FullPath))
				{
					ValleLia.Application.MainForm.OnCommand("Main.OpenDocument.UnitChartTemplate" + "|" + currentTemplate.FullPath);
					// Abort is not Cancel, so FormClosing still saves the templates and the
					// remembered values before the dialog goes away.
					this.DialogResult = DialogResult.Abort;
				}
			}
		}

		/// <summary>
		/// After confirmation, deletes the template's file and removes it from both lists.
		/// Selection returns to index 0, which holds a system template in every mode that has
		/// templates.
		/// </summary>
		private void ButtonFileDel_Click(object sender, EventArgs e)
		{
			FabricateTemplate currentTemplate = CurrentTemplate;
			if (currentTemplate != null && !currentTemplate.SystemTemplate && ValleLia.Application.MessageBox.ShowInformationYesNo(string.Format("删除{0}，可以吗？", currentTemplate.Name), "模板删除") == DialogResult.Yes)
			{
				currentTemplate.DeleteTemplateFile();
				this.customTemplates.Remove(currentTemplate);
                this.comboBoxWithHeadline1.Items.Remove(currentTemplate);
				this.comboBoxWithHeadline1.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Imports a template from a chosen file. The file type depends on the mode: an xlsx
		/// workbook for the list modes, a drawing file for chart mode. The proposed name is the
		/// file name, and the name dialog receives every existing name.
		/// </summary>
		private void ButtonFileImp_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
			FabricateDuctExportSettings.ExportModes exportModes = exportMode;
			if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
			{
				if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList || exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
				{
					openFileDialog.Filter = "Microsoft Excel文件 (*.xlsx)|*.xlsx";
				}
			}
			else
			{
				openFileDialog.Filter = "Rebro图形(*.reb)|*.reb";
			}
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Title = "读取文件";
			if (ValleLia.Application.ModalDialog.Show(openFileDialog) == DialogResult.OK)
			{
				// Remembers the folder as soon as a file is chosen, even if the naming step is
				// then cancelled.
				ValleLia.Application.Parameters.set_String("StaticSettings.Drawing.FabricateTemplate.OpenFolder", Path.GetDirectoryName(openFileDialog.FileName));
				FabricateTemplate fabricateTemplate = new FabricateTemplate();
				List<string> list = new List<string>();
				for (int i = 0; i < comboBoxWithHeadline1.Items.Count; i++)
				{
					list.Add(comboBoxWithHeadline1.Items[i].ToString());
				}
				FabricateListupEditNameDialog fabricateListupEditNameDialog = new FabricateListupEditNameDialog(list);
				fabricateListupEditNameDialog.NewName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
				fabricateListupEditNameDialog.Text = "读取文件";
				if (ValleLia.Application.ModalDialog.Show(fabricateListupEditNameDialog, this) == DialogResult.OK)
				{
					fabricateTemplate.Name = fabricateListupEditNameDialog.NewName;
					exportModes = exportMode;
					bool created = false;
					if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
					{
						if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList)
						{
							if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
							{
								created = fabricateTemplate.CreateNewFabricateDuctFlangeListTemplateFile(openFileDialog.FileName);
							}
						}
						else
						{
							created = fabricateTemplate.CreateNewFabricateDuctStraightListTemplateFile(openFileDialog.FileName);
						}
					}
					else
					{
						created = fabricateTemplate.CreateNewFabricateDuctTemplateFile(openFileDialog.FileName);
					}
					// On success the new template is appended and selected; a failed copy only
					// shows an error and changes no list.
					if (created)
					{
						this.customTemplates.Add(fabricateTemplate);
						this.comboBoxWithHeadline1.Items.Add(fabricateTemplate);
						this.comboBoxWithHeadline1.SelectedIndex = this.comboBoxWithHeadline1.Items.Count - 1;
						return;
					}
					ValleLia.Application.MessageBox.ShowError("无法复制基本模版");
				}
			}
		}

		/// <summary>
		/// Exports a custom template's file under a user-chosen name. The proposed name is the list
		/// or chart title, the template name in brackets and today's date as yyMMdd, made unique in
		/// the starting folder.
		/// </summary>
		private void ButtonFileExp_Click(object sender, EventArgs e)
		{
			FabricateTemplate currentTemplate = CurrentTemplate;
			if (currentTemplate != null && !currentTemplate.SystemTemplate)
			{
				string text = "";
				string extension = text;
				string filter = text;
				FabricateDuctExportSettings.ExportModes exportModes = exportMode;
				if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
				{
					if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList || exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
					{
						extension = "xlsx";
						string listName;
						if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList)
						{
							listName = "直管清单";
						}
						else
						{
							listName = "法兰、加固、扁铁清单";
						}
						text = listName;
						filter = "Microsoft Excel文件 (*.xlsx)|*.xlsx";
					}
				}
				else
				{
					string rebExtension = "reb";
					extension = rebExtension;
					text = "风管单品图";
					// Replaces the extension with the same value, so the filter text stays as
					// written.
					filter = "Rebro图形(*.reb)|*.reb".Replace(rebExtension, extension);
				}
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
				saveFileDialog.DefaultExt = extension;
				saveFileDialog.Filter = filter;
				saveFileDialog.RestoreDirectory = true;
				saveFileDialog.FileName = currentTemplate.Name;
				DateTime today = DateTime.Today;
				saveFileDialog.FileName = text + "(" + currentTemplate.Name + ") - " + today.ToString("yyMMdd");
				saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
				saveFileDialog.Title = "文件保存";
				if (ValleLia.Application.ModalDialog.Show(saveFileDialog) == DialogResult.OK)
				{
					ValleLia.Application.Parameters.set_String("StaticSettings.Drawing.FabricateTemplate.OpenFolder", Path.GetDirectoryName(saveFileDialog.FileName));
					string fileName = saveFileDialog.FileName;
					// Chart mode appends the extension when the typed name lacks it, matched
					// without regard to case. The list modes pass the dialog's file name through
					// unchanged.
					if (exportMode == FabricateDuctExportSettings.ExportModes.FabricateDuctChart && !fileName.ToLowerInvariant().EndsWith("." + extension))
					{
						fileName = fileName + "." + extension;
					}
					// Any copy failure is reported as a single save error and the dialog stays
					// open.
					try
					{
						FabricateTemplate.FileCopy(currentTemplate.FullPath, fileName);
						return;
					}
					catch (Exception)
					{
						ValleLia.Application.MessageBox.ShowError("无法保存至文件");
						return;
					}
				}
			}
		}

		/// <summary>
		/// The charset matters only for CSV output, so it is enabled only while CSV is checked.
		/// </summary>
		private void CheckBoxCSV_CheckedChanged(object sender, EventArgs e)
		{
			comboBoxCharset.Enabled = OutputCSV;
		}

		private void ButtonSetting_Click(object sender, EventArgs e)
		{
			// Opens the options page for the fabrication method and then refreshes the label,
			// because the current set may have changed.
			ValleLia.Application.ShowOptionSettingsDialog("风管加工", "加工方法");
			this.SetLabelFabricateMethod();
		}

		/// <summary>
		/// Edits the selected filter item in place. The dialog receives the names already in use,
		/// and on OK it writes back into the same object, so the combo entry changes without being
		/// rebuilt. With no selection, the edit goes to a temporary item and is lost.
		/// </summary>
		private void SplitFlatButtonEditFilter_ButtonClick(object sender, EventArgs e)
		{
			FabricateDuctExportFilterSettingDialog fabricateDuctExportFilterSettingDialog = new FabricateDuctExportFilterSettingDialog(exportMode, outputFilterSettings.GetUsedNameList());
			fabricateDuctExportFilterSettingDialog.SetOutputFilterSettingsItemToDialog(SelectedFilterSettingsItem);
			if (ValleLia.Application.ModalDialog.Show(fabricateDuctExportFilterSettingDialog) == DialogResult.OK)
			{
				fabricateDuctExportFilterSettingDialog.SetDialogToOutputFilterSettingsItem(SelectedFilterSettingsItem);
			}
		}

		/// <summary>
		/// Shows the filter menu just below the split button. The button rectangle is converted to
		/// screen coordinates and then to form client coordinates, because the menu is shown
		/// relative to the form.
		/// </summary>
		private void SplitFlatButtonEditFilter_DropDownButtonClick(object sender, EventArgs e)
		{
			Rectangle clientRectangle = this.splitFlatButtonEditFilter.ClientRectangle;
			Rectangle rectangle = this.splitFlatButtonEditFilter.RectangleToScreen(clientRectangle);
			clientRectangle = RectangleToClient(rectangle);
			Point point = new Point(clientRectangle.Left, clientRectangle.Bottom);
			this.contextMenuStrip1.Show(this, point);
		}

		/// <summary>
		/// Opens the order dialog as a modeless drop-down under its button, with bounds computed
		/// from the button's screen rectangle and the dialog's own size. It edits the shared order
		/// settings object directly.
		/// </summary>
		private void ButtonOutputOrder_Click(object sender, EventArgs e)
		{
			FabricateDuctExportOutputOrderSettingDialog fabricateDuctExportOutputOrderSettingDialog = new FabricateDuctExportOutputOrderSettingDialog(exportMode, outputOrderSettings);
			Size size = fabricateDuctExportOutputOrderSettingDialog.Size;
			Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.groupBox2.RectangleToScreen(buttonOutputOrder.Bounds), size);
			fabricateDuctExportOutputOrderSettingDialog.Bounds = rectangle;
			fabricateDuctExportOutputOrderSettingDialog.Show(this);
		}

		/// <summary>
		/// Same drop-down placement as the order dialog; the steel material dialog edits the shared
		/// steel settings object.
		/// </summary>
		private void ButtonSteelMaterial_Click(object sender, EventArgs e)
		{
			FabricateDuctExportSteelMaterialSettingDialog fabricateDuctExportSteelMaterialSettingDialog = new FabricateDuctExportSteelMaterialSettingDialog(outputSteelMaterialSettings);
			Size size = fabricateDuctExportSteelMaterialSettingDialog.Size;
			Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.groupBox2.RectangleToScreen(buttonSteelMaterial.Bounds), size);
			fabricateDuctExportSteelMaterialSettingDialog.Bounds = rectangle;
			fabricateDuctExportSteelMaterialSettingDialog.Show(this);
		}

		/// <summary>
		/// The filter combo, edit button and save option need at least one item. Sort and delete
		/// need at least two, so delete can never remove the last filter.
		/// </summary>
		private void SetEnabledToolStripMenuItem()
		{
			bool hasFilters = (byte)((this.valueBoxFilter.Items.Count > 0) ? 1 : 0) != 0;
			bool hasSeveralFilters = (byte)((this.valueBoxFilter.Items.Count > 1) ? 1 : 0) != 0;
			this.valueBoxFilter.Enabled = hasFilters;
			this.splitFlatButtonEditFilter.ButtonEnabled = hasFilters;
			this.sortToolStripMenuItem.Enabled = hasSeveralFilters;
			this.deleteToolStripMenuItem.Enabled = hasSeveralFilters;
			this.saveToFileToolStripMenuItem.Enabled = hasFilters;
		}

		/// <summary>
		/// Adds a new filter item starting with every option checked; on OK it is appended and
		/// selected, and the menu states are refreshed for the new count.
		/// </summary>
		private void AddNewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FabricateDuctExportFilterSettingDialog fabricateDuctExportFilterSettingDialog = new FabricateDuctExportFilterSettingDialog(exportMode, outputFilterSettings.GetUsedNameList());
			fabricateDuctExportFilterSettingDialog.SetAllCheckOn();
			if (ValleLia.Application.ModalDialog.Show(fabricateDuctExportFilterSettingDialog) == DialogResult.OK)
			{
				FabricateDuctExportSettings.OutputFilterSettings.Item item = new FabricateDuctExportSettings.OutputFilterSettings.Item();
				fabricateDuctExportFilterSettingDialog.SetDialogToOutputFilterSettingsItem(item);
				outputFilterSettings.Add(item);
				SetOutputFilterSettings(item);
				SetEnabledToolStripMenuItem();
			}
		}

		/// <summary>
		/// Reorders the filter items by the names returned from the sort dialog. Each name is
		/// looked up in the current list, the list is replaced by the new one, and the previously
		/// selected item is selected again.
		/// </summary>
		private void SortToolStripMenuItem_Click(object sender, EventArgs e)
		{
			List<object> list = new List<object>();
			foreach (string text in outputFilterSettings.GetUsedNameList())
			{
				list.Add(text);
			}
			OptionSortSetNameDialog optionSortSetNameDialog = new OptionSortSetNameDialog();
			optionSortSetNameDialog.SetItems(list);
			if (ValleLia.Application.ModalDialog.Show(optionSortSetNameDialog) == DialogResult.OK)
			{
				FabricateDuctExportSettings.OutputFilterSettings.Item item = this.valueBoxFilter.SelectedItem as FabricateDuctExportSettings.OutputFilterSettings.Item;
				FabricateDuctExportSettings.OutputFilterSettings outputFilterSettings = new FabricateDuctExportSettings.OutputFilterSettings();
				foreach (object obj in optionSortSetNameDialog.GetItems())
				{
					FabricateDuctExportSettings.OutputFilterSettings.Item item2 = this.outputFilterSettings[this.outputFilterSettings.IndexOf((string)obj)];
					if (item2 != null)
					{
						outputFilterSettings.Add(item2);
					}
				}
				// The field is replaced, not the old list reordered, so any name the sort dialog
				// did not return is dropped from the list.
				this.outputFilterSettings = outputFilterSettings;
				this.SetOutputFilterSettings(item);
			}
		}

		/// <summary>
		/// Removes the selected filter after confirmation. Because the removed item is no longer in
		/// the list, SetOutputFilterSettings selects the first remaining entry. The null check
		/// always passes, since SelectedFilterSettingsItem never returns null.
		/// </summary>
		private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.SelectedFilterSettingsItem != null && ValleLia.Application.MessageBox.ShowInformationYesNo("是否删除设置？", this.Text) == DialogResult.Yes)
			{
				FabricateDuctExportSettings.OutputFilterSettings.Item selectedFilterSettingsItem = this.SelectedFilterSettingsItem;
				this.outputFilterSettings.Remove(selectedFilterSettingsItem);
				this.SetOutputFilterSettings(selectedFilterSettingsItem);
				this.SetEnabledToolStripMenuItem();
			}
		}

		/// <summary>
		/// Imports one filter item from a settings file written by the save option, using the same
		/// key prefix. A file holding exactly one item is merged: an item with the same name is
		/// overwritten by copy, otherwise the item is appended. Files with any other count change
		/// nothing, but their folder is still remembered.
		/// </summary>
		private void ReadFromFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string text = this.PreviousValueKey + ".SaveFolder";
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(text);
			openFileDialog.Filter = "Rebro 过滤方式设置文件 (*.RebroFilterSettings)|*.RebroFilterSettings";
			openFileDialog.RestoreDirectory = true;
			openFileDialog.DefaultExt = "RebroFilterSettings";
			openFileDialog.Multiselect = false;
			openFileDialog.Title = "读取设置";
			if (ValleLia.Application.ModalDialog.Show(openFileDialog) == DialogResult.OK)
			{
				SettingsProvider settingsProvider = new SettingsProvider();
				settingsProvider.Load(openFileDialog.FileName);
				FabricateDuctExportSettings.OutputFilterSettings outputFilterSettings = new FabricateDuctExportSettings.OutputFilterSettings();
				// Loaded into a separate list against the numbering duct types, so the current
				// list is untouched until the single item is merged.
				outputFilterSettings.Load(settingsProvider, PreviousValueKey + ".OutputFilterSettings", exportMode, ValleLia.Application.EntityInfos.GetNumberingDuctTypes());
				if (outputFilterSettings.Count == 1)
				{
					FabricateDuctExportSettings.OutputFilterSettings.Item item = outputFilterSettings[0];
					int existingIndex = this.outputFilterSettings.IndexOf(item.Name);
					if (existingIndex == -1)
					{
						this.outputFilterSettings.Add(item);
					}
					else
					{
						FabricateDuctExportSettings.OutputFilterSettings.Item item2 = this.outputFilterSettings[existingIndex];
						if (item2 != null)
						{
							item2.Copy(item);
						}
					}
					this.SetOutputFilterSettings(item);
					this.SetEnabledToolStripMenuItem();
				}
				ValleLia.Application.Parameters.set_String(text, Path.GetDirectoryName(openFileDialog.FileName));
			}
		}

		/// <summary>
		/// Writes a clone of the selected filter item alone to a new settings file, under the same
		/// key prefix and mode type list used for Application.Settings, so the read option can load
		/// it back. The proposed file name carries today's date as yyMMdd and is made unique in the
		/// folder.
		/// </summary>
		private void SaveToFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FabricateDuctExportSettings.OutputFilterSettings.Item item = this.valueBoxFilter.SelectedItem as FabricateDuctExportSettings.OutputFilterSettings.Item;
			if (item != null)
			{
				string text = PreviousValueKey + ".SaveFolder";
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(text);
				saveFileDialog.Filter = "Rebro 过滤方式设置文件 (*.RebroFilterSettings)|*.RebroFilterSettings";
				saveFileDialog.RestoreDirectory = true;
				saveFileDialog.DefaultExt = "RebroFilterSettings";
				DateTime today = DateTime.Today;
				saveFileDialog.FileName = "过滤方式设置" + " - " + today.ToString("yyMMdd");
				saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
				saveFileDialog.Title = "设置保存";
				if (ValleLia.Application.ModalDialog.Show(saveFileDialog) == DialogResult.OK)
				{
					FabricateDuctExportSettings.OutputFilterSettings outputFilterSettings = new FabricateDuctExportSettings.OutputFilterSettings();
					outputFilterSettings.Add(item.Clone());
					List<string> list = new List<string>();
					FabricateDuctExportSettings.ExportModes exportModes = exportMode;
					if (exportModes != FabricateDuctExportSettings.ExportModes.FabricationPipingCamLink)
					{
						if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
						{
							if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
							{
								list = ValleLia.Application.EntityInfos.GetFabricateDuctFlangeListTypes();
							}
						}
						else
						{
							list = ValleLia.Application.EntityInfos.GetFabricateDuctChartTypes();
						}
					}
					else
					{
						list = ValleLia.Application.EntityInfos.GetFabricateDuctFPCExportTypes();
					}
					SettingsProvider settingsProvider = new SettingsProvider();
					outputFilterSettings.Save(settingsProvider, PreviousValueKey + ".OutputFilterSettings", exportMode, list);
					settingsProvider.Save(saveFileDialog.FileName);
					ValleLia.Application.Parameters.set_String(text, Path.GetDirectoryName(saveFileDialog.FileName));
				}
			}
		}

		/// <summary>
		/// When adding to another drawing, hides systematic rows whose names already exist in that
		/// drawing and shows a message with the number hidden. Otherwise every row is shown and the
		/// message is cleared. Hidden rows keep their check state.
		/// </summary>
		private void UpdateSystematicVisible()
		{
			int i;
			if (this.AddOtherDB)
			{
				int hiddenCount = 0;
				if (this.systematics != null && this.systematicNames.ContainsKey(this.OtherDBFilename))
				{
					Dictionary<string, string> dictionary = this.systematicNames[this.OtherDBFilename];
					for (i = 0; i < this.dataGridViewSystematics.Rows.Count; i++)
					{
						// Column 1 holds the systematic name set in SetDataGridSystematics; a row
						// stays visible when that name is not a key in the drawing's dictionary.
						bool isVisible = (byte)(!dictionary.ContainsKey(this.dataGridViewSystematics.Rows[i].Cells[1].Value.ToString()) ? 1 : 0) != 0;
						this.dataGridViewSystematics.Rows[i].Visible = isVisible;
						if (!isVisible)
						{
							hiddenCount++;
						}
					}
					if (hiddenCount > 0)
					{
						label1.Visible = true;
                        // For example, with three rows whose names are already in the chosen
                        // drawing, the label reports 3 hidden systematics.
                        label1.Text = string.Format("在输出的単品图中，隐藏了{0}个已绘制的系统。要替换时需将単品图从系统中删除。", hiddenCount);
						return;
					}
				}
                label1.Visible = false;
                label1.Text = "";
				return;
			}
			for (i = 0; i < this.dataGridViewSystematics.Rows.Count; i++)
			{
				this.dataGridViewSystematics.Rows[i].Visible = true;
			}
            label1.Visible = false;
            label1.Text = "";
		}

		/// <summary>
		/// When a selected row's checkbox changes, the new value is copied to every other selected
		/// row, so one click checks or unchecks a whole multi-row selection. noEvent blocks the
		/// nested change events raised by those copies.
		/// </summary>
		private void DataGridViewSystematics_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (!noEvent && e.RowIndex >= 0 && e.ColumnIndex == 0 && dataGridViewSystematics[e.ColumnIndex, e.RowIndex].Selected)
			{
				noEvent = true;
				bool isChecked = (bool)dataGridViewSystematics[e.ColumnIndex, e.RowIndex].Value;
                for (int i = 0; i < dataGridViewSystematics.SelectedRows.Count; i++)
				{
					if (dataGridViewSystematics.SelectedRows[i].Index != e.RowIndex)
					{
						dataGridViewSystematics.SelectedRows[i].Cells[0].Value = isChecked;
					}
				}
				noEvent = false;
			}
		}

		/// <summary>
		/// A click in the check column toggles the value directly. The current cell is first moved
		/// to column 1 of the same row, so the checkbox is not left in edit mode, and the scroll
		/// position is restored afterwards because moving the cell can scroll the grid.
		/// </summary>
		private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex == 0)
			{
				int firstDisplayedScrollingRowIndex = this.dataGridViewSystematics.FirstDisplayedScrollingRowIndex;
				if (dataGridViewSystematics.CurrentCell != null && dataGridViewSystematics.CurrentCell.ColumnIndex == 0)
				{
					dataGridViewSystematics.CurrentCell = dataGridViewSystematics[1, dataGridViewSystematics.CurrentCell.RowIndex];
				}
				int newChecked = (!(bool)dataGridViewSystematics[e.ColumnIndex, e.RowIndex].Value) ? 1 : 0;
				dataGridViewSystematics[e.ColumnIndex, e.RowIndex].Value = (byte)newChecked != 0;
				this.dataGridViewSystematics.FirstDisplayedScrollingRowIndex = firstDisplayedScrollingRowIndex;
			}
		}

		/// <summary>
		/// Checks every row, including rows hidden by UpdateSystematicVisible.
		/// </summary>
		private void CheckAll()
		{
            for (int i = 0; i < dataGridViewSystematics.Rows.Count; i++)
			{
                dataGridViewSystematics.Rows[i].Cells[0].Value = true;
			}
		}

		/// <summary>
		/// Unchecks every row, hidden ones included.
		/// </summary>
		private void UncheckAll()
		{
            for (int i = 0; i < dataGridViewSystematics.Rows.Count; i++)
			{
                dataGridViewSystematics.Rows[i].Cells[0].Value = false;
			}
		}

        private void ButtonSelect_Click(object sender, EventArgs e)
		{
			CheckAll();
		}

        private void ButtonUnselect_Click(object sender, EventArgs e)
		{
			UncheckAll();
		}

        private void SelectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			CheckAll();
		}

        private void UnselectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			UncheckAll();
		}

		/// <summary>
		/// Commits a pending checkbox edit, so a value still being edited is in the cell before a
		/// menu command reads or changes it.
		/// </summary>
		private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
            dataGridViewSystematics.EndEdit();
		}

		/// <summary>
		/// True when any row, visible or hidden, is checked.
		/// </summary>
		private bool IsEnableOK()
		{
            for (int i = 0; i < dataGridViewSystematics.Rows.Count; i++)
            {
                if ((bool)dataGridViewSystematics.Rows[i].Cells[0].Value)
                {
                    return true;
                }
            }
			return false;
		}

		/// <summary>
		/// OK closes the dialog only with at least one systematic checked; otherwise it says so and
		/// vetoes this close through cancelClose.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
		{
			// The pattern match treats a null or non-bool cell value as unchecked.
			for (int i = 0; i < dataGridViewSystematics.Rows.Count; i++)
			{
				if (dataGridViewSystematics.Rows[i].Cells[0].Value is bool isChecked && isChecked)
				{
					return;
				}
			}
			ValleLia.Application.MessageBox.ShowError("请选择系统");
			// The button's DialogResult is already OK, so without this flag the form would close;
			// FormClosing consumes it.
			this.cancelClose = true;
		}

		/// <summary>
		/// Cancels the close once when OkButton_Click has flagged it. For any result other than
		/// Cancel it saves the custom templates of the mode and the remembered values. This save
		/// runs even when the close is vetoed, because it checks only DialogResult.
		/// </summary>
		private void FabricateDuctExportDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.cancelClose)
			{
				this.cancelClose = false;
				e.Cancel = true;
			}
			if (this.DialogResult != DialogResult.Cancel)
			{
				FabricateDuctExportSettings.ExportModes exportModes = exportMode;
				if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctChart)
				{
					if (exportModes != FabricateDuctExportSettings.ExportModes.FabricateDuctStraightList)
					{
						if (exportModes == FabricateDuctExportSettings.ExportModes.FabricateDuctFlangeList)
						{
							FabricateTemplate.SaveCustomFabricateDuctFlangeListTemplates(this.customTemplates);
						}
					}
					else
					{
						FabricateTemplate.SaveCustomFabricateDuctStraightListTemplates(this.customTemplates);
					}
				}
				else
				{
					FabricateTemplate.SaveCustomFabricateDuctTemplates(this.customTemplates);
				}
				this.UpdateParameters();
			}
		}

		/// <summary>
		/// For explicit disposal, frees the designer container first and then always runs the base
		/// disposal, even if freeing the container throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
