/*
 * Lets the user pick which duct systematics to output, each with a start and end number, choose a
 * template, and edit the values of a key/value dictionary supplied by the caller. The constructor
 * loads the templates and stored settings through SetTemplate, then fills the systematics grid
 * through SetDataGridSystematics. The OK click writes the grid choices back into each row's
 * SystematicDuct and into the caller's dictionary. If no row is checked, it sets cancelClose so
 * that FormClosing keeps the dialog open. The template combo and customTemplates are kept in step
 * by the file buttons, and FormClosing saves both together with the CSV and charset settings.
 */
namespace ValleLia.Commands.Drawing
{
  using static ValleLia.Application;
  using ValleLia.Entities.Drawing;
  using ValleLia.Forms.Controls;
  using ValleLia.Math;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.IO;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using CheckBox = System.Windows.Forms.CheckBox;
  using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
  using Label = System.Windows.Forms.Label;
  using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
  using ToolTip = System.Windows.Forms.ToolTip;
  using SystemColors = System.Drawing.SystemColors;

  public class UnitChartDuctSaveDialog : Form
  {
    private Button cancelButton;
    private Button okButton;
    /// <summary>
    /// Systematics grid: column 0 is the output checkbox, 1 the read-only name, 2 the start-number
    /// combo, 3 a fixed separator, and 4 the end-number combo.
    /// </summary>
    private ValleLia.Forms.Controls.DataGridView dataGridView;
    private Label nameLabel;
    /// <summary>
    /// Grid of key/value pairs from inputDic. Column 0 holds the read-only key and column 1 the
    /// editable value.
    /// </summary>
    private ValleLia.Forms.Controls.DataGridView dataGridView1;
    /// <summary>
    /// Template list. Item 0 is always the system template, followed by the custom templates in
    /// customTemplates order.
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
    private FlatButton upButton;
    private FlatButton downButton;
    private GroupBox groupBox2;
    private GroupBox groupBox3;
    private Label labelPage;
    private CheckBox checkBoxCSV;
    private DataGridViewTextBoxColumn DataGridViewTextBoxColumnIndex;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private DataGridViewCheckBoxColumn Column1;
    private DataGridViewTextBoxColumn Column2;
    private DataGridViewComboBoxColumn Column3;
    private DataGridViewTextBoxColumn Column4;
    private DataGridViewComboBoxColumn Column5;
    /// <summary>
    /// Index 0 is Shift JIS and index 1 is UTF-8. IsShiftJIS and the stored CharSetIndex rely on
    /// this order.
    /// </summary>
    private ValueBox comboBoxCharset;
    private IContainer components;
    private SystematicsDuct systematics;
    /// <summary>
    /// The same dictionary object the caller passed in. The OK click overwrites its values in
    /// place.
    /// </summary>
    private Dictionary<string, string> inputDic;
    /// <summary>
    /// Set by the OK click when no systematic is checked. FormClosing clears it after cancelling
    /// exactly one close.
    /// </summary>
    private bool cancelClose;
    /// <summary>
    /// Custom templates shown after index 0 of the combo. FormClosing saves this list, not the
    /// combo items.
    /// </summary>
    private List<FabricateTemplate> customTemplates;
    /// <summary>
    /// Set just before a renamed template is reselected, so that this one selection change does not
    /// raise TemplateChanged.
    /// </summary>
    private bool nameChanged;
    /// <summary>
    /// Cached so that the same delegate instance can be unsubscribed before subscribing again when
    /// the grid reuses its editing control.
    /// </summary>
    private PreviewKeyDownEventHandler previewKeyDownDelegate;
    private Dictionary<string, List<string>> files;
    /// <summary>
    /// Maps display names built by FileNameToDisplayName back to full paths. A later file with the
    /// same display name overwrites the earlier entry.
    /// </summary>
    private Dictionary<string, string> filenames;
    private Dictionary<string, Dictionary<string, string>> systematicNames;
    private int hideCount;
    /// <summary>
    /// True while CellValueChanged copies a checkbox value to other rows, so those assignments are
    /// not handled again.
    /// </summary>
    private bool noEvent;

