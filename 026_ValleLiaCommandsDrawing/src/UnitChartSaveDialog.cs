/*
 * Lets the user pick which systems go into a unit chart, their order, and the template and output
 * options. The constructor restores the saved options from Application.Parameters, then fills the
 * template combo, the existing-file combo and the system grid, in that order. It then hides the
 * systems that the chosen file already holds. The two radio buttons switch between a new chart
 * from a template and adding to an existing file. When OK is clicked, okButton_Click writes the
 * check states and the grid order back into the Systematics object. FormClosing can keep the form
 * open through cancelClose, and on any result other than Cancel it saves the templates and
 * options. Callers read the option properties after the form closes.
 */
using ValleLia.Forms.Controls;
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
namespace ValleLia.Commands.Drawing;

public partial class UnitChartSaveDialog : System.Windows.Forms.Form
{
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    /// <summary>
    /// System grid. Column 0 is the output check box and column 1 is the read-only system name.
    /// Each row's Tag holds its Systematic. Rows can be moved with upButton, downButton or drag and
    /// drop, and that order becomes the output order.
    /// </summary>
    private ValleLia.Forms.Controls.DataGridView dataGridView;
    private System.Windows.Forms.Label nameLabel;
    /// <summary>
    /// Key/value grid. Column 0 is a read-only key and column 1 is an editable value.
    /// SetDataGridData fills it, and so does a change in the existing-file combo, which reads the
    /// keys from files.
    /// </summary>
    protected ValleLia.Forms.Controls.DataGridView dataGridView1;
    protected ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline1;
    private System.Windows.Forms.Button buttonFileNew;
    private System.Windows.Forms.Button buttonFileEdit;
    private System.Windows.Forms.Button buttonFileDel;
    private System.Windows.Forms.Button buttonFileImp;
    private System.Windows.Forms.Button buttonFileExp;
    private System.Windows.Forms.Button buttonEdit;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem unselectAllToolStripMenuItem;
    private System.Windows.Forms.CheckBox checkBoxOverlap;
    private System.Windows.Forms.RadioButton radioButtonNew;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.RadioButton radioButtonAdd;
    private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitOtherDB;
    private System.Windows.Forms.Button buttonSelect;
    private System.Windows.Forms.Button buttonUnselect;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.CheckBox checkBoxNumber;
    private System.Windows.Forms.CheckBox checkBoxMeasure;
    private ValleLia.Forms.Controls.FlatButton buttonSetting;
    private System.Windows.Forms.CheckBox checkBoxPacking;
    private System.Windows.Forms.CheckBox checkBoxFlange;
    private System.Windows.Forms.CheckBox checkBoxJoint;
    private System.Windows.Forms.CheckBox checkBoxValve;
    private ValleLia.Forms.Controls.FlatButton upButton;
    private ValleLia.Forms.Controls.FlatButton downButton;
    private System.Windows.Forms.Button buttonDetail;
    private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
    private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumnIndex;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private System.Windows.Forms.CheckBox checkBoxCSV;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxCharset;
    private System.Windows.Forms.CheckBox checkBoxThermalInsulation;
    private System.ComponentModel.IContainer components;

    private Systematics systematics;
    /// <summary>
    /// Dictionary given to SetDataGridData. okButton_Click writes the edited values into this same
    /// instance, so the caller sees them in its own dictionary.
    /// </summary>
    private Dictionary<string, string> inputDic;
    /// <summary>
    /// Set by okButton_Click when no system is checked. FormClosing consumes it once to cancel the
    /// close that the OK button's DialogResult would cause.
    /// </summary>
    private bool cancelClose = false;
    /// <summary>
    /// The same list object that the template combo shows after its system entries. New, imported
    /// and deleted templates change both, and FormClosing saves it.
    /// </summary>
    protected List<FabricateTemplate> customTemplates;
    /// <summary>
    /// Set just before a rename re-selects its item, so that pass of
    /// comboBoxWithHeadline1_SelectedIndexChanged skips TemplateChanged. The handler then clears
    /// it.
    /// </summary>
    private bool nameChanged;
    /// <summary>
    /// One cached handler instance, so that the remove-then-add in
    /// dataGridView_EditingControlShowing keeps a single subscription on a reused editing control.
    /// </summary>
    private PreviewKeyDownEventHandler previewKeyDownDelegate;
    /// <summary>
    /// Keyed by full file path. Each value lists the keys shown in dataGridView1 when that file is
    /// chosen in add mode.
    /// </summary>
    private Dictionary<string, List<string>> files;
    /// <summary>
    /// Maps the display names built by FileNameToDisplayName back to full paths. Entries are added
    /// as names are built and never removed.
    /// </summary>
    private Dictionary<string, string> filenames;
    /// <summary>
    /// Keyed by file path. The keys of each inner dictionary are the system names that file already
    /// holds, and UpdateSystematicVisible hides grid rows with those names.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> systematicNames;
    private int hideCount;
    /// <summary>
    /// Re-entry guard for dataGridView_CellValueChanged. It stops the values that handler copies to
    /// other rows from starting the handler again.
    /// </summary>
    private bool noEvent = false;

    /// <summary>
    /// 単元図の最大行数
    /// </summary>
    public int UnitChartRowCount;

    /// <summary>
    /// 単元図の行高（mm）
    /// </summary>
    public double UnitChartRowHeight;

    /// <summary>
    /// Raised when the template selection changes, except for the re-selection done by a rename.
    /// The sender and args are passed through and can be null when the handler is called directly.
    /// </summary>
    public event EventHandler TemplateChanged;
    /// <summary>
    /// Raised after the detail dialog is closed with OK and has updated UnitChartRowCount and
    /// UnitChartRowHeight.
    /// </summary>
    public event EventHandler UnitChartLineInfoChanged;
    /// <summary>
    /// The order of steps matters. Controls must exist before the properties below touch them, the
    /// grid must be filled before its rows are hidden, and SetFiles may force new mode when there
    /// are no files.
    /// </summary>
    public UnitChartSaveDialog(Systematics systematics, Dictionary<string, List<string>> files, Dictionary<string, Dictionary<string, string>> systematicNames)
    {
        try
        {
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            this.files = files;
            this.systematics = systematics;
            this.systematicNames = systematicNames;
            this.filenames = new Dictionary<string, string>();

            this.upButton.Image = ValleLia.Application.SmallImages["ArrowUp"];
            this.downButton.Image = ValleLia.Application.SmallImages["ArrowDown"];

            nameChanged = false;
            noEvent = false;

            // The second argument of each GetBoolean call is the value used when nothing has been
            // saved yet.
            Overlap = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.Overlap", true);
            IsTakeOverThermalInsulation = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.IsTakeOverThermalInsulation", false);
            radioButtonNew.Checked = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.CreateNew", true);
            radioButtonAdd.Checked = !radioButtonNew.Checked;
            NumberText = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.NumberText", true);
            // With AcademicOption, Measure is forced off and its check box is disabled, so the
            // saved Measure value is not read.
            if (Application.Info.AcademicOption == true)
            {
                Measure = false;
                checkBoxMeasure.Enabled = false;
            }
            else
                Measure = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.Measure", true);
            Valve = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.Valve", true);
            Joint = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.Joint", true);
            Flange = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.Flange", true);
            Packing = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.Packing", true);

            // Called directly because setting Checked above raises CheckedChanged only when the
            // value actually changes. Without this call, a restored "new" state would leave the
            // group caption and control visibility unset.
            radioButtonAdd_CheckedChanged(this, null);

            comboBoxCharset.Items.AddRange(Application.ValueLists["CharacterCodeSet"]);
            // Index 0 is temporary. SetTemplate then replaces it with the saved charset index.
            comboBoxCharset.SelectedIndex = 0;

            SetTemplate();
            // Runs after the radio state is restored. With no files, it disables radioButtonAdd
            // and checks radioButtonNew, which overrides a saved "add" choice.
            SetFiles();
            SetDataGridSystematics();

            // Applied last because SetDataGridSystematics clears and rebuilds the rows, which
            // would undo any earlier hiding.
            UpdateSystematicVisible();
        }
        catch
        {
            // Disposes the partly built form before rethrowing, so the components container is
            // released even though the caller never receives the form.
            Dispose(true);
            throw;
        }
    }

