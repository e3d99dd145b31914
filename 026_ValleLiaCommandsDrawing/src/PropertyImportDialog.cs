/*
 * Shows a sizable dialog where the user maps items read from an external source to drawing
 * property categories and items, ticks which rows to import, marks key rows and manages named,
 * reorderable presets kept in a per-import-type data file. Load reads that file, falling back to a
 * default location, and upgrades old versions. It fills the preset combo box and builds the grid
 * columns before selecting the remembered preset, and each preset change rebuilds the rows through
 * SetDataGridView and AddRow. Drop-down and cell-edit handlers change rows, and UpdateControls
 * recomputes which menu items and OK are enabled. When closed with OK the grid is validated and
 * per-item choices are stored as parameters under the cmdID prefix; presets are saved on every
 * close that is not cancelled. The initializing flag stops the grid from being rebuilt while combo
 * items are repopulated.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MessageBox = ValleLia.Application.MessageBox;
using StringCollection = System.Collections.Specialized.StringCollection;
using Document = ValleLia.Drawing.Document;
using SystemColors = System.Drawing.SystemColors;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// プロパティ読み込みダイアログクラス
    /// </summary>
    public class PropertyImportDialog : Form
    {
        /// <summary>
        /// Import source chosen by the caller. It selects the caption, column header, preset file
        /// name, parameter keys and file filters. DordeNo also drops the key column, skips the GUID
        /// read item and forces IsKey to false.
        /// </summary>
        public enum ImportTypes
        {
            Normal,
            DordeNo,
            CheX,
            DordeNoCSV,
            ANDPAD,
        }

        /// <summary> 必要なデザイナ変数です。</summary>
        private IContainer components;

        private Button buttonCancel;
        private Button buttonOK;
        /// <summary>
        /// One row per read item. Cells are always looked up by the column-name constants below,
        /// never by position, except that column 0 is the check column.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;

        /// <summary>
        /// Names of the grid columns. The column named by colKey is not created for DordeNo, so
        /// every colKey lookup is reached only when the import type is something else.
        /// </summary>
        private const string colCheck = "checkBoxColumn";
        private const string colReadItem = "readItemColumn";
        private const string colKey = "keyColumn";
        private const string colPropertyCategory = "propertyCategoryColumn";
        private const string colPropertyItem = "propertyItemColumn";

        private Button buttonSelectAll;
        private Button buttonSelectAllOff;
        /// <summary>
        /// Enabled state of these menu items and of OK is recomputed from scratch by UpdateControls
        /// after each change to rows, checks or presets.
        /// </summary>
        private FlatButton flatButtonEdit;
        private ContextMenuStrip editContextMenuStrip;
        private ToolStripMenuItem newAddToolStripMenuItem;
        private ToolStripMenuItem overWriteToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem orderToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem nameEditToolStripMenuItem;
        private FlatButton flatButtonSetting;
        private ContextMenuStrip settingContextMenuStrip;
        private ToolStripMenuItem loadToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;

        /// <summary>
        /// Holds the same PropertyImportSetting objects as propertyImportSettings, in the same
        /// order. Add, delete, reorder and file loading update both so that an index means the same
        /// preset in either list.
        /// </summary>
        private ValueBox comboBoxReadSetting;
        /// <summary>
        /// While true, ComboBoxReadSetting_SelectedIndexChanged does nothing. Rename and reorder
        /// set it so that clearing and refilling the combo box does not rebuild the grid.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// Choices offered by the key drop-down. KeyItemSelected maps the clicked index straight
        /// into this array, so index 0 is the value choice and index 1 is the key choice.
        /// </summary>
        private string[] keyItems;

        private FlatButton flatButtonEntities;
        /// <summary>
        /// Item names supplied by the source. The caller's list is kept by reference, and
        /// SetDataGridView creates one row per entry in this order.
        /// </summary>
        private List<string> readItems;
        /// <summary>
        /// Custom category name mapped to its property names. It feeds GetPropertyCategoryList and
        /// GetPropertyItemList.
        /// </summary>
        private Dictionary<string, List<string>> customPropertyNames;

        /// <summary>
        /// Set by the caller before showing the dialog. Together with CustomPropertySettings,
        /// LoadedExternalPropertyNames and EntityTreeSettingNames it is only passed on to
        /// PropertySelectDialog.
        /// </summary>
        public StringCollection ZoneCategories;
        public CustomPropertySettings CustomPropertySettings;
        public LoadedExternalPropertyNames LoadedExternalPropertyNames;

        public List<string> EntityTreeSettingNames;

        // 保持情報
        private PropertyImportSettings propertyImportSettings;

        /// <summary>
        /// Entity names excluded from the search. A selection change replaces it with a clone of
        /// the selected preset's list, and adding or overwriting a preset copies it into that
        /// preset. The same instance is handed to the entities dialog.
        /// </summary>
        private ValleLia.Tools.StringCollection disableEntities;
        private ImportTypes importType;
        /// <summary>
        /// Prefix of the parameter keys holding per-read-item defaults. For example, cmdID "X" and
        /// read item "Name" give "X.IsKey.Name", "X.Category.Name" and "X.PropertyName.Name".
        /// </summary>
        private string cmdID;

        /// <summary>
        /// Passed to PartsSearchTergetDialog when the entities button is clicked.
        /// </summary>
        public Document Document;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public PropertyImportDialog(List<string> readItems, ImportTypes types, Dictionary<string, List<string>> customPropertyNames, string cmdID)
        {
            // If any step throws, the partly built form is disposed before the exception is
            // rethrown, so a failed construction leaves no live window handle or components
            // behind.
            try
            {
                InitializeComponent();

                // The designer sets no border. Switching to a sizable border here and then taking
                // the designer size as the minimum lets the user enlarge the dialog but not shrink
                // it below its layout.
                FormBorderStyle = FormBorderStyle.Sizable;
                MinimumSize = Size; // 小さくできないようにしておく。

                DpiHelper.SetupDefaultFont(this);

                // The order matters: KeyItemSelected and the key drop-down rely on index 0 being
                // the value choice and index 1 being the key choice.
                this.keyItems = new string[] { "値", "キー" };

                this.readItems = readItems;

                // Each list is copied into a new dictionary, so later changes to the caller's
                // dictionary or lists do not reach the dialog.
                this.customPropertyNames = new Dictionary<string, List<string>>();
                foreach (string name in customPropertyNames.Keys)
                {
                    this.customPropertyNames[name] = new List<string>();
                    this.customPropertyNames[name].AddRange(customPropertyNames[name]);
                }

                this.propertyImportSettings = new PropertyImportSettings();

                this.disableEntities = new ValleLia.Tools.StringCollection();

                this.importType = types;
                this.cmdID = cmdID;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄する場合は true。falseは、デストラクタで、他のリソースの解放を行います。</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing true, the designer components are disposed first, and the finally
            // block still runs the base disposal if that throws. The finalizer path only runs the
            // base disposal.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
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

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// Designer-built layout. It wires the button, menu, combo box, grid and form events. The
        /// per-cell drop-down handlers are attached later in AddRow, and
        /// PropertySelectDialog_FormClosing in CreatePropertySelectDialog. NotSelectColumns {0}
        /// routes clicks on the check column to DataGridView_NotSelectColumnCellClick.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PropertyImportDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonSelectAllOff = new System.Windows.Forms.Button();
            this.editContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.overWriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nameEditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.orderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.comboBoxReadSetting = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonSetting = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonEdit = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.flatButtonEntities = new ValleLia.Forms.Controls.FlatButton();
            this.editContextMenuStrip.SuspendLayout();
            this.settingContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.ButtonSelectAll_Click);
            // 
            // buttonSelectAllOff
            // 
            resources.ApplyResources(this.buttonSelectAllOff, "buttonSelectAllOff");
            this.buttonSelectAllOff.Name = "buttonSelectAllOff";
            this.buttonSelectAllOff.UseVisualStyleBackColor = true;
            this.buttonSelectAllOff.Click += new System.EventHandler(this.ButtonSelectAllOff_Click);
            // 
            // editContextMenuStrip
            // 
            this.editContextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.newAddToolStripMenuItem,
            this.overWriteToolStripMenuItem,
            this.nameEditToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.orderToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.editContextMenuStrip.Name = "settingContextMenuStrip";
            resources.ApplyResources(this.editContextMenuStrip, "editContextMenuStrip");
            // 
            // newAddToolStripMenuItem
            // 
            this.newAddToolStripMenuItem.Name = "newAddToolStripMenuItem";
            resources.ApplyResources(this.newAddToolStripMenuItem, "newAddToolStripMenuItem");
            this.newAddToolStripMenuItem.Click += new System.EventHandler(this.NewAddToolStripMenuItem_Click);
            // 
            // overWriteToolStripMenuItem
            // 
            this.overWriteToolStripMenuItem.Name = "overWriteToolStripMenuItem";
            resources.ApplyResources(this.overWriteToolStripMenuItem, "overWriteToolStripMenuItem");
            this.overWriteToolStripMenuItem.Click += new System.EventHandler(this.OverWriteToolStripMenuItem_Click);
            // 
            // nameEditToolStripMenuItem
            // 
            this.nameEditToolStripMenuItem.Name = "nameEditToolStripMenuItem";
            resources.ApplyResources(this.nameEditToolStripMenuItem, "nameEditToolStripMenuItem");
            this.nameEditToolStripMenuItem.Click += new System.EventHandler(this.NameEditToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
            // 
            // orderToolStripMenuItem
            // 
            this.orderToolStripMenuItem.Name = "orderToolStripMenuItem";
            resources.ApplyResources(this.orderToolStripMenuItem, "orderToolStripMenuItem");
            this.orderToolStripMenuItem.Click += new System.EventHandler(this.OrderToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
            // 
            // settingContextMenuStrip
            // 
            this.settingContextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem});
            this.settingContextMenuStrip.Name = "settingContextMenuStrip";
            resources.ApplyResources(this.settingContextMenuStrip, "settingContextMenuStrip");
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.LoadToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
            // 
            // comboBoxReadSetting
            // 
            resources.ApplyResources(this.comboBoxReadSetting, "comboBoxReadSetting");
            this.comboBoxReadSetting.Name = "comboBoxReadSetting";
            this.comboBoxReadSetting.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxReadSetting.SelectedIndexChanged += new System.EventHandler(this.ComboBoxReadSetting_SelectedIndexChanged);
            // 
            // flatButtonSetting
            // 
            resources.ApplyResources(this.flatButtonSetting, "flatButtonSetting");
            this.flatButtonSetting.DropDownButton = true;
            this.flatButtonSetting.FlatStyle = false;
            this.flatButtonSetting.Name = "flatButtonSetting";
            this.flatButtonSetting.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonSetting.ButtonClick += new System.EventHandler(this.FlatButtonSetting_Click);
            // 
            // flatButtonEdit
            // 
			resources.ApplyResources(this.flatButtonEdit, "flatButtonEdit");
            this.flatButtonEdit.DropDownButton = true;
			this.flatButtonEdit.FlatStyle = false;
            this.flatButtonEdit.Name = "flatButtonEdit";
            this.flatButtonEdit.TextHorizontalAlignment  = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonEdit.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonEdit.ButtonClick += new System.EventHandler(this.FlatButtonEdit_ButtonClick);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] {
        0};
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
            this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
            // 
            // flatButtonEntities
            // 
			resources.ApplyResources(this.flatButtonEntities, "flatButtonEntities");
			this.flatButtonEntities.DropDownButton = true;
			this.flatButtonEntities.FlatStyle = false;
			this.flatButtonEntities.Name = "flatButtonEntities";
			this.flatButtonEntities.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonEntities.ButtonClick += new System.EventHandler(this.FlatButtonEntities_ButtonClick);
            // 
            // PropertyImportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;            
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.flatButtonEntities);
            this.Controls.Add(this.comboBoxReadSetting);
            this.Controls.Add(this.flatButtonSetting);
            this.Controls.Add(this.flatButtonEdit);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.buttonSelectAllOff);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertyImportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PropertyImportDialog_FormClosing);
            this.Load += new System.EventHandler(this.PropertyImportDialog_Load);
            this.editContextMenuStrip.ResumeLayout(false);
            this.settingContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// Recomputes enabled state from two counts: checked rows and stored presets. For example,
        /// with one preset and no checked rows, add, rename, copy, delete and save are enabled,
        /// while reorder, overwrite and OK stay disabled.
        /// </summary>
        private void UpdateControls()
        {
            int rowCount;

            int select = 0;
            for (rowCount = 0; rowCount < this.dataGridView.Rows.Count; rowCount++)
            {
                string value = "True";
                string columneName = PropertyImportDialog.colCheck;
                // Check cells hold either a bool written by AddRow or the strings "True"/"False"
                // written by the select handlers. ToString gives "True" for both kinds of true
                // value.
                if (this.dataGridView.Rows[rowCount].Cells[columneName].Value.ToString() == value)
                {
                    select++;
                }
            }

            // 設定項目数の取得
            int infoCount = this.propertyImportSettings.Count;

            // ボタンコントロール更新
            this.newAddToolStripMenuItem.Enabled = false;
            this.overWriteToolStripMenuItem.Enabled = false;
            this.nameEditToolStripMenuItem.Enabled = false;
            this.copyToolStripMenuItem.Enabled = false;
            this.orderToolStripMenuItem.Enabled = false;
            this.deleteToolStripMenuItem.Enabled = false;
            this.saveToolStripMenuItem.Enabled = false;
            this.buttonOK.Enabled = false;

            // Every control is first disabled, then re-enabled by rule. Adding a preset is always
            // allowed, reorder needs at least two presets, and overwrite needs both a preset and a
            // checked row.
            this.newAddToolStripMenuItem.Enabled = true;

            if (infoCount > 0)
            {
                this.nameEditToolStripMenuItem.Enabled = true;
                this.copyToolStripMenuItem.Enabled = true;
                this.deleteToolStripMenuItem.Enabled = true;
                this.saveToolStripMenuItem.Enabled = true;
            }

            if (infoCount > 1)
            {
                this.orderToolStripMenuItem.Enabled = true;
            }

            if (select > 0)
            {
                this.buttonOK.Enabled = true;
            }

            if (infoCount > 0 && select > 0)
            {
                this.overWriteToolStripMenuItem.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the columns in order: check, read item, key (except DordeNo), category and
        /// property item. Load calls it before the first preset selection because AddRow fills
        /// cells by column name.
        /// </summary>
        private void InitializeDataGridView()
        {
            DataGridViewCheckBoxColumn column0 = new DataGridViewCheckBoxColumn();
            column0.Name = colCheck;
            column0.HeaderText = "";
            column0.SortMode = DataGridViewColumnSortMode.NotSortable;
            column0.ReadOnly = false;
            column0.Frozen = true;
            column0.Width = DpiHelper.ToDevice(22);
            // String true and false values let the code write "True"/"False" directly. All reads
            // go through ToString, so bool values set by AddRow compare the same way.
            column0.TrueValue = "True";
            column0.FalseValue = "False";
            this.dataGridView.Columns.Add(column0);

            DataGridViewCustomTextColumn column1 = new DataGridViewCustomTextColumn();
            column1.Name = colReadItem;

            var readItemTitle = "読み込み項目";
            // The header names the source for the non-Normal types, and Normal keeps the default
            // text.
            switch (this.importType)
            {
                case ImportTypes.DordeNo:
                case ImportTypes.DordeNoCSV:
                    readItemTitle = "SPIDER+の項目";
                    break;
                case ImportTypes.CheX:
                    readItemTitle = "CheXの項目";
                    break;
                case ImportTypes.ANDPAD:
                    readItemTitle = "ANDPADの項目";
                    break;
            }

            column1.HeaderText = readItemTitle;
            column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            column1.ReadOnly = true;
            column1.ShowDropDownButton = false;
            column1.Width = DpiHelper.ToDevice(110);
            this.dataGridView.Columns.Add(column1);

            // DordeNo gets no key column, so its rows have no key or value choice and GetReadInfos
            // reports IsKey false for them.
            if (this.importType != ImportTypes.DordeNo)
            {
                DataGridViewCustomTextColumn column2 = new DataGridViewCustomTextColumn();
                column2.Name = colKey;
                column2.HeaderText = "キー";
                column2.SortMode = DataGridViewColumnSortMode.NotSortable;
                // The key cell is read-only and changes only through the drop-down list that
                // DropDownKeyItem attaches.
                column2.ReadOnly = true;
                column2.ShowDropDownButton = true;
                column2.Width = DpiHelper.ToDevice(56);
                this.dataGridView.Columns.Add(column2);
            }

            DataGridViewCustomTextColumn column3 = new DataGridViewCustomTextColumn();
            column3.Name = colPropertyCategory;
            column3.HeaderText = "プロパティカテゴリ";
            column3.SortMode = DataGridViewColumnSortMode.NotSortable;
            column3.ReadOnly = false;
            column3.ShowDropDownButton = true;
            // The category and property item columns both use Fill, so they share the width left
            // after the fixed columns.
            column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            column3.Width = DpiHelper.ToDevice(110);
            this.dataGridView.Columns.Add(column3);

            DataGridViewCustomTextColumn column4 = new DataGridViewCustomTextColumn();
            column4.Name = colPropertyItem;
            column4.HeaderText = "プロパティ項目";
            column4.SortMode = DataGridViewColumnSortMode.NotSortable;
            column4.ReadOnly = false;
            column4.ShowDropDownButton = true;
            column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            column4.Width = DpiHelper.ToDevice(110);
            this.dataGridView.Columns.Add(column4);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds all rows. Each source read item gets an editable row, and then any entries of
        /// the selected preset whose read item the source lacks are appended as grey, read-only
        /// rows. Because the read-item rows come first in list order, AddRow's duplicate check sees
        /// only earlier rows.
        /// </summary>
        private void SetDataGridView()
        {
            this.dataGridView.Rows.Clear();

            foreach (string readItem in this.readItems)
            {
                // For DordeNo the GUID read item is never shown, so it can never be imported or
                // stored.
                if (this.importType == ImportTypes.DordeNo && readItem == "GUID")
                {
                    continue;
                }

                this.AddRow(readItem);
            }

            // With presets present the combo box is expected to have a selection, since the cast
            // result is dereferenced at once.
            if (this.comboBoxReadSetting.Items.Count > 0)
            {
                // 設定から追加
                PropertyImportSetting setting = (PropertyImportSetting)this.comboBoxReadSetting.SelectedItem;
                for (int infoCount = 0; infoCount < setting.ReadInfosCount; infoCount++)
                {
                    PropertyImportReadInfo readInfo = setting[infoCount];
                    // Only preset entries absent from the source list are added here. Entries that
                    // match a source item were already applied to that item's row by
                    // AddRow(string).
                    if (!this.readItems.Contains(readInfo.ReadItem))
                    {
                        this.AddRow(readInfo);
                    }
                }
            }

            this.dataGridView.ClearSelection();
            string columneName = PropertyImportDialog.colReadItem;
            // Selecting the first read-item cell needs at least one row in the grid.
            this.dataGridView.Rows[0].Cells[columneName].Selected = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds a row for a preset entry that the source did not supply. The row is unchecked,
        /// read-only and greyed, with no drop-down buttons. Select-all skips it and the check-click
        /// handler ignores it, so it stays visible but GetReadInfos, which only takes checked rows,
        /// leaves it out.
        /// </summary>
        private int AddRow(PropertyImportReadInfo readInfo)
        {
            int index = this.dataGridView.Rows.Add();
            DataGridViewRow row = this.dataGridView.Rows[index];
            foreach (DataGridViewCell cell in row.Cells)
            {
                string cellName = cell.OwningColumn.Name;
                if (cellName == PropertyImportDialog.colCheck)
                {
                    ((DataGridViewCheckBoxCell)cell).Value = false;
                }
                else if (cellName == PropertyImportDialog.colReadItem)
                {
                    ((DataGridViewCustomTextCell)cell).Value = readInfo.ReadItem;
                }
                else if (cellName == PropertyImportDialog.colKey)
                {
                    DataGridViewCustomTextCell c = (DataGridViewCustomTextCell)cell;
                    c.ShowDropDownButton = false;

                    string value;
                    // Shows the preset's key flag with the same texts held in keyItems.
                    if (readInfo.IsKey)
                    {
                        value = "キー";
                    }
                    else
                    {
                        value = "値";
                    }

                    c.Value = value;
                }
                else if (cellName == PropertyImportDialog.colPropertyCategory)
                {
                    DataGridViewCustomTextCell c = (DataGridViewCustomTextCell)cell;
                    c.ShowDropDownButton = false;
                    c.Value = readInfo.PropertyCategory;
                    // A key entry's category is fixed, matching what KeyItemSelected does when a
                    // row is switched to key.
                    c.ReadOnly = readInfo.IsKey;
                }
                else if (cellName == PropertyImportDialog.colPropertyItem)
                {
                    DataGridViewCustomTextCell c = (DataGridViewCustomTextCell)cell;
                    c.ShowDropDownButton = false;
                    c.Value = readInfo.PropertyItem;
                }
            }

            // Making the whole row read-only also makes every cell report ReadOnly, which the
            // click and drop-down handlers check.
            row.ReadOnly = true;

            row.DefaultCellStyle.BackColor = SystemColors.Control;
            row.DefaultCellStyle.ForeColor = SystemColors.GrayText;
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// Adds an editable row for a source read item. Its check, key, category and property item
        /// come from the selected preset when it has an entry for this item. Otherwise they come
        /// from special GUID handling or from the cmdID parameters that UpdatePropertyParameters
        /// wrote on an earlier OK.
        /// </summary>
        private int AddRow(string readItem)
        {
            // 読込設定からキー、プロパティ名を概定する
            PropertyImportReadInfo findReadInfo = new PropertyImportReadInfo();
            // This means presets exist at all, not that one matched. When it is false every row
            // starts checked, and when it is true only matched rows do.
            bool usedFromSettings = this.comboBoxReadSetting.Items.Count > 0;
            bool found = false;

            if (usedFromSettings)
            {
                PropertyImportSetting selectSetting = (PropertyImportSetting)this.comboBoxReadSetting.SelectedItem;
                // TryGetInfo fills findReadInfo through the ref argument when the preset holds
                // this read item.
                found = selectSetting.TryGetInfo(readItem, ref findReadInfo);
            }

            int index = this.dataGridView.Rows.Add();
            foreach (DataGridViewCell cell in this.dataGridView.Rows[index].Cells)
            {
                string cellName = cell.OwningColumn.Name;
                if (cellName == PropertyImportDialog.colCheck)
                {
                    DataGridViewCheckBoxCell c = (DataGridViewCheckBoxCell)cell;
                    if (usedFromSettings)
                    {
                        if (found)
                        {
                            c.Value = true;

                            // The bound excludes the row just added, which is last. For example,
                            // if rows A and B both map to preset property item "Name" and A is
                            // already checked, B starts unchecked. Only the property item text is
                            // compared, not the category.
                            for (int i = 0; i < this.dataGridView.Rows.Count - 1; i++)
                            {
                                string value = "True";
                                string columneName = PropertyImportDialog.colCheck;
                                if (this.dataGridView.Rows[i].Cells[columneName].Value.ToString() == value)
                                {
                                    string propertyItem = findReadInfo.PropertyItem;
                                    string propertyItemColumn = PropertyImportDialog.colPropertyItem;
                                    if (this.dataGridView.Rows[i].Cells[propertyItemColumn].Value.ToString() == propertyItem)
                                    {
                                        c.Value = false;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            c.Value = false;
                        }
                    }
                    else
                    {
                        c.Value = true;
                    }
                }
                else if (cellName == PropertyImportDialog.colReadItem)
                {
                    ((DataGridViewCustomTextCell)cell).Value = readItem;
                }
                else if (cellName == PropertyImportDialog.colKey)
                {
                    DataGridViewCustomTextCell c = (DataGridViewCustomTextCell)cell;
                    // The handlers belong to these cell instances. Clearing rows on each rebuild
                    // discards them along with the cells.
                    c.DropDownButtonClicked += DropDownKeyItem;

                    if (found)
                    {
                        string value;
                        if (findReadInfo.IsKey)
                        {
                            value = "キー";
                        }
                        else
                        {
                            value = "値";
                        }

                        c.Value = value;
                    }
                    else if (!usedFromSettings && readItem == "GUID")
                    {
                        c.Value = "キー";
                    }
                    else
                    {
                        // Falls back to the value remembered for this cmdID and read item, which
                        // is the value choice if none was stored.
                        c.Value = this.GetDefaultKey(readItem);
                    }
                }
                else if (cellName == PropertyImportDialog.colPropertyCategory)
                {
                    DataGridViewCustomTextCell c = (DataGridViewCustomTextCell)cell;
                    c.DropDownButtonClicked += DropDownCategoryItem;

                    if (found)
                    {
                        c.Value = findReadInfo.PropertyCategory;
                    }
                    else if (this.importType != ImportTypes.DordeNo && !usedFromSettings && readItem == "GUID")
                    {
                        c.Value = "識別情報";
                    }
                    else
                    {
                        c.Value = this.GetDefaultPropertyCategory(readItem);
                    }

                    // Read-only only follows the preset entry's key flag. A key choice coming from
                    // the GUID rule or from parameters leaves the category editable until the key
                    // is reselected.
                    c.ReadOnly = findReadInfo.IsKey;
                }
                else if (cellName == PropertyImportDialog.colPropertyItem)
                {
                    DataGridViewCustomTextCell c = (DataGridViewCustomTextCell)cell;
                    c.DropDownButtonClicked += DropDownPropertyItem;

                    if (found)
                    {
                        c.Value = findReadInfo.PropertyItem;
                    }
                    else
                    {
                        c.Value = this.GetDefaultPropertyName(readItem);
                    }
                }
            }
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// Reads the "{cmdID}.IsKey.{readItem}" flag, defaulting to false, and maps true to the key
        /// text and false to the value text.
        /// </summary>
        private string GetDefaultKey(string readItem)
        {
            string keyParameterName = $"{this.cmdID}.IsKey.{readItem}";
            if (Parameters.GetBoolean(keyParameterName, false) == true) {
                GC.KeepAlive(this);
                return "キー";
            }
            else
            {
                return "値";
            }
        }

        /// <summary>
        /// Returns "{cmdID}.Category.{readItem}" when it is stored and non-empty, otherwise カスタム. A
        /// stored empty string therefore also gives カスタム.
        /// </summary>
        private string GetDefaultPropertyCategory(string readItem)
        {
            string categoryParameterName = $"{this.cmdID}.Category.{readItem}";
            if (Parameters.ContainsKey(categoryParameterName))
            {
                string defaultValue = "";
                var categoryFromParam = Parameters.GetString(categoryParameterName, defaultValue);
                if (!string.IsNullOrEmpty(categoryFromParam))
                {
                    GC.KeepAlive(this);
                    return categoryFromParam;
                }
            }

            return "カスタム";
        }

        /// <summary>
        /// Returns "{cmdID}.PropertyName.{readItem}" when it is stored and non-empty, otherwise the
        /// read item name itself. For example, the read item "Width" with nothing stored maps to
        /// property item "Width".
        /// </summary>
        private string GetDefaultPropertyName(string readItem)
        {
            string nameParameterName = $"{this.cmdID}.PropertyName.{readItem}";
            if (Parameters.ContainsKey(nameParameterName))
            {
                string defaultValue = "";
                var nameFromParam = Parameters.GetString(nameParameterName, defaultValue);
                if (!string.IsNullOrEmpty(nameFromParam))
                {
                    GC.KeepAlive(this);
                    return nameFromParam;
                }
            }

            return readItem;
        }

        /// <summary>
        /// Runs on an accepted OK close. For each checked row with read item, property item and
        /// category set (and a key cell for non-DordeNo), it stores the three defaults that
        /// GetDefaultKey, GetDefaultPropertyCategory and GetDefaultPropertyName read back.
        /// Unchecked rows keep their earlier stored values.
        /// </summary>
        private void UpdatePropertyParameters()
        {
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                string value = "False";
                string columneName = PropertyImportDialog.colCheck;

                // チェックしてない項目は無視する
                if (row.Cells[columneName].Value.ToString() == value)
                {
                    continue;
                }

                var readItemValue = row.Cells[colReadItem].Value;
                if (readItemValue != null)
                {
                    // A non-DordeNo row whose key cell is empty is skipped entirely, so none of
                    // its three parameters is written.
                    if (this.importType != ImportTypes.DordeNo)
                    {
                        var keyValue = row.Cells[colKey].Value;
                        if (keyValue == null)
                        {
                            continue;
                        }
                    }

                    var propertyItem = row.Cells[colPropertyItem].Value;
                    if (propertyItem != null)
                    {
                        var category = row.Cells[colPropertyCategory].Value;
                        if (category != null)
                        {
                            string readItem = row.Cells[colReadItem].Value.ToString();
                            string key = null;
                            if (this.importType != ImportTypes.DordeNo)
                            {
                                key = row.Cells[colKey].Value.ToString();
                            }

                            string propItem = row.Cells[colPropertyItem].Value.ToString();
                            string propCategory = row.Cells[colPropertyCategory].Value.ToString();

                            if (this.importType != ImportTypes.DordeNo)
                            {
                                string keyParameterName = $"{this.cmdID}.IsKey.{readItem}";
                                string isKey = "キー";
                                // Stored as a bool: true only when the key cell holds exactly the
                                // key text.
                                Parameters.set_Boolean(keyParameterName, key == isKey);
                            }

                            string categoryParameterName = $"{this.cmdID}.Category.{readItem}";
                            Parameters.set_String(categoryParameterName, propCategory);

                            string nameParameterName = $"{this.cmdID}.PropertyName.{readItem}";
                            Parameters.set_String(nameParameterName, propItem);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Validation used before an OK close, adding a preset or overwriting one. It shows the
        /// first problem in a message box and returns false, or returns true when all checks pass.
        /// The key-pair checks come first, then each checked row's property item, category and pair
        /// uniqueness, then reserved names.
        /// </summary>
        private bool CheckPropertyItemColumn()
        {
            string title = GetCaptionText();

            var errPropertyNames = new ValleLia.Tools.StringCollection();

            var propertyKeys = this.GetPropertyKeysSystem();

            {
                string errmessage = "";
                // For non-DordeNo types at least one checked key row is required, key pairs must
                // be unique, and key rows need a property item. GetKeyPropertyPairSet sets the
                // message whenever it returns null.
                if (importType != ImportTypes.DordeNo && this.GetKeyPropertyPairSet(false, ref errmessage) == null)
                {
                    if (!string.IsNullOrEmpty(errmessage))
                    {
                        MessageBox.ShowError(errmessage, title);
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // Tuple equality compares contents, so the set catches two checked rows with the same
            // category and property item. For example, two rows both mapped to (カスタム, Name) fail
            // here.
            var pairSet = new HashSet<Tuple<string, string>>();
            for (int rowCount = 0; rowCount < this.dataGridView.Rows.Count; rowCount++)
            {
                string chkValue = "False";
                string chkColumneName = PropertyImportDialog.colCheck;
                if (this.dataGridView.Rows[rowCount].Cells[chkColumneName].Value.ToString() == chkValue)
                {
                    continue;
                }

                // Null and empty property items are tested separately because ToString cannot run
                // on a null cell value.
                var propItemColumnName = PropertyImportDialog.colPropertyItem;
                if (this.dataGridView.Rows[rowCount].Cells[propItemColumnName].Value == null)
                {
                    MessageBox.ShowError("空白のプロパティ項目があります。", title);
                    return false;
                }

                string name = this.dataGridView.Rows[rowCount].Cells[PropertyImportDialog.colPropertyItem].Value.ToString();
                if (string.IsNullOrEmpty(name))
                {
                    MessageBox.ShowError("空白のプロパティ項目があります。", title);
                    return false;
                }

                var colPropertyCategoryName = PropertyImportDialog.colPropertyCategory;
                if (this.dataGridView.Rows[rowCount].Cells[colPropertyCategoryName].Value == null)
                {
                    MessageBox.ShowError("空白のプロパティカテゴリがあります。", title);
                    return false;
                }

                if (string.IsNullOrEmpty(this.dataGridView.Rows[rowCount].Cells[PropertyImportDialog.colPropertyCategory].Value.ToString()))
                {
                    MessageBox.ShowError("空白のプロパティカテゴリがあります。", title);
                    return false;
                }

                string categoryName = this.dataGridView.Rows[rowCount].Cells[PropertyImportDialog.colPropertyCategory].Value.ToString();
                var pair = Tuple.Create(categoryName, name);
                if (pairSet.Contains(pair))
                {
                    MessageBox.ShowError("プロパティ項目が重複しています。", title);
                    return false;
                }
                else
                {
                    pairSet.Add(pair);
                }

                // A reserved name is only rejected under the 部材情報 category. All offending names
                // are gathered and reported together after the loop.
                if (categoryName == "部材情報" && propertyKeys.Contains(name))
                {
                    errPropertyNames.Add(name);
                }
            }

            if (errPropertyNames.Count > 0)
            {
                string msg = "システムで使用している項目がプロパティ項目に設定されています。";
                foreach (var name in errPropertyNames)
                {
                    // Each offending name is put on its own line with a bullet after the heading
                    // sentence.
                    msg += ("\r\n");
                    msg += ("・" + name);
                }
                MessageBox.ShowError(msg, title);
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects the (category, property item) pairs of checked key rows. With ignoreError false
        /// it returns null and sets errmsg on a null item, a duplicate pair or no key rows at all.
        /// With ignoreError true those rows are skipped and a set, possibly empty, is returned. It
        /// reads the key column, so callers use it only for non-DordeNo.
        /// </summary>
        private HashSet<Tuple<string, string>> GetKeyPropertyPairSet(bool ignoreError, ref string errmsg)
        {
            var ret = new HashSet<Tuple<string, string>>();
            for (int row = 0; row < this.dataGridView.Rows.Count; ++row)
            {
                string check = this.dataGridView[colCheck, row].Value.ToString();
                if (check == "False") continue;

                // Value rows are ignored, so only key rows take part in the uniqueness check.
                string keyProperty = this.dataGridView[colKey, row].Value.ToString();
                if (keyProperty != "キー") continue;

                string category = this.dataGridView[colPropertyCategory, row].Value.ToString();
                object itemObj = this.dataGridView[colPropertyItem, row].Value;
                if (itemObj == null)
                {
                    if (!ignoreError)
                    {
                        errmsg = "空白のプロパティ項目があります。";
                        return null;
                    }
                }
                else
                {
                    Tuple<string, string> pair = Tuple.Create(category, itemObj.ToString());
                    if (ret.Contains(pair))
                    {
                        if (!ignoreError)
                        {
                            errmsg = "キーが重複しています。";
                            return null;
                        }
                    }
                    else
                    {
                        ret.Add(pair);
                    }
                }
            }

            // An empty result is an error only in strict mode. In lenient mode the closing check
            // still needs a set it can remove from.
            if (ret.Count == 0 && !ignoreError)
            {
                errmsg = "キーとなる項目を選択してください。";
                GC.KeepAlive(this);
                return null;
            }

            return ret;
        }

        /// <summary>
        /// Property names under 部材情報 that CheckPropertyItemColumn refuses as import targets. A
        /// fresh collection is built on each call.
        /// </summary>
        private ValleLia.Tools.StringCollection GetPropertyKeysSystem()
        {
            var keys = new ValleLia.Tools.StringCollection();
            keys.Add("部材コード");
            keys.Add("PartsCode");
            keys.Add("PartsSubCode");
            keys.Add("大分類");
            keys.Add("中分類");
            keys.Add("小分類");

            GC.KeepAlive(this);
            return keys;
        }

        /// <summary>
        /// Category drop-down contents: カスタム first, then the title of each custom category
        /// (skipping one whose title is itself カスタム so it is not listed twice), then the fixed
        /// built-in categories. CellEndEdit and KeyItemSelected also use it to test whether a
        /// category is known.
        /// </summary>
        private StringCollection GetPropertyCategoryList()
        {
            StringCollection items = new StringCollection();
            items.Add("カスタム");
            foreach (string titleName in this.customPropertyNames.Keys)
            {
                string importTitle = CustomPropertySetting.ToCategoryTitleFromCategory(titleName);
                if (importTitle == "カスタム")
                {
                    continue;
                }

                items.Add(importTitle);
            }

            items.Add("部材情報");
            items.Add("梁番号");
            items.Add("計算");
            items.Add("ハイパーリンク");
            items.Add("イメージ");
            items.Add("部材パラメータ");
            items.Add("配光データ");
            items.Add("拾い集計");
            items.Add("接続先");
            items.Add("配線");
            items.Add("電気属性");

            GC.KeepAlive(this);
            return items;
        }

        /// <summary>
        /// Property item choices for a category, in three branches. Custom categories list the
        /// names from customPropertyNames, which may be empty. Categories outside the listed
        /// built-in set get fixed property IDs for 計算, 拾い集計 and 配線 and nothing otherwise. The
        /// listed built-in categories get the names from PropertyInfos.
        /// </summary>
        private StringCollection GetPropertyItemList(string categoryName)
        {
            StringCollection items = new StringCollection();

            // Both plain カスタム and titled custom categories are converted to the dictionary key, so
            // a category absent from the dictionary yields an empty list.
            if (categoryName == "カスタム" || categoryName.StartsWith("カスタム["))
            {
                string propertyCategoryName = CustomPropertySetting.ToCategoryNameFromCategoryTitle(categoryName);
                if (this.customPropertyNames.ContainsKey(propertyCategoryName))
                {
                    foreach (string name in this.customPropertyNames[propertyCategoryName])
                    {
                        items.Add(name);
                    }
                }

                GC.KeepAlive(this);
                return items;
            }
            else if (categoryName != "部材情報" &&
                     categoryName != "梁番号" &&
                     categoryName != "ハイパーリンク" &&
                     categoryName != "イメージ" &&
                     categoryName != "部材パラメータ" &&
                     categoryName != "配光データ" &&
                     categoryName != "接続先" &&
                     categoryName != "電気属性")
            {
                if (categoryName == "計算")
                {
                    StringCollection names = new StringCollection();
                    // The IDs are resolved through PropertyInfos, and the list holds their display
                    // names as returned, not the IDs.
                    names.AddRange(new string[] { "Calculation.FlowVolume", "Calculation.AirVolume" });

                    PropertyInfo[] infos = Application.PropertyInfos.GetInfos(names, true);
                    for (int i = 0; i < infos.Length; ++i)
                    {
                        items.Add(infos[i].Name);
                    }
                }
                else if (categoryName == "拾い集計")
                {
                    StringCollection names = new StringCollection();
                    names.AddRange(new string[] { "Aggregate.AggregateGroupKeyName", "Aggregate.NonAggregate", "Aggregate.AggregateGroup1", "Aggregate.AggregateGroup2",
                        "Aggregate.AggregateGroup3"});

                    PropertyInfo[] infos = Application.PropertyInfos.GetInfos(names, true);
                    for (int i = 0; i < infos.Length; ++i)
                    {
                        items.Add(infos[i].Name);
                    }
                }
                else if (categoryName == "配線")
                {
                    StringCollection names = new StringCollection();
                    names.AddRange(new string[] { "ElWire.ArticleMarkInfoID", "ElWire.ConstructDivisionID" });
                    PropertyInfo[] infos = Application.PropertyInfos.GetInfos(names, true);
                    for (int i = 0; i < infos.Length; ++i)
                    {
                        items.Add(infos[i].Name);
                    }
                }

                GC.KeepAlive(this);
                return items;
            }

            // Categories such as 部材情報 or 電気属性 reach this point and list the names PropertyInfos
            // registers for them.
            items = Application.PropertyInfos.GetNameList(categoryName, true, null);
            GC.KeepAlive(this);
            return items;
        }

        /// <summary>
        /// Places a drop-down list over a grid cell in screen coordinates. The cell rectangle is
        /// relative to the grid, and adding the grid's screen position (its form location converted
        /// by the form) moves it to the screen.
        /// </summary>
        private DropDownFormListBox CreateDropDownFormListBox(int columnIndex, int rowIndex, IList items)
        {
            Rectangle dropDownBounds = this.dataGridView.GetCellDisplayRectangle(columnIndex, rowIndex, true);
            var screenLocation = this.PointToScreen(this.dataGridView.Location);
            dropDownBounds.Offset(screenLocation);

            var dropDownListBox = new DropDownFormListBox();
            dropDownListBox.SetDropDownItems(items);
            dropDownListBox.CalcBounds(dropDownBounds);

            GC.KeepAlive(this);
            return dropDownListBox;
        }

        /// <summary>
        /// Returns whether the row's key cell holds the key text, and false for an out-of-range
        /// row. It reads the key column, so it is only called for non-DordeNo.
        /// </summary>
        private bool IsRowSelectedKeyItem(int rowIndex)
        {
            if (rowIndex >= 0 && rowIndex < this.dataGridView.Rows.Count)
            {
                string value = "キー";
                string columneName = PropertyImportDialog.colKey;
                bool returnValue = this.dataGridView.Rows[rowIndex].Cells[columneName].Value.ToString() == value ? true : false;
                GC.KeepAlive(this);
                return returnValue;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Builds the property picker for key rows, preset to the row's current category and item.
        /// Radio, eyedropper and format controls are hidden and other categories are removed. The
        /// Tag keeps the row's original pair so the closing check can leave that pair out when
        /// looking for duplicates.
        /// </summary>
        private PropertySelectDialog CreatePropertySelectDialog(string categoryName, string propertyItemName)
        {
            var dialog = new PropertySelectDialog(
                "Cmd.Drawing.PropertyImport.KeyPropertyIDs.History", "Cmd.Drawing.PropertyImport.CategoryName", 
                this.LoadedExternalPropertyNames, 
                this.CustomPropertySettings);
            dialog.ZoneCategories = this.ZoneCategories;
            dialog.EntityTreeSettingNames = this.EntityTreeSettingNames;
            dialog.CustomExpressionsPropertySelectable = false;

            dialog.CategoryName = categoryName;
            dialog.PropertyName = propertyItemName;

            dialog.HideRadioButton();

            dialog.HideSpuitButton();

            dialog.HideFormatNameComboBox();

            dialog.RemoveOtherCategory();

            Tuple<string, string> keyProperty = Tuple.Create(categoryName, propertyItemName);
            dialog.Tag = keyProperty;
            dialog.FormClosing += PropertySelectDialog_FormClosing;
            GC.KeepAlive(this);
            return dialog;
        }

        /// <summary>
        /// Vetoes an OK that would give two key rows the same pair. For example, with key rows
        /// (部材情報, A) and (部材情報, B), editing B's row and picking A shows an error and keeps the
        /// picker open, while picking B again passes because the original pair was removed first.
        /// </summary>
        private void PropertySelectDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            PropertySelectDialog dialog = sender as PropertySelectDialog;
            if (dialog == null) return;

            string errmsg = null;
            if (dialog.DialogResult == DialogResult.OK)
            {
                Tuple<string, string> existKey = dialog.Tag as Tuple<string, string>;
                if (existKey == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Lenient mode is used so the set is never null and rows with other problems do
                // not block the check.
                var keyPairSet = this.GetKeyPropertyPairSet(true, ref errmsg);
                keyPairSet.Remove(existKey);
                Tuple<string, string> tag = Tuple.Create(dialog.CategoryName, dialog.PropertyName);
                if (keyPairSet.Contains(tag))
                {
                    MessageBox.ShowError("キーが重複しています。", dialog.Text);
                    e.Cancel = true;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Dialog caption, also used as the title of validation messages. The Normal type keeps the
        /// default text.
        /// </summary>
        private string GetCaptionText()
        {
            // キャプション
            string title = "プロパティの読み込み";
            switch (this.importType)
            {
                case ImportTypes.DordeNo:
                    title = "SPIDER+からの読み込み";
                    break;

                case ImportTypes.CheX:
                    title = "CheXからの読み込み";
                    break;

                case ImportTypes.DordeNoCSV:
                    title = "CSVの読み込み";
                    break;

                case ImportTypes.ANDPAD:
                    title = "ANDPADからの読み込み";
                    break;

                default:
                    break;
            }

            return title;
        }

        /// <summary>
        /// 必要に応じてプロパティ設定をを旧バージョンから現行バージョンに変換します
        /// </summary>
        /// <param name="importSettings"></param>
        private void ConvertImportSettings(PropertyImportSettings importSettings)
        {
            // Applied both to the presets loaded at startup and to presets read from a chosen
            // file, so settings older than version 2 are upgraded the same way from either source.
            if (importSettings.Version < 2)
            {
                // SPIDER-PLUSの設定はGUIDを含まないので、設定から外す
                if (this.importType != ImportTypes.DordeNo)
                {
                    importSettings.ConvertAddKeyGUIDVer02();
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The dialog's main result: one entry per checked row, in grid order, with read item,
        /// category, property item and key flag. It also supplies the entries stored by adding or
        /// overwriting a preset. Each ToString assumes the cell has a value, which
        /// CheckPropertyItemColumn checks before OK.
        /// </summary>
        public PropertyImportReadInfos GetReadInfos()
        {
            PropertyImportReadInfos ret = new PropertyImportReadInfos();

            for (int rowCount = 0; rowCount < this.dataGridView.Rows.Count; rowCount++)
            {
                string cvalue = "False";
                string ccolumneName = PropertyImportDialog.colCheck;

                // チェックしてない項目は無視する
                if (this.dataGridView.Rows[rowCount].Cells[ccolumneName].Value.ToString() != cvalue)
                {
                    PropertyImportReadInfo addItem = new PropertyImportReadInfo();
                    string rcolumneName = PropertyImportDialog.colReadItem;
                    addItem.ReadItem = this.dataGridView.Rows[rowCount].Cells[rcolumneName].Value.ToString();

                    string pccolumneName = PropertyImportDialog.colPropertyCategory;
                    addItem.PropertyCategory = this.dataGridView.Rows[rowCount].Cells[pccolumneName].Value.ToString();

                    string piColumneName = PropertyImportDialog.colPropertyItem;
                    addItem.PropertyItem = this.dataGridView.Rows[rowCount].Cells[piColumneName].Value.ToString();

                    bool isKey;
                    if (importType == ImportTypes.DordeNo)
                    {
                        isKey = false;
                    }
                    else
                    {
                        // For non-DordeNo the flag comes from the key cell text, so it reflects
                        // the user's last key or value choice.
                        isKey = this.IsRowSelectedKeyItem(rowCount);
                    }
                    addItem.IsKey = isKey;

                    ret.Add(addItem);
                }
            }

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Returns a clone of the excluded entities, so the caller cannot change the dialog's list.
        /// For non-DordeNo it also adds the entities that PartsSearchTergetDialog reports as
        /// outside the entity tree.
        /// </summary>
        public ValleLia.Tools.StringCollection GetDisableTargetEntities()
        {
            ValleLia.Tools.StringCollection ret = this.disableEntities.Clone();

            if (this.importType != ImportTypes.DordeNo)
            {
                // 部材に帰属しないエンティティは検索対象としない
                ValleLia.Tools.StringCollection names = PartsSearchTergetDialog.GetOutOfEntityTreeForProperty();
                ret.AddRange(names);
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Setup order: caption, preset file, upgrade, combo items, grid columns, then the
        /// remembered preset selection that builds the rows. The columns must exist before the
        /// selection because AddRow fills cells by column name.
        /// </summary>
        private void PropertyImportDialog_Load(object sender, EventArgs e)
        {
            this.Text = GetCaptionText();

            if (importType == ImportTypes.DordeNo)
            {
                // The entity exclusion button is not offered for DordeNo.
                flatButtonEntities.Visible = false;
            }

            string propertyImportDataFileName = "PropertyImport.dat";
            switch (importType)
            {
                case ImportTypes.DordeNo:
                    propertyImportDataFileName = "DordeNoImport.dat";
                    break;

                case ImportTypes.CheX:
                    propertyImportDataFileName = "CheXImport.dat";
                    break;

                case ImportTypes.DordeNoCSV:
                    propertyImportDataFileName = "DordeNoCSVImport.dat";
                    break;

                case ImportTypes.ANDPAD:
                    propertyImportDataFileName = "ANDPADImport.dat";
                    break;

                default:
                    break;
            }

            // The user's local copy is tried first. If Load reports failure, the default data
            // folder's copy of the same file name is loaded instead.
            if (this.propertyImportSettings.Load(Directories.LocalDataFiles + propertyImportDataFileName) == false)
            {
                this.propertyImportSettings.Load(Directories.DefaultLocalDataFiles + propertyImportDataFileName);
            }

            // 旧バージョンから、現行バージョン（SPIDER-PLUSを除く）にする場合は、GUIDを自動的に設定を含む
            this.ConvertImportSettings(this.propertyImportSettings);

            // Combo items are added in the same order as the settings list so indexes line up.
            for (int i = 0; i < this.propertyImportSettings.Count; ++i)
            {
                PropertyImportSetting setting = this.propertyImportSettings[i];
                this.comboBoxReadSetting.Items.Add(setting);
            }

            // Each import type remembers its own last selected preset under a separate parameter
            // key, and FormClosing writes to the same key.
            string keyParameterName = "Cmd.Drawing.PropertyImportDialog.SelectedIndex";
            switch (this.importType)
            {
                case ImportTypes.DordeNo:
                    keyParameterName = "Cmd.Drawing.PropertyImportDialog.DordeNo.SelectedIndex";
                    break;

                case ImportTypes.CheX:
                    keyParameterName = "Cmd.Drawing.PropertyImportDialog.CheX.SelectedIndex";
                    break;

                case ImportTypes.DordeNoCSV:
                    keyParameterName = "Cmd.Drawing.PropertyImportDialog.DordeNoCSV.SelectedIndex";
                    break;

                case ImportTypes.ANDPAD:
                    keyParameterName = "Cmd.Drawing.PropertyImportDialog.ANDPAD.SelectedIndex";
                    break;

                default:
                    break;
            }

            this.InitializeDataGridView();

            // A negative stored index becomes 0. An index past the end falls back to 0 when any
            // preset exists. For example, a stored 5 with three presets selects index 0.
            int selectIndex = Parameters.GetInt32(keyParameterName, 0);
            if (selectIndex < 0)
            {
                selectIndex = 0;
            }

            int beforeIndex = this.comboBoxReadSetting.SelectedIndex;
            if (this.comboBoxReadSetting.Items.Count > selectIndex)
            {
                this.comboBoxReadSetting.SelectedIndex = selectIndex;
            }
            else if (this.comboBoxReadSetting.Items.Count > 0)
            {
                this.comboBoxReadSetting.SelectedIndex = 0;
            }

            // Assigning an unchanged index raises no change event, for instance when there are no
            // presets, so the handler is called directly to make sure the grid is still built.
            if (this.comboBoxReadSetting.SelectedIndex == beforeIndex)
            {
                this.ComboBoxReadSetting_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// On OK, a pending edit is committed and the grid validated. Failure cancels the close and
        /// skips saving. Success stores the selected preset index and the per-item defaults. Every
        /// close that is not cancelled, including Cancel, then saves the preset list to the local
        /// data file.
        /// </summary>
        private void PropertyImportDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                // Without this the value being typed would not yet be in the cell when validation
                // reads it.
                this.dataGridView.EndEdit();

                if (this.CheckPropertyItemColumn() == false)
                {
                    e.Cancel = true;
                    GC.KeepAlive(this);
                    return;
                }

                string keyParameterName = "Cmd.Drawing.PropertyImportDialog.SelectedIndex";
                switch (this.importType)
                {
                    case ImportTypes.DordeNo:
                        keyParameterName = "Cmd.Drawing.PropertyImportDialog.DordeNo.SelectedIndex";
                        break;

                    case ImportTypes.CheX:
                        keyParameterName = "Cmd.Drawing.PropertyImportDialog.CheX.SelectedIndex";
                        break;

                    case ImportTypes.DordeNoCSV:
                        keyParameterName = "Cmd.Drawing.PropertyImportDialog.DordeNoCSV.SelectedIndex";
                        break;

                    case ImportTypes.ANDPAD:
                        keyParameterName = "Cmd.Drawing.PropertyImportDialog.ANDPAD.SelectedIndex";
                        break;

                    default:
                        break;
                }

                Parameters.set_Int32(keyParameterName, this.comboBoxReadSetting.SelectedIndex);
                this.UpdatePropertyParameters();
            }

            string propertyImportDataFileName = "PropertyImport.dat";
            var isNewData = false;
            switch (this.importType)
            {
                case ImportTypes.DordeNo:
                    propertyImportDataFileName = "DordeNoImport.dat";
                    // Only DordeNo passes true as Save's second argument, both here and when
                    // presets are exported.
                    isNewData = true;
                    break;

                case ImportTypes.CheX:
                    propertyImportDataFileName = "CheXImport.dat";
                    break;

                case ImportTypes.DordeNoCSV:
                    propertyImportDataFileName = "DordeNoCSVImport.dat";
                    break;

                case ImportTypes.ANDPAD:
                    propertyImportDataFileName = "ANDPADImport.dat";
                    break;

                default:
                    break;
            }

            this.propertyImportSettings.Save(Directories.LocalDataFiles + propertyImportDataFileName, isNewData);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the grid from the selected preset, then replaces the excluded entities with a
        /// clone of that preset's list, or leaves it empty when there are no presets, and refreshes
        /// enabled states. Several handlers call it directly with null arguments after changing
        /// presets.
        /// </summary>
        private void ComboBoxReadSetting_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                this.SetDataGridView();
                this.disableEntities.Clear();
                if (this.comboBoxReadSetting.Items.Count > 0)
                {
                    PropertyImportSetting setting = (PropertyImportSetting)this.comboBoxReadSetting.SelectedItem;
                    this.disableEntities = setting.DisableEntities.Clone();
                }
                this.UpdateControls();
            }
        }

        /// <summary>
        /// A pending cell edit is committed before the menu opens, so a menu action reads final
        /// values.
        /// </summary>
        private void FlatButtonEdit_ButtonClick(object sender, EventArgs e)
        {
            this.dataGridView.EndEdit();
            var pos = this.flatButtonEdit;
            this.editContextMenuStrip.Show(pos, 0, this.flatButtonEdit.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Validates the grid, asks for a name not already used, and builds a preset from the
        /// checked rows and current excluded entities. It appends the preset to both lists at the
        /// same index and selects it, which rebuilds the grid from the new preset.
        /// </summary>
        private void NewAddToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.CheckPropertyItemColumn() == false)
            {
                GC.KeepAlive(this);
                return;
            }

            string settingName = string.Empty;
            StringCollection existingNames = this.propertyImportSettings.SettingNames;
            if (NameInputDialog.Show("読み込み方法の追加", "名前", settingName, existingNames, ref settingName) == DialogResult.OK)
            {
                PropertyImportSetting importSetting = new PropertyImportSetting();
                importSetting.SettingName = settingName;
                PropertyImportReadInfos importItems = this.GetReadInfos();
                for (int i = 0; i < importItems.Count; ++i)
                {
                    importSetting.AddReadInfo(importItems[i]);
                }

                var disableEnt = this.disableEntities;
                importSetting.DisableEntities.Copy(disableEnt);

                this.propertyImportSettings.Add(importSetting);
                this.comboBoxReadSetting.Items.Add(importSetting);

                int index = this.comboBoxReadSetting.Items.Count - 1;
                this.comboBoxReadSetting.SelectedIndex = index;

                this.UpdateControls();
            }
        }

        /// <summary>
        /// Replaces the selected preset's entries with the checked rows and copies the excluded
        /// entities into it, then rebuilds the grid from the updated preset. Unchecked and greyed
        /// rows therefore drop out of the preset.
        /// </summary>
        private void OverWriteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.CheckPropertyItemColumn() == false)
            {
                GC.KeepAlive(this);
                return;
            }

            PropertyImportSetting importSetting = (PropertyImportSetting)this.comboBoxReadSetting.SelectedItem;
            importSetting.ClearReadInfos();
            PropertyImportReadInfos readItems = this.GetReadInfos();
            for (int i = 0; i < readItems.Count; ++i)
            {
                importSetting.AddReadInfo(readItems[i]);
            }

            var disableEnt = this.disableEntities;
            importSetting.DisableEntities.Copy(disableEnt);

            this.ComboBoxReadSetting_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Renames the selected preset. The current name is removed from the taken names so keeping
        /// it is accepted. The combo box is refilled and reselected by the new name with
        /// initializing set, so the grid is not rebuilt since its rows do not change.
        /// </summary>
        private void NameEditToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string setName = null;
            this.initializing = true;

            PropertyImportSetting importSetting = (PropertyImportSetting)this.comboBoxReadSetting.SelectedItem;
            var settingName = importSetting.SettingName;
            StringCollection existingNames;
            setName = string.Empty;
            existingNames = this.propertyImportSettings.SettingNames;
            existingNames.Remove(settingName);
            if (NameInputDialog.Show("読み込み方法の変更", "名前", settingName, existingNames, ref setName) == DialogResult.OK)
            {
                importSetting.SettingName = setName;
                this.comboBoxReadSetting.Items.Clear();
                foreach (PropertyImportSetting item in this.propertyImportSettings.Infos)
                {
                    this.comboBoxReadSetting.Items.Add(item);
                }

                this.comboBoxReadSetting.SelectedIndex = this.propertyImportSettings.IndexOf(setName);
            }

            this.initializing = false;
        }

        /// <summary>
        /// Duplicates the selected preset under a new name. The suggested name appends "(2)" and
        /// keeps appending the next number while taken. For example, "A" with "A(2)" already used
        /// suggests "A(2)(3)". The clone is appended to both lists and selected.
        /// </summary>
        private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string setName = null;
            PropertyImportSetting importSetting = (PropertyImportSetting)this.comboBoxReadSetting.SelectedItem;
            var settingName = importSetting.SettingName;
            StringCollection existingNames;
            int serialNumber = 2;
            setName = string.Empty;
            existingNames = this.propertyImportSettings.SettingNames;
            if (existingNames.Contains(settingName))
            {
                do
                {
                    settingName = settingName + "(" + serialNumber + ")";
                    serialNumber++;
                } while (existingNames.Contains(settingName));
            }

            if (NameInputDialog.Show("読み込み方法の複写", "名前", settingName, existingNames, ref setName) == DialogResult.OK)
            {
                PropertyImportSetting appendSetting = importSetting.Clone();
                appendSetting.SettingName = setName;

                this.propertyImportSettings.Add(appendSetting);
                this.comboBoxReadSetting.Items.Add(appendSetting);
                int index = this.comboBoxReadSetting.Items.Count - 1;
                this.comboBoxReadSetting.SelectedIndex = index;
            }

            this.UpdateControls();
        }

        /// <summary>
        /// Lets the user reorder presets in a dialog working on a clone. On OK both lists are
        /// rebuilt in the returned order and the previous selection is found again by name, with
        /// initializing set so the grid is not rebuilt.
        /// </summary>
        private void OrderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.initializing = true;

            var settingName = this.comboBoxReadSetting.Value;
            var sortItems = this.propertyImportSettings.Clone();
            List<object> orderItems = new List<object>();
            foreach (PropertyImportSetting item in sortItems.Infos)
            {
                orderItems.Add(item);
            }

            var orderDialog = new OptionSortSetNameDialog();
            orderDialog.SetItems(orderItems);
            if (ModalDialog.Show(orderDialog) == DialogResult.OK)
            {
                var ret = orderDialog.GetItems();
                this.comboBoxReadSetting.Items.Clear();
                this.propertyImportSettings.Infos.Clear();
                for (int i = 0; i < ret.Count; ++i)
                {
                    PropertyImportSetting setting = (PropertyImportSetting)ret[i];
                    this.comboBoxReadSetting.Items.Add(setting);
                    this.propertyImportSettings.Add(setting);
                }

                this.comboBoxReadSetting.SelectedIndex = this.propertyImportSettings.IndexOf(settingName);
            }

            this.initializing = false;
        }

        /// <summary>
        /// After confirmation removes the selected preset from both lists. If any remain, the first
        /// is selected and the grid rebuilt. If none remain, the grid is rebuilt with no presets,
        /// so every source row is checked with parameter defaults, and the combo box text is
        /// cleared.
        /// </summary>
        private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.ShowInformationYesNo("現在の読み込み方法を削除します。よろしいですか？", "読み込み方法の削除") != DialogResult.Yes)
            {
                GC.KeepAlive(this);
                return;
            }

            PropertyImportSetting setting = (PropertyImportSetting)this.comboBoxReadSetting.SelectedItem;
            this.propertyImportSettings.Remove(setting);
            this.comboBoxReadSetting.Items.Remove(setting);
            if (this.propertyImportSettings.Count > 0)
            {
                this.comboBoxReadSetting.SelectedIndex = 0;
                this.ComboBoxReadSetting_SelectedIndexChanged(null, null);
            }
            else
            {
                this.ComboBoxReadSetting_SelectedIndexChanged(null, null);
                this.comboBoxReadSetting.Value = "";
            }

            this.UpdateControls();
        }

        /// <summary>
        /// Checks only editable rows. Greyed preset-only rows are read-only and stay unchecked.
        /// </summary>
        private void ButtonSelectAll_Click(object sender, EventArgs e)
        {
            for (int rowCount = 0; rowCount < this.dataGridView.Rows.Count; rowCount++)
            {
                if (this.dataGridView.Rows[rowCount].ReadOnly == false)
                {
                    string value = "True";
                    string columneName = PropertyImportDialog.colCheck;
                    this.dataGridView.Rows[rowCount].Cells[columneName].Value = value;
                }
            }
            this.dataGridView.Invalidate();

            this.UpdateControls();
        }

        /// <summary>
        /// Unchecks every row, including read-only ones.
        /// </summary>
        private void ButtonSelectAllOff_Click(object sender, EventArgs e)
        {
            for (int rowCount = 0; rowCount < this.dataGridView.Rows.Count; rowCount++)
            {
                string value = "False";
                string columneName = PropertyImportDialog.colCheck;
                this.dataGridView.Rows[rowCount].Cells[columneName].Value = value;
            }

            this.dataGridView.Invalidate();
            this.UpdateControls();
        }

        /// <summary>
        /// Clicks on the check column land here instead of selecting the cell. The left-button
        /// click toggles the check text, while header clicks, right clicks and read-only rows are
        /// ignored.
        /// </summary>
        private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0 || e.Button ==MouseButtons.Right)
            {
                GC.KeepAlive(this);
                return;
            }

            string columneName = PropertyImportDialog.colCheck;
            DataGridViewCell cell = this.dataGridView.Rows[e.RowIndex].Cells[columneName] as DataGridViewCheckBoxCell;
            if (cell == null || cell.ReadOnly)
            {
                GC.KeepAlive(this);
                return;
            }

            string value = "True";
            if (cell.Value.ToString() == value)
            {
                cell.Value = "False";
            }
            else
            {
                cell.Value = "True";
            }

            this.dataGridView.Invalidate();
            this.UpdateControls();
        }

        /// <summary>
        /// Before editing a category, a titled custom category is shown as its plain name, and
        /// CellEndEdit turns it back into a title. A property item can be typed only for カスタム,
        /// titled custom, 部材情報, ハイパーリンク and イメージ categories. Other categories cancel the edit and
        /// rely on the drop-down list.
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            string colPropertyCategoryName = PropertyImportDialog.colPropertyCategory;
            if (this.dataGridView.Columns[e.ColumnIndex].Name == colPropertyCategoryName)
            {
                var cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCustomTextCell;
                if (cell == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                string text = cell.Value.ToString();
                if (!text.StartsWith("カスタム["))
                {
                    GC.KeepAlive(this);
                    return;
                }

                cell.Value = CustomPropertySetting.ToCategoryNameFromCategoryTitle(text);
                return;
            }

            string propertyItemName = PropertyImportDialog.colPropertyItem;
            if (this.dataGridView.Columns[e.ColumnIndex].Name == propertyItemName)
            {
                string propertyCategoryName = PropertyImportDialog.colPropertyCategory;
                string categoryName = this.dataGridView[propertyCategoryName, e.RowIndex].Value.ToString();
                e.Cancel = !(categoryName == "カスタム" ||
                             categoryName == "部材情報" ||
                             categoryName == "ハイパーリンク" ||
                             categoryName == "イメージ" ||
                             categoryName.StartsWith("カスタム["));
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Normalises a typed category. An empty value or 未設定 becomes カスタム, and a name already in
        /// the category list is kept. A name that CheckNGCategory rejects shows the naming rules
        /// and becomes カスタム, and any other name is stored in custom title form.
        /// </summary>
        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            string colPropertyCategoryName = PropertyImportDialog.colPropertyCategory;
            if (this.dataGridView.Columns[e.ColumnIndex].Name != colPropertyCategoryName)
            {
                GC.KeepAlive(this);
                return;
            }

            var cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCustomTextCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (cell.Value == null || string.IsNullOrEmpty(cell.Value.ToString()))
            {
                cell.Value = "カスタム";
                GC.KeepAlive(this);
                return;
            }

            string unsetValue = "未設定";
            if (cell.Value.ToString() == unsetValue)
            {
                cell.Value = "カスタム";
                GC.KeepAlive(this);
                return;
            }

            var customizingCategory = cell.Value.ToString();
            var categoryNameList = this.GetPropertyCategoryList();
            if (categoryNameList.Contains(customizingCategory))
            {
                GC.KeepAlive(this);
                return;
            }

            if (CustomPropertySetting.CheckNGCategory(customizingCategory))
            {
                var errMessage = ("入力された分類名は使用できません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は使用できません。\r\n末尾に「_」は使用できません。");
                MessageBox.ShowError(errMessage);
                cell.Value = "カスタム";
                GC.KeepAlive(this);
                return;
            }

            cell.Value = CustomPropertySetting.ToCategoryTitleFromCategory(customizingCategory);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the property item chooser. For a key row in a non-DordeNo import it shows the
        /// modal property picker, which may set both category and item. Otherwise it shows the item
        /// list for the row's category, and PropertyItemSelected writes the choice.
        /// </summary>
        private void DropDownPropertyItem(object sender, DataGridViewCellEventArgs e)
        {
            var cell = sender as DataGridViewCustomTextCell;
            if (cell != null && !cell.ReadOnly)
            {
                string columneName = PropertyImportDialog.colPropertyCategory;
                var categoryCell = this.dataGridView.Rows[cell.RowIndex].Cells[columneName] as DataGridViewCustomTextCell;
                if (categoryCell == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                string category = categoryCell.Value.ToString();
                if (this.importType != ImportTypes.DordeNo && this.IsRowSelectedKeyItem(cell.RowIndex))
                {
                    // Any pending edit is committed before the modal picker reads the current cell
                    // values.
                    this.dataGridView.EndEdit();

                    string propItem;
                    if (cell.Value != null)
                    {
                        propItem = cell.Value.ToString();
                    }
                    else
                    {
                        propItem = "";
                    }

                    var propertyDialog = this.CreatePropertySelectDialog(category, propItem);
                    if (ModalDialog.Show(propertyDialog, this) == DialogResult.OK)
                    {
                        categoryCell.Value = propertyDialog.CategoryName;
                        cell.Value = propertyDialog.PropertyName;
                    }
                }
                else
                {
                    StringCollection items = this.GetPropertyItemList(category);
                    DropDownFormListBox dropDownListBox = this.CreateDropDownFormListBox(cell.ColumnIndex, cell.RowIndex, items);
                    dropDownListBox.Selected += this.PropertyItemSelected;
                    dropDownListBox.Show();
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Writes the chosen item into the current row. The list is rebuilt from that row's
        /// category so the index maps to the same entry that was shown, and the bounds check stops
        /// an index beyond the rebuilt list from being used.
        /// </summary>
        private void PropertyItemSelected(object sender, SelectedIndexEventArgs e)
        {
            if (e.Index < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            DataGridViewRow row = this.dataGridView.CurrentRow;
            if (row == null)
            {
                GC.KeepAlive(this);
                return;
            }

            string columneName = PropertyImportDialog.colPropertyCategory;
            var cell = row.Cells[columneName] as DataGridViewCustomTextCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            StringCollection items = this.GetPropertyItemList(cell.Value.ToString());
            if (e.Index >= items.Count)
            {
                GC.KeepAlive(this);
                return;
            }

            string propertyItem = PropertyImportDialog.colPropertyItem;
            row.Cells[propertyItem].Value = items[e.Index];
            this.dataGridView.EndEdit();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the category chooser. Key rows in non-DordeNo imports use the modal property
        /// picker, with this cell's value as the category and the item cell's value as the
        /// property. Other rows get the category list, and CategoryItemSelected writes the choice.
        /// </summary>
        private void DropDownCategoryItem(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCustomTextCell cell = sender as DataGridViewCustomTextCell;
            if (cell == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (this.importType != ImportTypes.DordeNo && this.IsRowSelectedKeyItem(cell.RowIndex))
            {
                string propItem = cell.Value.ToString();
                string columneName = PropertyImportDialog.colPropertyItem;
                var itemCell = this.dataGridView.Rows[cell.RowIndex].Cells[columneName] as DataGridViewCustomTextCell;
                if (itemCell == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                string currVal;
                if (itemCell.Value != null)
                {
                    currVal = itemCell.Value.ToString();
                }
                else
                {
                    currVal = "";
                }

                var propertyDialog = this.CreatePropertySelectDialog(propItem, currVal);
                if (ModalDialog.Show(propertyDialog, this) == DialogResult.OK)
                {
                    cell.Value = propertyDialog.CategoryName;
                    itemCell.Value = propertyDialog.PropertyName;
                }

                GC.KeepAlive(this);
                return;
            }

            StringCollection items = this.GetPropertyCategoryList();
            DropDownFormListBox dropDownListBox = this.CreateDropDownFormListBox(cell.ColumnIndex, cell.RowIndex, items);
            dropDownListBox.Selected += this.CategoryItemSelected;
            dropDownListBox.Show();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the chosen category into the current row, after rebuilding the list to map the
        /// index and rejecting indexes outside it.
        /// </summary>
        private void CategoryItemSelected(object sender, SelectedIndexEventArgs e)
        {
            if (e.Index < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            StringCollection items = this.GetPropertyCategoryList();
            if (e.Index >= items.Count)
            {
                GC.KeepAlive(this);
                return;
            }

            DataGridViewRow row = this.dataGridView.CurrentRow;
            if (row == null)
            {
                GC.KeepAlive(this);
                return;
            }

            string columneName = PropertyImportDialog.colPropertyCategory;
            row.Cells[columneName].Value = items[e.Index];
            this.dataGridView.EndEdit();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shows the two key choices under the key cell. KeyItemSelected handles the pick.
        /// </summary>
        private void DropDownKeyItem(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCustomTextCell cell = sender as DataGridViewCustomTextCell;
            if (cell != null)
            {
                string[] items = this.keyItems;
                DropDownFormListBox dropDownListBox = this.CreateDropDownFormListBox(cell.ColumnIndex, cell.RowIndex, items);
                dropDownListBox.Selected += this.KeyItemSelected;
                dropDownListBox.Show();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Applies a key or value choice to the current row. Picking the current choice does
        /// nothing. Choosing value makes the category editable and resets it to カスタム when its
        /// converted name is not in the category list, and choosing key makes the category
        /// read-only.
        /// </summary>
        private void KeyItemSelected(object sender, SelectedIndexEventArgs e)
        {
            this.dataGridView.EndEdit();
            if (e.Index >= 0)
            {
                int keyItemCount = this.keyItems.Length;
                if (e.Index < keyItemCount)
                {
                    DataGridViewRow row = this.dataGridView.CurrentRow;
                    if (row == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    string columneName = PropertyImportDialog.colKey;
                    if (row.Cells[columneName].Value.ToString() == this.keyItems[e.Index])
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    string value = this.keyItems[e.Index];
                    string colkeycolumneName = PropertyImportDialog.colKey;
                    row.Cells[colkeycolumneName].Value = value;

                    string colPropertyCategoryName = PropertyImportDialog.colPropertyCategory;
                    var cell = row.Cells[colPropertyCategoryName] as DataGridViewCustomTextCell;
                    if (cell == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    string isValue = "値";
                    if (this.keyItems[e.Index] == isValue)
                    {
                        cell.ReadOnly = false;
                        string customCategory = CustomPropertySetting.ToCategoryNameFromCategoryTitle(cell.Value.ToString());

                        var categoryList = this.GetPropertyCategoryList();
                        if (!categoryList.Contains(customCategory))
                        {
                            cell.Value = "カスタム";
                        }
                    }
                    else
                    {
                        cell.ReadOnly = true;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens a non-modal entity chooser placed as a drop-down from the button. The same
        /// excluded-entities instance is handed over, not a copy.
        /// </summary>
        private void FlatButtonEntities_ButtonClick(object sender, EventArgs e)
        {
            var dialog = new PartsSearchTergetDialog(this.Document, this.disableEntities, true, false);
            Size dialogSize = dialog.Size;
            Rectangle btnBounds = this.flatButtonEntities.Bounds;

            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(btnBounds), dialogSize, true);
            dialog.Bounds = dropDownBounds;
            dialog.Show(this);
        }

        /// <summary>
        /// Commits any pending edit before showing the load/save menu.
        /// </summary>
        private void FlatButtonSetting_Click(object sender, EventArgs e)
        {
            this.dataGridView.EndEdit();
            var pos = this.flatButtonSetting;
            this.settingContextMenuStrip.Show(pos, 0, flatButtonSetting.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Imports presets from a file picked by the user; each import type has its own remembered
        /// folder and file filter. The chosen presets are upgraded, and each replaces an existing
        /// preset with the same name at its index or is appended. For example, current A and B plus
        /// file B and C give A, the file's B, and C.
        /// </summary>
        private void LoadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string keyParameterName = "Cmd.Drawing.PropertyImport.Setting.Directory";
            switch (this.importType)
            {
                case ImportTypes.DordeNo:
                    keyParameterName = "Cmd.Drawing.PropertyImport.DordeNo.Setting.Directory";
                    break;

                case ImportTypes.CheX:
                    keyParameterName = "Cmd.Drawing.PropertyImport.CheX.Setting.Directory";
                    break;

                case ImportTypes.DordeNoCSV:
                    keyParameterName = "Cmd.Drawing.PropertyImport.DordeNoCSV.Setting.Directory";
                    break;

                case ImportTypes.ANDPAD:
                    keyParameterName = "Cmd.Drawing.PropertyImport.ANDPAD.Setting.Directory";
                    break;

                default:
                    break;
            }

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Parameters.GetDirectory(keyParameterName);
            string filter = "Rebroプロパティの読み込み設定ファイル (*.RebroPropertyImport)|*.RebroPropertyImport";
            switch (this.importType)
            {
                case ImportTypes.DordeNo:
                    filter = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoImport)|*.RebroDordeNoImport";
                    break;

                case ImportTypes.CheX:
                    filter = "RebroCheXからの読み込み設定ファイル (*.RebroCheXImport)|*.RebroCheXImport";
                    break;

                case ImportTypes.DordeNoCSV:
                    filter = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoCSVImport)|*.RebroDordeNoCSVImport";
                    break;

                case ImportTypes.ANDPAD:
                    filter = "RebroANDPADからの読み込み設定ファイル (*.RebroANDPADImport)|*.RebroANDPADImport";
                    break;

                default:
                    break;
            }

            dialog.Filter = filter;
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            dialog.CheckFileExists = true;
            dialog.Title = "設定の読み込み";
            if (ModalDialog.Show(dialog, this) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            string directory = Path.GetDirectoryName(dialog.FileName);
            // The folder is remembered as soon as a file is chosen, even if the user then cancels
            // the name selection.
            Parameters.set_String(keyParameterName, directory);

            PropertyImportSettings importSettings = new PropertyImportSettings();
            importSettings.Load(dialog.FileName);

            // 必要に応じて変換
            this.ConvertImportSettings(importSettings);

            ListSelectDialog selectListDialog = new ListSelectDialog(false);
            selectListDialog.Text = "設定の読み込み";
            selectListDialog.Title = "名前";
            selectListDialog.SetItem(importSettings.SettingNames, null);
            if (ModalDialog.Show(selectListDialog, this) == DialogResult.OK)
            {
                string[] selects = selectListDialog.GetSelectNames();
                if (selects.Length == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // The previous selection is remembered by name so it can be found again after
                // replacements or appends, and selection falls back to index 0 when the name is no
                // longer present.
                string selName = "";
                if (this.comboBoxReadSetting.Items.Count > 0)
                {
                    selName = this.comboBoxReadSetting.SelectedItem.ToString();
                }

                PropertyImportSetting importSetting = null;
                importSetting = null;
                for (int i = 0; i < selects.Length; ++i)
                {
                    string name = selects[i];
                    if (this.propertyImportSettings.SettingNames.Contains(name))
                    {
                        var newSetting = new PropertyImportSetting();
                        if (importSettings.TryGetSetting(name, ref newSetting))
                        {
                            // Replacing in place at the same index in both lists keeps the combo
                            // box and the settings list aligned.
                            int index = this.propertyImportSettings.IndexOf(name);
                            this.propertyImportSettings.RemoveAt(index);
                            this.propertyImportSettings.Insert(index, newSetting);

                            this.comboBoxReadSetting.Items.RemoveAt(index);
                            this.comboBoxReadSetting.Items.Insert(index, newSetting);
                        }
                    }
                    else
                    {
                        importSetting = new PropertyImportSetting();
                        if (importSettings.TryGetSetting(name, ref importSetting))
                        {
                            this.propertyImportSettings.Add(importSetting);
                            this.comboBoxReadSetting.Items.Add(importSetting);
                        }
                    }
                }

                int endIndex = this.propertyImportSettings.IndexOf(selName);
                if (endIndex == -1)
                {
                    this.comboBoxReadSetting.SelectedIndex = 0;
                }
                else
                {
                    this.comboBoxReadSetting.SelectedIndex = endIndex;
                }
                // Called explicitly because the selected index may not change even though the
                // preset object at that index was replaced.
                this.ComboBoxReadSetting_SelectedIndexChanged(null, null);
                this.UpdateControls();
            }
        }

        /// <summary>
        /// Exports the presets the user picks, cloned in the picked order, to a file in the folder
        /// remembered for this import type. The suggested file name joins a per-type label with
        /// today's date as yyMMdd and is made unique in that folder. A failed save shows a per-type
        /// error message.
        /// </summary>
        private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ListSelectDialog selectListDialog = new ListSelectDialog(false);
            selectListDialog.Text = "設定の保存";
            selectListDialog.Title = "名前";
            selectListDialog.SetItem(this.propertyImportSettings.SettingNames, null);
            if (ModalDialog.Show(selectListDialog, this) == DialogResult.OK)
            {
                string[] names = selectListDialog.GetSelectNames();
                if (names.Length == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                PropertyImportSettings saveSettings = new PropertyImportSettings();
                for (int i = 0; i < names.Length; ++i)
                {
                    string name = names[i];

                    PropertyImportSettings infos = this.propertyImportSettings;
                    // Each name is looked up in the current list and cloned, so the exported
                    // settings do not share objects with the dialog's presets.
                    saveSettings.Add(infos[this.propertyImportSettings.IndexOf(name)].Clone());
                }

                string keyParameterName = "Cmd.Drawing.PropertyImport.Setting.Directory";
                switch (this.importType)
                {
                    case ImportTypes.DordeNo:
                        keyParameterName = "Cmd.Drawing.PropertyImport.DordeNo.Setting.Directory";
                        break;

                    case ImportTypes.CheX:
                        keyParameterName = "Cmd.Drawing.PropertyImport.CheX.Setting.Directory";
                        break;

                    case ImportTypes.DordeNoCSV:
                        keyParameterName = "Cmd.Drawing.PropertyImport.DordeNoCSV.Setting.Directory";
                        break;

                    case ImportTypes.ANDPAD:
                        keyParameterName = "Cmd.Drawing.PropertyImport.ANDPAD.Setting.Directory";
                        break;

                    default:
                        break;
                }

                SaveFileDialog dialog = new SaveFileDialog();
                dialog.InitialDirectory = Parameters.GetDirectory(keyParameterName);
                string filter = "Rebroプロパティの読み込み設定ファイル (*.RebroPropertyImport)|*.RebroPropertyImport";
                switch (this.importType)
                {
                    case ImportTypes.DordeNo:
                        filter = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoImport)|*.RebroDordeNoImport";
                        break;

                    case ImportTypes.CheX:
                        filter = "RebroCheXからの読み込み設定ファイル (*.RebroCheXImport)|*.RebroCheXImport";
                        break;

                    case ImportTypes.DordeNoCSV:
                        filter = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoCSVImport)|*.RebroDordeNoCSVImport";
                        break;

                    case ImportTypes.ANDPAD:
                        filter = "RebroANDPADからの読み込み設定ファイル (*.RebroANDPADImport)|*.RebroANDPADImport";
                        break;

                    default:
                        break;
                }

                dialog.Filter = filter;
                dialog.RestoreDirectory = true;
                string name2 = "プロパティの読み込み設定";
                bool isNewData = false;
                switch (this.importType)
                {
                    case ImportTypes.DordeNo:
                        name2 = "SPIDER+読み込み設定";
                        // DordeNo passes true to Save, matching the flag used for its local data
                        // file in FormClosing.
                        isNewData = true;
                        break;

                    case ImportTypes.CheX:
                        name2 = "CheX読み込み設定";
                        break;

                    case ImportTypes.DordeNoCSV:
                        name2 = "SPIDER+読み込み設定";
                        break;

                    case ImportTypes.ANDPAD:
                        name2 = "ANDPAD読み込み設定";
                        break;

                    default:
                        break;
                }

                dialog.FileName = name2 + "- " + DateTime.Today.ToString("yyMMdd");
                // GetUniqueFileName adjusts the suggested name against files already in the
                // initial folder.
                dialog.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
                dialog.Title = "設定の保存";
                if (ModalDialog.Show(dialog) != DialogResult.OK)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // The folder is stored only after the user confirms the save dialog, and it is
                // kept even if the save itself then fails.
                Parameters.set_String(keyParameterName, Path.GetDirectoryName(dialog.FileName));

                if (saveSettings.Save(dialog.FileName, isNewData) == false)
                {
                    string message = "プロパティの読み込み設定ファイルの保存に失敗しました。";
                    switch (this.importType)
                    {
                        case ImportTypes.DordeNo:
                        case ImportTypes.DordeNoCSV:
                            message = "SPIDER+からの読み込み設定ファイルの保存に失敗しました。";
                            break;

                        case ImportTypes.CheX:
                            message = "CheXからの読み込み設定ファイルの保存に失敗しました。";
                            break;

                        case ImportTypes.ANDPAD:
                            message = "ANDPADからの読み込み設定ファイルの保存に失敗しました。";
                            break;

                        default:
                            break;
                    }

                    MessageBox.ShowError(message, "設定の保存");
                }
                GC.KeepAlive(this);
            }
        }
    }
}