    /// <summary>
    /// Charset items are added before SetTemplate because SetTemplate range-checks the stored
    /// charset index against the item count. SetTemplate then selects that index.
    /// </summary>
    public UnitChartDuctSaveDialog(SystematicsDuct systematics, Dictionary<string, Dictionary<string, string>> systematicNames)
    {
      this.InitializeComponent();
      ValleLia.Application.DpiHelper.SetupDefaultFont(this);
      this.systematics = systematics;
      this.systematicNames = systematicNames;
      this.filenames = new Dictionary<string, string>();
      this.upButton.Image = SmallImages["ArrowUp"];
      this.downButton.Image = SmallImages["ArrowDown"];
      nameChanged = false;
      noEvent = false;
      comboBoxCharset.Items.Add("Shift JIS");
      comboBoxCharset.Items.Add("统一码(UTF-8)");
      this.SetTemplate();
      this.SetDataGridSystematics();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls and wires every event handler used below. Text, sizes and positions come
    /// from the form's resources through ApplyResources.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(UnitChartDuctSaveDialog));
      DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
      this.cancelButton = new Button();
      this.okButton = new Button();
      this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.Column1 = new DataGridViewCheckBoxColumn();
      this.Column2 = new DataGridViewTextBoxColumn();
      this.Column3 = new DataGridViewComboBoxColumn();
      this.Column4 = new DataGridViewTextBoxColumn();
      this.Column5 = new DataGridViewComboBoxColumn();
      this.contextMenuStrip = new ContextMenuStrip(this.components);
      this.selectAllToolStripMenuItem = new ToolStripMenuItem();
      this.unselectAllToolStripMenuItem = new ToolStripMenuItem();
      this.downButton = new FlatButton();
      this.upButton = new FlatButton();
      this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
      this.DataGridViewTextBoxColumnIndex = new DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
      this.comboBoxWithHeadline1 = new ValueBox();
      this.buttonFileNew = new Button();
      this.buttonFileEdit = new Button();
      this.buttonFileDel = new Button();
      this.buttonFileImp = new Button();
      this.buttonFileExp = new Button();
      this.buttonEdit = new Button();
      this.groupBox1 = new GroupBox();
      this.comboBoxCharset = new ValueBox();
      this.checkBoxCSV = new CheckBox();
      this.label1 = new Label();
      this.toolTip1 = new ToolTip(this.components);
      this.buttonSelect = new Button();
      this.buttonUnselect = new Button();
      this.groupBox2 = new GroupBox();
      this.labelPage = new Label();
      this.groupBox3 = new GroupBox();
      ((ISupportInitialize)this.dataGridView).BeginInit();
      this.contextMenuStrip.SuspendLayout();
      ((ISupportInitialize)this.dataGridView1).BeginInit();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.SuspendLayout();
      // 
      // cancelButton
      // 
      resources.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.toolTip1.SetToolTip(this.cancelButton, resources.GetString("cancelButton.ToolTip"));
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = DialogResult.OK;
      this.okButton.Name = "okButton";
      this.toolTip1.SetToolTip(this.okButton, resources.GetString("okButton.ToolTip"));
      this.okButton.UseVisualStyleBackColor = true;
      this.okButton.Click += new EventHandler(this.okButton_Click);
      // 
      // dataGridView
      // 
      resources.ApplyResources(this.dataGridView, "dataGridView");
      this.dataGridView.AllowDrop = true;
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToDeleteRows = false;
      this.dataGridView.AllowUserToResizeRows = false;
      this.dataGridView.BackgroundColor = SystemColors.Window;
      this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
        this.Column1,
        this.Column2,
        this.Column3,
        this.Column4,
        this.Column5});
      this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
      this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.NotSelectColumns = new int[] { 0 };
      this.dataGridView.RowHeadersVisible = false;
      this.dataGridView.RowsDownButton = this.downButton;
      this.dataGridView.RowsUpButton = this.upButton;
      this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.toolTip1.SetToolTip(this.dataGridView, resources.GetString("dataGridView.ToolTip"));
      this.dataGridView.NotSelectColumnCellClick += new DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
      this.dataGridView.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
      this.dataGridView.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
      this.dataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing_1);
      // 
      // Column1
      // 
      dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
      dataGridViewCellStyle1.NullValue = false;
      dataGridViewCellStyle1.SelectionBackColor = SystemColors.Window;
      dataGridViewCellStyle1.SelectionForeColor = SystemColors.WindowText;
      this.Column1.DefaultCellStyle = dataGridViewCellStyle1;
      this.Column1.FillWeight = 25F;
      resources.ApplyResources(this.Column1, "Column1");
      this.Column1.Name = "Column1";
      this.Column1.Resizable = DataGridViewTriState.True;
      // 
      // Column2
      // 
      this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      this.Column2.FillWeight = 50F;
      resources.ApplyResources(this.Column2, "Column2");
      this.Column2.Name = "Column2";
      this.Column2.ReadOnly = true;
      this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
      // 
      // Column3
      // 
      this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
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
      this.Column4.Resizable = DataGridViewTriState.False;
      this.Column4.SortMode = DataGridViewColumnSortMode.NotSortable;
      // 
      // Column5
      // 
      this.Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      this.Column5.DisplayStyleForCurrentCellOnly = true;
      this.Column5.FillWeight = 25F;
      resources.ApplyResources(this.Column5, "Column5");
      this.Column5.Name = "Column5";
      // 
      // contextMenuStrip
      // 
      resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
      this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
        this.selectAllToolStripMenuItem,
        this.unselectAllToolStripMenuItem});
      this.contextMenuStrip.Name = "contextMenuStrip";
      this.toolTip1.SetToolTip(this.contextMenuStrip, resources.GetString("contextMenuStrip.ToolTip"));
      this.contextMenuStrip.Opening += new CancelEventHandler(this.contextMenuStrip_Opening);
      // 
      // selectAllToolStripMenuItem
      // 
      resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
      this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
      this.selectAllToolStripMenuItem.Click += new EventHandler(this.selectAllToolStripMenuItem_Click);
      // 
      // unselectAllToolStripMenuItem
      // 
      resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
      this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
      this.unselectAllToolStripMenuItem.Click += new EventHandler(this.unselectAllToolStripMenuItem_Click);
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
      this.dataGridView1.BackgroundColor = SystemColors.Window;
      this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
        this.DataGridViewTextBoxColumnIndex,
        this.dataGridViewTextBoxColumn1});
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.RowHeadersVisible = false;
      this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.toolTip1.SetToolTip(this.dataGridView1, resources.GetString("dataGridView1.ToolTip"));
      this.dataGridView1.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
      // 
      // DataGridViewTextBoxColumnIndex
      // 
      this.DataGridViewTextBoxColumnIndex.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      this.DataGridViewTextBoxColumnIndex.FillWeight = 30F;
      resources.ApplyResources(this.DataGridViewTextBoxColumnIndex, "DataGridViewTextBoxColumnIndex");
      this.DataGridViewTextBoxColumnIndex.Name = "DataGridViewTextBoxColumnIndex";
      this.DataGridViewTextBoxColumnIndex.ReadOnly = true;
      this.DataGridViewTextBoxColumnIndex.Resizable = DataGridViewTriState.True;
      // 
      // dataGridViewTextBoxColumn1
      // 
      this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      this.dataGridViewTextBoxColumn1.FillWeight = 70F;
      resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
      this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
      // 
      // comboBoxWithHeadline1
      // 
      resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
      this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
      this.comboBoxWithHeadline1.Style = ValueBoxStyle.DropDownList;
      this.toolTip1.SetToolTip(this.comboBoxWithHeadline1, resources.GetString("comboBoxWithHeadline1.ToolTip"));
      this.comboBoxWithHeadline1.SelectedIndexChanged += new EventHandler(this.comboBoxWithHeadline1_SelectedIndexChanged);
      // 
      // buttonFileNew
      // 
      resources.ApplyResources(this.buttonFileNew, "buttonFileNew");
      this.buttonFileNew.Name = "buttonFileNew";
      this.toolTip1.SetToolTip(this.buttonFileNew, resources.GetString("buttonFileNew.ToolTip"));
      this.buttonFileNew.UseVisualStyleBackColor = true;
      this.buttonFileNew.Click += new EventHandler(this.buttonFileNew_Click);
      // 
      // buttonFileEdit
      // 
      resources.ApplyResources(this.buttonFileEdit, "buttonFileEdit");
      this.buttonFileEdit.Name = "buttonFileEdit";
      this.toolTip1.SetToolTip(this.buttonFileEdit, resources.GetString("buttonFileEdit.ToolTip"));
      this.buttonFileEdit.UseVisualStyleBackColor = true;
      this.buttonFileEdit.Click += new EventHandler(this.buttonFileEdit_Click);
      // 
      // buttonFileDel
      // 
      resources.ApplyResources(this.buttonFileDel, "buttonFileDel");
      this.buttonFileDel.Name = "buttonFileDel";
      this.toolTip1.SetToolTip(this.buttonFileDel, resources.GetString("buttonFileDel.ToolTip"));
      this.buttonFileDel.UseVisualStyleBackColor = true;
      this.buttonFileDel.Click += new EventHandler(this.buttonFileDel_Click);
      // 
      // buttonFileImp
      // 
      resources.ApplyResources(this.buttonFileImp, "buttonFileImp");
      this.buttonFileImp.Name = "buttonFileImp";
      this.toolTip1.SetToolTip(this.buttonFileImp, resources.GetString("buttonFileImp.ToolTip"));
      this.buttonFileImp.UseVisualStyleBackColor = true;
      this.buttonFileImp.Click += new EventHandler(this.buttonFileImp_Click);
      // 
      // buttonFileExp
      // 
      resources.ApplyResources(this.buttonFileExp, "buttonFileExp");
      this.buttonFileExp.Name = "buttonFileExp";
      this.toolTip1.SetToolTip(this.buttonFileExp, resources.GetString("buttonFileExp.ToolTip"));
      this.buttonFileExp.UseVisualStyleBackColor = true;
      this.buttonFileExp.Click += new EventHandler(this.buttonFileExp_Click);
      // 
      // buttonEdit
      // 
      resources.ApplyResources(this.buttonEdit, "buttonEdit");
      this.buttonEdit.Name = "buttonEdit";
      this.toolTip1.SetToolTip(this.buttonEdit, resources.GetString("buttonEdit.ToolTip"));
      this.buttonEdit.UseVisualStyleBackColor = true;
      this.buttonEdit.Click += new EventHandler(this.buttonEdit_Click);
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
      this.comboBoxCharset.Style = ValueBoxStyle.DropDownList;
      this.toolTip1.SetToolTip(this.comboBoxCharset, resources.GetString("comboBoxCharset.ToolTip"));
      // 
      // checkBoxCSV
      // 
      resources.ApplyResources(this.checkBoxCSV, "checkBoxCSV");
      this.checkBoxCSV.Name = "checkBoxCSV";
      this.toolTip1.SetToolTip(this.checkBoxCSV, resources.GetString("checkBoxCSV.ToolTip"));
      this.checkBoxCSV.UseVisualStyleBackColor = true;
      this.checkBoxCSV.CheckedChanged += new EventHandler(this.CheckBoxCSV_CheckedChanged);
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
      this.buttonSelect.Click += new EventHandler(this.buttonSelect_Click);
      // 
      // buttonUnselect
      // 
      resources.ApplyResources(this.buttonUnselect, "buttonUnselect");
      this.buttonUnselect.Name = "buttonUnselect";
      this.toolTip1.SetToolTip(this.buttonUnselect, resources.GetString("buttonUnselect.ToolTip"));
      this.buttonUnselect.UseVisualStyleBackColor = true;
      this.buttonUnselect.Click += new EventHandler(this.buttonUnselect_Click);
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
      // UnitChartDuctSaveDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.groupBox3);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.cancelButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UnitChartDuctSaveDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.FormClosing += new FormClosingEventHandler(this.UnitChartDuctSaveDialog_FormClosing);
      ((ISupportInitialize)this.dataGridView).EndInit();
      this.contextMenuStrip.ResumeLayout(false);
      ((ISupportInitialize)this.dataGridView1).EndInit();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.groupBox3.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    public bool DispExcel
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return false; }

      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
      }
    }

    /// <summary>
    /// Setting this raises CheckBoxCSV_CheckedChanged, which enables or disables the charset combo.
    /// </summary>
    public bool OutputCSV
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return checkBoxCSV.Checked; }
      [param: MarshalAs(UnmanagedType.U1)]
      set { checkBoxCSV.Checked = value; }
    }

    /// <summary>
    /// Null when no template is selected (SelectedIndex -1). Otherwise the selected combo item cast
    /// to FabricateTemplate.
    /// </summary>
    public FabricateTemplate CurrentTemplate
    {
      get
      {
        if (this.comboBoxWithHeadline1.SelectedIndex >= 0) {
          return (FabricateTemplate)this.comboBoxWithHeadline1.Items[this.comboBoxWithHeadline1.SelectedIndex];
        }

        return null;
      }
    }

    /// <summary>
    /// True only for index 0. With the default stored index of 1, UTF-8 is chosen.
    /// </summary>
    public bool IsShiftJIS
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return comboBoxCharset.SelectedIndex == 0; }
    }

    /// <summary>
    /// Raised from comboBoxWithHeadline1_SelectedIndexChanged, except on the selection change that
    /// follows a rename.
    /// </summary>
    public event EventHandler TemplateChanged;

    /// <summary>
    /// The reference is stored even when null. With null the grid is left as it was, and the OK
    /// click skips writing back. Rows are added in the dictionary's enumeration order.
    /// </summary>
    public void SetDataGridData(Dictionary<string, string> dic)
    {
      this.inputDic = dic;
      if (dic != null) {
        this.dataGridView1.Rows.Clear();
        foreach (string str in this.inputDic.Keys) {
          object[] objArray1 = new object[] { str, this.inputDic[str] };
          this.dataGridView1.Rows.Add(objArray1);
        }
      }
    }

    /// <summary>
    /// Adds one row per systematic that has at least one number, and keeps the SystematicDuct in
    /// the row's Tag. The start combo defaults to OutputMin if it is in the list, otherwise to the
    /// first number. The end combo defaults to OutputMax, otherwise to the last number. Example:
    /// numbers [3,5,8], OutputMin 4 and OutputMax 8 give start "3" and end "8".
    /// </summary>
    private void SetDataGridSystematics()
    {
      this.dataGridView.Rows.Clear();
      var systematics = this.systematics;
      // With no systematics the grid stays empty and both select buttons are disabled.
      if (systematics == null) {
        buttonSelect.Enabled = false;
        buttonUnselect.Enabled = false;
      }
      else {
        foreach (SystematicDuct ductSys in this.systematics.SystematicsDic.Values) {
          var numbers = ductSys.GetNumbers();
          // Systematics without numbers get no row, so every row's combos have at least one item.
          // CheckAll and UpdatePages index into those items.
          if (numbers.Count > 0) {
            var index = this.dataGridView.Rows.Add();
            if (index >= 0) {
              this.dataGridView.Rows[index].Cells[0].Value = ductSys.Output;
              this.dataGridView.Rows[index].Cells[1].Value = ductSys.Name;
              this.dataGridView.Rows[index].Cells[3].Value = "～";
              var cell3 = dataGridView.Rows[index].Cells[2] as DataGridViewComboBoxCell;
              foreach (var item in numbers) {
                // Items are stored as strings, so each cell value is also set as a string to match
                // an item. The OK click parses them back with ToInt16.
                cell3.Items.Add(item.ToString());
              }
              if (numbers.Contains(ductSys.OutputMin)) {
                var op = ductSys.OutputMin;
                cell3.Value = op.ToString();
              }
              else {
                var op = numbers[0];
                cell3.Value = op.ToString();
              }
              var cell5 = dataGridView.Rows[index].Cells[4] as DataGridViewComboBoxCell;
              foreach (var item in numbers) {
                cell5.Items.Add(item.ToString());
              }
              if (numbers.Contains(ductSys.OutputMax)) {
                var op = ductSys.OutputMax;
                cell5.Value = op.ToString();
              }
              else {
                var op = numbers[numbers.Count - 1];
                cell5.Value = op.ToString();
              }
              // The Tag lets the OK click write the choices back to this object whatever order the
              // rows are moved into.
              dataGridView.Rows[index].Tag = ductSys;
            }
          }
        }
        if (this.dataGridView.Rows.Count > 0) {
          this.dataGridView.Rows[0].Selected = true;
          buttonSelect.Enabled = true;
          buttonUnselect.Enabled = true;
        }
        else {
          buttonSelect.Enabled = false;
          buttonUnselect.Enabled = false;
        }
      }
    }

    /// <summary>
    /// True as soon as any row's checkbox is true. Column 0 values are set from Output, so the bool
    /// cast assumes a value is present in every row.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool IsEnableOK()
    {
      for (int i = 0; i < this.dataGridView.Rows.Count; i++) {
        if ((bool)this.dataGridView.Rows[i].Cells[0].Value) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Rebuilds the template combo with the system template first. A stored template number is used
    /// only if it lies between 1 and Count-1; otherwise index 0 is used. Example: a stored 5 with
    /// three items selects 0. An out-of-range charset index falls back to 1.
    /// </summary>
    private void SetTemplate()
    {
      this.comboBoxWithHeadline1.Items.Clear();
      this.comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemDuctUnitTemplate());
      this.customTemplates = FabricateTemplate.GetCustomDuctUnitTemplates();
      foreach (FabricateTemplate template in this.customTemplates) {
        this.comboBoxWithHeadline1.Items.Add(template);
      }
      // Assigning OutputCSV here also sets the charset combo's enabled state through its
      // CheckedChanged handler.
      OutputCSV = Parameters.GetBoolean("StaticSettings.Drawing.UnitChartDuctSaveDialog.CSV", true);
      int templateNo = Parameters.GetInt32("StaticSettings.Drawing.UnitChartDuctSaveDialog.TemplateNo", 0);
      if ((templateNo > 0) && (templateNo < this.comboBoxWithHeadline1.Items.Count)) {
        this.comboBoxWithHeadline1.SelectedIndex = templateNo;
      }
      else {
        this.comboBoxWithHeadline1.SelectedIndex = 0;
      }
      int ci = Parameters.GetInt32("StaticSettings.Drawing.UnitChartDuctSaveDialog.CharSetIndex", 1);
      if ((ci < 0) || comboBoxCharset.Items.Count <= ci) {
        ci = 1;
      }
      comboBoxCharset.SelectedIndex = ci;

    }

    /// <summary>
    /// Reruns the template selection handler, which refreshes the button states and raises
    /// TemplateChanged with a null sender and null arguments.
    /// </summary>
    private void ExcelClosed(object sender, EventArgs e)
    {
      this.comboBoxWithHeadline1_SelectedIndexChanged(null, null);
    }

    /// <summary>
    /// Checks every row and widens each range to its first and last combo item.
    /// </summary>
    private void CheckAll()
    {
      for (int i = 0; i < this.dataGridView.Rows.Count; i++) {
        this.dataGridView.Rows[i].Cells[0].Value = true;
        var numMin = this.dataGridView.Rows[i].Cells[2] as DataGridViewComboBoxCell;
        numMin.Value = numMin.Items[0];
        var numMax = this.dataGridView.Rows[i].Cells[4] as DataGridViewComboBoxCell;
        numMax.Value = numMax.Items[numMax.Items.Count - 1];
      }
    }

    /// <summary>
    /// Only clears the checkboxes and leaves each row's chosen range unchanged.
    /// </summary>
    private void UncheckAll()
    {
      for (int i = 0; i < this.dataGridView.Rows.Count; i++) {
        this.dataGridView.Rows[i].Cells[0].Value = false;
      }
    }

    /// <summary>
    /// Builds "name(directory)" and records it for DisplayNameToFileName. Example: "C:\t\a.reb"
    /// gives "a(C:\t)". A null or empty input gives "" and records nothing.
    /// </summary>
    private string FileNameToDisplayName(string fileName)
    {
      if (string.IsNullOrEmpty(fileName)) {
        return "";
      }
      var name = Path.GetFileNameWithoutExtension(fileName);
      name += "(" + Path.GetDirectoryName(fileName) + ")";
      filenames[name] = fileName;
      return name;
    }

    /// <summary>
    /// Returns "" for a null or empty name and for any name that FileNameToDisplayName has not
    /// recorded.
    /// </summary>
    private string DisplayNameToFileName(string displayName)
    {
      if (string.IsNullOrEmpty(displayName)) {
        return "";
      }
      if (filenames.ContainsKey(displayName)) {
        return filenames[displayName];
      }
      return "";
    }

    /// <summary>
    /// Makes every systematic row visible again and hides and clears label1.
    /// </summary>
    private void UpdateSystematicVisible()
    {
      for (int i = 0; i < this.dataGridView.Rows.Count; i++) {
        this.dataGridView.Rows[i].Visible = true;
      }
      this.label1.Visible = false;
      this.label1.Text = "";
    }

    /// <summary>
    /// Sums, over checked rows, the number of list entries from the start item to the end item
    /// inclusive, by list position, in either order. Example: items [1,2,4,7] with start "2" (index
    /// 1) and end "7" (index 3) add 3. Rows with an empty combo are skipped.
    /// </summary>
    private void UpdatePages()
    {
      int val = 0;
      for (int i = 0; i < this.dataGridView.Rows.Count; i++) {
        if ((bool)this.dataGridView.Rows[i].Cells[0].Value) {
          var numMin = this.dataGridView.Rows[i].Cells[2] as DataGridViewComboBoxCell;
          if (numMin.Items.Count == 0) continue;
          var minIndex = numMin.Items.IndexOf(numMin.Value);
          var numMax = this.dataGridView.Rows[i].Cells[4] as DataGridViewComboBoxCell;
          if (numMax.Items.Count == 0) continue;
          var maxIndex = numMax.Items.IndexOf(numMax.Value);
          val += Math.Abs(minIndex - maxIndex) + 1;
        }
      }
      labelPage.Text = string.Format("(页数 {0})", val);
    }

    /// <summary>
    /// Runs before the form closes, because okButton carries DialogResult.OK. Names from all rows,
    /// checked or not, go into arraySys in the current grid order, which the user can change by
    /// drag and drop or the arrow buttons. That array is passed to systematics.Sort.
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {
      if (this.systematics != null) {
        var arraySys = new string[this.dataGridView.Rows.Count];
        if (this.IsEnableOK()) {
          for (int i = 0; i < this.dataGridView.Rows.Count; i++) {
            if (dataGridView.Rows[i].Tag != null) {
              var ductSys = (SystematicDuct)dataGridView.Rows[i].Tag;
              // Rows that are hidden are never output, whatever their checkbox says.
              if (this.dataGridView.Rows[i].Visible) {
                ductSys.Output = (bool)this.dataGridView.Rows[i].Cells[0].Value;
              }
              else {
                ductSys.Output = false;
              }
              ductSys.OutputMin = StringConvert.ToInt16(this.dataGridView.Rows[i].Cells[2].Value.ToString());
              short max = StringConvert.ToInt16(this.dataGridView.Rows[i].Cells[4].Value.ToString());
              ductSys.OutputMax = max;
              var min = ductSys.OutputMin;
              // A reversed range is stored swapped. Example: start "8" and end "3" become
              // OutputMin 3 and OutputMax 8.
              if (min > max) {
                var buf = min; ductSys.OutputMin = max; ductSys.OutputMax = buf;
              }
            }
            arraySys[i] = this.dataGridView.Rows[i].Cells[1].Value.ToString();
          }
          this.systematics.Sort(arraySys);
        }
        else {
          // Shows an error and sets cancelClose, so FormClosing keeps the dialog open for another
          // try.
          ValleLia.Application.MessageBox.ShowError("请选择要输出系统");
          this.cancelClose = true;
        }
      }
      // Writes back the edited values whether or not the systematics check passed. A null cell
      // value is stored as "".
      if (this.inputDic != null) {
        for (int i = 0; i < this.dataGridView1.Rows.Count; i++) {
          var key = this.dataGridView1[0, i].Value.ToString();
          if (this.dataGridView1[1, i].Value != null) {
            this.inputDic[key] = this.dataGridView1[1, i].Value.ToString();
          }
          else {
            this.inputDic[key] = "";
          }
        }
      }
    }

    /// <summary>
    /// The close is cancelled once if the OK click asked for it. Settings and custom templates are
    /// saved for any result other than Cancel, including an OK whose close was just cancelled and
    /// the Abort set by buttonEdit_Click.
    /// </summary>
    private void UnitChartDuctSaveDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (this.cancelClose) {
        this.cancelClose = false;
        e.Cancel = true;
      }
      if (this.DialogResult != DialogResult.Cancel) {
        FabricateTemplate.SaveCustomDuctUnitTemplates(this.customTemplates);
        Parameters.set_Int32("StaticSettings.Drawing.UnitChartDuctSaveDialog.TemplateNo", this.comboBoxWithHeadline1.SelectedIndex);
        Parameters.set_Boolean("StaticSettings.Drawing.UnitChartDuctSaveDialog.CSV", OutputCSV);
        Parameters.set_Int32("StaticSettings.Drawing.UnitChartDuctSaveDialog.CharSetIndex", comboBoxCharset.SelectedIndex);
      }
    }

    /// <summary>
    /// Creates a custom template by copying the file of the base template picked in the dialog. The
    /// current template's name is preset in that dialog. The new template is appended to both the
    /// list and the combo, then selected, which raises TemplateChanged.
    /// </summary>
    private void buttonFileNew_Click(object sender, EventArgs e)
    {
      FabricateListupNewFileDialog dialog = new FabricateListupNewFileDialog(this.customTemplates, FabricateListupNewFileDialog.TemplateMode.DuctUnitChart);
      FabricateTemplate currentTemplate = this.CurrentTemplate;
      if (currentTemplate != null) {
        dialog.TemplateName = currentTemplate.Name;
      }
      if (ModalDialog.Show(dialog, this, "Cmd.UnitChartDuctSaveDialog.FabricateListupNewFileDialog.FormSize") == DialogResult.OK) {
        FabricateTemplate template = new FabricateTemplate();
        FabricateTemplate template3 = dialog.CurrentTemplate;
        if (template3 == null) {
          ValleLia.Application.MessageBox.ShowError("无法获取基本模版");
        }
        else if (!template.CreateNewDuctUnitTemplateFile(template3.FullPath)) {
          ValleLia.Application.MessageBox.ShowError("无法复制基本模版");
        }
        else {
          template.Name = dialog.NewName;
          this.customTemplates.Add(template);
          this.comboBoxWithHeadline1.Items.Add(template);
          this.comboBoxWithHeadline1.SelectedIndex = this.comboBoxWithHeadline1.Items.Count - 1;
        }
      }
    }

    /// <summary>
    /// Renames a custom template. The dialog receives the names of all other templates. The item is
    /// removed and reinserted at the same index. nameChanged is set before reselecting so that this
    /// selection does not raise TemplateChanged.
    /// </summary>
    private void buttonFileEdit_Click(object sender, EventArgs e)
    {
      FabricateTemplate currentTemplate = this.CurrentTemplate;
      if ((currentTemplate != null) && !currentTemplate.SystemTemplate) {
        List<string> priorItems = new List<string>();
        for (int i = 0; i < this.comboBoxWithHeadline1.Items.Count; i++) {
          if (i != this.comboBoxWithHeadline1.SelectedIndex) {
            priorItems.Add(this.comboBoxWithHeadline1.Items[i].ToString());
          }
        }
        FabricateListupEditNameDialog dialog = new FabricateListupEditNameDialog(priorItems);
        dialog.NewName = currentTemplate.Name;
        if (ModalDialog.Show(dialog, this) == DialogResult.OK) {
          currentTemplate.Name = dialog.NewName;
          int selectedIndex = this.comboBoxWithHeadline1.SelectedIndex;
          this.comboBoxWithHeadline1.Items.RemoveAt(selectedIndex);
          // If the renamed item was last, the index now equals Count, so it is appended instead of
          // inserted.
          if (selectedIndex < this.comboBoxWithHeadline1.Items.Count) {
            this.comboBoxWithHeadline1.Items.Insert(selectedIndex, currentTemplate);
          }
          else {
            this.comboBoxWithHeadline1.Items.Add(currentTemplate);
          }
          this.nameChanged = true;
          this.comboBoxWithHeadline1.SelectedIndex = selectedIndex;
        }
      }
    }

    /// <summary>
    /// Only for a custom template whose file exists. It sends an open command with the template
    /// path after a "|" separator. It then sets DialogResult to Abort, which closes the dialog, and
    /// FormClosing still saves settings.
    /// </summary>
    private void buttonEdit_Click(object sender, EventArgs e)
    {
      var currentTemplate = this.CurrentTemplate;
      if ((currentTemplate != null) && !currentTemplate.SystemTemplate && File.Exists(currentTemplate.FullPath)) {
        ValleLia.Application.MainForm.OnCommand("Main.OpenDocument.UnitChartTemplate" + "|" + currentTemplate.FullPath);
        this.DialogResult = DialogResult.Abort;
      }
    }

    /// <summary>
    /// After a Yes confirmation, deletes the template file, removes the template from the list and
    /// the combo, and falls back to the system template at index 0.
    /// </summary>
    private void buttonFileDel_Click(object sender, EventArgs e)
    {
      FabricateTemplate currentTemplate = this.CurrentTemplate;
      if ((currentTemplate != null) && (!currentTemplate.SystemTemplate && (ValleLia.Application.MessageBox.ShowInformationYesNo(string.Format("删除{0}，可以吗？", currentTemplate.Name), "模板删除") == DialogResult.Yes))) {
        currentTemplate.DeleteTemplateFile();
        this.customTemplates.Remove(currentTemplate);
        this.comboBoxWithHeadline1.Items.Remove(currentTemplate);
        this.comboBoxWithHeadline1.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Imports a file as a new custom template. The folder picked is stored for next time. The name
    /// dialog is prefilled with the file name without its extension and receives every current
    /// template name. The template is created by copying the chosen file.
    /// </summary>
    private void buttonFileImp_Click(object sender, EventArgs e)
    {
      OpenFileDialog dialog = new OpenFileDialog();
      dialog.InitialDirectory = Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
      dialog.Filter = "Rebro图形(*.reb)|*.reb";
      if (ValleLia.Application.Info.AcademicOption) {
        // With the academic option both "*.areb" and "*.reb" files are listed.
        dialog.Filter = dialog.Filter.Replace("*.reb", "*.areb;*.reb");
      }
      dialog.RestoreDirectory = true;
      dialog.Title = "读取文件";
      if (ValleLia.Application.ModalDialog.Show((System.Windows.Forms.CommonDialog)dialog) == DialogResult.OK) {
        Parameters.set_String("StaticSettings.Drawing.FabricateTemplate.OpenFolder", Path.GetDirectoryName(dialog.FileName));
        FabricateTemplate customTemplate = new FabricateTemplate();
        List<string> priorItems = new List<string>();
        for (int i = 0; i < this.comboBoxWithHeadline1.Items.Count; i++) {
          priorItems.Add(this.comboBoxWithHeadline1.Items[i].ToString());
        }
        FabricateListupEditNameDialog dialog2 = new FabricateListupEditNameDialog(priorItems);
        dialog2.NewName = Path.GetFileNameWithoutExtension(dialog.FileName);
        dialog2.Text = "读取文件";
        if (ValleLia.Application.ModalDialog.Show(dialog2, this) == DialogResult.OK) {
          customTemplate.Name = dialog2.NewName;
          if (!customTemplate.CreateNewDuctUnitTemplateFile(dialog.FileName)) {
            ValleLia.Application.MessageBox.ShowError("无法复制基本模版");
          }
          else {
            this.customTemplates.Add(customTemplate);
            this.comboBoxWithHeadline1.Items.Add(customTemplate);
            this.comboBoxWithHeadline1.SelectedIndex = this.comboBoxWithHeadline1.Items.Count - 1;
          }
        }
      }
    }

    /// <summary>
    /// Copies the current custom template's file to a user-chosen path. The default name includes
    /// today's date as yyMMdd and is made unique within the start folder. The extension is appended
    /// when the path does not already end with it, compared case-insensitively. Any copy exception
    /// shows an error.
    /// </summary>
    private void buttonFileExp_Click(object sender, EventArgs e)
    {
      FabricateTemplate currentTemplate = this.CurrentTemplate;
      if ((currentTemplate != null) && !currentTemplate.SystemTemplate) {
        string defaultExt;
        if (ValleLia.Application.Info.AcademicOption) {
          defaultExt = "areb";
        }
        else {
          defaultExt = "reb";
        }
        SaveFileDialog dialog = new SaveFileDialog();
        dialog.InitialDirectory = Parameters.GetDirectory("StaticSettings.Drawing.FabricateTemplate.OpenFolder");
        dialog.DefaultExt = defaultExt;
        // Replaces every lowercase "reb" in the filter. Example: "areb" gives the patterns
        // "(*.areb)|*.areb".
        dialog.Filter = "Rebro图形(*.reb)|*.reb".Replace("reb", defaultExt);
        dialog.RestoreDirectory = true;
        dialog.FileName = currentTemplate.Name;
        dialog.FileName = string.Format("风管构件图（{0}）- {1}", currentTemplate.Name, DateTime.Today.ToString("yyMMdd"));
        dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
        dialog.Title = "文件保存";
        if (ValleLia.Application.ModalDialog.Show((System.Windows.Forms.CommonDialog)dialog) == DialogResult.OK) {
          Parameters.set_String("StaticSettings.Drawing.FabricateTemplate.OpenFolder", Path.GetDirectoryName(dialog.FileName));
          string path = dialog.FileName;
          if (!path.ToLowerInvariant().EndsWith("." + defaultExt)) {
            path = path + "." + defaultExt;
          }
          try {
            FabricateTemplate.FileCopy(currentTemplate.FullPath, path);
          }
          catch (Exception) {
            ValleLia.Application.MessageBox.ShowError("无法保存至文件");
          }
        }
      }
    }

    /// <summary>
    /// The rename, delete, export and edit buttons are enabled only for a custom template.
    /// nameChanged is reset on every call, so it suppresses at most one event.
    /// </summary>
    private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
    {
      FabricateTemplate currentTemplate = this.CurrentTemplate;
      bool isCustom = true;
      if ((currentTemplate == null) || currentTemplate.SystemTemplate) {
        isCustom = false;
      }
      this.buttonFileEdit.Enabled = isCustom;
      this.buttonFileDel.Enabled = isCustom;
      this.buttonFileExp.Enabled = isCustom;
      this.buttonEdit.Enabled = isCustom;
      if (!this.nameChanged) {
        this.TemplateChanged?.Invoke(sender, e);
      }
      this.nameChanged = false;
    }

    /// <summary>
    /// Attached to the key/value grid. Removing before adding keeps a single subscription when the
    /// grid hands back the same editing control.
    /// </summary>
    private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      if (e.Control != null) {
        if (this.previewKeyDownDelegate == null) {
          this.previewKeyDownDelegate = new PreviewKeyDownEventHandler(this.dataGridViewEditing_PreviewKeyDown);
        }
        e.Control.PreviewKeyDown -= this.previewKeyDownDelegate;
        e.Control.PreviewKeyDown += this.previewKeyDownDelegate;
      }
    }

    /// <summary>
    /// When Home or End is pressed while the whole text is selected, the selection is dropped
    /// first, so the key moves the caret inside the text.
    /// </summary>
    private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      if ((e.KeyCode == Keys.Home) || (e.KeyCode == Keys.End)) {
        DataGridViewTextBoxEditingControl editingControl = this.dataGridView1.EditingControl as DataGridViewTextBoxEditingControl;
        if ((editingControl != null) && (editingControl.SelectionLength == editingControl.TextLength)) {
          editingControl.DeselectAll();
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
    /// Commits any pending cell edit before the menu's select or unselect commands change the rows.
    /// </summary>
    private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      this.dataGridView.EndEdit();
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
    /// When a checkbox on a selected row changes, the new value is copied to every other selected
    /// row. noEvent stops those assignments from re-entering this handler. Example: rows 1, 2 and 4
    /// are selected and row 2 is checked, so rows 1 and 4 become checked. Every handled change
    /// recounts the pages.
    /// </summary>
    private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      if (!noEvent) {
        if (e.RowIndex >= 0 && e.ColumnIndex == 0) {
          if (!this.dataGridView[e.ColumnIndex, e.RowIndex].Selected) {
            this.UpdatePages();
          }
          else {
            noEvent = true;
            var val = (bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
            for (int i = 0; i < this.dataGridView.SelectedRows.Count; i++) {
              if (this.dataGridView.SelectedRows[i].Index != e.RowIndex) {
                this.dataGridView.SelectedRows[i].Cells[0].Value = val;
              }
            }
            noEvent = false;
            this.UpdatePages();
          }
        }
        else {
          this.UpdatePages();
        }
      }
    }

    /// <summary>
    /// Toggles the checkbox on a single click. The current cell is first moved to column 1 of the
    /// same row, so the checkbox is not the current cell when its value is set. The scroll position
    /// is restored afterwards, because moving the current cell can scroll the grid.
    /// </summary>
    private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
    {
      if (e.RowIndex >= 0 && e.ColumnIndex == 0) {
        int firstRow = this.dataGridView.FirstDisplayedScrollingRowIndex;
        if ((this.dataGridView.CurrentCell != null) && (this.dataGridView.CurrentCell.ColumnIndex == 0)) {
          this.dataGridView.CurrentCell = this.dataGridView[1, this.dataGridView.CurrentCell.RowIndex];
        }
        var b = !(bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
        this.dataGridView[e.ColumnIndex, e.RowIndex].Value = b;
        this.dataGridView.FirstDisplayedScrollingRowIndex = firstRow;
      }
    }

    private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
    }

    /// <summary>
    /// Hooks the start and end combo editors of the systematics grid. Delegates for the same method
    /// compare equal, so the removal stops duplicate subscriptions on reused editors.
    /// </summary>
    private void dataGridView_EditingControlShowing_1(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      var comboBox = e.Control as DataGridViewComboBoxEditingControl;
      if (comboBox != null) {
        comboBox.SelectedIndexChanged -= new EventHandler(ComboBoxEditing_SelectedIndexChanged);
        comboBox.SelectedIndexChanged += new EventHandler(ComboBoxEditing_SelectedIndexChanged);
      }
    }
    /// <summary>
    /// Commits the choice at once, without waiting for the cell to lose focus, so the page count
    /// updates while the dropdown is still in use.
    /// </summary>
    private void ComboBoxEditing_SelectedIndexChanged(object sender, EventArgs e)
    {
      // コンボボックスのセルの値を更新する
      DataGridViewComboBoxEditingControl comboBox = sender as DataGridViewComboBoxEditingControl;
      if (comboBox != null && dataGridView.CurrentCell != null) {
        dataGridView.CurrentCell.Value = comboBox.SelectedItem;
      }
      UpdatePages();
    }

    /// <summary>
    /// The charset choice can be changed only while CSV output is on.
    /// </summary>
    private void CheckBoxCSV_CheckedChanged(object sender, EventArgs e)
    {
      comboBoxCharset.Enabled = OutputCSV;
    }
  }
}
