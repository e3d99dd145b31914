/*
 * A dialog that lets the user choose which Systematic groups go into a fabrication listup, set
 * their order, and pick an Excel template, a CSV option and a charset. The constructor builds the
 * controls and fills the charset list. It then fills the template combo with four system templates
 * followed by the custom ones, restores the saved choices from Application.Parameters, and adds
 * one checked grid row per Systematic. The template buttons create, rename, delete, import, export
 * or open custom templates, keeping customTemplates and the combo items in step. Each selection
 * change refreshes the button states and raises TemplateChanged. On OK, the row checks go into
 * each Systematic's Output, the row order is applied through Sort, and the choices are saved for
 * the next time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using static ValleLia.Application;
using System.Collections.Generic;
using ValleLia.Tools;
using System.Diagnostics;
using System.ComponentModel;
using System.Text;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Fabricate Listup 選択画面.
    /// </summary>
    public partial class FabricateListupDialog : Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        /// <summary>
        /// Grid of Systematic rows: column 0 is an editable checkbox, column 1 the read-only name,
        /// and each row's Tag holds its Systematic.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private System.Windows.Forms.Label nameLabel;
        /// <summary>
        /// Key/value grid filled by SetDataGridData; only its second column is editable, and it
        /// alone is wired to the Home/End key handling.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView1;
        private System.Windows.Forms.CheckBox checkBoxExcel;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline1;
        private System.Windows.Forms.Button buttonFileNew;
        private System.Windows.Forms.Button buttonFileEdit;
        private System.Windows.Forms.Button buttonFileDel;
        private System.Windows.Forms.Button buttonFileImp;
        private System.Windows.Forms.Button buttonFileExp;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unselectAllToolStripMenuItem;
        private System.Windows.Forms.Button buttonUnselect;
        private System.Windows.Forms.Button buttonSelect;
        private ValleLia.Forms.Controls.FlatButton downButton;
        private ValleLia.Forms.Controls.FlatButton upButton;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumnIndex;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.CheckBox checkBoxCSV;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxCharset;
        /// <summary>
        /// Owns the context menu strip and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// システマティック.
        /// </summary>
        private Systematics systematics;

        /// <summary>
        /// データグリット入力データ.
        /// </summary>
        private Dictionary<string, string> inputDic;

        /// <summary>
        /// 取消し禁止.
        /// </summary>
        private bool cancelClose = false;

        /// <summary>
        /// カスタムテンプレート.
        /// </summary>
        private List<FabricateTemplate> customTemplates;

        /// <summary>
        /// ネーム(アイテム選択)変更.
        /// </summary>
        private bool nameChanged = false;

        /// <summary>
        /// PreviewKeyDownイベントのデリゲート.
        /// </summary>
        private PreviewKeyDownEventHandler previewKeyDownDelegate = null;

        /// <summary>
        /// イベントロック.
        /// </summary>
        private bool noEvent = false;

        /// <summary>
        /// コンストラクタです.
        /// </summary>
        /// <param name="systematics">システマティック</param> 
        public FabricateListupDialog(Systematics systematics)
        {
            // If any setup step throws, the form is disposed through the base Dispose(bool) before
            // the exception reaches the caller.
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.systematics = systematics;
                this.nameChanged = false;
                this.noEvent = false;

                this.upButton.Image = SmallImages["ArrowUp"];
                this.downButton.Image = SmallImages["ArrowDown"];

                // The charset list must be filled before SetTemplate runs, because SetTemplate
                // checks the saved index against its Items.Count.
                this.comboBoxCharset.Items.AddRange(Application.ValueLists["CharacterCodeSet"]);
                this.comboBoxCharset.SelectedIndex = 0;

                // Selecting a template here raises SelectedIndexChanged, but no TemplateChanged
                // subscriber can exist before the constructor returns, so only the button states
                // are set.
                this.SetTemplate();
                SetDataGridSystematics();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 表示EXCELフラグ.
        /// </summary>
        public bool DispExcel
        {
            // True only while the checkbox is both enabled and checked, so setting true can still
            // read back false on a disabled checkbox.
            get { return (this.checkBoxExcel.Enabled && this.checkBoxExcel.Checked); }
            set { this.checkBoxExcel.Checked = value; }
        }

        /// <summary>
        /// 現在のファブリテンプレート.
        /// </summary>
        public FabricateTemplate CurrentTemplate
        {
            get
            {
                // SelectedIndex is -1 when nothing is selected, for example between Items.Clear
                // and the reselect in SetTemplate.
                if (this.comboBoxWithHeadline1.SelectedIndex < 0)
                {
                    return null;
                }

                // The cast holds because SetTemplate and the file handlers only ever add
                // FabricateTemplate objects to this combo.
                return (FabricateTemplate)comboBoxWithHeadline1.Items[comboBoxWithHeadline1.SelectedIndex];
            }
        }

        /// <summary>
        /// CSV出力フラグ.
        /// </summary>
        public bool OutputCSV
        {
            get { return this.checkBoxCSV.Checked; }
            set { this.checkBoxCSV.Checked = value; }
        }

        /// <summary>
        /// 文字コード.
        /// </summary>
        public Encoding CharacterCodeForCSV
        {
            get
            {
                // Returns null when the selected entry is not a ValueListItem.
                ValueListItem vItem = this.comboBoxCharset.Items[this.comboBoxCharset.SelectedIndex] as ValueListItem;
                if (vItem == null)
                {
                    return null;
                }

                // The item's Value, as a string, is taken as an encoding name;
                // Encoding.GetEncoding throws ArgumentException for a name it does not know.
                return Encoding.GetEncoding(vItem.Value.ToString());
            }
        }

        /// <summary>
        /// ITEM LISTのSELECTION CHANGEDイベント.
        /// </summary>
        public event EventHandler TemplateChanged;

        /// <summary>
        /// SETUP DATA GRID.
        /// </summary>
        /// <param name="dic">DIC</param>
        public void SetDataGridData(Dictionary<string, string> dic)
        {
            // The dictionary is stored even when null, but only a non-null one replaces the rows;
            // null leaves the old rows in place. Each key becomes a row of key and value, so
            // {"A":"1","B":"2"} gives two rows.
            this.inputDic = dic;

            if (dic != null)
            {
                this.dataGridView1.Rows.Clear();

                foreach (string key in this.inputDic.Keys)
                {
                    object[] vals = new object[] { key, this.inputDic[key] };
                    this.dataGridView1.Rows.Add(vals);
                }
            }
        }

        /// <summary>
        /// 破棄処理.
        /// </summary>
        /// <param name="disposing">DISPOSING</param>
        protected override void Dispose(bool disposing)
        {
            // components is only non-null once InitializeComponent has run.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 画面構成の初期化.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FabricateListupDialog));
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
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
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
            this.Column2});
            this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] {
            0};
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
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
            this.dataGridView1.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.NotSelectColumns = null;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowsDownButton = null;
            this.dataGridView1.RowsUpButton = null;
            this.dataGridView1.RowTemplate.Height = 21;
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
            this.comboBoxCharset.Name = "comboBoxCharset";
            this.comboBoxCharset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // FabricateListupDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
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
            this.Name = "FabricateListupDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FabricateListupDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// SETUP DATA GRID SYSTEMATICS.
        /// </summary>
        private void SetDataGridSystematics()
        {
            // With null systematics no rows are added, and the Select and Unselect buttons keep
            // their designer state.
            if (this.systematics != null)
            {
                // Each row starts checked, and its Tag keeps the Systematic so okButton_Click can
                // map the row back to a dictionary entry.
                foreach (Systematic s in this.systematics.SystematicsDic.Values)
                {
                    object[] vals = new object[] { true, s.Name };
                    // Rows.Add returns the new row's index, which the Tag assignment and the
                    // AcademicOption limit both use.
                    int r = this.dataGridView.Rows.Add(vals);
                    if (r >= 0)
                    {
                        this.dataGridView.Rows[r].Tag = s;
                    }

                    // Under AcademicOption the loop stops once row index 2 is added: r=0 gives
                    // 1>2, false; r=1 gives 2>2, false; r=2 gives 3>2, true. At most three rows
                    // are listed.
                    if (ValleLia.Application.Info.AcademicOption && r + 1 > 2)
                    {
                        break;
                    }
                }

                // The bulk check buttons are enabled only when at least one row exists.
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
        /// IS ENABLE OK.
        /// </summary>
        /// <returns>チェック ON があれば true</returns>
        private bool IsEnableOK()
        {
            // チェック ON があるか.
            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                // The cast relies on column 0 always holding a bool, which holds because rows are
                // added with true and every handler writes bools. An empty grid returns false.
                if ((bool)this.dataGridView.Rows[i].Cells[0].Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// SETUP TEMPLATE.
        /// </summary>
        private void SetTemplate()
        {
            // The combo is rebuilt in a fixed order, system templates at indexes 0 to 3 and then
            // the custom ones. The saved TemplateNo is a position in this order.
            this.comboBoxWithHeadline1.Items.Clear();

            this.comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemTemplateXlsx1());
            this.comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemTemplateXlsx2());
            this.comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemTemplateXls1());
            this.comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemTemplateXls2());

            this.customTemplates = FabricateTemplate.GetCustomTemplates();
            foreach (FabricateTemplate t in this.customTemplates)
            {
                this.comboBoxWithHeadline1.Items.Add(t);
            }

            // The saved index is used only when it is above 0 and inside the list. Otherwise it
            // falls back to 0; for example, a saved 5 with five items (0 to 4) selects index 0.
            int fabNo = ValleLia.Application.Parameters.GetInt32("StaticSettings.Drawing.FabricateListupDialog.TemplateNo", 0);
            if (fabNo > 0 && fabNo < this.comboBoxWithHeadline1.Items.Count)
            {
                this.comboBoxWithHeadline1.SelectedIndex = fabNo;
            }
            else
            {
                this.comboBoxWithHeadline1.SelectedIndex = 0;
            }

            // CSV output defaults to true. When the value changes, setting Checked raises
            // CheckedChanged, which sets the charset combo's Enabled state to match.
            this.OutputCSV = ValleLia.Application.Parameters.GetBoolean("StaticSettings.Drawing.FabricateListupDialog.CSV", true);

            // The charset index defaults to 1 and is reset to 1 when the stored value falls
            // outside the list.
            int iCharSet = ValleLia.Application.Parameters.GetInt32("StaticSettings.Drawing.FabricateListupDialog.CharSetIndex", 1);
            if (iCharSet < 0 || iCharSet >= this.comboBoxCharset.Items.Count)
            {
                iCharSet = 1;
            }
            this.comboBoxCharset.SelectedIndex = iCharSet;
        }

        /// <summary>
        /// EXCELクローズイベント.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">EVENTARGS</param>
        private void ExcelClosed(object sender, EventArgs e)
        {
            // Reuses the selection handler, with null sender and args, to refresh the button
            // states and re-raise TemplateChanged.
            this.comboBoxWithHeadline1_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// 全てチェックON.
        /// </summary>
        private void CheckAll()
        {
            // Each assignment raises CellValueChanged, and for a selected row that handler copies
            // the same value to the other selected rows, so every row still ends up checked.
            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                this.dataGridView.Rows[i].Cells[0].Value = true;
            }
        }

        /// <summary>
        /// 全てチェックOFF.
        /// </summary>
        private void UncheckAll()
        {
            // As in CheckAll, any spreading through CellValueChanged copies the same false value,
            // so every row ends up unchecked.
            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                this.dataGridView.Rows[i].Cells[0].Value = false;
            }
        }

        /// <summary>
        /// 閉じる時にキャンセルフラグがオンならキャンセルする.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void FabricateListupDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A set cancelClose blocks exactly one close attempt and is cleared, so the next
            // attempt goes through.
            if (this.cancelClose)
            {
                this.cancelClose = false;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 新規イベント.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void buttonFileNew_Click(object sender, EventArgs e)
        {
            // The new-file dialog gets the custom list, and the current template's name is
            // preselected as the base when one exists.
            FabricateListupNewFileDialog nfd = new FabricateListupNewFileDialog(this.customTemplates, FabricateListupNewFileDialog.TemplateMode.FablicateList);
            FabricateTemplate ct = this.CurrentTemplate;
            if (ct != null)
            {
                nfd.TemplateName = ct.Name;
            }
            // On OK the chosen base file is copied by CreateNewTemplateFile. On success the new
            // template is appended to both customTemplates and the combo and then selected, which
            // raises TemplateChanged.
            if (ModalDialog.Show(nfd, this, "Cmd.FabricateListupDialog.FabricateListupNewFileDialog.FormSise") == DialogResult.OK)
            {
                FabricateTemplate nt = new FabricateTemplate();
                FabricateTemplate t = nfd.CurrentTemplate;
                if (t == null)
                {
                    // If there is no base template, or the copy fails, an error is shown and
                    // nothing is added.
                    ValleLia.Application.MessageBox.ShowError("无法获取基本模版");
                }
                else if (!nt.CreateNewTemplateFile(t.FullPath))
                {
                    ValleLia.Application.MessageBox.ShowError("无法复制基本模版");
                }
                else
                {
                    nt.Name = nfd.NewName;
                    this.customTemplates.Add(nt);
                    this.comboBoxWithHeadline1.Items.Add(nt);
                    this.comboBoxWithHeadline1.SelectedIndex = this.comboBoxWithHeadline1.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// 編集イベント.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void buttonFileEdit_Click(object sender, EventArgs e)
        {
            // Only custom templates can be renamed. The display names of all other combo items go
            // to the name dialog, so the template can keep its own current name.
            FabricateTemplate ft = this.CurrentTemplate;
            if (ft != null && !ft.SystemTemplate)
            {
                List<string> targetNames = new List<string>();
                for (int i = 0; i < this.comboBoxWithHeadline1.Items.Count; i++)
                {
                    if (i != this.comboBoxWithHeadline1.SelectedIndex)
                    {
                        targetNames.Add(this.comboBoxWithHeadline1.Items[i].ToString());
                    }
                }

                FabricateListupEditNameDialog ed = new FabricateListupEditNameDialog(targetNames);
                ed.NewName = ft.Name;
                if (ModalDialog.Show(ed, this) == DialogResult.OK)
                {
                    ft.Name = ed.NewName;
                    // The item is removed and put back at the same position so the combo shows the
                    // new ToString. When it was the last item, Add restores it: with six items at
                    // index 5, after removal 5<5 is false, so Add places it at 5 again.
                    int index = this.comboBoxWithHeadline1.SelectedIndex;
                    this.comboBoxWithHeadline1.Items.RemoveAt(index);
                    if (index < this.comboBoxWithHeadline1.Items.Count)
                    {
                        this.comboBoxWithHeadline1.Items.Insert(index, ft);
                    }
                    else
                    {
                        this.comboBoxWithHeadline1.Items.Add(ft);
                    }
                    // The flag is set before reselecting so the resulting SelectedIndexChanged
                    // refreshes the buttons but skips TemplateChanged; the handler then clears it.
                    this.nameChanged = true;
                    this.comboBoxWithHeadline1.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// 編集イベント.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            FabricateTemplate t = this.CurrentTemplate;
            // Only a custom template whose file exists is opened, and Process.Start hands the path
            // to the shell's associated application.
            if (t != null && !t.SystemTemplate && File.Exists(t.FullPath))
            {
                Process.Start(t.FullPath);
            }
        }

        /// <summary>
        /// 削除.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void buttonFileDel_Click(object sender, EventArgs e)
        {
            FabricateTemplate ft = this.CurrentTemplate;
            if (ft != null && !ft.SystemTemplate)
            {
                // After a Yes answer, the file is deleted, the template is removed from both the
                // list and the combo, and selection returns to index 0, the first system template.
                if (ValleLia.Application.MessageBox.ShowInformationYesNo(string.Format("删除{0}，可以吗？", ft.Name), "模板删除") == DialogResult.Yes)
                {
                    ft.DeleteTemplateFile();
                    this.customTemplates.Remove(ft);
                    this.comboBoxWithHeadline1.Items.Remove(ft);
                    this.comboBoxWithHeadline1.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// インポート.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void buttonFileImp_Click(object sender, EventArgs e)
        {
            OpenFileDialog ifd = new OpenFileDialog();
            // Import starts in the last folder stored under this parameter, and the chosen file's
            // folder is written back on OK.
            ifd.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(@"StaticSettings.Drawing.FabricateTemplate.OpenFolder");
            ifd.Filter = "Microsoft Excel文件 (*.xlsx, *.xls)|*.xlsx;*.xls|Microsoft Excel文件 (*.xlsx)|*.xlsx|Microsoft Excel文件 (*.xls)|*.xls";
            ifd.RestoreDirectory = true;
            ifd.Title = "读取文件";

            if (ModalDialog.Show(ifd) == DialogResult.OK)
            {
                ValleLia.Application.Parameters.set_String(@"StaticSettings.Drawing.FabricateTemplate.OpenFolder", Path.GetDirectoryName(ifd.FileName));

                FabricateTemplate nt = new FabricateTemplate();

                // Unlike a rename, every existing name, system templates included, goes to the
                // name dialog.
                List<string> targetNames = new List<string>();
                for (int i = 0; i < this.comboBoxWithHeadline1.Items.Count; i++)
                {
                    targetNames.Add(this.comboBoxWithHeadline1.Items[i].ToString());
                }

                FabricateListupEditNameDialog ed = new FabricateListupEditNameDialog(targetNames);
                // The proposed name is the file name without its extension, so picking
                // "Costs.xlsx" proposes "Costs".
                ed.NewName = Path.GetFileNameWithoutExtension(ifd.FileName);
                ed.Text = "读取文件";
                if (ModalDialog.Show(ed, this) == DialogResult.OK)
                {
                    nt.Name = ed.NewName;
                    // The name is set before the copy, and the template is added to the list and
                    // combo only if the copy succeeds.
                    if (!nt.CreateNewTemplateFile(ifd.FileName))
                    {
                        ValleLia.Application.MessageBox.ShowError("无法复制基本模版");
                    }
                    else
                    {
                        this.customTemplates.Add(nt);
                        this.comboBoxWithHeadline1.Items.Add(nt);
                        this.comboBoxWithHeadline1.SelectedIndex = this.comboBoxWithHeadline1.Items.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// EXPORT.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void buttonFileExp_Click(object sender, EventArgs e)
        {
            // Export is offered only for custom templates.
            FabricateTemplate ct = this.CurrentTemplate;
            if (ct != null && !ct.SystemTemplate)
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(@"StaticSettings.Drawing.FabricateTemplate.OpenFolder");

                sfd.DefaultExt = "xlsx";
                // The save filter follows the template file's own extension, compared in lower
                // case, so an .xls template is offered as .xls.
                if (ct.FullPath.ToLower().EndsWith(".xlsx"))
                {
                    sfd.Filter = "加工统计文件 (*.xlsx)|*.xlsx";
                }
                else
                {
                    sfd.Filter = "加工统计文件 (*.xls)|*.xls";
                }
                sfd.RestoreDirectory = true;
                sfd.FileName = ct.Name;
                DateTime dt = DateTime.Today;
                // The default name is a fixed prefix, the template name in full-width brackets,
                // and today's date as six yyMMdd digits. GetUniqueFileName then adjusts it against
                // the initial directory.
                sfd.FileName = "加工统计" + "（" + ct.Name + "）- " + dt.ToString("yyMMdd");
                sfd.FileName = StringConvert.GetUniqueFileName(sfd.InitialDirectory, sfd.FileName, sfd.DefaultExt);
                sfd.Title = "文件保存";

                // The shared CheckExcelFileName check runs on FileOk, before the dialog accepts
                // the chosen name.
                sfd.FileOk += ValleLia.Application.Tools.CheckExcelFileName;
                if (ModalDialog.Show(sfd) == DialogResult.OK)
                {
                    ValleLia.Application.Parameters.set_String(@"StaticSettings.Drawing.FabricateTemplate.OpenFolder", Path.GetDirectoryName(sfd.FileName));
                    try
                    {
                        // The copy overwrites an existing target. Any exception shows an error and
                        // ends the handler.
                        File.Copy(ct.FullPath, sfd.FileName, true);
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
        /// ITEM LISTのSELECTION CHANGEDイベント.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">EVENTARGS</param>
        private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The edit, delete, export and open buttons are enabled only when a custom template is
            // selected.
            FabricateTemplate t = this.CurrentTemplate;
            bool enable = true;
            if (t == null || t.SystemTemplate)
            {
                enable = false;
            }

            this.buttonFileEdit.Enabled = enable;
            this.buttonFileDel.Enabled = enable;
            this.buttonFileExp.Enabled = enable;
            this.buttonEdit.Enabled = enable;

            // TemplateChanged is raised for every selection change except the one right after a
            // rename, and the flag is cleared on every call.
            if (!this.nameChanged)
            {
                this.TemplateChanged?.Invoke(sender, e);
            }
            this.nameChanged = false;
        }

        /// <summary>
        /// セルにカーソルが来た時
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // キーイベントを横取りする.
            if (e.Control != null)
            {
                // The grid reuses its editing controls, so the handler is removed before it is
                // added, keeping one subscription per control however often editing starts.
                if (this.previewKeyDownDelegate == null)
                {
                    this.previewKeyDownDelegate = this.dataGridViewEditing_PreviewKeyDown;
                }
                e.Control.PreviewKeyDown -= this.previewKeyDownDelegate;
                e.Control.PreviewKeyDown += this.previewKeyDownDelegate;
            }
        }

        /// <summary>
        /// キーダウン.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // While all of the text is selected, the text box editing control lets the grid take
            // Home and End. Clearing the selection first keeps the key in the text box, where it
            // moves the caret.
            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
            {
                DataGridViewTextBoxEditingControl t = this.dataGridView1.EditingControl as DataGridViewTextBoxEditingControl;
                if (t != null && t.SelectionLength == t.TextLength)
                {
                    t.DeselectAll();
                }
            }
        }

        /// <summary>
        /// 全て選択.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CheckAll();
        }

        /// <summary>
        /// 全て選択解除.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void unselectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.UncheckAll();
        }

        /// <summary>
        /// CONTEXT MENU STRIP OPENING.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Both items start disabled, and each is enabled by finding at least one row it would
            // change. Rows [true, false] enable both, and an empty grid leaves both disabled.
            this.unselectAllToolStripMenuItem.Enabled = false;
            this.selectAllToolStripMenuItem.Enabled = false;
            // EndEdit commits a pending checkbox edit so the loop reads the current values.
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
        /// <summary>
        /// OK: at least one group must be checked. Each group's Output takes its row's check, the
        /// groups take the order of the rows, and the template, CSV and charset choices are kept
        /// for the next time.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">EVENTARGS</param>
        private void okButton_Click(object sender, EventArgs e)
        {
            // okButton carries DialogResult.OK, so resetting it to None keeps the dialog open
            // while nothing is checked.
            if (!this.IsEnableOK())
            {
                ValleLia.Application.MessageBox.ShowError("出力する系統を選択してください。", this.Text);
                this.DialogResult = DialogResult.None;
                return;
            }

            // For each tagged row, in grid order, the matching dictionary key is looked up, so
            // order lists keys in the order the user arranged the rows.
            var order = new List<string>();
            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                Systematic s = this.dataGridView.Rows[i].Tag as Systematic;
                if (s == null)
                {
                    continue;
                }

                // Each row's check goes into its Systematic's Output, whether or not a key is
                // found for it.
                s.Output = (bool)this.dataGridView.Rows[i].Cells[0].Value;
                foreach (KeyValuePair<string, Systematic> pair in this.systematics.SystematicsDic)
                {
                    if (pair.Value == s)
                    {
                        order.Add(pair.Key);
                        break;
                    }
                }
            }

            // Sort runs only when every dictionary entry has a row. If AcademicOption capped the
            // grid at three rows out of five entries, 3≠5 and the order is left alone.
            if (order.Count == this.systematics.SystematicsDic.Count)
            {
                this.systematics.Sort(order.ToArray());
            }

            // These three values are read back by SetTemplate the next time the dialog opens.
            ValleLia.Application.Parameters.set_Int32("StaticSettings.Drawing.FabricateListupDialog.TemplateNo", this.comboBoxWithHeadline1.SelectedIndex);
            ValleLia.Application.Parameters.set_Boolean("StaticSettings.Drawing.FabricateListupDialog.CSV", this.OutputCSV);
            ValleLia.Application.Parameters.set_Int32("StaticSettings.Drawing.FabricateListupDialog.CharSetIndex", this.comboBoxCharset.SelectedIndex);
        }


        /// <summary>
        /// ボタン選択全て.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void buttonSelect_Click(object sender, EventArgs e)
        {
            this.CheckAll();
        }

        /// <summary>
        /// ボタン選択全て解除.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">EVENTARGS</param>
        private void buttonUnselect_Click(object sender, EventArgs e)
        {
            this.UncheckAll();
        }

        /// <summary>
        /// CELL VALUE CHANGED.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // noEvent stops the assignments below from re-entering this handler. Spreading happens
            // only for the checkbox column and only when the changed cell is part of the
            // selection: with rows 1, 2 and 3 selected, unchecking row 2 sets rows 1 and 3 to
            // false.
            if (!this.noEvent && e.RowIndex >= 0 && e.ColumnIndex == 0 && this.dataGridView[e.ColumnIndex, e.RowIndex].Selected)
            {
                this.noEvent = true;
                bool val = (bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
                for (int i = 0; i < this.dataGridView.SelectedRows.Count; i++)
                {
                    if (this.dataGridView.SelectedRows[i].Index != e.RowIndex)
                    {
                        this.dataGridView.SelectedRows[i].Cells[0].Value = val;
                    }
                }
                this.noEvent = false;
            }
        }

        /// <summary>
        /// NOT SELECT COLUMN CELL CLICK.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A click on the checkbox column toggles the value here directly.
            if (e.RowIndex >= 0 && e.ColumnIndex == 0)
            {
                // The current cell is moved to the name column of its row, so it does not stay on
                // the checkbox column.
                if (this.dataGridView.CurrentCell != null && this.dataGridView.CurrentCell.ColumnIndex == 0)
                {
                    this.dataGridView.CurrentCell = this.dataGridView[1, this.dataGridView.CurrentCell.RowIndex];
                }
                // The int round trip inverts the value: true gives 0 and so false, false gives 1
                // and so true. The assignment raises CellValueChanged, which spreads the new value
                // to the other selected rows.
                int v = (bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value ? 0 : 1;
                this.dataGridView[e.ColumnIndex, e.RowIndex].Value = v != 0;
            }
        }

        /// <summary>
        /// CSV CHECKED CHANGED.
        /// </summary>
        /// <param name="sender">SENDER</param>
        /// <param name="e">FORATRGS</param>
        private void checkBoxCSV_CheckedChanged(object sender, EventArgs e)
        {
            // The charset can be changed only while CSV output is checked.
            this.comboBoxCharset.Enabled = this.checkBoxCSV.Checked;
        }
    }
}
