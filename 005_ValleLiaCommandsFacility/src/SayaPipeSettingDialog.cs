/*
 * Shows and edits two sets of sleeve-pipe settings, one per tab: one backed by the Colds
 * dictionary and one by the Hots dictionary. Each grid row carries its setting object in Tag, so
 * the edit, delete and sort paths work on the setting rather than on the displayed text. Add, edit
 * and delete handlers take a dictionary from the settings object, change it, assign it back and
 * then, for add and edit, rebuild both grids through UpdateData. ImportSettings fills the model
 * and grids from a SettingsProvider and ExportSettings writes them back. Either can target a
 * user-chosen file or the shared drawing-defaults file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Modal dialog whose model lives in sayaPipeSettings. The grids are rebuilt views of it, so a
    /// change that skips the model is lost on the next UpdateData.
    /// </summary>
    public class SayaPipeSettingDialog : System.Windows.Forms.Form
	{
		#region 部品の宣言
		private System.Windows.Forms.Button buttonDelCold;
		private System.Windows.Forms.Button buttonAddCold;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private ValleLia.Forms.Controls.DataGridView dataGridViewCold;
		private System.Windows.Forms.Button buttonAddHot;
		private System.Windows.Forms.Button buttonDelHot;
		private ValleLia.Forms.Controls.DataGridView dataGridViewHot;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn12;
        private System.Windows.Forms.Button buttonEditHot;
		private System.Windows.Forms.Button buttonEditCold;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private ValleLia.Forms.Controls.FlatButton menuButton;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemLoad;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSave;
        private System.Windows.Forms.CheckBox checkBoxOutput;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem loadMasterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveMasterToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column7;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
		private System.ComponentModel.IContainer components;
        #endregion

        #region メンバ変数
        /// <summary>
        /// Parts catalog used to turn stored part IDs into items, both for the display names and
        /// for the tree order the grids sort by.
        /// </summary>
        private PartsSheets sheets;
        /// <summary>
        /// The edited model: Hots and Colds dictionaries keyed by the pipe part's FullID, plus the
        /// Output flag mirrored by checkBoxOutput.
        /// </summary>
        private SayaPipeSettings sayaPipeSettings;
        /// <summary>
        /// Name-conversion rules used to build the displayed part names. They are also handed to
        /// the edit dialog so it shows names the same way.
        /// </summary>
        private ExchangeNameSettings exchangeNameSettings;
        private List<DataGridViewCell> editCells;
        private bool started;
        private PreviewKeyDownEventHandler previewKeyDownDelegate;
        private string editingCellString;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SayaPipeSettingDialog()
		{
			// If building the controls or the helper objects throws, the half-built form is
			// disposed before the exception is rethrown to the caller.
			try
			{
		        this.InitializeComponent();
		
				DpiHelper.SetupDefaultFont(this);
		        this.Text = "さや管の計上";

		        // Every field here starts empty; the grids stay blank until ImportSettings loads
		        // real data.
		        this.sheets = new PartsSheets();
		        this.sayaPipeSettings = new SayaPipeSettings();
		        this.exchangeNameSettings = new ExchangeNameSettings();
		        this.editCells = new List<DataGridViewCell>();
                this.started = false;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region 部品の初期化
        /// <summary>
        /// Designer-built layout. Both grids are read-only, single-select and full-row-select, so a
        /// selection always means one whole row. Double-click and selection-change events are
        /// routed to the edit and button-state handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SayaPipeSettingDialog));
            this.buttonDelCold = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.loadMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonAddCold = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.buttonEditCold = new System.Windows.Forms.Button();
            this.dataGridViewCold = new ValleLia.Forms.Controls.DataGridView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.buttonEditHot = new System.Windows.Forms.Button();
            this.buttonAddHot = new System.Windows.Forms.Button();
            this.buttonDelHot = new System.Windows.Forms.Button();
            this.dataGridViewHot = new ValleLia.Forms.Controls.DataGridView();
            this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.menuButton = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxOutput = new System.Windows.Forms.CheckBox();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCold)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHot)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonDelCold
            // 
            resources.ApplyResources(this.buttonDelCold, "buttonDelCold");
            this.buttonDelCold.Name = "buttonDelCold";
            this.buttonDelCold.UseVisualStyleBackColor = true;
            this.buttonDelCold.Click += new System.EventHandler(this.buttonDelCold_Click);
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemLoad,
            this.toolStripMenuItemSave,
            this.toolStripSeparator1,
            this.loadMasterToolStripMenuItem,
            this.saveMasterToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // toolStripMenuItemLoad
            // 
            resources.ApplyResources(this.toolStripMenuItemLoad, "toolStripMenuItemLoad");
            this.toolStripMenuItemLoad.Name = "toolStripMenuItemLoad";
            this.toolStripMenuItemLoad.Click += new System.EventHandler(this.toolStripMenuItemLoad_Click);
            // 
            // toolStripMenuItemSave
            // 
            resources.ApplyResources(this.toolStripMenuItemSave, "toolStripMenuItemSave");
            this.toolStripMenuItemSave.Name = "toolStripMenuItemSave";
            this.toolStripMenuItemSave.Click += new System.EventHandler(this.toolStripMenuItemSave_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // loadMasterToolStripMenuItem
            // 
            resources.ApplyResources(this.loadMasterToolStripMenuItem, "loadMasterToolStripMenuItem");
            this.loadMasterToolStripMenuItem.Name = "loadMasterToolStripMenuItem";
            this.loadMasterToolStripMenuItem.Click += new System.EventHandler(this.loadMasterToolStripMenuItem_Click);
            // 
            // saveMasterToolStripMenuItem
            // 
            resources.ApplyResources(this.saveMasterToolStripMenuItem, "saveMasterToolStripMenuItem");
            this.saveMasterToolStripMenuItem.Name = "saveMasterToolStripMenuItem";
            this.saveMasterToolStripMenuItem.Click += new System.EventHandler(this.saveMasterToolStripMenuItem_Click);
            // 
            // buttonAddCold
            // 
            resources.ApplyResources(this.buttonAddCold, "buttonAddCold");
            this.buttonAddCold.Name = "buttonAddCold";
            this.buttonAddCold.UseVisualStyleBackColor = true;
            this.buttonAddCold.Click += new System.EventHandler(this.buttonAddCold_Click);
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.buttonEditCold);
            this.tabPage1.Controls.Add(this.dataGridViewCold);
            this.tabPage1.Controls.Add(this.buttonAddCold);
            this.tabPage1.Controls.Add(this.buttonDelCold);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // buttonEditCold
            // 
            resources.ApplyResources(this.buttonEditCold, "buttonEditCold");
            this.buttonEditCold.Name = "buttonEditCold";
            this.buttonEditCold.UseVisualStyleBackColor = true;
            this.buttonEditCold.Click += new System.EventHandler(this.buttonEditCold_Click);
            // 
            // dataGridViewCold
            // 
            resources.ApplyResources(this.dataGridViewCold, "dataGridViewCold");
            this.dataGridViewCold.AllowUserToAddRows = false;
            this.dataGridViewCold.AllowUserToDeleteRows = false;
            this.dataGridViewCold.AllowUserToResizeRows = false;
            this.dataGridViewCold.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewCold.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewCold.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column5});
            this.dataGridViewCold.MultiSelect = false;
            this.dataGridViewCold.Name = "dataGridViewCold";
            this.dataGridViewCold.NotSelectColumns = null;
            this.dataGridViewCold.ReadOnly = true;
            this.dataGridViewCold.RowHeadersVisible = false;
            this.dataGridViewCold.RowsDownButton = null;
            this.dataGridViewCold.RowsUpButton = null;
            this.dataGridViewCold.RowTemplate.Height = 21;
            this.dataGridViewCold.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewCold.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewCold_CellDoubleClick);
            this.dataGridViewCold.SelectionChanged += new System.EventHandler(this.dataGridViewCold_SelectionChanged);
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.buttonEditHot);
            this.tabPage2.Controls.Add(this.buttonAddHot);
            this.tabPage2.Controls.Add(this.buttonDelHot);
            this.tabPage2.Controls.Add(this.dataGridViewHot);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // buttonEditHot
            // 
            resources.ApplyResources(this.buttonEditHot, "buttonEditHot");
            this.buttonEditHot.Name = "buttonEditHot";
            this.buttonEditHot.UseVisualStyleBackColor = true;
            this.buttonEditHot.Click += new System.EventHandler(this.buttonEditHot_Click);
            // 
            // buttonAddHot
            // 
            resources.ApplyResources(this.buttonAddHot, "buttonAddHot");
            this.buttonAddHot.Name = "buttonAddHot";
            this.buttonAddHot.UseVisualStyleBackColor = true;
            this.buttonAddHot.Click += new System.EventHandler(this.buttonAddHot_Click);
            // 
            // buttonDelHot
            // 
            resources.ApplyResources(this.buttonDelHot, "buttonDelHot");
            this.buttonDelHot.Name = "buttonDelHot";
            this.buttonDelHot.UseVisualStyleBackColor = true;
            this.buttonDelHot.Click += new System.EventHandler(this.buttonDelHot_Click);
            // 
            // dataGridViewHot
            // 
            resources.ApplyResources(this.dataGridViewHot, "dataGridViewHot");
            this.dataGridViewHot.AllowUserToAddRows = false;
            this.dataGridViewHot.AllowUserToDeleteRows = false;
            this.dataGridViewHot.AllowUserToResizeRows = false;
            this.dataGridViewHot.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewHot.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewHot.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.Column7,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3});
            this.dataGridViewHot.MultiSelect = false;
            this.dataGridViewHot.Name = "dataGridViewHot";
            this.dataGridViewHot.NotSelectColumns = null;
            this.dataGridViewHot.ReadOnly = true;
            this.dataGridViewHot.RowHeadersVisible = false;
            this.dataGridViewHot.RowsDownButton = null;
            this.dataGridViewHot.RowsUpButton = null;
            this.dataGridViewHot.RowTemplate.Height = 21;
            this.dataGridViewHot.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewHot.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewHot_CellDoubleClick);
            this.dataGridViewHot.SelectionChanged += new System.EventHandler(this.dataGridViewHot_SelectionChanged);
            // 
            // dataGridViewTextBoxColumn9
            // 
            this.dataGridViewTextBoxColumn9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn9.FillWeight = 20F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn9, "dataGridViewTextBoxColumn9");
            this.dataGridViewTextBoxColumn9.Name = "dataGridViewTextBoxColumn9";
            this.dataGridViewTextBoxColumn9.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn10
            // 
            this.dataGridViewTextBoxColumn10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn10.FillWeight = 20F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn10, "dataGridViewTextBoxColumn10");
            this.dataGridViewTextBoxColumn10.Name = "dataGridViewTextBoxColumn10";
            // 
            // dataGridViewTextBoxColumn11
            // 
            this.dataGridViewTextBoxColumn11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn11.FillWeight = 15F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn11, "dataGridViewTextBoxColumn11");
            this.dataGridViewTextBoxColumn11.Name = "dataGridViewTextBoxColumn11";
            // 
            // dataGridViewTextBoxColumn12
            // 
            this.dataGridViewTextBoxColumn12.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn12.FillWeight = 40F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn12, "dataGridViewTextBoxColumn12");
            this.dataGridViewTextBoxColumn12.Name = "dataGridViewTextBoxColumn12";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // menuButton
            // 
            resources.ApplyResources(this.menuButton, "menuButton");
            this.menuButton.DropDownButton = true;
            this.menuButton.FlatStyle = false;
            this.menuButton.Name = "menuButton";
            this.menuButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.menuButton.ButtonClick += new System.EventHandler(this.menuButton_ButtonClick);
            // 
            // checkBoxOutput
            // 
            resources.ApplyResources(this.checkBoxOutput, "checkBoxOutput");
            this.checkBoxOutput.Name = "checkBoxOutput";
            this.checkBoxOutput.UseVisualStyleBackColor = true;
            this.checkBoxOutput.CheckedChanged += new System.EventHandler(this.checkBoxOutput_CheckedChanged);
            // 
            // Column1
            // 
            this.Column1.FillWeight = 20F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.FillWeight = 15F;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.FillWeight = 15F;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column5
            // 
            this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column5.FillWeight = 15F;
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.FillWeight = 20F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // Column7
            // 
            resources.ApplyResources(this.Column7, "Column7");
            this.Column7.Name = "Column7";
            this.Column7.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.FillWeight = 20F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn3.FillWeight = 15F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // SayaPipeSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.checkBoxOutput);
            this.Controls.Add(this.menuButton);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.tabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SayaPipeSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.contextMenuStrip1.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCold)).EndInit();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHot)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 設定データをグリッドに表示する
        /// </summary>
        protected void UpdateData()
        {
            // Both grids are rebuilt from scratch on every call, so rows always mirror the
            // dictionaries and any row not backed by a dictionary entry disappears.
            this.dataGridViewCold.Rows.Clear();
            this.dataGridViewHot.Rows.Clear();

            Dictionary<string, Tools.SayaPipeSetting> hots = this.sayaPipeSettings.Hots;
            if (hots.Count > 0)
            {
                // Rows are appended in dictionary order and only then sorted, because the
                // dictionary has no useful order of its own; RowIndexComparer puts them in
                // parts-tree order.
                foreach (string id in hots.Keys)
                    AddData(this.dataGridViewHot, hots[id]);
                this.dataGridViewHot.Sort(new RowIndexComparer(this.sheets));
            }

            Dictionary<string, Tools.SayaPipeSetting> colds = this.sayaPipeSettings.Colds;
            if (colds.Count > 0)
            {
                foreach (string id in colds.Keys)
                    AddData(this.dataGridViewCold, colds[id]);
                this.dataGridViewCold.Sort(new RowIndexComparer(this.sheets));
            }

            // Column widths are fitted only when a grid has rows, leaving the designer widths
            // alone for an empty grid.
            if (this.dataGridViewCold.RowCount > 0)
                this.dataGridViewCold.AutoResizeColumns();
            if (this.dataGridViewHot.RowCount > 0)
                this.dataGridViewHot.AutoResizeColumns();

            // Refreshing the button states last keeps Edit and Delete disabled whenever the
            // rebuild leaves a grid with no selection.
            UpdateEnabled();
        }

        /// <summary>
        /// 設定データをデータグリッドビューに追加する
        /// </summary>
        /// <param name="dataGridView">設定データを追加するデータグリッドビュー</param>
        /// <param name="ens">配管情報</param>
        protected void AddData(System.Windows.Forms.DataGridView dataGridView, Tools.SayaPipeSetting ens)
        {
            // A null setting, or a pipe ID the catalog cannot resolve, adds no row at all, so such
            // entries stay in the model but are invisible in the grid.
            if (ens == null)
                return;
            PartsItem pipeItem = this.sheets.GetPartsItem(ens.PipeID);
            if (pipeItem == null)
                return;
            // The pipe name, sleeve name and option name all default to empty text and are filled
            // only when name conversion succeeds for that part.
            string name = "";
            string p1 = name;
            string o1 = name;
            string i1 = name;
            // These three ref variables are shared by all three GetExchangedName calls, so each
            // call starts with whatever the previous one left in them.
            string prefix = null;
            string prefixEnd = null;
            string title = null;
            if (FacilityEntity.GetExchangedName(pipeItem, this.exchangeNameSettings, ref prefix, ref prefixEnd, ref title))
                name = prefix + " " + title;
            PartsItem sayaPipeItem = this.sheets.GetPartsItem(ens.SayaPipeID);
            if (FacilityEntity.GetExchangedName(sayaPipeItem, this.exchangeNameSettings, ref prefix, ref prefixEnd, ref title))
            {
                string space = " ";
                o1 = prefixEnd + space + prefix + space + title;
            }
            PartsItem sayaOptionItem = this.sheets.GetPartsItem(ens.SayaOptionID);
            if (FacilityEntity.GetExchangedName(sayaOptionItem, this.exchangeNameSettings, ref prefix, ref prefixEnd, ref title))
            {
                string space = " ";
                p1 = prefixEnd + space + prefix + space + title;
            }

            // Column order is pipe name, sleeve name, deduction length, option name. It has to
            // match the four columns added to each grid in InitializeComponent.
            int rowID = dataGridView.Rows.Add(new object[] {
						            name,
						            o1,
                                    ens.Subtractions,
						            p1});
            // The row keeps a reference to the setting itself, which EditItem, buttonDel_Click and
            // RowIndexComparer all read back from Tag.
            dataGridView.Rows[rowID].Tag = ens;
        }

        /// <summary>
        /// 操作可能か判断し、ボタンの使用可否を設定する
        /// </summary>
        protected void UpdateEnabled()
        {
            // Edit and Delete on each tab are enabled only while that tab's grid has a selected
            // cell; the two tabs are judged separately.
            this.buttonDelCold.Enabled = this.dataGridViewCold.SelectedCells.Count > 0;
            this.buttonDelHot.Enabled = this.dataGridViewHot.SelectedCells.Count > 0;
            this.buttonEditCold.Enabled = this.dataGridViewCold.SelectedCells.Count > 0;
            this.buttonEditHot.Enabled = this.dataGridViewHot.SelectedCells.Count > 0;
        }

        /// <summary>
        /// キーの間引き処理
        /// </summary>
        /// <param name="keyData">入力されたキー</param>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // ESCキーが押された
            if (keyData == Keys.Escape)
            {
                // Escape while a grid cell is being edited drops the pending edit list, cancels
                // and ends the edit, and returns true. Returning true consumes the key, so the
                // form's CancelButton does not close the dialog. Any other key, or Escape outside
                // editing, goes to the base handling.
                System.Windows.Forms.DataGridView grid = this.GetCurrentDataGridView();
                if (grid != null && grid.IsCurrentCellInEditMode)
                {
                    this.editCells.Clear();
                    grid.CancelEdit();
                    grid.EndEdit();
                    return true;
                }
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// 現在のデータグリッドビューを取得
        /// </summary>
        /// <returns>現在のデータグリッドビュー</returns>
        private System.Windows.Forms.DataGridView GetCurrentDataGridView()
        {
            int index = this.tabControl.SelectedIndex;
            if (index == 0)
                return this.dataGridViewHot;
            else if (index == 1)
                return this.dataGridViewCold;
            return null;
        }

        /// <summary>
        /// さや管の設定に追加
        /// </summary>
        /// <param name="pipeFolder">配管部材のフォルダ</param>
        /// <param name="sayaFolder">さや管部材のフォルダ</param>
        /// <param name="optionFolder">さや管オプション部材のフォルダ</param>
        /// <param name="length">控除長さ</param>
        /// <param name="dic">追加先の設定</param>
        private void AddPipe(PartsFolder pipeFolder, PartsFolder sayaFolder, PartsFolder optionFolder, double length, Dictionary<string, Tools.SayaPipeSetting> dic)
        {
            // Without a pipe folder or a target dictionary nothing is added; missing sleeve or
            // option folders only leave those IDs unset.
            if (pipeFolder == null || dic == null)
                return;
            for (int i = 0; i < pipeFolder.ItemIDs.Count; i++)
            {
                PartsItem pipeItem = pipeFolder.GetPartsItem(pipeFolder.ItemIDs[i]);
                if (pipeItem == null)
                    continue;
                // A pipe that already has a setting is skipped, so adding a folder again never
                // overwrites existing entries.
                if (dic.ContainsKey(pipeItem.PartsID.FullID))
                    continue;

                Tools.SayaPipeSetting setting = new Tools.SayaPipeSetting();
                // The sleeve item ID is looked up from the pipe's item ID, not its full ID.
                // Example: pipe item "16" gives sleeve item "28", which is used only if sayaFolder
                // lists "28". The option item is then looked up as "28×16" in optionFolder.
                setting.PipeID = pipeItem.PartsID;

                // さや管の ID を取得
                string sayaItemID = GetSayaItemID(pipeFolder.ItemIDs[i]);

                // さや管の部材 ID を作成
                if (sayaFolder != null && sayaFolder.ItemIDs.Contains(sayaItemID))
                    setting.SayaPipeID = new ValleLia.Tools.PartsID(sayaFolder.FolderFullID + "\\" + sayaItemID);

                // さや管オプションの部材 ID を作成
                if (optionFolder != null && optionFolder.ItemIDs.Contains(sayaItemID + "×" + pipeFolder.ItemIDs[i]))
                    setting.SayaOptionID = new ValleLia.Tools.PartsID(optionFolder.FolderFullID + "\\" + sayaItemID + "×" + pipeFolder.ItemIDs[i]);

                // Every pipe added from one folder gets the same deduction length from the add
                // dialog.
                setting.Subtractions = length;

                // Stored under the pipe's FullID, the same key that EditItem and buttonDel_Click
                // use to find and replace or remove the entry.
                dic[pipeItem.PartsID.FullID] = setting;
            }
        }

        /// <summary>
        /// さや管 ID の取得
        /// </summary>
        /// <param name="pipeItemID">配管部材 ID</param>
        /// <returns>さや管 ID</returns>
        private string GetSayaItemID(string pipeItemID)
        {
            // Fixed table from pipe item ID to sleeve item ID. Two pipe IDs share one sleeve ID,
            // and any ID not listed falls to the default.
            switch (pipeItemID)
            {
                case "10":
                    return ("22");
                case "13":
                    return ("22");
                case "16":
                    return ("28");
                case "20":
                    return ("36");
                default:
                    return ("");
            }
        }

        /// <summary>
        /// アイテムの編集ダイアログを表示・編集
        /// </summary>
        /// <param name="dataGridView">編集対象のグリッド</param>
	    private void EditItem(System.Windows.Forms.DataGridView dataGridView)
		{
            // Only the first selected cell's row is edited; with MultiSelect off this is the
            // single selected row.
            if (dataGridView.SelectedCells == null || dataGridView.SelectedCells.Count == 0)
		        return;

            Tools.SayaPipeSetting ens = dataGridView.Rows[dataGridView.SelectedCells[0].RowIndex].Tag as Tools.SayaPipeSetting;
		    if (ens == null)
		        return;

            // The dialog gets the current values. The pipe ID is passed in but never read back, so
            // the entry's key cannot change.
            SayaPipeSettingEditDialog dlg = new SayaPipeSettingEditDialog(this.sheets, this.exchangeNameSettings);
            dlg.PipeID = ens.PipeID;
            dlg.SayaID = ens.SayaPipeID;
            dlg.OptionID = ens.SayaOptionID;
            dlg.Length = ens.Subtractions;

		    // On OK the same setting object that the grid row points to is updated in place. On
		    // cancel it is left untouched.
		    if (ModalDialog.Show(dlg, this) == DialogResult.OK)
		    {
		        ens.SayaPipeID = dlg.SayaID;
		        ens.SayaOptionID = dlg.OptionID;
		        ens.Subtractions = dlg.Length;
		    }

		    // Tab index 0 selects Colds, matching tabPage1, which holds the cold grid.
		    Dictionary<string, Tools.SayaPipeSetting> dic;
		    if (this.tabControl.SelectedIndex == 0)
                dic = this.sayaPipeSettings.Colds;
		    else
                dic = this.sayaPipeSettings.Hots;
            // The entry is written under its pipe key and the dictionary is assigned back through
            // the property. This runs even after a cancel, and UpdateData then redraws both grids
            // from the model.
            dic[ens.PipeID.FullID] = ens;
		    if (this.tabControl.SelectedIndex == 0)
                this.sayaPipeSettings.Colds = dic;
		    else
                this.sayaPipeSettings.Hots = dic;

		    UpdateData();
		}
        #endregion
        
        #region 処理
        /// <summary>
        /// 追加ボタンのクリックイベントハンドラ
        /// </summary>
        public void buttonAdd_Click(Dictionary<string, Tools.SayaPipeSetting> dic)
		{
            // Nothing is added unless the add dialog returns OK. The caller then assigns the
            // dictionary back and refreshes the grids.
            SayaPipeSettingAddDialog dlg = new SayaPipeSettingAddDialog(sheets);
		    if (ModalDialog.Show(dlg, this) == DialogResult.OK)
                AddPipe(dlg.PipeFolder, dlg.SayaFolder, dlg.OptionFolder, dlg.Length, dic);
        }

        /// <summary>
        /// 削除ボタンのクリックイベントハンドラ
        /// </summary>
        public void buttonDel_Click(System.Windows.Forms.DataGridView dataGridView, Dictionary<string, Tools.SayaPipeSetting> dic)
		{
            // Selected cells are collapsed to distinct row indices, since several cells of one row
            // would otherwise list that row more than once.
            List<int> list = new List<int>();
            for (int i = 0; i < dataGridView.SelectedCells.Count; i++)
            {
                int rowIndex = dataGridView.SelectedCells[i].RowIndex;
                if (!list.Contains(rowIndex))
                    list.Add(rowIndex);
            }
            list.Sort();
            // Rows are removed from the highest index down, so each removal leaves the indices
            // still pending unchanged. Example: selected rows 1 and 4 give [1, 4]; row 4 goes
            // first, then row 1.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Tools.SayaPipeSetting ens = dataGridView.Rows[list[i]].Tag as Tools.SayaPipeSetting;
                if (ens != null)
                {
                    // The model entry is removed by pipe key. A row without a setting in its Tag
                    // is still removed from the grid.
                    if (dic.ContainsKey(ens.PipeID.FullID))
                        dic.Remove(ens.PipeID.FullID);
                }
                dataGridView.Rows.RemoveAt(list[i]);
            }
        }

        /// <summary>
        /// 設定を読み込む
        /// </summary>
        /// <param name="settings">設定の読み込み元</param>
        public virtual void ImportSettings(SettingsProvider settings)
        {
            // The model and both name-conversion sets are all reloaded from the same provider
            // before the grids are rebuilt, so the displayed names use the newly loaded rules.
            this.sayaPipeSettings.Load(settings);
            this.exchangeNameSettings.LoadSayaKan(settings);
            this.exchangeNameSettings.LoadCeilingCap(settings);
            // The checkbox is set from the loaded flag; ExportSettings copies it back, so the
            // checkbox, not the model, holds the current Output value while the dialog is open.
            this.checkBoxOutput.Checked = this.sayaPipeSettings.Output;
            UpdateData();
            this.started = true;
        }

        /// <summary>
        /// 設定を書き出す
        /// </summary>
        /// <param name="settings">設定の書き出し先</param>
        public virtual void ExportSettings(SettingsProvider settings)
        {
            // The checkbox must be copied into the model before Save, or the file would get the
            // Output value from the last import.
            this.sayaPipeSettings.Output = this.checkBoxOutput.Checked;
            this.sayaPipeSettings.Save(settings);
        }
        #endregion

        #region コントロールイベント
		/// <summary>
		/// 追加ボタンのクリックイベントハンドラ
		/// </summary>
		private void buttonAddHot_Click(object sender, System.EventArgs e)
		{
            // Add handlers share one pattern: take the dictionary, change it, assign it back, then
            // rebuild the grids.
            Dictionary<string, Tools.SayaPipeSetting> hots = this.sayaPipeSettings.Hots;
            buttonAdd_Click(hots);
            this.sayaPipeSettings.Hots = hots;

		    UpdateData();
		}

		/// <summary>
		/// 追加ボタンのクリックイベントハンドラ
		/// </summary>
		private void buttonAddCold_Click(object sender, System.EventArgs e)
		{
            Dictionary<string, Tools.SayaPipeSetting> colds = this.sayaPipeSettings.Colds;
            buttonAdd_Click(colds);
            this.sayaPipeSettings.Colds = colds;

		    UpdateData();
		}

        /// <summary>
        /// データグリッドビューの選択が変更された時に発生するイベントハンドラ
        /// </summary>
		private void dataGridViewCold_SelectionChanged(object sender, System.EventArgs e)
		{
		    UpdateEnabled();
		}

        /// <summary>
        /// データグリッドビューの選択が変更された時に発生するイベントハンドラ
        /// </summary>
		private void dataGridViewHot_SelectionChanged(object sender, System.EventArgs e)
		{
		    UpdateEnabled();
		}

		/// <summary>
		/// 削除ボタンのクリックイベントハンドラ
		/// </summary>
		private void buttonDelHot_Click(object sender, System.EventArgs e)
		{
            // Delete removes rows directly inside buttonDel_Click, so no UpdateData call follows.
            Dictionary<string, Tools.SayaPipeSetting> hots = this.sayaPipeSettings.Hots;
            buttonDel_Click(this.dataGridViewHot, hots);
            this.sayaPipeSettings.Hots = hots;
		}

		/// <summary>
		/// 削除ボタンのクリックイベントハンドラ
		/// </summary>
		private void buttonDelCold_Click(object sender, System.EventArgs e)
		{
            Dictionary<string, Tools.SayaPipeSetting> colds = this.sayaPipeSettings.Colds;
            buttonDel_Click(this.dataGridViewCold, colds);
            this.sayaPipeSettings.Colds = colds;
		}

        /// <summary>
        /// 読み込みボタンのクリックイベントハンドラ
        /// </summary>
        private void toolStripMenuItemLoad_Click(object sender, EventArgs e)
        {
            // The folder last used for settings files is offered as the start folder. The chosen
            // folder is remembered before the file is read, even when reading then fails.
            OpenFileDialog dlg = new OpenFileDialog();
            string path = "SettingFile.Folder";
            dlg.InitialDirectory = Parameters.GetDirectory(path);
            dlg.Filter = "さや管ファイル (*.SayaPipeSettings)|*.SayaPipeSettings";
            dlg.RestoreDirectory = true;
            dlg.Title = this.toolStripMenuItemLoad.Text;
            if (ModalDialog.Show(dlg) != DialogResult.OK)
                return;
            Parameters.set_String("SettingFile.Folder", System.IO.Path.GetDirectoryName(dlg.FileName));
            SettingsProvider settings = new SettingsProvider();
            try
            {
                // A read failure shows the exception message and returns, so the current settings
                // stay untouched.
                settings.Load(dlg.FileName);
            }
            catch (Exception exc)
            {
                ValleLia.Application.MessageBox.ShowError("ファイルの読み込みでエラーが発生しました。" + "\n（" + exc.Message + "）", this.toolStripMenuItemLoad.Text);
                return;
            }
            // The file is read first and only then is replacement confirmed; answering No discards
            // what was read.
            if (ValleLia.Application.MessageBox.ShowInformationYesNo("新たに設定を読み込みます。現在のさや管の設定は全て失われます。よろしいですか。", this.toolStripMenuItemLoad.Text) == DialogResult.Yes)
                ImportSettings(settings);
        }

        /// <summary>
        /// 名前を付けて保存ボタンのクリックイベントハンドラ
        /// </summary>
        private void toolStripMenuItemSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            string path = "SettingFile.Folder";
            dlg.InitialDirectory = Parameters.GetDirectory(path);
            dlg.Filter = "さや管ファイル (*.SayaPipeSettings)|*.SayaPipeSettings";
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = "SayaPipeSettings";
            // The suggested name is a fixed prefix plus today's date in yyMMdd form, made unique
            // within the start folder.
            dlg.FileName = "Rebroさや管ファイル" + DateTime.Today.ToString("yyMMdd");
            dlg.FileName = StringConvert.GetUniqueFileName(dlg.InitialDirectory, dlg.FileName, dlg.DefaultExt);
            dlg.Title = this.toolStripMenuItemSave.Text;
            if (ModalDialog.Show(dlg) != DialogResult.OK)
                return;
            Parameters.set_String("SettingFile.Folder", System.IO.Path.GetDirectoryName(dlg.FileName));
            SettingsProvider settings = new SettingsProvider();
            // The dialog's current state is exported into a fresh provider, so the file holds only
            // what ExportSettings writes.
            ExportSettings(settings);
            try
            {
                settings.Save(dlg.FileName);
            }
            catch (Exception exc)
            {
                ValleLia.Application.MessageBox.ShowError("ファイルの保存でエラーが発生しました。" + "\n（" + exc.Message + "）", this.toolStripMenuItemSave.Text);
                return;
            }
        }

        /// <summary>
        /// ファイルボタンのクリックイベントハンドラ
        /// </summary>
        private void menuButton_ButtonClick(object sender, EventArgs e)
        {
            // Opens the file menu at the button's lower-left corner, at x 0 and y equal to the
            // button height, so the menu drops down below it.
            FlatButton sender2 = this.menuButton;
            this.contextMenuStrip1.Show(sender2, 0, this.menuButton.Height);
        }

        /// <summary>
        /// 編集ボタンのクリックイベントハンドラ
        /// </summary>
		private void buttonEditCold_Click(object sender, System.EventArgs e)
		{
            EditItem(dataGridViewCold);
		}

        /// <summary>
        /// 編集ボタンのクリックイベントハンドラ
        /// </summary>
		private void buttonEditHot_Click(object sender, System.EventArgs e)
		{
            EditItem(dataGridViewHot);
		}
				
		/// <summary>
		/// データグリッド ビューのいづれかのセルがダブルクリックされると発生
		/// </summary>
		private void dataGridViewCold_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
            // A negative row index means a header was double-clicked, which must not open the
            // editor.
            if (e.RowIndex < 0) return;
            EditItem(this.dataGridViewCold);
		}

		/// <summary>
		/// データグリッド ビューのいづれかのセルがダブルクリックされると発生
		/// </summary>
		private void dataGridViewHot_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
            if (e.RowIndex < 0) return;
            EditItem(this.dataGridViewHot);
		}

        /// <summary>
        /// 出力チェックボックスの操作イベントハンドラ
        /// </summary>
        private void checkBoxOutput_CheckedChanged(object sender, EventArgs e)
        {
            // Changing the checkbox only refreshes button states; its value reaches the model in
            // ExportSettings.
            UpdateEnabled();
        }

        /// <summary>
        /// 「図面の初期値」から読み込むメニューのクリックイベントハンドラ
        /// </summary>
        private void loadMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string title = "「図面の初期値」から読み込む";
            if (ValleLia.Application.MessageBox.ShowInformationYesNo("さや管の計上の設定を" + "「図面の初期値」" + "から読み込みます。", title)
                == DialogResult.No)
                return;
            // The drawing-defaults file lives under the local data folder. Unlike the file menu
            // path, loading it has no error handler of its own.
            string fileName = "DocumentSettings.xml";
            string path = Directories.LocalDataFiles + fileName;
            SettingsProvider settings = new SettingsProvider();
            settings.Load(path);
            ImportSettings(settings);
        }

        /// <summary>
        /// 「図面の初期値」に保存するメニューのクリックイベントハンドラ
        /// </summary>
        private void saveMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string title = "「図面の初期値」に保存する";
            if (ValleLia.Application.MessageBox.ShowInformationYesNo("さや管の計上の設定を" + "「図面の初期値」" + "に保存します。", title)
                == DialogResult.No)
                return;
            string fileName = "DocumentSettings.xml";
            string path = Directories.LocalDataFiles + fileName;
            SettingsProvider settings = new SettingsProvider();
            // The existing defaults file is loaded into the provider before exporting, so the save
            // writes this dialog's values onto what the file already holds.
            settings.Load(path);
            ExportSettings(settings);
            // Save reports failure through its return value rather than an exception, and only
            // then is an error shown.
            if (!settings.Save(path))
                ValleLia.Application.MessageBox.ShowError("出力できませんでした。", this.Text);
        }
        #endregion

        #region ComparerClass
        /// <summary>
        /// データグリッドビューの行比較用クラス
        /// </summary>
        private class RowIndexComparer : IComparer
        {
            /// <summary>
            /// Catalog used to look up each row's pipe part for its tree position.
            /// </summary>
            private PartsSheets sheets;
        
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="sheets">部品シート情報</param>
            public RowIndexComparer(PartsSheets sheets)
            {
                this.sheets = sheets;
            }

            /// <summary>
            /// 比較結果を返す
            /// </summary>
            /// <param name="objX">比較対象1オブジェクト</param>
            /// <param name="objY">比較対象2オブジェクト</param>
            /// <returns>比較結果</returns>
            public virtual int Compare(object objX, object objY)
            {
                // Non-row objects count as null, and null sorts before any row.
                DataGridViewRow rowX = objX as DataGridViewRow;
                DataGridViewRow rowY = objY as DataGridViewRow;

                if (rowX == null)
                    return (rowY == null) ? 0 : -1;
                else if (rowY == null)
                    return 1;

                // Rows are ordered by the pipe part's tree order, compared element by element.
                // Example: [1,3,2] against [1,4] differs at index 1, and 3 < 4 puts the first row
                // first. If one order is a prefix of the other, such as [1,3] and [1,3,5], or a
                // setting or part is missing, the rows compare equal.
                Tools.SayaPipeSetting settingX = rowX.Tag as Tools.SayaPipeSetting;
                Tools.SayaPipeSetting settingY = rowY.Tag as Tools.SayaPipeSetting;
                if (settingX != null && settingY != null)
                {
                    PartsItem partsItemX = this.sheets.GetPartsItem(settingX.PipeID);
                    PartsItem partsItemY = this.sheets.GetPartsItem(settingY.PipeID);
                    if (partsItemX != null && partsItemY != null)
                    {
                        List<int> unionOrderX = partsItemX.GetTreeOrders();
                        List<int> unionOrderY = partsItemY.GetTreeOrders();
                        for (int i = 0; i < unionOrderX.Count; i++)
                        {
                            if (i >= unionOrderY.Count)
                                break;
                            if (unionOrderX[i] == unionOrderY[i])
                                continue;
                            return unionOrderX[i].CompareTo(unionOrderY[i]);
                        }
                    }
                }
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// With disposing true the components container is released first, and base disposal runs
        /// in finally so it happens even if that throws. With false only the base class is called.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Disposes the designer container and with it the context menu created in it. KeepAlive
        /// keeps the form reachable until that disposal has finished.
        /// </summary>
        private void DisposeComponents()
        {
            System.ComponentModel.IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }

    }
}