    /// <summary>
    /// Builds and lays out the controls and wires the event handlers. okButton has DialogResult.OK,
    /// so the form starts to close right after okButton_Click, and that is why okButton_Click uses
    /// cancelClose. Column 0 of dataGridView is listed in NotSelectColumns, and clicks there go to
    /// dataGridView_NotSelectColumnCellClick. The EditingControlShowing handler is attached to
    /// dataGridView1, not to dataGridView.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UnitChartSaveDialog));
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
        this.cancelButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
        this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
        this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.unselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.downButton = new ValleLia.Forms.Controls.FlatButton();
        this.upButton = new ValleLia.Forms.Controls.FlatButton();
        this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
        this.DataGridViewTextBoxColumnIndex = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.buttonFileNew = new System.Windows.Forms.Button();
        this.buttonFileEdit = new System.Windows.Forms.Button();
        this.buttonFileDel = new System.Windows.Forms.Button();
        this.buttonFileImp = new System.Windows.Forms.Button();
        this.buttonFileExp = new System.Windows.Forms.Button();
        this.buttonEdit = new System.Windows.Forms.Button();
        this.checkBoxOverlap = new System.Windows.Forms.CheckBox();
        this.radioButtonNew = new System.Windows.Forms.RadioButton();
        this.radioButtonAdd = new System.Windows.Forms.RadioButton();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.comboBoxCharset = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.checkBoxCSV = new System.Windows.Forms.CheckBox();
        this.buttonDetail = new System.Windows.Forms.Button();
        this.comboBoxWithUnitOtherDB = new ValleLia.Forms.Controls.ComboBoxWithUnit();
        this.label1 = new System.Windows.Forms.Label();
        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.buttonSelect = new System.Windows.Forms.Button();
        this.buttonUnselect = new System.Windows.Forms.Button();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.checkBoxPacking = new System.Windows.Forms.CheckBox();
        this.checkBoxFlange = new System.Windows.Forms.CheckBox();
        this.checkBoxJoint = new System.Windows.Forms.CheckBox();
        this.checkBoxValve = new System.Windows.Forms.CheckBox();
        this.buttonSetting = new ValleLia.Forms.Controls.FlatButton();
        this.checkBoxMeasure = new System.Windows.Forms.CheckBox();
        this.checkBoxNumber = new System.Windows.Forms.CheckBox();
        this.checkBoxThermalInsulation = new System.Windows.Forms.CheckBox();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
        this.contextMenuStrip.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
        this.groupBox1.SuspendLayout();
        this.groupBox2.SuspendLayout();
        this.SuspendLayout();

