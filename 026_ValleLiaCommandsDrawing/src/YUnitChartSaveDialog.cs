/*
 * Runs a modal dialog in which the user picks which piping systems go into a unit chart, and sets
 * the chart's template and output options. The constructor reads saved settings into the check
 * boxes and combo boxes, then fills both views from the shared systematicList: a flat grid
 * (dataGridView) and a grouped three-state tree (treeView), which sit in the same place so that
 * only one is shown at a time. The numbering-type filters, the new/add mode and the chosen other
 * file all lead back to SetDataGridSystematics, SetTreeViewSystematics and
 * UpdateSystematicVisible. On OK, okButton_Click writes each system's Output flag, the list order
 * and the edited input values back into the caller's objects, and FormClosing saves the settings
 * under keys that start with FormParameterCategory. The noEvent and cancelClose flags carry state
 * between handlers: noEvent stops a rebuild from starting while another update is running, and
 * cancelClose keeps the form open after a failed check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;


namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ユニット図作図のためのフォーム
    /// </summary>
    public partial class YUnitChartSaveDialog : Form
    {
        /// <summary>
        /// 設定値のキーの接頭辞
        /// </summary>
        private const string FormParameterCategory = "StaticSettings.Drawing.UnitChartSaveDialog.";

        #region コントロール
        /// <summary>
        /// Holds the components created with a container (the context menu and the tool tip), so
        /// that Dispose releases them with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        /// <summary>
        /// Grid of systems. Column 0 is the output check, column 1 the system name and column 2 the
        /// numbering-type name. Each row's Tag is the YSystematic the row was built from.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private System.Windows.Forms.Label nameLabel;
        /// <summary>
        /// Name/value grid. Column 0 is a read-only key and column 1 is an editable value.
        /// okButton_Click copies its rows back into inputDic.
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
        private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumnIndex;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.CheckBox checkBoxCSV;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxCharset;
        private System.Windows.Forms.CheckBox checkBoxThermalInsulation;
        private System.Windows.Forms.CheckBox checkBoxPipeFabricate;
        private System.Windows.Forms.CheckBox checkBoxPipeUnit;
        private System.Windows.Forms.CheckBox checkBoxPipeGroup;
        private System.Windows.Forms.Label labelKind;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.CheckBox checkBoxUserPartsDisplay;
        private ValleLia.Forms.Controls.FlatButton minusButtonTreeView;
        private ValleLia.Forms.Controls.FlatButton plusButtonTreeview;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton radioButtonTree;
        private System.Windows.Forms.RadioButton radioButtonList;
        private ValleLia.Forms.Controls.ThreeStateCheckTreeViewEx treeView;
        #endregion

        /// <summary>
        /// 系統リスト
        /// </summary>
        private List<YSystematic> systematicList;
        /// <summary>
        /// 計器tagリスト
        /// </summary>
        private Dictionary<string,string> inputDic;
        /// <summary>
        /// キャンセルで閉じる時にxで閉じないようにする判定フラグ
        /// </summary>
        private bool cancelClose;
        /// <summary>
        /// ユニット図テンプレートリスト
        /// </summary>
        protected List<YFabricateTemplate> customTemplates;
        /// <summary>
        /// ユニット図のテンプレートの名前を変更したか
        /// </summary>
        private bool nameChanged = false;
        /// <summary>
        /// キーダウレスポンス
        /// </summary>
        private PreviewKeyDownEventHandler previewKeyDownDelegate = null;

        /// <summary>
        /// ファイル名(フルパス)-格納系統リストのコレクション。
        /// </summary>
        private Dictionary<string, List<string>> files;
        /// <summary>
        /// フルパス-ファイル名のコレクション。
        /// </summary>
        private Dictionary<string, string> filenames = new Dictionary<string, string>();
        /// <summary>
        /// 格納系統リスト-出力可能系統リスト
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> systematicNames;

        #region 作業
        /// <summary>
        /// Number of list rows hidden in the last UpdateSystematicVisible run in add mode. It is
        /// shown in label1 and is reset to 0 before each count.
        /// </summary>
        private int hideCount = 0;
        /// <summary>
        /// While true, the numbering-type check box handlers and dataGridView_CellValueChanged
        /// return at once. The constructor uses it to load saved check states without rebuilding
        /// the lists, and CellValueChanged uses it so that its own writes to other rows do not
        /// re-enter it.
        /// </summary>
        private bool noEvent = false;
        #endregion

        #region ツリー用
        /// <summary>
        /// 表示・非表示が切り替わった時に、新たに表示された分のチェック状態を保持しておくディクショナリ
        /// </summary>
        private Dictionary<string, bool> checkDic = new Dictionary<string, bool>();
        /// <summary>
        /// 表示・非表示が切り替わった時に、新たに表示された分の展開状態を保持しておくディクショナリ
        /// </summary>
        private Dictionary<string, bool> expandDic = new Dictionary<string, bool>();
        #endregion

        /// <summary>
        /// Row count passed to YUnitChartSaveDetailDialog and stored back when that dialog returns
        /// OK. The caller reads it after UnitChartLineInfoChanged is raised.
        /// </summary>
        public int UnitChartRowCount = 0;
        /// <summary>
        /// Row height exchanged with YUnitChartSaveDetailDialog in the same way as
        /// UnitChartRowCount.
        /// </summary>
        public double UnitChartRowHeight = 0.0;

        /// <summary>
        /// ユニット図作図のためのコンストラクタ。
        /// </summary>
        public YUnitChartSaveDialog(List<YSystematic> systematicList, Dictionary<string, List<string>> files, Dictionary<string, Dictionary<string, string>> systematicNames)
        {
            // The designer layout must exist before any control below is touched, and DPI font
            // scaling is applied to the finished form.
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // 主要アイコン（名前が決まっているもの）にイメージリストから引っ張ってきた画像を設定する
            string[] akey;
            // The arrow images come from the shared SmallImages list by key and override what the
            // designer set on the row-move buttons.
            akey = new string[] { "ArrowUp", "ArrowDown" };
            upButton.Image = SmallImages[akey[0]];
            downButton.Image = SmallImages[akey[1]];

            // These are the caller's own collections, not copies. Output flags and sort order
            // written later are seen by the caller after the dialog closes.
            this.files = files;
            this.systematicList = systematicList;
            this.systematicNames = systematicNames;

            nameChanged = false;

            noEvent = false;
            checkDic = new Dictionary<string, bool>();
            expandDic = new Dictionary<string, bool>();

            string key;
            // Every setting is read with a default, so a first run with nothing saved starts with
            // Overlap and UserPartsDisplay on and thermal-insulation takeover off.
            key = FormParameterCategory + "Overlap";
            Overlap = Parameters.GetBoolean(key, true);
            key = FormParameterCategory + "UserPartsDisplay";
            UserPartsDisplay = Parameters.GetBoolean(key, true);
            key = FormParameterCategory + "IsTakeOverThermalInsulation";
            IsTakeOverThermalInsulation = Parameters.GetBoolean(key, false);

            key = FormParameterCategory + "CreateNew";
            // The two mode radio buttons are set as exact opposites from one saved flag. SetFiles
            // may force new mode again later if there is no other file to add to.
            radioButtonNew.Checked = Parameters.GetBoolean(key, true);
            radioButtonAdd.Checked = !radioButtonNew.Checked;

            key = FormParameterCategory + "ListMode";
            // List mode is the default. The tree is sized and moved onto the grid's bounds so that
            // RadioButtonList_CheckedChanged can swap the two controls in the same place.
            radioButtonList.Checked = Parameters.GetBoolean(key, true);
            radioButtonTree.Checked = !radioButtonList.Checked;
            // 表示の切り替え
            System.Drawing.Size size = this.dataGridView.Size;
            this.treeView.Size = size;
            System.Drawing.Point point = this.dataGridView.Location;
            this.treeView.Location = point;

            key = FormParameterCategory + "NumberText";
            NumberText = Parameters.GetBoolean(key, true);

            // Under the academic option the measure output is forced off and its check box is
            // disabled, so no saved value can turn it on.
            if (Info.AcademicOption)
            {
                Measure = false;
                checkBoxMeasure.Enabled = false;
            }
            else
            {
                key = FormParameterCategory + "Measure";
                Measure = Parameters.GetBoolean(key, true);
            }

            key = FormParameterCategory + "Valve";
            Valve = Parameters.GetBoolean(key, true);
            key = FormParameterCategory + "Joint";
            Joint = Parameters.GetBoolean(key, true);
            key = FormParameterCategory + "Flange";
            Flange = Parameters.GetBoolean(key, true);
            key = FormParameterCategory + "Packing";
            Packing = Parameters.GetBoolean(key, true);

            // Applies the new/add layout for the mode restored above: visible controls, group box
            // caption and system visibility. At this point the combo boxes and the grid are still
            // empty.
            radioButtonAdd_CheckedChanged(this, null);

            // The three numbering-type check boxes are loaded with noEvent set. Their
            // CheckedChanged handlers then skip the rebuild, because the lists are built once
            // further down.
            noEvent = true;
            key = FormParameterCategory + "PipeFabricate";
            checkBoxPipeFabricate.Checked = Parameters.GetBoolean(key, true);
            key = FormParameterCategory + "PipeUnit";
            checkBoxPipeUnit.Checked = Parameters.GetBoolean(key, true);
            key = FormParameterCategory + "PipeGroup";
            checkBoxPipeGroup.Checked = Parameters.GetBoolean(key, true);
            noEvent = false;

            key = "CharacterCodeSet";
            // The character set list comes from the application's "CharacterCodeSet" value list.
            // SetTemplate later replaces this first selection with the saved index.
            comboBoxCharset.Items.AddRange(ValleLia.Application.ValueLists[key]);
            comboBoxCharset.SelectedIndex = 0;

            // コンボボックス内リスト表示
            SetTemplate();
            // SetTemplate must run before SetFiles and the list builds, because it restores the
            // template selection that comboBoxWithHeadline1_SelectedIndexChanged and the detail
            // button depend on.
            SetFiles();
            // リスト表示
            foreach (YSystematic sys in systematicList)
                sys.Output = true;
            // Both views are filled from the same list. The tree is rebuilt again inside
            // UpdateSystematicVisible, which then applies the other-file hiding to both views.
            SetDataGridSystematics();
            SetTreeViewSystematics();

            // 他図面から取り込むの場合はファイルからコンボボックスを絞り込み
            UpdateSystematicVisible();

            // Called by hand so that the grid or the tree is shown to match the restored list/tree
            // mode even when no CheckedChanged fired.
            RadioButtonList_CheckedChanged(null, null);
        }

        /// <summary>
        /// Releases the container-held components before the base Form dispose. Controls added to
        /// the form are disposed by the base class.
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
        /// Builds every control, applies localized text, sizes and positions from the form's
        /// resources, wires all event handlers used below, and adds the controls to the form
        /// between SuspendLayout and ResumeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YUnitChartSaveDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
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
            this.checkBoxPipeFabricate = new System.Windows.Forms.CheckBox();
            this.checkBoxPipeUnit = new System.Windows.Forms.CheckBox();
            this.checkBoxPipeGroup = new System.Windows.Forms.CheckBox();
            this.labelKind = new System.Windows.Forms.Label();
            this.checkBoxUserPartsDisplay = new System.Windows.Forms.CheckBox();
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
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // cancelButton
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // okButton
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // dataGridView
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
            this.dataGridView.NotSelectColumns = new int[] { 0 };
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
            this.dataGridView.CurrentCellChanged += new System.EventHandler(this.dataGridView_CurrentCellChanged);
            // Column1
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.NullValue = false;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.Column1.DefaultCellStyle = dataGridViewCellStyle1;
            this.Column1.FillWeight = 25F;
            this.Column1.Frozen = true;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // Column2
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column2.FillWeight = 75F;
            this.Column2.Frozen = true;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // Column3
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // contextMenuStrip
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.selectAllToolStripMenuItem,
                this.unselectAllToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // selectAllToolStripMenuItem
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // unselectAllToolStripMenuItem
            this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
            resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
            this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.unselectAllToolStripMenuItem_Click);
            // downButton
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            // upButton
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // dataGridView1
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
            // DataGridViewTextBoxColumnIndex
            this.DataGridViewTextBoxColumnIndex.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.DataGridViewTextBoxColumnIndex.FillWeight = 30F;
            resources.ApplyResources(this.DataGridViewTextBoxColumnIndex, "DataGridViewTextBoxColumnIndex");
            this.DataGridViewTextBoxColumnIndex.Name = "DataGridViewTextBoxColumnIndex";
            this.DataGridViewTextBoxColumnIndex.ReadOnly = true;
            this.DataGridViewTextBoxColumnIndex.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // dataGridViewTextBoxColumn1
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.FillWeight = 70F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // comboBoxWithHeadline1
            resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
            this.comboBoxWithHeadline1.MaxLength = 32766;
            this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
            this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline1_SelectedIndexChanged);
            // buttonFileNew
            resources.ApplyResources(this.buttonFileNew, "buttonFileNew");
            this.buttonFileNew.Name = "buttonFileNew";
            this.buttonFileNew.UseVisualStyleBackColor = true;
            this.buttonFileNew.Click += new System.EventHandler(this.buttonFileNew_Click);
            // buttonFileEdit
            resources.ApplyResources(this.buttonFileEdit, "buttonFileEdit");
            this.buttonFileEdit.Name = "buttonFileEdit";
            this.buttonFileEdit.UseVisualStyleBackColor = true;
            this.buttonFileEdit.Click += new System.EventHandler(this.buttonFileEdit_Click);
            // buttonFileDel
            resources.ApplyResources(this.buttonFileDel, "buttonFileDel");
            this.buttonFileDel.Name = "buttonFileDel";
            this.buttonFileDel.UseVisualStyleBackColor = true;
            this.buttonFileDel.Click += new System.EventHandler(this.buttonFileDel_Click);
            // buttonFileImp
            resources.ApplyResources(this.buttonFileImp, "buttonFileImp");
            this.buttonFileImp.Name = "buttonFileImp";
            this.buttonFileImp.UseVisualStyleBackColor = true;
            this.buttonFileImp.Click += new System.EventHandler(this.buttonFileImp_Click);
            // buttonFileExp
            resources.ApplyResources(this.buttonFileExp, "buttonFileExp");
            this.buttonFileExp.Name = "buttonFileExp";
            this.buttonFileExp.UseVisualStyleBackColor = true;
            this.buttonFileExp.Click += new System.EventHandler(this.buttonFileExp_Click);
            // buttonEdit
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // checkBoxOverlap
            resources.ApplyResources(this.checkBoxOverlap, "checkBoxOverlap");
            this.checkBoxOverlap.Name = "checkBoxOverlap";
            this.checkBoxOverlap.UseVisualStyleBackColor = true;
            // radioButtonNew
            resources.ApplyResources(this.radioButtonNew, "radioButtonNew");
            this.radioButtonNew.Name = "radioButtonNew";
            this.radioButtonNew.TabStop = true;
            this.radioButtonNew.UseVisualStyleBackColor = true;
            // radioButtonAdd
            resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
            this.radioButtonAdd.Name = "radioButtonAdd";
            this.radioButtonAdd.TabStop = true;
            this.radioButtonAdd.UseVisualStyleBackColor = true;
            this.radioButtonAdd.CheckedChanged += new System.EventHandler(this.radioButtonAdd_CheckedChanged);
            // groupBox1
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
            // comboBoxCharset
            resources.ApplyResources(this.comboBoxCharset, "comboBoxCharset");
            this.comboBoxCharset.MaxLength = 32766;
            this.comboBoxCharset.Name = "comboBoxCharset";
            this.comboBoxCharset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // checkBoxCSV
            resources.ApplyResources(this.checkBoxCSV, "checkBoxCSV");
            this.checkBoxCSV.Name = "checkBoxCSV";
            this.checkBoxCSV.UseVisualStyleBackColor = true;
            this.checkBoxCSV.CheckedChanged += new System.EventHandler(this.checkBoxCSV_CheckedChanged);
            // buttonDetail
            resources.ApplyResources(this.buttonDetail, "buttonDetail");
            this.buttonDetail.Name = "buttonDetail";
            this.buttonDetail.UseVisualStyleBackColor = true;
            this.buttonDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // comboBoxWithUnitOtherDB
            resources.ApplyResources(this.comboBoxWithUnitOtherDB, "comboBoxWithUnitOtherDB");
            this.comboBoxWithUnitOtherDB.BoxOnly = true;
            this.comboBoxWithUnitOtherDB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithUnitOtherDB.MaxLength = 32766;
            this.comboBoxWithUnitOtherDB.Name = "comboBoxWithUnitOtherDB";
            this.comboBoxWithUnitOtherDB.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithUnitOtherDB.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithUnitOtherDB_SelectedIndexChanged);
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // buttonSelect
            resources.ApplyResources(this.buttonSelect, "buttonSelect");
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // buttonUnselect
            resources.ApplyResources(this.buttonUnselect, "buttonUnselect");
            this.buttonUnselect.Name = "buttonUnselect";
            this.buttonUnselect.UseVisualStyleBackColor = true;
            this.buttonUnselect.Click += new System.EventHandler(this.buttonUnselect_Click);
            // groupBox2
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
            // checkBoxPacking
            resources.ApplyResources(this.checkBoxPacking, "checkBoxPacking");
            this.checkBoxPacking.Name = "checkBoxPacking";
            this.checkBoxPacking.UseVisualStyleBackColor = true;
            // checkBoxFlange
            resources.ApplyResources(this.checkBoxFlange, "checkBoxFlange");
            this.checkBoxFlange.Name = "checkBoxFlange";
            this.checkBoxFlange.UseVisualStyleBackColor = true;
            // checkBoxJoint
            resources.ApplyResources(this.checkBoxJoint, "checkBoxJoint");
            this.checkBoxJoint.Name = "checkBoxJoint";
            this.checkBoxJoint.UseVisualStyleBackColor = true;
            // checkBoxValve
            resources.ApplyResources(this.checkBoxValve, "checkBoxValve");
            this.checkBoxValve.Name = "checkBoxValve";
            this.checkBoxValve.UseVisualStyleBackColor = true;
            // buttonSetting
            resources.ApplyResources(this.buttonSetting, "buttonSetting");
            this.buttonSetting.ButtonImageKey = "Main.LocalSettings";
            this.buttonSetting.FlatStyle = false;
            this.buttonSetting.Name = "buttonSetting";
            this.buttonSetting.ShowImage = true;
            this.buttonSetting.ButtonClick += new System.EventHandler(this.buttonSetting_Click);
            // checkBoxMeasure
            resources.ApplyResources(this.checkBoxMeasure, "checkBoxMeasure");
            this.checkBoxMeasure.Name = "checkBoxMeasure";
            this.checkBoxMeasure.UseVisualStyleBackColor = true;
            // checkBoxNumber
            resources.ApplyResources(this.checkBoxNumber, "checkBoxNumber");
            this.checkBoxNumber.Name = "checkBoxNumber";
            this.checkBoxNumber.UseVisualStyleBackColor = true;
            // checkBoxThermalInsulation
            resources.ApplyResources(this.checkBoxThermalInsulation, "checkBoxThermalInsulation");
            this.checkBoxThermalInsulation.Name = "checkBoxThermalInsulation";
            this.checkBoxThermalInsulation.UseVisualStyleBackColor = true;
            // checkBoxPipeFabricate
            resources.ApplyResources(this.checkBoxPipeFabricate, "checkBoxPipeFabricate");
            this.checkBoxPipeFabricate.Name = "checkBoxPipeFabricate";
            this.checkBoxPipeFabricate.UseVisualStyleBackColor = true;
            this.checkBoxPipeFabricate.CheckedChanged += new System.EventHandler(this.CheckBoxPipeFabricate_CheckedChanged);
            // checkBoxPipeUnit
            resources.ApplyResources(this.checkBoxPipeUnit, "checkBoxPipeUnit");
            this.checkBoxPipeUnit.Name = "checkBoxPipeUnit";
            this.checkBoxPipeUnit.UseVisualStyleBackColor = true;
            this.checkBoxPipeUnit.CheckedChanged += new System.EventHandler(this.CheckBoxPipeUnit_CheckedChanged);
            // checkBoxPipeGroup
            resources.ApplyResources(this.checkBoxPipeGroup, "checkBoxPipeGroup");
            this.checkBoxPipeGroup.Name = "checkBoxPipeGroup";
            this.checkBoxPipeGroup.UseVisualStyleBackColor = true;
            this.checkBoxPipeGroup.CheckedChanged += new System.EventHandler(this.CheckBoxPipeGroup_CheckedChanged);
            // labelKind
            resources.ApplyResources(this.labelKind, "labelKind");
            this.labelKind.Name = "labelKind";
            // checkBoxUserPartsDisplay
            resources.ApplyResources(this.checkBoxUserPartsDisplay, "checkBoxUserPartsDisplay");
            this.checkBoxUserPartsDisplay.Name = "checkBoxUserPartsDisplay";
            this.checkBoxUserPartsDisplay.UseVisualStyleBackColor = true;
            // minusButtonTreeView
            resources.ApplyResources(this.minusButtonTreeView, "minusButtonTreeView");
            this.minusButtonTreeView.ButtonImageKey = "FolderMinus";
            this.minusButtonTreeView.FlatStyle = false;
            this.minusButtonTreeView.Name = "minusButtonTreeView";
            this.minusButtonTreeView.ShowImage = true;
            this.minusButtonTreeView.ShowText = false;
            this.minusButtonTreeView.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButtonTreeView.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // plusButtonTreeview
            resources.ApplyResources(this.plusButtonTreeview, "plusButtonTreeview");
            this.plusButtonTreeview.ButtonImageKey = "FolderPlus";
            this.plusButtonTreeview.FlatStyle = false;
            this.plusButtonTreeview.Name = "plusButtonTreeview";
            this.plusButtonTreeview.ShowImage = true;
            this.plusButtonTreeview.ShowText = false;
            this.plusButtonTreeview.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButtonTreeview.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // panel
            this.panel.Controls.Add(this.label2);
            this.panel.Controls.Add(this.radioButtonTree);
            this.panel.Controls.Add(this.radioButtonList);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            this.panel.TabStop = true;
            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // radioButtonTree
            resources.ApplyResources(this.radioButtonTree, "radioButtonTree");
            this.radioButtonTree.Name = "radioButtonTree";
            this.radioButtonTree.TabStop = true;
            this.radioButtonTree.UseVisualStyleBackColor = true;
            // radioButtonList
            resources.ApplyResources(this.radioButtonList, "radioButtonList");
            this.radioButtonList.Name = "radioButtonList";
            this.radioButtonList.TabStop = true;
            this.radioButtonList.UseVisualStyleBackColor = true;
            this.radioButtonList.CheckedChanged += new System.EventHandler(this.RadioButtonList_CheckedChanged);
            // treeView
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
            // YUnitChartSaveDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.minusButtonTreeView);
            this.Controls.Add(this.plusButtonTreeview);
            this.Controls.Add(this.checkBoxUserPartsDisplay);
            this.Controls.Add(this.labelKind);
            this.Controls.Add(this.checkBoxPipeGroup);
            this.Controls.Add(this.checkBoxPipeUnit);
            this.Controls.Add(this.checkBoxPipeFabricate);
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
            this.Name = "YUnitChartSaveDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UnitChartSaveDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		public bool IsListMode
		{
			// True when the grid view is active. The check, same-name and OK methods read the grid
			// in that case and the tree otherwise.
			get { return this.radioButtonList.Checked; }
		}
	    public bool DispExcel
	    {
		    get
		    {
			    // Always reports false. The setter accepts a value and keeps nothing.
			    return false;
		    }
		    set
		    {}
	    }
		/// <summary>
		/// 現在のユニット図テンプレートを取得します。
		/// </summary>
		public YFabricateTemplate CurrentTemplate
		{
			get 
			{
				// Null when the combo box has no selection or the selected item is not a
				// YFabricateTemplate. Callers check for null before they use it.
				if (this.comboBoxWithHeadline1.SelectedIndex >= 0)
					return this.comboBoxWithHeadline1.Items[this.comboBoxWithHeadline1.SelectedIndex] as YFabricateTemplate;
				return null;
			}
		}
		/// <summary>
		/// 室外機の重なりチェック判定フラグを設定または取得します。
		/// </summary>
		public bool Overlap
		{
			get { return this.checkBoxOverlap.Checked; }
			set { this.checkBoxOverlap.Checked = value; }
		}

        public bool UserPartsDisplay
        {
            get { return this.checkBoxUserPartsDisplay.Checked; }
            set { this.checkBoxUserPartsDisplay.Checked = value; }
        }

        public bool IsTakeOverThermalInsulation
        {
            get { return this.checkBoxThermalInsulation.Checked; }
            set { this.checkBoxThermalInsulation.Checked = value; }
        }

		/// <summary>
		/// 他からのファイルで作成する？
		/// </summary>
		public bool AddOtherDB
		{
			// True only when add mode is checked and the add radio button is enabled. SetFiles
			// disables that button when no other file exists, so a saved add-mode setting cannot
			// take effect without a file.
			get { return this.radioButtonAdd.Enabled && this.radioButtonAdd.Checked; }
		}
		/// <summary>
		/// 他からのファイルで作成する場合に指定したファイル名を取得します。
		/// </summary>
		public string OtherDBFilename
		{
			// Maps the combo text back to the full path through the filenames map. The result is
			// "" when the text is empty or was never produced by FileNameToDisplayName.
			get { return this.DisplayNameToFileName(this.comboBoxWithUnitOtherDB.Text); }
		}
		/// <summary>
		/// 番号印刷のON/OFF
		/// </summary>
		public bool NumberText
		{
			get { return this.checkBoxNumber.Checked; }
			set { this.checkBoxNumber.Checked = value; }
		}
		/// <summary>
		/// 距離/単管印刷のON/OFF
		/// </summary>
		public bool Measure
		{
			get { return this.checkBoxMeasure.Checked; }
			set { this.checkBoxMeasure.Checked = value; }
		}
		/// <summary>
		/// バルブのON/OFF
		/// </summary>
		public bool Valve
		{
			get { return this.checkBoxValve.Checked; }
			set { this.checkBoxValve.Checked = value; }
		}
		/// <summary>
		/// 継手のON/OFF
		/// </summary>
		public bool Joint
		{
			get { return this.checkBoxJoint.Checked; }
			set { this.checkBoxJoint.Checked = value; }
		}
		/// <summary>
		/// フランジのON/OFF
		/// </summary>
		public bool Flange
		{
			get { return this.checkBoxFlange.Checked; }
			set { this.checkBoxFlange.Checked = value; }
		}
		/// <summary>
		/// パッキンのON/OFF
		/// </summary>
		public bool Packing
		{
			get { return this.checkBoxPacking.Checked; }
			set { this.checkBoxPacking.Checked = value; }
		}
        /// <summary>
        /// 熱絶縁ON/OFF
        /// </summary>
        public bool ThermalInsulation
        {
            get { return this.checkBoxThermalInsulation.Checked; }
            set { this.checkBoxThermalInsulation.Checked = value; }
        }
		/// <summary>
		/// 種類名出力(CSV)
		/// </summary>
		public bool OutputCSV
		{
			get { return this.checkBoxCSV.Checked; }
			set { this.checkBoxCSV.Checked = value; }
		}
		/// <summary>
		/// CSV保存で利用する文字コードを取得します。
		/// </summary>
		public Encoding CharacterCodeForCSV
		{
			get
			{
				// The selected item's Value is passed to Encoding.GetEncoding as an encoding name.
				// The result is null when the selected item is not a ValueListItem.
				ValueListItem vli = comboBoxCharset.Items[comboBoxCharset.SelectedIndex] as ValueListItem;
				if (vli == null)
					return null;
                return Encoding.GetEncoding(vli.Value.ToString());
            }
        }

        #region Event
        /// <summary>
        /// テンプレートが変更されたイベント
        /// </summary>
        public event EventHandler TemplateChanged;

        /// <summary>
        /// 表示内容が変更されたイベント
        /// </summary>
        public event EventHandler UnitChartLineInfoChanged;

        #endregion

        /// <summary>
        ///  ユニット図書き出し情報をDataGridViewにセットする。
        /// </summary>
        /// <param name="dic">ユニット図書き出し情報のDictionary</param>
        public void SetDataGridData(Dictionary<string, string> dic)
        {
            // The dictionary is kept by reference and okButton_Click later writes the edited
            // values into it, so the caller reads the results from its own object. A null argument
            // clears inputDic but leaves the grid rows as they were.
            inputDic = dic;
            if (dic != null)
            {
                dataGridView1.Rows.Clear();
                // Rows are added in the dictionary's enumeration order, one row per key, with the
                // key in the read-only first column.
                foreach (string name in inputDic.Keys)
                {
                    object[] values = new object[2];
                    values[0] = name;
                    values[1] = inputDic[name];
                    dataGridView1.Rows.Add(values);
                }
            }
        }
        /// <summary>
        /// リスト表示の時のデータをセットする。
        /// </summary>
        private void SetDataGridSystematics()
        {
            // Before clearing, the current row order is saved as the name plus the numbering-type
            // key. A reorder made with the up/down buttons or by drag and drop is then written
            // into systematicList and survives the rebuild.
            if (dataGridView.Rows.Count > 0)
            {
                // 以前の順番を保持
                string[] nameList = new string[dataGridView.Rows.Count];
                for (int f = 0; f < dataGridView.Rows.Count; f++)
                {
                    string type = "";
                    if (dataGridView.Rows[f].Tag != null)
                    {
                        // The dictionary key suffix tells apart two systems of the same name with
                        // different numbering types. A row without a Tag gets no suffix.
                        type = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(((YSystematic)(dataGridView.Rows[f].Tag)).NumberingType);
                    }
                    nameList[f] = dataGridView.Rows[f].Cells[1].Value.ToString() + type;
                }
                // Reorders systematicList in place to match the grid. The rebuild below then emits
                // rows in that order.
                YSystematics.Sort(this.systematicList, false, nameList);
            }
            
            this.dataGridView.Rows.Clear();

            List<YSystematic> systematicList_dg = this.systematicList;
            if (systematicList_dg != null)
            {
                int cnt = 0;
                foreach (YSystematic sys in systematicList_dg)
                {

                    // How the filters combine: Pipe systems are hidden when the pipe-fabricate box
                    // is off, PipeUnit systems when the pipe-unit box is off, Group systems when
                    // the group box is off, and NONE systems only when both the fabricate and unit
                    // boxes are off. For example, fabricate off with unit on hides Pipe and keeps
                    // NONE.
                    if (false == checkBoxPipeFabricate.Checked)
                    {
                        if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Pipe == sys.NumberingType) // 配管加工
                            continue;
                        if (false == checkBoxPipeUnit.Checked)
                        {
                            if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.NONE == sys.NumberingType) // NONE
                                continue;
                        }
                    }
                    if (false == checkBoxPipeUnit.Checked)
                    {
                        if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeUnit == sys.NumberingType) // ユニット図
                            continue;
                        if (false == checkBoxPipeFabricate.Checked)
                        {
                            if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.NONE == sys.NumberingType) // NONE
                                continue;
                        }
                    }
                    if (false == checkBoxPipeGroup.Checked)
                    {
                        if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group == sys.NumberingType) // グループ
                            continue;
                    }
                    // The first cell takes the system's current Output, so a rebuild keeps each
                    // system's check even after the rows were cleared.
                    object[] value =
                    {
                        sys.Output,
                        sys.Name,
                        ValleLia.Entities.Facility.YFabricateData.GetNumberingTypeName(sys.NumberingType)
                    };
                    // Rows.Add returns the new row's index. The Tag links the row back to its
                    // system for the check, OK and hide handling.
                    int ins = dataGridView.Rows.Add(value);
                    if (ins >=0)
                    {
                        dataGridView.Rows[ins].Tag = sys;
                    }

                    cnt++;
                    // cnt counts only the rows that were added. Under the academic option the loop
                    // stops after the third added row, so at most three systems are listed.
                    if (Info.AcademicOption && cnt > 2)
                        break;
                }

                // The first row is selected after each rebuild. The select/unselect-all buttons
                // are enabled only when at least one row exists.
                if (dataGridView.Rows.Count > 0)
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
        }

        /// <summary>
        /// ツリー表示の時のデータをセットする。
        /// </summary>
        private void SetTreeViewSystematics()
        {
            // 表示状態を記録する
            foreach (TreeNode node in treeView.Nodes)
            {
                // The expand state of each top-level node and the check state of each child are
                // saved by node Name. The dictionaries are never cleared, so a node that is
                // filtered out and later shown again gets back its last state.
                if (!this.expandDic.ContainsKey(node.Name))
                    this.expandDic.Add(node.Name, node.IsExpanded);
                else
                    this.expandDic[node.Name] = node.IsExpanded;
                foreach (TreeNode node2 in node.Nodes)
                {
                    if (!this.checkDic.ContainsKey(node2.Name))
                        this.checkDic.Add(node2.Name, treeView.IsCheckBoxChecked(node2));
                    else
                        this.checkDic[node2.Name] = treeView.IsCheckBoxChecked(node2);
                }
            }

            // この並び順は保持する
            string[] systematicNameList = YSystematics.GetOrder(this.systematicList);

            // 初期化
            systematicList.Sort(YSystematics.CompareSystematics);
            // Sorting with CompareSystematics brings systems that share a base name next to each
            // other before the groups are built. The order captured just before this is restored
            // after the build, so the list view's order is not changed by the tree.
            treeView.Nodes.Clear();

            // 分類して格納する
            List<YSystematic> systematicList_tv = this.systematicList;
            if (systematicList_tv != null)
            {
                // BeginUpdate/EndUpdate stop the control from repainting while many nodes are
                // added.
                treeView.BeginUpdate();

                TreeNode parent = null;

                int cnt = 0;
                foreach (YSystematic sys in systematicList_tv)
                {
                    if (false == checkBoxPipeFabricate.Checked)
                    {
                        if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Pipe == sys.NumberingType) // 配管加工
                            continue;
                        if (false == checkBoxPipeUnit.Checked)
                        {
                            if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.NONE == sys.NumberingType) // NONE
                                continue;
                        }
                    }
                    if (false == checkBoxPipeUnit.Checked)
                    {

                        if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeUnit == sys.NumberingType) // ユニット図
                            continue;
                        if (false == checkBoxPipeFabricate.Checked)
                        {
                            if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.NONE == sys.NumberingType) // NONE
                                continue;
                        }
                    }
                    if (false == checkBoxPipeGroup.Checked)
                    {
                        if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group == sys.NumberingType) // グループ
                            continue;
                    }

                    // For every type except Pipe, the text after the last '-' is cut off to form
                    // the group name. For example, "A-1" and "A-2" of one type share the parent
                    // "A(type)", while a Pipe system "A-1" keeps its full name.
                    string name = sys.Name;
                    if (sys.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Pipe) // 配管加工以外
                    {
                        // [-nnn]を切り取る⇒単間系統に付加
                        if (name.Contains("-"))
                            name = sys.Name.Substring(0, name.LastIndexOf("-"));
                    }
                    // 分類はカッコ書き
                    string type = ValleLia.Entities.Facility.YFabricateData.GetNumberingTypeName(sys.NumberingType);
                    // The type name in brackets keeps groups of different numbering types apart
                    // when their base names are the same.
                    if (!string.IsNullOrEmpty(type))
                        name += "(" + type + ")";

                    // Looks for an existing parent by Name with a linear scan over the top-level
                    // nodes. When none is found, a new parent is created holding this first child.
                    parent = null;
                    foreach (TreeNode refnode in treeView.Nodes)
                    {
                        if (refnode.Name == name)
                        {
                            parent = refnode;
                            break;
                        }
                    }
                    if (parent == null)
                    {
                        parent = new TreeNode();
                        parent.Text = name;
                        parent.Name = name;
                        treeView.Nodes.Add(parent);
                        TreeNode child = new TreeNode();
                        child.Text = sys.Name;
                        // The child key is the full name plus the bracketed type. With an empty
                        // type it ends in "()". checkDic is keyed the same way, so the check state
                        // is restored per name and type.
                        child.Name = sys.Name + "(" + type + ")";
                        child.Tag = sys;
                        parent.Nodes.Add(child);
                    }
                    else
                    {
                        TreeNode child = new TreeNode();
                        child.Text = sys.Name;
                        child.Name = sys.Name + "(" + type + ")";
                        child.Tag = sys;
                        parent.Nodes.Add(child);
                    }

                    cnt++;
                    // Has the same three-system limit under the academic option as the grid,
                    // counted over added nodes.
                    if (Info.AcademicOption && cnt > 2)
                        break;
                }

                // 表示状態を復元する
                SetTreeViewCheckAndExpand(treeView.Nodes);

                // Scrolls the tree back to its first node after the rebuild.
                if (treeView.Nodes.Count > 0)
                    this.treeView.TopNode = treeView.Nodes[0];

                treeView.EndUpdate();

                // この並び順を復元する
                YSystematics.Sort(this.systematicList, true, systematicNameList);
            }
        }
        /// <summary>
        /// 表示状態を復元する
        /// </summary>
        /// <param name="nodes"></param>
        private void SetTreeViewCheckAndExpand(TreeNodeCollection nodes)
        {
            // A parent not seen before starts expanded. A parent with a saved state is expanded or
            // collapsed to match it.
            foreach (TreeNode node in nodes)
            {
                // 表示状態を復元する
                if (expandDic.ContainsKey(node.Name))
                {
                    bool check = expandDic[node.Name];
                    if (check)
                        node.Expand();
                    else
                        node.Collapse();
                }
                else
                    node.Expand();
                foreach (TreeNode node2 in node.Nodes)
                {
                    // A child not seen before starts checked. Only children are set here; parent
                    // states are then refreshed by UpdateCheckBoxByChildNode over the whole tree.
                    bool check = true;
                    if (checkDic.ContainsKey(node2.Name))
                        check = checkDic[node2.Name];
                    treeView.SetCheckBox(node2, check);
                }
            }
            treeView.UpdateCheckBoxByChildNode();
            return;
        }

        /// <summary>
        /// OKボタンが押下できるチェック
        /// </summary>
        /// <returns></returns>
        private bool IsEnableOK()
        {
            // In list mode OK needs at least one checked first cell, hidden rows included. In tree
            // mode it needs at least one top-level node that is checked or partly checked.
            if (IsListMode)
            {
                for (int cnt = 0; cnt < dataGridView.Rows.Count; cnt++)
                {
                    if ((bool)(dataGridView.Rows[cnt].Cells[0].Value) == true)
                        return true;
                }
            }
            else
            {
                foreach (TreeNode node in treeView.Nodes)
                {
                    if (treeView.IsCheckBoxCheckedOrIndeterminate(node))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// xx(マージが違うだけの)名前の重複チェック
        /// </summary>
        /// <returns></returns>
        private bool IsSameNameOut()
        {
            // Only checked entries are collected. The first name seen a second time returns true.
            // For example, "A" as PipeUnit and "A" as Group, both checked, are duplicates here
            // even though their types differ.
            List<string> tmp = new List<string>();
            if (IsListMode)
            {
                for (int cnt = 0; cnt < dataGridView.Rows.Count; cnt++)
                {
                    if ((bool)(dataGridView.Rows[cnt].Cells[0].Value))
                    {
                        string name = dataGridView.Rows[cnt].Cells[1].Value.ToString();
                        if (tmp.Contains(name))
                        {
                            return true;
                        }
                        else
                        {
                            tmp.Add(name);
                        }
                    }
                }
            }
            else
            {
                foreach (TreeNode parent in treeView.Nodes)
                {
                    foreach (TreeNode node in parent.Nodes)
                    {
                        if (treeView.IsCheckBoxChecked(node))
                        {
                            string name = node.Text;
                            if (tmp.Contains(name))
                            {
                                return true;
                            }
                            else
                            {
                                tmp.Add(name);
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Saves the user's own templates of this dialog's kind (the unit chart ones here).
        /// </summary>
        protected virtual void SaveCustomTemplates(List<YFabricateTemplate> list)
        {
            // Virtual so that a derived dialog can store a different template kind. FormClosing
            // calls it with customTemplates.
            YFabricateTemplate.SaveCustomUnitTemplates(list);
        }

        /// <summary>
        /// ユニット図のテンプレートをセットします。
        /// </summary>
        protected virtual void SetTemplate()
        {
            // Combo layout: indices 0 to 3 are the four system templates and the custom templates
            // follow in load order. The saved TemplateNo refers to this combined index.
            this.comboBoxWithHeadline1.Items.Clear();
            //システム定義分
            comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemUnitTemplate1());
            comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemUnitTemplate2());
            comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemUnitTemplate3());
            comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemUnitTemplate4());
            //社内定義分
            List<YFabricateTemplate> tmpList;
            // customTemplates is the same list that the new, import and delete handlers change and
            // that SaveCustomTemplates writes on close.
            customTemplates = tmpList = YFabricateTemplate.GetCustomUnitTemplates();
            foreach (YFabricateTemplate template in tmpList)
            {
                comboBoxWithHeadline1.Items.Add(template);
            }
            string key = FormParameterCategory + "TemplateNo";
            int no = Parameters.GetInt32(key, 0);
            // A saved index is used only when it is above 0 and inside the list. For example, a
            // saved 6 with five items falls back to 0, for instance after a custom template was
            // deleted.
            if (no > 0 && no < comboBoxWithHeadline1.Items.Count)
                comboBoxWithHeadline1.SelectedIndex = no; // 0はデフォ
            else
                comboBoxWithHeadline1.SelectedIndex = 0;

            // CSV出力
            key = FormParameterCategory + "CSV";
            OutputCSV = Parameters.GetBoolean(key, true);

            // 文字コード
            key = FormParameterCategory + "CharSetIndex";
            // The default character set index is 1. Any saved value outside the items falls back
            // to 1 as well.
            int csindex = Parameters.GetInt32(key, 1);
            if (csindex < 0 || comboBoxCharset.Items.Count <= csindex)
                csindex = 1;
            comboBoxCharset.SelectedIndex = csindex;
        }
        /// <summary>
        /// 他図面ファイルの名前をセットします。
        /// </summary>
        private void SetFiles()
        {
            // Each full path becomes a display name. The mapping is recorded in filenames as a
            // side effect, and that is what later lets OtherDBFilename map the text back.
            this.comboBoxWithUnitOtherDB.Items.Clear();
            if (files != null && files.Count > 0)
            {
                foreach (string fileName in files.Keys)
                {
                    comboBoxWithUnitOtherDB.Items.Add(FileNameToDisplayName(fileName));
                }
            }
            // With no other file, add mode is impossible, so its radio button is disabled and new
            // mode is forced. Otherwise the first file is selected, which fills the input grid
            // through its handler.
            if (comboBoxWithUnitOtherDB.Items.Count == 0)
            {
                radioButtonAdd.Enabled = false;
                radioButtonNew.Checked = true;
            }
            else
            {
                comboBoxWithUnitOtherDB.SelectedIndex = 0;
            }
        }

        private void ExcelClosed(object sender, EventArgs e)
        {
            // Re-runs the template selection logic with null arguments, so the buttons are
            // refreshed and TemplateChanged is raised unless a rename is pending.
            comboBoxWithHeadline1_SelectedIndexChanged(null, null);
        }

        #region チェック操作関係
        /// <summary>
        /// すべてチェック
        /// </summary>
        private void CheckAll()
        {
            // In list mode both the cell and the row's system Output are set. In tree mode only
            // the check boxes change, and Output is taken from them in okButton_Click.
            if (IsListMode)
            {
                for (int cnt = 0; cnt < dataGridView.Rows.Count; cnt++)
                {
                    dataGridView.Rows[cnt].Cells[0].Value = true;
                    ((YSystematic)(dataGridView.Rows[cnt].Tag)).Output = true;
                }
            }
            else
            {
                CheckAllNodes(treeView.Nodes, true);
            }
        }
        /// <summary>
        /// 全部チェックを外す
        /// </summary>
        private void UncheckAll()
        {
            if (IsListMode)
            {
                for (int cnt = 0; cnt < dataGridView.Rows.Count; cnt++)
                {
                    dataGridView.Rows[cnt].Cells[0].Value = false;
                    ((YSystematic)(dataGridView.Rows[cnt].Tag)).Output = false;
                }
            }
            else
            {
                CheckAllNodes(treeView.Nodes, false);
            }
        }
        /// <summary>
        /// Recurses into every level, so parents and children are all set to the same state
        /// directly.
        /// </summary>
        private void CheckAllNodes(TreeNodeCollection nodes, bool check)
        {
            foreach (TreeNode node in nodes)
            {
                treeView.SetCheckBox(node, check);
                CheckAllNodes(node.Nodes, check);
            }
        }
        /// <summary>
        /// 右クリックメニューの項目のEnabledを切り替え
        /// </summary>
        /// <param name="nodes"></param>
        private void SetContextMenuStripEnabledForTreeView(TreeNodeCollection nodes)
        {
            // Walks the whole tree. Unselect-all is enabled if any node is checked and select-all
            // if any node is not, so a mixed tree enables both.
            foreach (TreeNode node in nodes)
            {
                if (treeView.IsCheckBoxChecked(node))
                {
                    unselectAllToolStripMenuItem.Enabled = true;
                }
                else
                {
                    selectAllToolStripMenuItem.Enabled = true;
                }
                SetContextMenuStripEnabledForTreeView(node.Nodes);
            }
        }
        #endregion
        /// <summary>
        /// ファイルの名前の変換の流れ
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string FileNameToDisplayName(string fileName)
        {
            // Display form is the base name followed by the folder in brackets. For example,
            // D:\work\a.reb becomes "a(D:\work)". A later file with the same display name
            // overwrites the earlier entry in filenames.
            if (string.IsNullOrEmpty(fileName))
                return "";
            string dispName = Path.GetFileNameWithoutExtension(fileName);
            dispName += "(" + Path.GetDirectoryName(fileName) + ")";
            filenames[dispName] = fileName;
            return dispName;
        }
        /// <summary>
        /// ファイルの名前の変換の流れ
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns></returns>
        private string DisplayNameToFileName(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
                return "";
            // An unknown display name yields "" instead of throwing. OtherDBFilename and the
            // other-file combo handler both depend on that.
            if (filenames.ContainsKey(displayName))
            {
                string fileName = filenames[displayName];
                return fileName;
            }
            return "";
        }
        /// <summary>
        /// 他ユニット図ファイルの時はリストを短くする
        /// </summary>
        private void UpdateSystematicVisible()
        {
            // The tree is always rebuilt first. That brings back children removed by an earlier
            // add-mode pass before the current file's names are removed again.
            SetTreeViewSystematics();

            if (AddOtherDB) // 他図面から取り込む
            {
                hideCount = 0;
                if (this.systematicList != null)
                {
                    // systematicNames maps an other file's path to the names already in it. A file
                    // with no entry hides nothing and leaves hideCount at 0.
                    if (systematicNames.ContainsKey(OtherDBFilename))
                    {
                        var dic = systematicNames[OtherDBFilename];

                        // 同名、管番を非表示にする
                        for (int cnt = 0; cnt < dataGridView.Rows.Count; cnt++)
                        {
                            // A row whose name already exists in the target file is hidden,
                            // unchecked and marked not for output, so it cannot be drawn twice.
                            dataGridView.Rows[cnt].Visible = !dic.ContainsKey(dataGridView.Rows[cnt].Cells[1].Value.ToString());
                            if (!dataGridView.Rows[cnt].Visible)
                            {
                                dataGridView.Rows[cnt].Cells[0].Value = false;
                                ((YSystematic)(dataGridView.Rows[cnt].Tag)).Output = false;
                            }
                            if (dataGridView.Rows[cnt].Visible == false)
                                hideCount++;
                        }

                        // Children are collected first and removed afterwards because the node
                        // collections cannot be changed while they are being enumerated.
                        List<TreeNode> lst = new List<TreeNode>();
                        foreach (TreeNode node in treeView.Nodes)
                        {
                            foreach (TreeNode node2 in node.Nodes)
                            {
                                if (dic.ContainsKey(node2.Text))
                                {
                                    lst.Add(node2);
                                }
                            }
                        }
                        foreach (TreeNode node in lst)
                        {
                            treeView.Nodes.Remove(node);
                        }
                        // Parents left with no children after the removal are deleted too. The
                        // tree's check states are then recomputed from the children that remain.
                        List<TreeNode> rlst = new List<TreeNode>();
                        foreach (TreeNode node in treeView.Nodes)
                        {
                            if (node.Nodes.Count == 0)
                            {
                                rlst.Add(node);
                            }
                        }
                        foreach (TreeNode node in rlst)
                        {
                            treeView.Nodes.Remove(node);
                        }
                        this.treeView.UpdateCheckBoxByChildNode();
                    }
                }
                if (hideCount > 0)
                {
                    label1.Visible = true;
                    // The message reports how many systems were hidden because they already exist
                    // in the target chart, and says they must be deleted from that chart before
                    // they can be replaced.
                    label1.Text = string.Format("出力先のユニット図で、すでに作図されている{0}系統を非表示にしました。差し替える場合は先にユニット図から系統を削除する必要があります。", hideCount);
                }
                else
                {
                    label1.Visible = false;
                    label1.Text = "";
                }
            }
            else
            {
                // 全て表示
                for (int cnt = 0; cnt < dataGridView.Rows.Count; cnt++)
                {
                    // In new mode every row is shown again. Output flags cleared by an earlier
                    // add-mode pass stay cleared.
                    dataGridView.Rows[cnt].Visible = true;
                }
                label1.Visible = false;
                label1.Text = "";
            }
        }

        /// <summary>
        /// 番号付与タイプチェック時に表示を更新する
        /// </summary>
        private void UpdateSystematicVisible_NumberingType(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType)
        {
            // Skipped while the constructor loads the saved filter states. The constructor builds
            // the lists itself afterwards.
            if (noEvent) return;

            // The first selected row's system is remembered and all selections are cleared, so the
            // same system can be found again after the grid is rebuilt.
            YSystematic sysSelect = null;
            for (int rowcnt = 0; rowcnt < dataGridView.Rows.Count; rowcnt++)
            {
                if (dataGridView.Rows[rowcnt].Selected)
                {
                    if (sysSelect == null)
                        sysSelect = (YSystematic)dataGridView.Rows[rowcnt].Tag;
                    dataGridView.Rows[rowcnt].Selected = false;
                }
            }

            // The rebuild applies the changed filter and selects row 0 by default.
            SetDataGridSystematics();

            if (sysSelect != null)
            {
                for (int rowcnt = 1; rowcnt < dataGridView.Rows.Count; rowcnt++)
                {
                    // A system is matched by both name and numbering type. When it is found, its
                    // row is selected and the default row 0 selection is removed.
                    if (((YSystematic)dataGridView.Rows[rowcnt].Tag).Name == sysSelect.Name && ((YSystematic)dataGridView.Rows[rowcnt].Tag).NumberingType == sysSelect.NumberingType)
                    {
                        dataGridView.Rows[rowcnt].Selected = true;
                        dataGridView.Rows[0].Selected = false;
                    }
                }
            }

            // Re-applies the other-file hiding to the rebuilt grid and tree. In tree mode the view
            // switch is re-run so the tree stays shown.
            UpdateSystematicVisible();
            if (!IsListMode)
                RadioButtonList_CheckedChanged(null, null);
        }

        #region イベント処理
        /// <summary>
        /// Takes the choice over: each system's Output from its check (a hidden row or a system under
        /// an unchecked node is not output), the list's order, and the edited input values. With no
        /// system chosen, or two chosen systems of one name, the close is cancelled once.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Setting cancelClose makes FormClosing cancel the close that the OK button's
            // DialogResult would trigger, so the user can correct the choice.
            if (!IsEnableOK())
            {
                MessageBox.ShowError("出力する系統を選択してください。");
                cancelClose = true;
                return;
            }
            if (IsSameNameOut())
            {
                MessageBox.ShowError("同じ名前の系統が複数選択されています。");
                cancelClose = true;
                return;
            }
            if (IsListMode)
            {
                // The order covers every row, hidden ones included, and is built with the same
                // name-plus-key form that SetDataGridSystematics uses. systematicList is then
                // sorted to match the grid.
                string[] order = new string[dataGridView.Rows.Count];
                for (int cnt = 0; cnt < dataGridView.Rows.Count; cnt++)
                {
                    string type = "";
                    YSystematic sys = dataGridView.Rows[cnt].Tag as YSystematic;
                    if (sys != null)
                    {
                        // A hidden row is never output, even if its check somehow stayed on.
                        sys.Output = dataGridView.Rows[cnt].Visible && (bool)dataGridView.Rows[cnt].Cells[0].Value;
                        type = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(sys.NumberingType);
                    }
                    order[cnt] = dataGridView.Rows[cnt].Cells[1].Value.ToString() + type;
                }
                YSystematics.Sort(this.systematicList, false, order);
            }
            else
            {
                // In tree mode Output is set only for systems that appear as children. A system
                // filtered out of the tree keeps whatever Output it had.
                foreach (TreeNode parent in treeView.Nodes)
                {
                    foreach (TreeNode node in parent.Nodes)
                    {
                        YSystematic sys = node.Tag as YSystematic;
                        if (sys != null)
                        {
                            sys.Output = treeView.IsCheckBoxChecked(node);
                        }
                    }
                }
            }
            // Writes each grid value back under its key. An empty cell becomes "", and a key
            // missing from inputDic is added by the indexer.
            if (inputDic != null)
            {
                for (int cnt = 0; cnt < dataGridView1.Rows.Count; cnt++)
                {
                    string key = dataGridView1[0, cnt].Value.ToString();
                    inputDic[key] = dataGridView1[1, cnt].Value != null ? dataGridView1[1, cnt].Value.ToString() : "";
                }
            }
        }
        /// <summary>
        /// Turns the check box over on one click, with the current cell moved off the check column
        /// first so it is not in edit mode, and the list kept where it was scrolled.
        /// </summary>
        private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Handles clicks on the check column only. Header clicks have a negative row index and
            // are ignored.
            if (e.RowIndex >= 0 && e.ColumnIndex == 0)
            {
                int scroll = dataGridView.FirstDisplayedScrollingRowIndex;
                // The current cell is moved to column 1 of the same row first, so that the check
                // cell is not left in edit mode holding an uncommitted value when it is flipped.
                if (dataGridView.CurrentCell != null && dataGridView.CurrentCell.ColumnIndex == 0)
                {
                    dataGridView.CurrentCell = dataGridView[1, dataGridView.CurrentCell.RowIndex];
                }
                // Flipping the value raises CellValueChanged, which carries the new state to the
                // other selected rows. The scroll position is then restored because the
                // current-cell change can scroll the grid.
                dataGridView[e.ColumnIndex, e.RowIndex].Value = !(bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                dataGridView.FirstDisplayedScrollingRowIndex = scroll;
            }
        }
        /// <summary>
        /// ダイアログを閉じるときの処理。
        /// </summary>
        private void UnitChartSaveDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Consumes the one-shot flag set by okButton_Click. The close is cancelled once and
            // the next close attempt proceeds normally.
            if (cancelClose)
            {
                cancelClose = false;
                e.Cancel = true;
            }
            // Runs for any result other than Cancel, including the Abort set by buttonEdit_Click.
            // It depends only on DialogResult, so it also runs when the close was just cancelled
            // above. Templates and all options are saved here.
            if (this.DialogResult != DialogResult.Cancel)
            {
                SaveCustomTemplates(this.customTemplates);

                string key;
                key = FormParameterCategory + "TemplateNo";
                Parameters.set_Int32(key, comboBoxWithHeadline1.SelectedIndex);
                key = FormParameterCategory + "Overlap";
                Parameters.set_Boolean(key, Overlap);
                key = FormParameterCategory + "IsTakeOverThermalInsulation";
                Parameters.set_Boolean(key, IsTakeOverThermalInsulation);
                key = FormParameterCategory + "CreateNew";
                Parameters.set_Boolean(key, this.radioButtonNew.Checked);
                key = FormParameterCategory + "NumberText";
                Parameters.set_Boolean(key, NumberText);
                key = FormParameterCategory + "Measure";
                Parameters.set_Boolean(key, Measure);
                key = FormParameterCategory + "Valve";
                Parameters.set_Boolean(key, Valve);
                key = FormParameterCategory + "Joint";
                Parameters.set_Boolean(key, Joint);
                key = FormParameterCategory + "Flange";
                Parameters.set_Boolean(key, Flange);
                key = FormParameterCategory + "Packing";
                Parameters.set_Boolean(key, Packing);
                key = FormParameterCategory + "CSV";
                Parameters.set_Boolean(key, OutputCSV);

                key = FormParameterCategory + "CharSetIndex";
                Parameters.set_Int32(key, comboBoxCharset.SelectedIndex);

                key = FormParameterCategory + "PipeFabricate";
                Parameters.set_Boolean(key, checkBoxPipeFabricate.Checked);
                key = FormParameterCategory + "PipeUnit";
                Parameters.set_Boolean(key, checkBoxPipeUnit.Checked);
                key = FormParameterCategory + "PipeGroup";
                Parameters.set_Boolean(key, checkBoxPipeGroup.Checked);

                key = FormParameterCategory + "ListMode";
                Parameters.set_Boolean(key, this.radioButtonList.Checked);
                key = FormParameterCategory + "UserPartsDisplay";
                Parameters.set_Boolean(key, UserPartsDisplay);
            }
        }
        /// <summary>
        /// 新規ファイル名作成
        /// </summary>
        private void buttonFileNew_Click(object sender, EventArgs e)
        {
            // The new-file dialog receives the custom list and starts from the current template's
            // name. Its own CurrentTemplate, not this dialog's, is the template that gets copied.
            YFabricateListupNewFileDialog dlg = new YFabricateListupNewFileDialog(customTemplates, YFabricateListupNewFileDialog.TemplateMode.UnitChart);
            YFabricateTemplate current = this.CurrentTemplate;
            if (current != null)
                dlg.TemplateName = current.Name;
            if (ModalDialog.Show(dlg, this, "Cmd.UnitChartSaveDialog.FabricateListupNewFileDialog.FormSize") == DialogResult.OK)
            {
                YFabricateTemplate template = new YFabricateTemplate();
                YFabricateTemplate currentTemplate = dlg.CurrentTemplate;
                if (currentTemplate == null)
                {
                    MessageBox.ShowError("基となるテンプレートを取得することができませんでした。");
                    return;
                }
                else
                {
                    // The new template gets its file by copying the base template's file. If the
                    // copy fails, nothing is added to either list.
                    if (!template.CreateNewUnitTemplateFile(currentTemplate.FullPath))
                    {
                        MessageBox.ShowError("基となるテンプレートをコピーすることができませんでした。");
                        return;
                    }
                }
                template.Name = dlg.NewName;
                customTemplates.Add(template);
                comboBoxWithHeadline1.Items.Add(template);
                // Selecting the new last item raises the selection handler, which refreshes the
                // buttons and raises TemplateChanged.
                int index = comboBoxWithHeadline1.Items.Count - 1;
                comboBoxWithHeadline1.SelectedIndex = index;
            }
        }
        /// <summary>
        /// テンプレートの名称変更
        /// </summary>
        private void buttonFileEdit_Click(object sender, EventArgs e)
        {
            YFabricateTemplate template = this.CurrentTemplate;
            // System templates cannot be renamed. The name list given to the rename dialog leaves
            // out the current item, so keeping the same name is accepted.
            if (template != null && !template.SystemTemplate)
            {
                List<string> nameList = new List<string>();
                for (int cnt = 0; cnt < comboBoxWithHeadline1.Items.Count; cnt++)
                {
                    if (cnt != comboBoxWithHeadline1.SelectedIndex)
                        nameList.Add(comboBoxWithHeadline1.Items[cnt].ToString());
                }
                YFabricateListupEditNameDialog dlg = new YFabricateListupEditNameDialog(nameList);
                dlg.NewName = template.Name;
                if (ModalDialog.Show(dlg, this) == DialogResult.OK)
                {
                    template.Name = dlg.NewName;
                    int index = comboBoxWithHeadline1.SelectedIndex;
                    // The item is removed and inserted again so the combo box redraws the changed
                    // name. When it was the last item, index equals Count after the removal, so it
                    // is appended instead. For example, item 4 of 5 leaves Count 4 and is added
                    // back at the end.
                    comboBoxWithHeadline1.Items.RemoveAt(index);
                    if (index < comboBoxWithHeadline1.Items.Count)
                        comboBoxWithHeadline1.Items.Insert(index, template);
                    else
                        comboBoxWithHeadline1.Items.Add(template);
                    // Tells the selection handler that this change is only a rename, so it does
                    // not raise TemplateChanged. The flag is reset there.
                    nameChanged = true;
                    comboBoxWithHeadline1.SelectedIndex = index;
                }
            }
        }
        /// <summary>
        /// テンプレートを編集(開く)
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            YFabricateTemplate template = this.CurrentTemplate;
            // Only an existing custom template file can be opened.
            if (template != null && !template.SystemTemplate && File.Exists(template.FullPath))
            {
                string separator = "|";
                string key = "Main.OpenDocument.YUnitChartTemplate";
                // Sends the main window a command made of the open-document key, a '|' separator
                // and the template path. Abort then closes this modal dialog, and FormClosing
                // still saves the settings.
                ValleLia.Application.MainForm.OnCommand(key + separator + template.FullPath);
                this.DialogResult = DialogResult.Abort;
            }
        }
        /// <summary>
        /// テンプレートを削除
        /// </summary>
        private void buttonFileDel_Click(object sender, EventArgs e)
        {
            YFabricateTemplate template = this.CurrentTemplate;
            if (template != null && !template.SystemTemplate)
            {
                string caption = "テンプレートの削除";
                // The prompt asks for confirmation before the named template is deleted. Only on
                // Yes are the file, the list entry and the combo item removed, and the selection
                // falls back to the first system template.
                if (MessageBox.ShowInformationYesNo(string.Format("{0}を削除します。よろしいですか", template.Name), caption) == DialogResult.Yes)
                {
                    template.DeleteTemplateFile();
                    customTemplates.Remove(template);
                    comboBoxWithHeadline1.Items.Remove(template);
                    comboBoxWithHeadline1.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// テンプレートをインポート
        /// </summary>
        private void buttonFileImp_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            string key;
            key = "StaticSettings.Drawing.FabricateTemplate.OpenFolder";
            // Import and export share one remembered folder setting, and it is updated after each
            // successful file choice.
            dlg.InitialDirectory = Parameters.GetDirectory(key);
            dlg.Filter = "Rebro図面ファイル (*.reb)|*.reb";
            if (Info.AcademicOption)
                dlg.Filter = dlg.Filter.Replace("*.reb", "*.areb;*.reb");
            dlg.RestoreDirectory = true;
            dlg.Title = "ファイルから読み込み";
            if (ModalDialog.Show(dlg) == DialogResult.OK)
            {
                key = "StaticSettings.Drawing.FabricateTemplate.OpenFolder";
                Parameters.set_String(key, Path.GetDirectoryName(dlg.FileName));
                YFabricateTemplate template = new YFabricateTemplate();
                List<string> nameList = new List<string>();
                // Every existing name, the current one included, is passed to the rename dialog,
                // so an imported template cannot take a name that is already used.
                for (int cnt = 0; cnt < comboBoxWithHeadline1.Items.Count; cnt++)
                {
                    nameList.Add(comboBoxWithHeadline1.Items[cnt].ToString());
                }
                YFabricateListupEditNameDialog dlg2 = new YFabricateListupEditNameDialog(nameList);
                dlg2.NewName = Path.GetFileNameWithoutExtension(dlg.FileName);
                dlg2.Text = "ファイルから読み込み";
                if (ModalDialog.Show(dlg2, this) == DialogResult.OK)
                {
                    template.Name = dlg2.NewName;
                    // The chosen file is copied into a new template file before the template is
                    // added. A failed copy leaves the lists unchanged.
                    if (!template.CreateNewUnitTemplateFile(dlg.FileName))
                    {
                        MessageBox.ShowError("基となるテンプレートをコピーすることができませんでした。");
                        return;
                    }
                    customTemplates.Add(template);
                    comboBoxWithHeadline1.Items.Add(template);
                    int index = comboBoxWithHeadline1.Items.Count - 1;
                    comboBoxWithHeadline1.SelectedIndex = index;
                }
            }
        }
        /// <summary>
        /// テンプレートをエクスポート
        /// </summary>
        private void buttonFileExp_Click(object sender, EventArgs e)
        {
            YFabricateTemplate template = this.CurrentTemplate;
            if (template != null && !template.SystemTemplate)
            {
                // The export extension follows the academic option, and the filter text is
                // adjusted by replacing "reb" with that extension.
                string ext = Info.AcademicOption ? "areb" : "reb";
                SaveFileDialog dlg = new SaveFileDialog();
                string key;
                key = "StaticSettings.Drawing.FabricateTemplate.OpenFolder";
                dlg.InitialDirectory = Parameters.GetDirectory(key);
                dlg.DefaultExt = ext;
                dlg.Filter = "Rebro図面ファイル (*.reb)|*.reb".Replace("reb", ext);
                dlg.RestoreDirectory = true;
                dlg.FileName = template.Name;
                // The suggested name is a fixed prefix, the template name in full-width brackets
                // and today's date as six digits (yyMMdd). GetUniqueFileName then makes the name
                // unique in the start folder.
                dlg.FileName = "ユニット図" + "（" + template.Name + "）- " + DateTime.Today.ToString("yyMMdd");
                dlg.FileName = StringConvert.GetUniqueFileName(dlg.InitialDirectory, dlg.FileName, dlg.DefaultExt);
                dlg.Title = "ファイルに保存";
                if (ModalDialog.Show(dlg) == DialogResult.OK)
                {
                    key = "StaticSettings.Drawing.FabricateTemplate.OpenFolder";
                    Parameters.set_String(key, Path.GetDirectoryName(dlg.FileName));
                    string fileName = dlg.FileName;
                    // The extension check ignores case, so "X.REB" is not given a second
                    // extension.
                    if (!fileName.ToLowerInvariant().EndsWith("." + ext))
                    {
                        fileName = fileName + "." + ext;
                    }
                    try
                    {
                        // Any copy failure is reported in a message box and the dialog stays open.
                        YFabricateTemplate.FileCopy(template.FullPath, fileName);
                    }
                    catch (Exception)
                    {
                        MessageBox.ShowError("ファイルに保存できませんでした。");
                    }
                }
            }
        }

        /// <summary>
        /// テンプレート切り替え
        /// </summary>
        private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
        {
            YFabricateTemplate template = this.CurrentTemplate;
            bool buttonEnabled = true;
            // The file buttons act only on custom templates. With no selection or a system
            // template, edit, delete, export and open are disabled.
            if (template == null || template.SystemTemplate)
                buttonEnabled = false;

            buttonFileEdit.Enabled = buttonEnabled;
            buttonFileDel.Enabled = buttonEnabled;
            buttonFileExp.Enabled = buttonEnabled;
            buttonEdit.Enabled = buttonEnabled;
            // The detail button needs both new mode and a custom template.
            buttonDetail.Visible = !radioButtonAdd.Checked && buttonEnabled;

            // TemplateChanged is raised on every selection change except the one caused by a
            // rename, and the flag is always cleared afterwards.
            if (!nameChanged)
                this.TemplateChanged?.Invoke(sender, e);
            nameChanged = false;
        }

        /// <summary>
        /// ホームキーとエンドキーの処理。
        /// </summary>
        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The grid reuses one editing control across cells, so the handler is first removed
            // and then added. That keeps exactly one subscription however often editing starts.
            if (e.Control == null)
                return;
            if (previewKeyDownDelegate == null)
                previewKeyDownDelegate = new PreviewKeyDownEventHandler(dataGridViewEditing_PreviewKeyDown);
            e.Control.PreviewKeyDown -= previewKeyDownDelegate;
            e.Control.PreviewKeyDown += previewKeyDownDelegate;
        }
        private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // When the whole text of the cell being edited is selected, Home and End first clear
            // the selection. The key then moves the caret rather than acting on the selection.
            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
            {
                DataGridViewTextBoxEditingControl txtBox =
                    dataGridView1.EditingControl as DataGridViewTextBoxEditingControl;
                if (txtBox == null)
                    return;
                if (txtBox.SelectionLength == txtBox.TextLength)
                    txtBox.DeselectAll();
            }
        }

        #region 右クリックメニュー関連
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CheckAll();
        }
        private void unselectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UncheckAll();
        }
        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Both items start disabled and are enabled by what the scan finds. An all-checked
            // list enables only unselect-all and an empty list enables neither.
            unselectAllToolStripMenuItem.Enabled = false;
            selectAllToolStripMenuItem.Enabled = false;
            if (IsListMode)
            {
                // Commits a pending check-box edit so the scan below reads current values.
                dataGridView.EndEdit();
                for (int cnt = 0; cnt < dataGridView.Rows.Count; cnt++)
                {
                    if ((bool)(dataGridView.Rows[cnt].Cells[0].Value) == true)
                    {
                        unselectAllToolStripMenuItem.Enabled = true;
                    }
                    else
                    {
                        selectAllToolStripMenuItem.Enabled = true;
                    }
                }
            }
            else
            {
                SetContextMenuStripEnabledForTreeView(treeView.Nodes);
            }
        }
        #endregion
        /// <summary>
        /// 新規作成か追加かのラジオボタンチェンジ
        /// </summary>
        private void radioButtonAdd_CheckedChanged(object sender, EventArgs e)
        {
            // The group box caption switches between a unit chart label in add mode and a template
            // label in new mode. In add mode the template tools are hidden and the other-file
            // combo box is shown, and the reverse in new mode.
            groupBox1.Text = radioButtonAdd.Checked ? "ユニット図" : "テンプレート";
            comboBoxWithHeadline1.Visible = !radioButtonAdd.Checked;
            buttonFileNew.Visible = !radioButtonAdd.Checked;
            buttonEdit.Visible = !radioButtonAdd.Checked;
            buttonFileImp.Visible = !radioButtonAdd.Checked;
            buttonFileEdit.Visible = !radioButtonAdd.Checked;
            buttonFileDel.Visible = !radioButtonAdd.Checked;
            buttonFileExp.Visible = !radioButtonAdd.Checked;
            buttonDetail.Visible = !radioButtonAdd.Checked && buttonEdit.Enabled;
            comboBoxWithUnitOtherDB.Visible = radioButtonAdd.Checked;

            if (radioButtonAdd.Checked) // 他ユニット図から取り込む
            {
                // The handler for the newly active combo box is re-run, so the input grid or the
                // template buttons match the current selection.
                comboBoxWithUnitOtherDB_SelectedIndexChanged(null, null);
            }
            else
            {
                comboBoxWithHeadline1_SelectedIndexChanged(null, null);
            }
            UpdateSystematicVisible();
        }
        /// <summary>
        /// 他図面からファイル名選択イベント
        /// </summary>
        private void comboBoxWithUnitOtherDB_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (toolTip1 != null)
            {
                // The tool tip shows the full display name, which may be wider than the combo box.
                toolTip1.SetToolTip(this.comboBoxWithUnitOtherDB, comboBoxWithUnitOtherDB.Text);
            }
            // The input grid is cleared even when the file is unknown, so it never shows keys from
            // the previous file.
            dataGridView1.Rows.Clear();
            string fileName = DisplayNameToFileName(comboBoxWithUnitOtherDB.Text);
            if (!string.IsNullOrEmpty(fileName) && files.ContainsKey(fileName))
            {
                foreach (string name in files[fileName])
                {
                    object[] values = new object[2];
                    values[0] = name;
                    string defaultValue = "", key = "UnitChartSave.";
                    // Each row's value starts from the last value saved for that name in Settings
                    // under "UnitChartSave." plus the name, or "" if none was saved.
                    defaultValue = Settings.GetString(key + name, defaultValue);
                    values[1] = defaultValue;
                    dataGridView1.Rows.Add(values);
                }

                // Hiding is re-applied only when a known file was selected.
                UpdateSystematicVisible();
            }
        }
        /// <summary>
        /// フォーカスが変わったイベント
        /// </summary>
        private void dataGridView_CurrentCellChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// すべて選択
        /// </summary>
        private void buttonSelect_Click(object sender, EventArgs e)
        {
            CheckAll();
        }
        /// <summary>
        /// すべて解除
        /// </summary>
        private void buttonUnselect_Click(object sender, EventArgs e)
        {
            UncheckAll();
        }
        /// <summary>
        /// データグリッド見出し選択イベント
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Reacts only to check-column changes on selected rows. Other cells and header rows
            // are ignored.
            if (noEvent) return;
            if (e.RowIndex < 0)
                return;
            // 見出し選択
            if (e.ColumnIndex != 0)
                return;

            // 見出し以外ではイベント終了
            if (!dataGridView[e.ColumnIndex, e.RowIndex].Selected)
                return;

            // noEvent stops the writes below from re-entering this handler. The edited row's own
            // system Output is left to okButton_Click.
            noEvent = true;
            // 見出し選択時に他の選択状態も変更する
            bool value = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
            // Copies the new check state to every other selected row and its system. For example,
            // ticking one of three selected rows ticks all three.
            for (int cnt = 0; cnt < dataGridView.SelectedRows.Count; cnt++)
            {
                // 自分以外を変更する
                if (dataGridView.SelectedRows[cnt].Index == e.RowIndex)
                    continue;

                dataGridView.SelectedRows[cnt].Cells[0].Value = value;
                ((YSystematic)dataGridView.SelectedRows[cnt].Tag).Output = value;
            }
            noEvent = false;
        }
        /// <summary>
        /// 設定画面利用
        /// </summary>
        private void buttonSetting_Click(object sender, EventArgs e)
        {
            ValleLia.Application.ShowOptionSettingsDialog("配管加工", "ユニット図");
        }
        /// <summary>
        /// 詳細
        /// </summary>
        private void buttonDetail_Click(object sender, EventArgs e)
        {
            YUnitChartSaveDetailDialog dlg = new YUnitChartSaveDetailDialog();
            // The current row settings are passed in. Only on OK are they stored back and
            // UnitChartLineInfoChanged raised for the caller.
            dlg.RowCount = this.UnitChartRowCount;
            dlg.RowHeight = this.UnitChartRowHeight;
            if (ModalDialog.Show(dlg) == DialogResult.OK)
            {
                this.UnitChartRowCount = dlg.RowCount;
                this.UnitChartRowHeight = dlg.RowHeight;
                UnitChartLineInfoChanged?.Invoke(sender, e);
            }
        }

        private void checkBoxCSV_CheckedChanged(object sender, EventArgs e)
        {
            // The character set can be chosen only while CSV output is on.
            comboBoxCharset.Enabled = checkBoxCSV.Checked;
        }

        private void CheckBoxPipeGroup_CheckedChanged(object sender, EventArgs e)
        {
            // All three numbering-type check boxes lead to the same rebuild. The filter itself is
            // read from the check boxes inside SetDataGridSystematics and SetTreeViewSystematics.
            UpdateSystematicVisible_NumberingType(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group);
        }

        private void CheckBoxPipeFabricate_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSystematicVisible_NumberingType(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Pipe);
        }

        private void CheckBoxPipeUnit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSystematicVisible_NumberingType(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.PipeUnit);
        }
        /// <summary>
        /// リスト表示とツリー表示の切り替え
        /// </summary>
        private void RadioButtonList_CheckedChanged(object sender, EventArgs e)
        {
            // In list mode the tree's expand/collapse buttons are disabled and the selection is
            // reset to the first row. In tree mode the row-move buttons are disabled instead,
            // because they move grid rows only.
            if (IsListMode)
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
		#endregion
    }
}