        resources.ApplyResources(this.cancelButton, "cancelButton");
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Name = "cancelButton";
        this.toolTip1.SetToolTip(this.cancelButton, resources.GetString("cancelButton.ToolTip"));
        this.cancelButton.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.okButton, "okButton");
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Name = "okButton";
        this.toolTip1.SetToolTip(this.okButton, resources.GetString("okButton.ToolTip"));
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.okButton_Click);

        resources.ApplyResources(this.dataGridView, "dataGridView");
        this.dataGridView.AllowDrop = true;
        this.dataGridView.AllowUserToAddRows = false;
        this.dataGridView.AllowUserToDeleteRows = false;
        this.dataGridView.AllowUserToResizeRows = false;
        this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
        this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
        this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
        this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
        this.dataGridView.Name = "dataGridView";
        this.dataGridView.NotSelectColumns = new int[] { 0 };
        this.dataGridView.RowHeadersVisible = false;
        this.dataGridView.RowsDownButton = this.downButton;
        this.dataGridView.RowsUpButton = this.upButton;
        this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.toolTip1.SetToolTip(this.dataGridView, resources.GetString("dataGridView.ToolTip"));
        this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
        this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
        this.dataGridView.CurrentCellChanged += new System.EventHandler(this.dataGridView_CurrentCellChanged);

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

        this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.Column2.FillWeight = 75F;
        resources.ApplyResources(this.Column2, "Column2");
        this.Column2.Name = "Column2";
        this.Column2.ReadOnly = true;
        this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

        resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
        this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllToolStripMenuItem,
            this.unselectAllToolStripMenuItem});
        this.contextMenuStrip.Name = "contextMenuStrip";
        this.toolTip1.SetToolTip(this.contextMenuStrip, resources.GetString("contextMenuStrip.ToolTip"));
        this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);

        resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
        this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
        this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);

        resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
        this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
        this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.unselectAllToolStripMenuItem_Click);

        resources.ApplyResources(this.downButton, "downButton");
        this.downButton.ButtonImageKey = "ArrowDown";
        this.downButton.FlatStyle = false;
        this.downButton.Name = "downButton";
        this.downButton.ShowImage = true;
        this.downButton.ShowText = false;
        this.toolTip1.SetToolTip(this.downButton, resources.GetString("downButton.ToolTip"));

        resources.ApplyResources(this.upButton, "upButton");
        this.upButton.ButtonImageKey = "ArrowUp";
        this.upButton.FlatStyle = false;
        this.upButton.Name = "upButton";
        this.upButton.ShowImage = true;
        this.upButton.ShowText = false;
        this.toolTip1.SetToolTip(this.upButton, resources.GetString("upButton.ToolTip"));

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

        this.DataGridViewTextBoxColumnIndex.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.DataGridViewTextBoxColumnIndex.FillWeight = 30F;
        resources.ApplyResources(this.DataGridViewTextBoxColumnIndex, "DataGridViewTextBoxColumnIndex");
        this.DataGridViewTextBoxColumnIndex.Name = "DataGridViewTextBoxColumnIndex";
        this.DataGridViewTextBoxColumnIndex.ReadOnly = true;
        this.DataGridViewTextBoxColumnIndex.Resizable = System.Windows.Forms.DataGridViewTriState.True;

        this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.dataGridViewTextBoxColumn1.FillWeight = 70F;
        resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
        this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";

        resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
        this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
        this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
        this.toolTip1.SetToolTip(this.comboBoxWithHeadline1, resources.GetString("comboBoxWithHeadline1.ToolTip"));
        this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline1_SelectedIndexChanged);

        resources.ApplyResources(this.buttonFileNew, "buttonFileNew");
        this.buttonFileNew.Name = "buttonFileNew";
        this.toolTip1.SetToolTip(this.buttonFileNew, resources.GetString("buttonFileNew.ToolTip"));
        this.buttonFileNew.UseVisualStyleBackColor = true;
        this.buttonFileNew.Click += new System.EventHandler(this.buttonFileNew_Click);

        resources.ApplyResources(this.buttonFileEdit, "buttonFileEdit");
        this.buttonFileEdit.Name = "buttonFileEdit";
        this.toolTip1.SetToolTip(this.buttonFileEdit, resources.GetString("buttonFileEdit.ToolTip"));
        this.buttonFileEdit.UseVisualStyleBackColor = true;
        this.buttonFileEdit.Click += new System.EventHandler(this.buttonFileEdit_Click);

        resources.ApplyResources(this.buttonFileDel, "buttonFileDel");
        this.buttonFileDel.Name = "buttonFileDel";
        this.toolTip1.SetToolTip(this.buttonFileDel, resources.GetString("buttonFileDel.ToolTip"));
        this.buttonFileDel.UseVisualStyleBackColor = true;
        this.buttonFileDel.Click += new System.EventHandler(this.buttonFileDel_Click);

        resources.ApplyResources(this.buttonFileImp, "buttonFileImp");
        this.buttonFileImp.Name = "buttonFileImp";
        this.toolTip1.SetToolTip(this.buttonFileImp, resources.GetString("buttonFileImp.ToolTip"));
        this.buttonFileImp.UseVisualStyleBackColor = true;
        this.buttonFileImp.Click += new System.EventHandler(this.buttonFileImp_Click);

        resources.ApplyResources(this.buttonFileExp, "buttonFileExp");
        this.buttonFileExp.Name = "buttonFileExp";
        this.toolTip1.SetToolTip(this.buttonFileExp, resources.GetString("buttonFileExp.ToolTip"));
        this.buttonFileExp.UseVisualStyleBackColor = true;
        this.buttonFileExp.Click += new System.EventHandler(this.buttonFileExp_Click);

        resources.ApplyResources(this.buttonEdit, "buttonEdit");
        this.buttonEdit.Name = "buttonEdit";
        this.toolTip1.SetToolTip(this.buttonEdit, resources.GetString("buttonEdit.ToolTip"));
        this.buttonEdit.UseVisualStyleBackColor = true;
        this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);

        resources.ApplyResources(this.checkBoxOverlap, "checkBoxOverlap");
        this.checkBoxOverlap.Name = "checkBoxOverlap";
        this.toolTip1.SetToolTip(this.checkBoxOverlap, resources.GetString("checkBoxOverlap.ToolTip"));
        this.checkBoxOverlap.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.radioButtonNew, "radioButtonNew");
        this.radioButtonNew.Name = "radioButtonNew";
        this.radioButtonNew.TabStop = true;
        this.toolTip1.SetToolTip(this.radioButtonNew, resources.GetString("radioButtonNew.ToolTip"));
        this.radioButtonNew.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
        this.radioButtonAdd.Name = "radioButtonAdd";
        this.radioButtonAdd.TabStop = true;
        this.toolTip1.SetToolTip(this.radioButtonAdd, resources.GetString("radioButtonAdd.ToolTip"));
        this.radioButtonAdd.UseVisualStyleBackColor = true;
        this.radioButtonAdd.CheckedChanged += new System.EventHandler(this.radioButtonAdd_CheckedChanged);

        resources.ApplyResources(this.groupBox1, "groupBox1");
        this.groupBox1.Controls.Add(this.comboBoxCharset);
        this.groupBox1.Controls.Add(this.checkBoxCSV);
        this.groupBox1.Controls.Add(this.buttonDetail);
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

        resources.ApplyResources(this.comboBoxCharset, "comboBoxCharset");
        this.comboBoxCharset.Name = "comboBoxCharset";
        this.comboBoxCharset.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
        this.toolTip1.SetToolTip(this.comboBoxCharset, resources.GetString("comboBoxCharset.ToolTip"));

        resources.ApplyResources(this.checkBoxCSV, "checkBoxCSV");
        this.checkBoxCSV.Name = "checkBoxCSV";
        this.toolTip1.SetToolTip(this.checkBoxCSV, resources.GetString("checkBoxCSV.ToolTip"));
        this.checkBoxCSV.UseVisualStyleBackColor = true;
        this.checkBoxCSV.CheckedChanged += new System.EventHandler(this.checkBoxCSV_CheckedChanged);

        resources.ApplyResources(this.buttonDetail, "buttonDetail");
        this.buttonDetail.Name = "buttonDetail";
        this.toolTip1.SetToolTip(this.buttonDetail, resources.GetString("buttonDetail.ToolTip"));
        this.buttonDetail.UseVisualStyleBackColor = true;
        this.buttonDetail.Click += new System.EventHandler(this.buttonDetail_Click);

        resources.ApplyResources(this.comboBoxWithUnitOtherDB, "comboBoxWithUnitOtherDB");
        this.comboBoxWithUnitOtherDB.BoxOnly = true;
        this.comboBoxWithUnitOtherDB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxWithUnitOtherDB.Name = "comboBoxWithUnitOtherDB";
        this.comboBoxWithUnitOtherDB.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
        this.toolTip1.SetToolTip(this.comboBoxWithUnitOtherDB, resources.GetString("comboBoxWithUnitOtherDB.ToolTip"));
        this.comboBoxWithUnitOtherDB.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithUnitOtherDB_SelectedIndexChanged);

        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));

        resources.ApplyResources(this.buttonSelect, "buttonSelect");
        this.buttonSelect.Name = "buttonSelect";
        this.toolTip1.SetToolTip(this.buttonSelect, resources.GetString("buttonSelect.ToolTip"));
        this.buttonSelect.UseVisualStyleBackColor = true;
        this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);

        resources.ApplyResources(this.buttonUnselect, "buttonUnselect");
        this.buttonUnselect.Name = "buttonUnselect";
        this.toolTip1.SetToolTip(this.buttonUnselect, resources.GetString("buttonUnselect.ToolTip"));
        this.buttonUnselect.UseVisualStyleBackColor = true;
        this.buttonUnselect.Click += new System.EventHandler(this.buttonUnselect_Click);

        resources.ApplyResources(this.groupBox2, "groupBox2");
        this.groupBox2.Controls.Add(this.checkBoxPacking);
        this.groupBox2.Controls.Add(this.checkBoxFlange);
        this.groupBox2.Controls.Add(this.checkBoxJoint);
        this.groupBox2.Controls.Add(this.checkBoxValve);
        this.groupBox2.Controls.Add(this.buttonSetting);
        this.groupBox2.Controls.Add(this.checkBoxMeasure);
        this.groupBox2.Controls.Add(this.checkBoxNumber);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.TabStop = false;
        this.toolTip1.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));

        resources.ApplyResources(this.checkBoxPacking, "checkBoxPacking");
        this.checkBoxPacking.Name = "checkBoxPacking";
        this.toolTip1.SetToolTip(this.checkBoxPacking, resources.GetString("checkBoxPacking.ToolTip"));
        this.checkBoxPacking.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.checkBoxFlange, "checkBoxFlange");
        this.checkBoxFlange.Name = "checkBoxFlange";
        this.toolTip1.SetToolTip(this.checkBoxFlange, resources.GetString("checkBoxFlange.ToolTip"));
        this.checkBoxFlange.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.checkBoxJoint, "checkBoxJoint");
        this.checkBoxJoint.Name = "checkBoxJoint";
        this.toolTip1.SetToolTip(this.checkBoxJoint, resources.GetString("checkBoxJoint.ToolTip"));
        this.checkBoxJoint.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.checkBoxValve, "checkBoxValve");
        this.checkBoxValve.Name = "checkBoxValve";
        this.toolTip1.SetToolTip(this.checkBoxValve, resources.GetString("checkBoxValve.ToolTip"));
        this.checkBoxValve.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.buttonSetting, "buttonSetting");
        this.buttonSetting.ButtonImageKey = "Main.LocalSettings";
        this.buttonSetting.FlatStyle = false;
        this.buttonSetting.Name = "buttonSetting";
        this.buttonSetting.ShowImage = true;
        this.toolTip1.SetToolTip(this.buttonSetting, resources.GetString("buttonSetting.ToolTip"));
        this.buttonSetting.ButtonClick += new System.EventHandler(this.buttonSetting_Click);

        resources.ApplyResources(this.checkBoxMeasure, "checkBoxMeasure");
        this.checkBoxMeasure.Name = "checkBoxMeasure";
        this.toolTip1.SetToolTip(this.checkBoxMeasure, resources.GetString("checkBoxMeasure.ToolTip"));
        this.checkBoxMeasure.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.checkBoxNumber, "checkBoxNumber");
        this.checkBoxNumber.Name = "checkBoxNumber";
        this.toolTip1.SetToolTip(this.checkBoxNumber, resources.GetString("checkBoxNumber.ToolTip"));
        this.checkBoxNumber.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.checkBoxThermalInsulation, "checkBoxThermalInsulation");
        this.checkBoxThermalInsulation.Name = "checkBoxThermalInsulation";
        this.toolTip1.SetToolTip(this.checkBoxThermalInsulation, resources.GetString("checkBoxThermalInsulation.ToolTip"));
        this.checkBoxThermalInsulation.UseVisualStyleBackColor = true;

        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.checkBoxThermalInsulation);
        this.Controls.Add(this.groupBox2);
        this.Controls.Add(this.buttonUnselect);
        this.Controls.Add(this.buttonSelect);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.radioButtonAdd);
        this.Controls.Add(this.radioButtonNew);
        this.Controls.Add(this.dataGridView1);
        this.Controls.Add(this.dataGridView);
        this.Controls.Add(this.checkBoxOverlap);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.upButton);
        this.Controls.Add(this.downButton);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "UnitChartSaveDialog";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UnitChartSaveDialog_FormClosing);
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
        this.contextMenuStrip.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// components holds contextMenuStrip and toolTip1. The child controls are disposed through
    /// base.Dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }


    /// <summary>
    /// 外部Excelアプリケーションを使用する
    /// ※2008/10/17現在使用してない
    /// </summary>
    public bool DispExcel
    {
        get
        {
            return false;
        }
        set
        {
            return;
        }
    }

    public FabricateTemplate CurrentTemplate
    {
        get
        {
            // Returns null when nothing is selected (SelectedIndex -1), for example right after
            // Items.Clear. Callers check for null before using the result.
            if (comboBoxWithHeadline1.SelectedIndex >= 0)
            {
                return (FabricateTemplate)comboBoxWithHeadline1.Items[comboBoxWithHeadline1.SelectedIndex];
            }
            return null;
        }
    }


    /// <summary>
    /// This and the following bool properties read and write their check box directly. Values set
    /// before the form is shown become the initial state, and values read after it closes reflect
    /// the user's final choice.
    /// </summary>
    public bool Overlap
    {
        get
        {
            return checkBoxOverlap.Checked;
        }
        set
        {
            checkBoxOverlap.Checked = value;
        }
    }

    public bool IsTakeOverThermalInsulation
    {
        get
        {
            return checkBoxThermalInsulation.Checked;
        }
        set
        {
            checkBoxThermalInsulation.Checked = value;
        }
    }

    public bool AddOtherDB
    {
        get
        {
            // A disabled radioButtonAdd counts as new mode even if it is checked. SetFiles
            // disables it when there are no files.
            return (radioButtonAdd.Enabled && radioButtonAdd.Checked) ? true : false;
        }
    }

    public string OtherDBFilename
    {
        get
        {
            // Maps the combo text back through filenames. It returns "" when the text is empty or
            // was never registered.
            return DisplayNameToFileName(comboBoxWithUnitOtherDB.Text);
        }
    }


    public bool NumberText
    {
        get
        {
            return checkBoxNumber.Checked;
        }
        set
        {
            checkBoxNumber.Checked = value;
        }
    }

    public bool Measure
    {
        get
        {
            return checkBoxMeasure.Checked;
        }
        set
        {
            checkBoxMeasure.Checked = value;
        }
    }

    public bool Valve
    {
        get
        {
            return checkBoxValve.Checked;
        }
        set
        {
            checkBoxValve.Checked = value;
        }
    }

    public bool Joint
    {
        get
        {
            return checkBoxJoint.Checked;
        }
        set
        {
            checkBoxJoint.Checked = value;
        }
    }

    public bool Flange
    {
        get
        {
            return checkBoxFlange.Checked;
        }
        set
        {
            checkBoxFlange.Checked = value;
        }
    }

    public bool Packing
    {
        get
        {
            return checkBoxPacking.Checked;
        }
        set
        {
            checkBoxPacking.Checked = value;
        }
    }

    /// <summary>
    /// Reads and writes the same check box as IsTakeOverThermalInsulation, so setting either one
    /// changes both.
    /// </summary>
    public bool ThermalInsulation
    {
        get
        {
            return checkBoxThermalInsulation.Checked;
        }
        set
        {
            checkBoxThermalInsulation.Checked = value;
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

    public Encoding CharacterCodeForCSV
    {
        get
        {
            // Takes the item at SelectedIndex. SetTemplate keeps that index within the item count.
            Tools.ValueListItem vli = comboBoxCharset.Items[comboBoxCharset.SelectedIndex] as Tools.ValueListItem;

            if (vli == null)
                return null;

            // The item's Value string is passed to Encoding.GetEncoding as an encoding name. A
            // name the platform does not know makes GetEncoding throw, and a non-ValueListItem
            // item gives null instead.
            return Encoding.GetEncoding(vli.Value.ToString());
        }
    }

    /// <summary>
    /// Lists the templates of this dialog's kind (pipe unit charts here): the system ones, then
    /// the user's own (customTemplates).
    /// </summary>
    protected virtual void AddTemplates()
    {
        // The four system templates take indices 0 to 3, and custom templates follow from index 4.
        // The saved TemplateNo counts in this combined order.
        comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemUnitTemplate1());
        comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemUnitTemplate2());
        comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemUnitTemplate3());
        comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemUnitTemplate4());

        var templates = FabricateTemplate.GetCustomUnitTemplates();
        // Kept as the same list object, so later Add and Remove calls change the list that
        // SaveCustomTemplates writes on close.
        customTemplates = templates;
        foreach (FabricateTemplate t in templates)
        {
            comboBoxWithHeadline1.Items.Add(t);
        }
    }

    /// <summary>
    /// Keeps the user's templates of this dialog's kind (pipe unit charts here).
    /// </summary>
    protected virtual void SaveCustomTemplates(List<FabricateTemplate> list)
    {
        // Called from FormClosing for any DialogResult other than Cancel. A subclass that
        // overrides AddTemplates overrides this to match.
        FabricateTemplate.SaveCustomUnitTemplates(list);
    }

    /// <summary>
    /// A null dictionary leaves the grid unchanged but clears inputDic, so okButton_Click then
    /// writes nothing back. Rows follow the dictionary's key enumeration order.
    /// </summary>
    public void SetDataGridData(Dictionary<string, string> dic)
    {
        inputDic = dic;

        if (dic != null)
        {
            dataGridView1.Rows.Clear();
            foreach (string key in inputDic.Keys)
            {
                object[] dgvrow = new object[2];
                dgvrow[0] = key;
                dgvrow[1] = inputDic[key];
                dataGridView1.Rows.Add(dgvrow);
            }
        }
    }

    /// <summary>
    /// Every system starts checked, with its Systematic in the row Tag so okButton_Click can reach
    /// it.
    /// </summary>
    private void SetDataGridSystematics()
    {
        dataGridView.Rows.Clear();

        if (systematics != null)
        {
            int count = 0;
            foreach (Systematic si in systematics.SystematicsDic.Values)
            {
                object[] dgvrow = new object[2];
                dgvrow[0] = true;
                dgvrow[1] = si.Name;

                int index = dataGridView.Rows.Add(dgvrow);
                if (index >= 0)
                    dataGridView.Rows[index].Tag = si;

                count++;
                // With AcademicOption, count reaches 3 after the third row is added and 3 > 2
                // breaks the loop, so at most three systems are listed.
                if (Application.Info.AcademicOption && count > 2)
                    break;
            }

            // Selects the first row and enables the select and unselect buttons when there are
            // rows. When systematics is null, the buttons keep their designer state.
            if (dataGridView.Rows.Count > 0)
            {
                dataGridView.Rows[0].Selected = true;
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
    /// Returns true when at least one row's column 0 is true. The loop breaks at the first checked
    /// row, which leaves i below Rows.Count. The cast requires every scanned cell to hold a bool.
    /// </summary>
    private bool IsEnableOK()
    {
        int i;
        for (i = 0; i < dataGridView.Rows.Count; i++)
        {
            if ((bool)(dataGridView.Rows[i].Cells[0].Value) == true)
                break;
        }
        if (i != dataGridView.Rows.Count)
        {
            return true;
        }
        return false;
    }

    private void SetTemplate()
    {
        comboBoxWithHeadline1.Items.Clear();

        AddTemplates();


        // A saved 0, a negative value or a value beyond the list all fall back to 0. For example,
        // a saved 6 with five templates, after one custom template was deleted, selects index 0.
        int index = Application.Parameters.GetInt32("StaticSettings.Drawing.UnitChartSaveDialog.TemplateNo", 0);
        if (index > 0 && index < comboBoxWithHeadline1.Items.Count)
            comboBoxWithHeadline1.SelectedIndex = index;
        else
            comboBoxWithHeadline1.SelectedIndex = 0;

        OutputCSV = Application.Parameters.GetBoolean("StaticSettings.Drawing.UnitChartSaveDialog.CSV", true);
        // Falls back to index 1 when the saved value is out of range. For example, a saved 7 with
        // three charsets selects index 1.
        index = Application.Parameters.GetInt32("StaticSettings.Drawing.UnitChartSaveDialog.CharSetIndex", 1);
        if (index < 0 || comboBoxCharset.Items.Count <= index)
            index = 1;
        comboBoxCharset.SelectedIndex = index;
    }

    /// <summary>
    /// Fills the combo with display names. Selecting index 0 raises
    /// comboBoxWithUnitOtherDB_SelectedIndexChanged, which fills dataGridView1 from the first file.
    /// </summary>
    private void SetFiles()
    {
        comboBoxWithUnitOtherDB.Items.Clear();

        if (files != null && files.Count > 0)
        {
            foreach (string k in files.Keys)
                comboBoxWithUnitOtherDB.Items.Add(FileNameToDisplayName(k));
        }
        if (comboBoxWithUnitOtherDB.Items.Count == 0)
        {
            this.radioButtonAdd.Enabled = false;
            this.radioButtonNew.Checked = true;
        }
        else
        {
            this.comboBoxWithUnitOtherDB.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Refreshes the template buttons and raises TemplateChanged through the selection handler,
    /// with null sender and args.
    /// </summary>
    private void ExcelClosed(object sender, EventArgs e)
    {
        comboBoxWithHeadline1_SelectedIndexChanged(null, null);
    }
    /// <summary>
    /// Each assignment raises dataGridView_CellValueChanged. That handler's copy to the other
    /// selected rows sets the same value, so the result is still every row checked.
    /// </summary>
    private void CheckAll()
    {
        for (int i = 0; i < dataGridView.Rows.Count; i++)
        {
            dataGridView.Rows[i].Cells[0].Value = true;
        }
    }
    private void UncheckAll()
    {
        for (int i = 0; i < dataGridView.Rows.Count; i++)
        {
            dataGridView.Rows[i].Cells[0].Value = false;
        }
    }

    /// <summary>
    /// For example, "D:\work\a.reb" becomes "a(D:\work)". The mapping is stored so
    /// DisplayNameToFileName can reverse it. Two paths with the same display name keep the later
    /// one.
    /// </summary>
    private string FileNameToDisplayName(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return "";
        }
        string s = Path.GetFileNameWithoutExtension(fileName);
        s = s + "(" + Path.GetDirectoryName(fileName) + ")";

        filenames[s] = fileName;
        return s;
    }

    private string DisplayNameToFileName(string displayName)
    {
        if (string.IsNullOrEmpty(displayName))
        {
            return "";
        }

        if (filenames.ContainsKey(displayName))
            return filenames[displayName];

        return "";
    }

    /// <summary>
    /// In add mode, hides the rows whose name is a key in systematicNames for the chosen file, and
    /// shows the count in label1. For example, with five rows of which two names are already in the
    /// file, two rows are hidden and the label reports 2. In new mode, every row is shown and the
    /// label is hidden.
    /// </summary>
    private void UpdateSystematicVisible()
    {
        if (AddOtherDB)
        {
            int hideCount = 0;
            // systematicNames is read here whenever add mode is active and systematics is set. A
            // file with no entry hides nothing, so the label stays hidden.
            if (systematics != null && systematicNames.ContainsKey(OtherDBFilename))
            {
                var systematicNamesEach = systematicNames[OtherDBFilename];
                for (int i = 0; i < dataGridView.Rows.Count; ++i)
                {
                    // Compares the name text in column 1 with the inner dictionary keys, using
                    // that dictionary's comparer.
                    bool v = systematicNamesEach.ContainsKey(dataGridView.Rows[i].Cells[1].Value.ToString()) == false;
                    dataGridView.Rows[i].Visible = v;
                    if (v == false)
                        ++hideCount;
                }
            }

            if (hideCount > 0)
            {
                label1.Visible = true;
                label1.Text = $"在输出的单元图中，隐藏了一个已绘制的{hideCount}。替换时首先需要将单元图从系统中删除。";
            }
            else
            {
                label1.Visible = false;
                label1.Text = "";
            }
        }
        else
        {
            for (int i = 0; i < dataGridView.Rows.Count; ++i)
            {
                dataGridView.Rows[i].Visible = true;
            }
            label1.Visible = false;
            label1.Text = "";
        }
    }

    /// <summary>
    /// Writes the grid back: each system's Output from its check box (a hidden row is never
    /// output), the systems in the grid's order, and the edited input values. With no system
    /// checked the close is cancelled once so the user can choose.
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {
        // The form closes after this handler unless cancelClose makes FormClosing cancel it.
        if (systematics != null)
        {
            // Holds the names of all rows, hidden ones included, in their current grid order.
            // systematics.Sort receives it.
            string[] order = new string[dataGridView.Rows.Count];
            bool anyOutput = false;
            for (int i = 0; i < dataGridView.Rows.Count; i++)
            {
                Systematic systematic = dataGridView.Rows[i].Tag as Systematic;
                if (systematic != null)
                {
                    // A hidden row is never output, whatever its check box shows. The cast
                    // requires a bool in column 0, and the rows are created with true.
                    systematic.Output = dataGridView.Rows[i].Visible && (bool)dataGridView.Rows[i].Cells[0].Value;
                    anyOutput |= systematic.Output;
                }
                order[i] = dataGridView.Rows[i].Cells[1].Value.ToString();
            }
            // Sorts when at least one system is output. Otherwise it shows an error and sets
            // cancelClose, so the form stays open for the user to choose.
            if (anyOutput)
            {
                systematics.Sort(order);
            }
            else
            {
                Application.MessageBox.ShowError("请选择要输出系统");
                cancelClose = true;
            }
        }
        if (inputDic != null)
        {
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                string key = dataGridView1[0, i].Value.ToString();
                // A null value cell is stored as "". Keys are taken from column 0, so a key not
                // already in the dictionary is added.
                inputDic[key] = dataGridView1[1, i].Value != null ? dataGridView1[1, i].Value.ToString() : "";
            }
        }
    }

    /// <summary>
    /// Consumes cancelClose once, so a later close proceeds. The settings below are still saved in
    /// that case, because DialogResult is OK. Abort from buttonEdit_Click is not Cancel, so it
    /// saves them too.
    /// </summary>
    private void UnitChartSaveDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (cancelClose)
        {
            cancelClose = false;
            e.Cancel = true;
        }
        if (this.DialogResult != DialogResult.Cancel)
        {
            // Saves the custom template list with every addition, rename and deletion made while
            // the form was open. Cancel discards only the list. Files that were already created or
            // deleted stay as they are.
            SaveCustomTemplates(customTemplates);

            // Stored as the combined combo index, which can be -1. SetTemplate maps -1 back to 0
            // when it loads.
            Application.Parameters.set_Int32("StaticSettings.Drawing.UnitChartSaveDialog.TemplateNo", comboBoxWithHeadline1.SelectedIndex);
            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.Overlap", this.Overlap);

            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.IsTakeOverThermalInsulation", this.IsTakeOverThermalInsulation);

            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.CreateNew", radioButtonNew.Checked);


            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.NumberText", this.NumberText);

            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.Measure", this.Measure);
            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.Valve", this.Valve);
            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.Joint", this.Joint);
            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.Flange", this.Flange);
            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.Packing", this.Packing);

            Application.Parameters.set_Boolean("StaticSettings.Drawing.UnitChartSaveDialog.CSV", this.OutputCSV);
            Application.Parameters.set_Int32("StaticSettings.Drawing.UnitChartSaveDialog.CharSetIndex", comboBoxCharset.SelectedIndex);
        }
    }

    /// <summary>
    /// Opens the new-file dialog with the current template name preset. On OK, copies the base
    /// template's file into a new custom template. It then adds that template to the list and the
    /// combo and selects it, which raises TemplateChanged.
    /// </summary>
    private void buttonFileNew_Click(object sender, EventArgs e)
    {
        FabricateListupNewFileDialog listupDialog = new FabricateListupNewFileDialog(customTemplates, FabricateListupNewFileDialog.TemplateMode.UnitChart);

        var ct = CurrentTemplate;
        if (ct != null)
        {
            listupDialog.TemplateName = ct.Name;
        }
        if (Application.ModalDialog.Show(listupDialog, this, "Cmd.UnitChartSaveDialog.FabricateListupNewFileDialog.FormSize") == DialogResult.OK)
        {
            FabricateTemplate newTemplate = new FabricateTemplate();
            var t = listupDialog.CurrentTemplate;
            // A null base template or a failed copy shows an error and adds nothing.
            if (t == null)
            {
                Application.MessageBox.ShowError("无法获取基本模版");
            }
            else if (!newTemplate.CreateNewUnitTemplateFile(t.FullPath))
            {
                Application.MessageBox.ShowError("无法复制基本模版");
            }
            else
            {
                newTemplate.Name = listupDialog.NewName;
                customTemplates.Add(newTemplate);
                comboBoxWithHeadline1.Items.Add(newTemplate);
                comboBoxWithHeadline1.SelectedIndex = comboBoxWithHeadline1.Items.Count - 1;
            }
        }
    }

    /// <summary>
    /// Renames a custom template. System templates and an empty selection are ignored.
    /// </summary>
    private void buttonFileEdit_Click(object sender, EventArgs e)
    {
        FabricateTemplate newTemplate = CurrentTemplate;
        if (newTemplate != null && !newTemplate.SystemTemplate)
        {
            List<string> names = new List<string>();
            // Collects the names of every other item and passes them to the rename dialog. The
            // current name is left out, so keeping it unchanged is possible.
            for (int i = 0; i < comboBoxWithHeadline1.Items.Count; i++)
            {
                if (i != comboBoxWithHeadline1.SelectedIndex)
                {
                    names.Add(comboBoxWithHeadline1.Items[i].ToString());
                }
            }

            FabricateListupEditNameDialog edit = new FabricateListupEditNameDialog(names);
            edit.NewName = newTemplate.Name;
            if (Application.ModalDialog.Show(edit, this) == DialogResult.OK)
            {
                newTemplate.Name = edit.NewName;

                // Removes the item and puts it back at the same index so the combo shows the new
                // ToString text. For example, renaming the last of six items leaves five, index 5
                // equals Count, and the item is appended.
                int index = comboBoxWithHeadline1.SelectedIndex;
                this.comboBoxWithHeadline1.Items.RemoveAt(index);
                if (index < comboBoxWithHeadline1.Items.Count)
                    this.comboBoxWithHeadline1.Items.Insert(index, newTemplate);
                else
                    this.comboBoxWithHeadline1.Items.Add(newTemplate);

                // Set just before re-selecting, so that selection does not raise TemplateChanged.
                nameChanged = true;
                this.comboBoxWithHeadline1.SelectedIndex = index;
            }
        }
    }

    /// <summary>
    /// Asks the main form to open the template file as a document, then sets DialogResult to Abort
    /// to close this modal form. FormClosing still saves settings for Abort. Nothing happens when
    /// the template is a system one or its file does not exist.
    /// </summary>
    private void buttonEdit_Click(object sender, EventArgs e)
    {
        FabricateTemplate newTemplate = CurrentTemplate;
        if (newTemplate != null && !newTemplate.SystemTemplate && File.Exists(newTemplate.FullPath))
        {
            Application.MainForm.OnCommand("Main.OpenDocument.UnitChartTemplate" + "|" + newTemplate.FullPath);
            DialogResult = DialogResult.Abort;
        }
    }

    /// <summary>
    /// After a Yes answer, deletes the template file, then removes the template from the saved list
    /// and the combo. Selection returns to index 0, the first system template.
    /// </summary>
    private void buttonFileDel_Click(object sender, EventArgs e)
    {
        FabricateTemplate newTemplate = CurrentTemplate;
        if (newTemplate != null && !newTemplate.SystemTemplate)
        {
            if (Application.MessageBox.ShowInformationYesNo(string.Format("删除{0}，可以吗？", newTemplate.Name), "模板删除") == DialogResult.Yes)
            {
                newTemplate.DeleteTemplateFile();
                customTemplates.Remove(newTemplate);
                this.comboBoxWithHeadline1.Items.Remove(newTemplate);
                this.comboBoxWithHeadline1.SelectedIndex = 0;
            }
        }
    }

    /// <summary>
    /// Imports a file as a new custom template. The last folder used is remembered under the same
    /// parameter that the export uses.
    /// </summary>
    private void buttonFileImp_Click(object sender, EventArgs e)
    {
        System.Windows.Forms.OpenFileDialog openDlg = new OpenFileDialog();
        openDlg.InitialDirectory = Application.Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
        openDlg.Filter = @"Rebro图形 (*.reb)|*.reb";
        // With AcademicOption, the filter also accepts *.areb alongside *.reb.
        if (Application.Info.AcademicOption == true)
            openDlg.Filter = openDlg.Filter.Replace("*.reb", "*.areb;*.reb");
        openDlg.RestoreDirectory = true;
        openDlg.Title = "读取文件";
        if (Application.ModalDialog.Show(openDlg) == DialogResult.OK)
        {
            Application.Parameters.set_String("StaticSettings.Drawing.FabricateTemplate.OpenFolder", Path.GetDirectoryName(openDlg.FileName));

            FabricateTemplate newTemplate = new FabricateTemplate();
            List<string> names = new List<string>();
            // Every current name goes to the name dialog, and the default name is the imported
            // file's name without its extension.
            for (int i = 0; i < comboBoxWithHeadline1.Items.Count; i++)
            {
                names.Add(comboBoxWithHeadline1.Items[i].ToString());
            }

            FabricateListupEditNameDialog edit = new FabricateListupEditNameDialog(names);
            edit.NewName = Path.GetFileNameWithoutExtension(openDlg.FileName);
            edit.Text = "读取文件";
            if (Application.ModalDialog.Show(edit, this) == DialogResult.OK)
            {
                newTemplate.Name = edit.NewName;
                // The template is added to the list and the combo only when the copy succeeds.
                if (!newTemplate.CreateNewUnitTemplateFile(openDlg.FileName))
                {
                    Application.MessageBox.ShowError("无法复制基本模版");
                }
                else
                { 
                    customTemplates.Add(newTemplate);
                    comboBoxWithHeadline1.Items.Add(newTemplate);
                    comboBoxWithHeadline1.SelectedIndex = comboBoxWithHeadline1.Items.Count - 1;
                }
            }
        }
    }

    /// <summary>
    /// Exports the current custom template file. The extension is "areb" with AcademicOption and
    /// "reb" without it.
    /// </summary>
    private void buttonFileExp_Click(object sender, EventArgs e)
    {
        FabricateTemplate newTemplate = CurrentTemplate;
        if (newTemplate != null && !newTemplate.SystemTemplate)
        {
            string ext;
            if (Application.Info.AcademicOption == true)
                ext = "areb";
            else
                ext = "reb";

            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.InitialDirectory = Application.Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
            saveDlg.DefaultExt = ext;
            saveDlg.Filter = @"Rebro图形 (*.reb)|*.reb".Replace("reb", ext);
            saveDlg.RestoreDirectory = true;
            saveDlg.FileName = newTemplate.Name;
            // The suggested name joins a fixed label, the template name in brackets, and today's
            // date in yyMMdd form. GetUniqueFileName then adjusts it for the initial folder.
            saveDlg.FileName = "单元图" + "（" + newTemplate.Name + "）" + "- " + (DateTime.Today).ToString("yyMMdd");
            saveDlg.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(saveDlg.InitialDirectory, saveDlg.FileName, saveDlg.DefaultExt);
            saveDlg.Title = "保存至文件";
            if (Application.ModalDialog.Show(saveDlg) == DialogResult.OK)
            {
                Application.Parameters.set_String("StaticSettings.Drawing.FabricateTemplate.OpenFolder", Path.GetDirectoryName(saveDlg.FileName));

                string outputFileName = saveDlg.FileName;
                // The check ignores case, so "x.REB" is kept as it is and "x" becomes "x.reb".
                if (!outputFileName.ToLowerInvariant().EndsWith("." + ext))
                {
                    outputFileName += "." + ext;
                }
                // A copy that throws shows an error and leaves the dialog open.
                try
                {
                    FabricateTemplate.FileCopy(newTemplate.FullPath, outputFileName);
                }
                catch (Exception)
                {
                    Application.MessageBox.ShowError("无法保存至文件");
                }
            }
        }
    }

    /// <summary>
    /// The edit, delete, export and document buttons are enabled for a custom template and disabled
    /// for a system template or no selection. The detail button is shown in new mode with a custom
    /// template.
    /// </summary>
    private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
    {
        bool enabled = true;
        FabricateTemplate t = CurrentTemplate;
        if (t == null || t.SystemTemplate == true)
        {
            enabled = false;
        }
        buttonFileEdit.Enabled = enabled;
        buttonFileDel.Enabled = enabled;
        buttonFileExp.Enabled = enabled;
        buttonEdit.Enabled = enabled;

        buttonDetail.Visible = !radioButtonAdd.Checked && enabled;

        // Skipped once after a rename. The flag is cleared on every call, so the next change
        // raises the event again.
        if (!nameChanged)
        {
            TemplateChanged?.Invoke(sender, e);
        }

        nameChanged = false;
    }

    /// <summary>
    /// The grid can reuse one editing control across cells. Removing the cached handler before
    /// adding it keeps a single subscription.
    /// </summary>
    private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
        if (e.Control != null)
        {
            if (previewKeyDownDelegate == null)
            {
                previewKeyDownDelegate = new PreviewKeyDownEventHandler(dataGridViewEditing_PreviewKeyDown);
            }
            e.Control.PreviewKeyDown -= previewKeyDownDelegate;
            e.Control.PreviewKeyDown += previewKeyDownDelegate;
        }
    }

    private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        // When Home or End is pressed while the whole text is selected, the selection is cleared
        // before the key is handled. A partial selection or no selection is left as it is.
        if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
        {
            DataGridViewTextBoxEditingControl tEditingControl = dataGridView1.EditingControl as DataGridViewTextBoxEditingControl;
            if (tEditingControl != null && tEditingControl.SelectionLength == tEditingControl.TextLength)
            {
                tEditingControl.DeselectAll();
            }
        }
    }

    private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
    {
        CheckAll();
    }

    private void unselectAllToolStripMenuItem_Click(object sender, EventArgs e)
    {
        UncheckAll();
    }

    /// <summary>
    /// Enables each item when at least one row is in the opposite state. For example, with all rows
    /// checked, only "unselect all" is enabled, and an empty grid leaves both disabled. Hidden rows
    /// count too.
    /// </summary>
    private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        unselectAllToolStripMenuItem.Enabled = false;
        selectAllToolStripMenuItem.Enabled = false;
        // Commits a check box edit in progress, so the loop below reads the value the user just
        // set.
        dataGridView.EndEdit();

        for (int i = 0; i < dataGridView.Rows.Count; i++)
        {
            if ((bool)(dataGridView.Rows[i].Cells[0].Value) == true)
                unselectAllToolStripMenuItem.Enabled = true;
            else
                selectAllToolStripMenuItem.Enabled = true;
        }
    }

    /// <summary>
    /// Add mode shows the file combo and hides the template controls. New mode does the reverse,
    /// and the group caption changes to match.
    /// </summary>
    private void radioButtonAdd_CheckedChanged(object sender, EventArgs e)
    {
        if (radioButtonAdd.Checked)
            this.groupBox1.Text = "单元图";
        else
            this.groupBox1.Text = "模板";
        comboBoxWithHeadline1.Visible = !radioButtonAdd.Checked;
        buttonFileNew.Visible = !radioButtonAdd.Checked;
        buttonEdit.Visible = !radioButtonAdd.Checked;
        buttonFileImp.Visible = !radioButtonAdd.Checked;
        buttonFileEdit.Visible = !radioButtonAdd.Checked;
        buttonFileDel.Visible = !radioButtonAdd.Checked;
        buttonFileExp.Visible = !radioButtonAdd.Checked;
        // buttonEdit.Enabled stands in for "a custom template is selected", because
        // comboBoxWithHeadline1_SelectedIndexChanged sets it that way.
        buttonDetail.Visible = !radioButtonAdd.Checked && buttonEdit.Enabled;

        comboBoxWithUnitOtherDB.Visible = radioButtonAdd.Checked;

        //コントロールの中身をイイカンジに設定
        if (radioButtonAdd.Checked)
            comboBoxWithUnitOtherDB_SelectedIndexChanged(null, null);
        else
            comboBoxWithHeadline1_SelectedIndexChanged(null, null);

        // Re-applies row hiding, which add mode needs and new mode undoes.
        UpdateSystematicVisible();
    }

    /// <summary>
    /// The tooltip shows the full display text. dataGridView1 is cleared, then refilled from the
    /// chosen file's keys. Each value is the one stored in Application.Settings under
    /// "UnitChartSave." plus the key, or "" when none is stored.
    /// </summary>
    private void comboBoxWithUnitOtherDB_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (this.toolTip1 != null)
            this.toolTip1.SetToolTip(this.comboBoxWithUnitOtherDB, comboBoxWithUnitOtherDB.Text);

        dataGridView1.Rows.Clear();
        string fileName = DisplayNameToFileName(comboBoxWithUnitOtherDB.Text);
        // An unknown or empty selection leaves dataGridView1 empty, and row visibility is not
        // refreshed.
        if (!string.IsNullOrEmpty(fileName) && files.ContainsKey(fileName))
        {
            foreach (string line in files[fileName])
            {
                object[] dgvrow = new object[2];
                dgvrow[0] = line;
                dgvrow[1] = Application.Settings.GetString("UnitChartSave." + line, "");
                dataGridView1.Rows.Add(dgvrow);
            }
            UpdateSystematicVisible();
        }
    }

    private void dataGridView_CurrentCellChanged(object sender, EventArgs e)
    {
    }

    private void buttonSelect_Click(object sender, EventArgs e)
    {
        CheckAll();
    }

    private void buttonUnselect_Click(object sender, EventArgs e)
    {
        UncheckAll();
    }

    /// <summary>
    /// When a check box in a selected row changes, copies its value to the other selected rows. For
    /// example, with rows 2, 3 and 5 selected, unchecking row 3 also unchecks rows 2 and 5. noEvent
    /// stops those copies from running this handler again.
    /// </summary>
    private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
        if (noEvent == false && e.RowIndex >= 0 && e.ColumnIndex == 0 && this.dataGridView[e.ColumnIndex, e.RowIndex].Selected)
        {
            noEvent = true;
            bool b = (bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
            for (int i = 0; i < dataGridView.SelectedRows.Count; ++i)
            {
                if (dataGridView.SelectedRows[i].Index != e.RowIndex)
                    dataGridView.SelectedRows[i].Cells[0].Value = b;
            }
            noEvent = false;
        }
    }

    private void buttonSetting_Click(object sender, EventArgs e)
    {
        Application.ShowOptionSettingsDialog("配管加工", "单元图");
    }

    /// <summary>
    /// Toggles the clicked check box in code: true gives c = 0 and sets false, false gives c = 1
    /// and sets true. The current cell is moved to column 1 of the same row before the value is
    /// set.
    /// </summary>
    private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        if (e.RowIndex >= 0 && e.ColumnIndex == 0)
        {
            // Moving the current cell can scroll the grid, so the first visible row is saved here
            // and restored after the toggle.
            var scroll = dataGridView.FirstDisplayedScrollingRowIndex; // スクロール位置を保存
            if (dataGridView.CurrentCell != null && dataGridView.CurrentCell.ColumnIndex == 0)
            {
                dataGridView.CurrentCell = dataGridView[1, dataGridView.CurrentCell.RowIndex];
            }

            int c = (bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value ? 0 : 1;
            dataGridView[e.ColumnIndex, e.RowIndex].Value = c != 0 ? true : false;

            dataGridView.FirstDisplayedScrollingRowIndex = scroll; // スクロール位置を復元                                                                   
        }
    }

    /// <summary>
    /// UnitChartRowCount and UnitChartRowHeight are public fields that the caller fills. Both are 0
    /// unless set. On OK, the dialog's values replace them and UnitChartLineInfoChanged is raised.
    /// </summary>
    private void buttonDetail_Click(object sender, EventArgs e)
    {
        UnitChartSaveDetailDialog unitUnitChartSaveDialog = new UnitChartSaveDetailDialog();
        unitUnitChartSaveDialog.RowCount = UnitChartRowCount;
        unitUnitChartSaveDialog.RowHeight = UnitChartRowHeight;

        if (Application.ModalDialog.Show(unitUnitChartSaveDialog) == DialogResult.OK)
        {
            UnitChartRowCount = unitUnitChartSaveDialog.RowCount;
            UnitChartRowHeight = unitUnitChartSaveDialog.RowHeight;
            UnitChartLineInfoChanged?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// The charset choice applies to CSV output, so the combo is enabled when the CSV box is
    /// checked.
    /// </summary>
    private void checkBoxCSV_CheckedChanged(object sender, EventArgs e)
    {
        comboBoxCharset.Enabled = checkBoxCSV.Checked;
    }
}
