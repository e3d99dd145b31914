/*
 * Shows a modal editor for color tables, with one grid row per named value: column 0 holds the
 * name and column 1 holds a color swatch that is painted by hand. CheckMode picks one of five
 * branches (custom property, external property, floor, fire compartment, CaltaNoBIM), and nearly
 * every method switches on it. Callers set the mode, the settings objects, the start index and any
 * settings read from the drawing before the dialog is shown; OnShown then builds the combo box,
 * the grid and the button layout. Each row's Tag is the data object it edits, so palette picks and
 * name edits write into it directly, and UpdateCategory copies the rows back into the item at
 * beforeComboIndex.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using System.Collections.Generic;
using System.IO;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace ValleLia.Forms
{
    public partial class CheckModeColorSettingDialog : Form
    {
        private FlatButton flatButtonImport;
        private Button buttonCancel;
        private Button buttonOK;
        private ContextMenuStrip contextMenuStripSetting;
        /// <summary>
        /// Picks which property's colors the grid shows. In custom and external modes, items are
        /// found by their value strings. In CaltaNoBIM mode, each item is itself a
        /// CheckCaltaNoBIMColorSetting.
        /// </summary>
        private ValueBox comboBoxWithHeadlineCategory;
        /// <summary>
        /// Column 0 is the name and column 1 is the color. NotSelectColumns lists column 1, so
        /// clicks there raise NotSelectColumnCellClick, which opens the palette.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private FlatButton downButton;
        private FlatButton upButton;
        private FlatButton flatButtonDel;
        private IContainer components;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem LoadToolStripMenuItem;
        private FlatButton flatButtonGetValues;
        private FlatButton flatButtonAdd;
        private DataGridViewTextBoxColumn Column1;
        private ToolStripMenuItem SaveToolStripMenuItem;
        /// <summary>
        /// The caller's per-property color table, set through CustomPropertySettings. The Category
        /// getter adds an entry to it whenever the selected property is missing.
        /// </summary>
        private CheckCustomPropertyColorSettings checkCustomPropertyColorSetting;
        /// <summary>
        /// Settings read from the drawing for the custom and external modes. While this is null,
        /// the get-values button does nothing in those modes.
        /// </summary>
        private CheckCustomPropertyColorSettings reacquiredSettingFromDrawing = null;
        /// <summary>
        /// Start index for the combo box. It is applied only once, in OnShown.
        /// </summary>
        private int initComboIndex;
        /// <summary>
        /// Index of the combo item whose rows the grid currently holds. UpdateCategory writes the
        /// grid back to this item, so it must change only after the grid has been reloaded.
        /// </summary>
        private int beforeComboIndex;
        private CheckFloorColorSettings checkFloorColorSettings = null;
        /// <summary>
        /// Fire compartment colors. Each slot's index is the int value of a
        /// FireCompartmentCheckModeTypes member, and grid row i edits slot i.
        /// </summary>
        private Color[] checkFireCompartmentColors = null;
        private CheckCaltaNoBIMColorSettings checkCaltaNoBIMColorSettings = null;
        private CheckCaltaNoBIMColorSettings reacquiredCaltaNoBIMSettingFromDrawing = null;

        /// <summary>
        /// Row whose swatch the open palette edits. It is reset to -1 on every color-column click
        /// and set to the clicked row just before the palette opens; the palette's Selected
        /// callback reads it.
        /// </summary>
        private int editingColorRowIndex;

        /// <summary>
        /// Value list whose item names are parsed as hex ARGB values to produce default colors.
        /// </summary>
        private ValueList colorList = null;

        private DataGridViewTextBoxColumn Column2;
        private string recentKey = null;

        /// <summary>
        /// Must be set before the dialog is shown. If it holds none of the five handled modes,
        /// every mode flag is false and most branches do nothing.
        /// </summary>
        public CheckModeSetting.CheckModeTypes CheckMode;
        /// <summary>
        /// Maps a category to the property names loaded for it. It is read only when a file is
        /// loaded in external-property mode.
        /// </summary>
        public LoadedExternalPropertyNames LoadedExternalPropertyNames;

        /// <summary>
        /// After InitializeComponent, this replaces the designer's borderless style with a sizable
        /// frame and pins MinimumSize to the designed size, so the dialog can grow but not shrink.
        /// </summary>
        public CheckModeColorSettingDialog()
        {
            // Records whether construction finished. If any step throws, the finally block
            // disposes the half-built form before the exception propagates.
            bool _success = false;
            try
            {
                this.InitializeComponent();

                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.MinimumSize = this.Size;
                DpiHelper.SetupDefaultFont(this);

                // The value list found by this key supplies the default colors that
                // GetDefaultColor cycles through.
                var listname = "ZoneColors";
                this.colorList = ValleLia.Application.ValueLists[listname];

                // Keeps the form reachable until this point. The same call ends most methods
                // below.
                GC.KeepAlive(this);
                _success = true;
            }
            finally
            {
                if (!_success)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// When disposing is true, the finally block calls base.Dispose(true) even though the try
        /// block returns or DisposeComponents throws. When disposing is false, components are
        /// skipped and only base.Dispose(false) runs.
        /// </summary>
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        private void DisposeComponents()
        {
            // Components is null until InitializeComponent has created the container, so the null
            // check covers a failure early in construction.
            global::System.ComponentModel.IContainer components = this.components;

            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckModeColorSettingDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.contextMenuStripSetting = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.LoadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.flatButtonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonGetValues = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonDel = new ValleLia.Forms.Controls.FlatButton();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.comboBoxWithHeadlineCategory = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonImport = new ValleLia.Forms.Controls.FlatButton();
            this.contextMenuStripSetting.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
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
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // contextMenuStripSetting
            // 
            this.contextMenuStripSetting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.LoadToolStripMenuItem,
            this.SaveToolStripMenuItem});
            this.contextMenuStripSetting.Name = "contextMenuStripSetting";
            resources.ApplyResources(this.contextMenuStripSetting, "contextMenuStripSetting");
            // 
            // LoadToolStripMenuItem
            // 
            this.LoadToolStripMenuItem.Name = "LoadToolStripMenuItem";
            resources.ApplyResources(this.LoadToolStripMenuItem, "LoadToolStripMenuItem");
            this.LoadToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItemLoad_Click);
            // 
            // SaveToolStripMenuItem
            // 
            this.SaveToolStripMenuItem.Name = "SaveToolStripMenuItem";
            resources.ApplyResources(this.SaveToolStripMenuItem, "SaveToolStripMenuItem");
            this.SaveToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItemSave_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // flatButtonAdd
            // 
            resources.ApplyResources(this.flatButtonAdd, "flatButtonAdd");
            this.flatButtonAdd.FlatStyle = false;
            this.flatButtonAdd.Name = "flatButtonAdd";
            this.flatButtonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonAdd.ButtonClick += new System.EventHandler(this.FlatButtonAdd_ButtonClick);
            // 
            // flatButtonGetValues
            // 
            resources.ApplyResources(this.flatButtonGetValues, "flatButtonGetValues");
            this.flatButtonGetValues.FlatStyle = false;
            this.flatButtonGetValues.Name = "flatButtonGetValues";
            this.flatButtonGetValues.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonGetValues.ButtonClick += new System.EventHandler(this.FlatButtonGetValues_ButtonClick);
            // 
            // flatButtonDel
            // 
            resources.ApplyResources(this.flatButtonDel, "flatButtonDel");
            this.flatButtonDel.FlatStyle = false;
            this.flatButtonDel.Name = "flatButtonDel";
            this.flatButtonDel.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonDel.ButtonClick += new System.EventHandler(this.FlatButtonDel_ButtonClick);
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] {
        1};
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
            this.dataGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEnter);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // comboBoxWithHeadlineCategory
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineCategory, "comboBoxWithHeadlineCategory");
            this.comboBoxWithHeadlineCategory.Name = "comboBoxWithHeadlineCategory";
            this.comboBoxWithHeadlineCategory.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlineCategory.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineCategory_SelectedIndexChanged);
            // 
            // flatButtonImport
            // 
            resources.ApplyResources(this.flatButtonImport, "flatButtonImport");
            this.flatButtonImport.DropDownButton = true;
            this.flatButtonImport.FlatStyle = false;
            this.flatButtonImport.Name = "flatButtonImport";
            this.flatButtonImport.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonImport.ButtonClick += new System.EventHandler(this.FlatButtonImport_ButtonClick);
            // 
            // CheckModeColorSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.flatButtonAdd);
            this.Controls.Add(this.flatButtonGetValues);
            this.Controls.Add(this.flatButtonDel);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.comboBoxWithHeadlineCategory);
            this.Controls.Add(this.flatButtonImport);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CheckModeColorSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.contextMenuStripSetting.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region publicメンバ

        /// <summary>
        /// ダイアログの条件保存キー
        /// </summary>
        public string RecentKey
        {
            // Maps a null or empty key to "", so the palette always receives a non-null RecentKey.
            get { return String.IsNullOrEmpty(this.recentKey) ? "" : this.recentKey; }
            set { this.recentKey = value; }
        }

        /// <summary>
        /// Each mode flag compares the single CheckMode field, so at most one of them is true at a
        /// time.
        /// </summary>
        public bool IsCustomPropertyMode
        {
            get { return this.CheckMode == CheckModeSetting.CheckModeTypes.CustomProperty; }
        }

        public bool IsExternalPropertyMode
        {
            get { return this.CheckMode == CheckModeSetting.CheckModeTypes.ExternalProperty; }
        }

        public bool IsFloorMode
        {
            get { return this.CheckMode == CheckModeSetting.CheckModeTypes.Floor; }
        }

        public bool IsFireCompartmentMode
        {
            get { return (this.CheckMode == CheckModeSetting.CheckModeTypes.FireCompartment); }
        }

        public bool IsCaltaNoBIMMode
        {
            get { return this.CheckMode == CheckModeSetting.CheckModeTypes.CaltaNoBIM; }
        }

        /// <summary>
        /// 設定データ
        /// </summary>
        public CheckCustomPropertyColorSettings CustomPropertySettings
        {
            get { return this.checkCustomPropertyColorSetting; }
            set { this.checkCustomPropertyColorSetting = value; }
        }

        /// <summary>
        /// プロパティ名を表示する。
        /// </summary>
        public string PropertyName
        {
            // In custom and external modes, returns the combo's Value string. In CaltaNoBIM mode,
            // returns the selected item's PropertyName if the item is a
            // CheckCaltaNoBIMColorSetting. Otherwise, including floor mode, fire mode and an empty
            // selection, it returns null.
            get
            {
                if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
                {
                    string retVal = this.comboBoxWithHeadlineCategory.Value;
                    GC.KeepAlive(this);
                    return retVal;
                }
                else if (this.IsCaltaNoBIMMode &&
                    this.comboBoxWithHeadlineCategory.SelectedItem is CheckCaltaNoBIMColorSetting)
                {
                    var retVal = (this.comboBoxWithHeadlineCategory.SelectedItem as
                        CheckCaltaNoBIMColorSetting).PropertyName;
                    GC.KeepAlive(this);
                    return retVal;
                }
                GC.KeepAlive(this);
                return null;
            }
            // Selects the item matching the value and returns. If nothing matches, or the mode is
            // floor or fire, it falls through and selects index 0 whenever the combo has items, so
            // an unknown name shows the first property instead.
            set
            {
                if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
                {
                    var itemIndex = this.comboBoxWithHeadlineCategory.IndexOfValue(value);
                    if (itemIndex >= 0)
                    {
                        this.comboBoxWithHeadlineCategory.SelectedIndex = itemIndex;
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else if (this.IsCaltaNoBIMMode)
                {
                    for (int i = 0; i < comboBoxWithHeadlineCategory.Items.Count; i++)
                    {
                        // Every item is assumed to be a CheckCaltaNoBIMColorSetting. Any other item
                        // makes the as-cast null and throws on .PropertyName.
                        if ((this.comboBoxWithHeadlineCategory.Items[i]
                            as CheckCaltaNoBIMColorSetting).PropertyName == value)
                        {
                            this.comboBoxWithHeadlineCategory.SelectedIndex = i;
                            return;
                        }
                    }
                }
                // Fallback selection of the first item, reached on a failed match and in every
                // mode without a branch above.
                if (this.comboBoxWithHeadlineCategory.Items.Count > 0)
                    this.comboBoxWithHeadlineCategory.SelectedIndex = 0;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 表示されているアイテムのカテゴリを表示する。
        /// </summary>
        public CheckCustomPropertyColorSetting Category
        {
            // Returns null outside the custom and external modes. Otherwise the getter has a side
            // effect: it adds an empty entry for the current PropertyName when none exists. As a
            // result, every caller (grid fill, palette callback, add, delete, get values, save)
            // can grow checkCustomPropertyColorSetting.
            get
            {
                if (!this.IsCustomPropertyMode && !this.IsExternalPropertyMode)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // カテゴリが無い場合は作成する
                if (!this.checkCustomPropertyColorSetting.Contains(this.PropertyName))
                    this.checkCustomPropertyColorSetting.Add(this.PropertyName);

                // The lookup is safe here because the Contains/Add check above guarantees the key
                // exists.
                var settings = this.checkCustomPropertyColorSetting[this.PropertyName];
                GC.KeepAlive(this);
                return settings;
            }
        }

        /// <summary>
        /// 階層別用データ
        /// </summary>
        public CheckFloorColorSettings FloorColorSettings
        {
            // Must be non-null in floor mode, because SetDataGridView enumerates it without a
            // check.
            get { return this.checkFloorColorSettings; }
            set { this.checkFloorColorSettings = value; }
        }

        /// <summary>
        /// 防火区画用データ
        /// </summary>
        public Color[] CheckFireCompartmentColors
        {
            // Must be non-null in fire mode. Its length sets the row count, and each index is also
            // used to look up a row label.
            get { return this.checkFireCompartmentColors; }
            set { this.checkFireCompartmentColors = value; }
        }

        public CheckCaltaNoBIMColorSettings CaltaNoBIMColorSettings
        {
            // Receives the edited CaltaNoBIM settings back by PropertyName in UpdateCategory, and
            // receives the merge in the get-values handler.
            get { return this.checkCaltaNoBIMColorSettings; }
            set { this.checkCaltaNoBIMColorSettings = value; }
        }

        /// <summary>
        /// Returns the selected combo item cast with as, so a wrong item type or an empty selection
        /// gives null. Outside CaltaNoBIM mode it always returns null.
        /// </summary>
        public CheckCaltaNoBIMColorSetting CaltaNoBIMSetting
        {
            get
            {
                if (this.IsCaltaNoBIMMode)
                {
                    var retVal = this.comboBoxWithHeadlineCategory.SelectedItem as
                        CheckCaltaNoBIMColorSetting;
                    GC.KeepAlive(this);
                    return retVal;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// Order matters here. SetComboBox runs first so that initComboIndex refers to real items.
        /// The grid is filled next. SetDisplayControl runs last because it reads the grid's row
        /// count to enable the delete button.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            this.SetComboBox();

            if (this.IsCustomPropertyMode || this.IsExternalPropertyMode || this.IsCaltaNoBIMMode)
            {
                this.comboBoxWithHeadlineCategory.SelectedIndex = this.initComboIndex;
            }

            // DataGridView を表示する
            this.SetDataGridView();

            // 表示している項目を表示する
            this.SetDisplayControl();
        }
        #endregion
        #region privateメソッド

        /// <summary>
        /// DataGridView を表示する。
        /// </summary>
        private void SetDataGridView()
        {
            // Each call rebuilds every row from the settings objects. Edits survive because the
            // rows' Tags are those same objects, not copies.
            this.dataGridView.Rows.Clear();

            if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
            {
                if (this.comboBoxWithHeadlineCategory.SelectedIndex < 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                var settings = this.Category;
                if (settings == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                foreach (CheckCustomPropertyColorData data in settings)
                {
                    // Empty colors are filled in and written back, so just displaying a category
                    // can change its stored colors. GetDefaultColor uses the current RowCount:
                    // with four ZoneColors entries and two rows already added, the third item gets
                    // entry 2.
                    if (data.Color == Color.Empty)
                    {
                        var color = this.GetDefaultColor();
                        data.Color = color;
                    }

                    object[] detail = new object[] { data.Name, null };
                    // The color text stored in column 1 is never drawn, because CellPainting draws
                    // the swatch from the Tag and marks the cell as handled.
                    detail[1] = data.Color.ToString();

                    int rowIndex = this.dataGridView.Rows.Add(detail);
                    this.dataGridView.Rows[rowIndex].Tag = data;

                    // Selects the name cell of the first row added while nothing is selected,
                    // which after Clear is normally row 0.
                    if (this.dataGridView.SelectedCells.Count == 0)
                        this.dataGridView.Rows[rowIndex].Cells[0].Selected = true;
                }
            }
            else if (this.IsFloorMode)
            {
                // Floor rows need no combo selection and get no default color. The Tag is the
                // CheckFloorColorSetting itself.
                foreach (CheckFloorColorSetting data in this.checkFloorColorSettings)
                {
                    object[] detail = new object[] { data.FloorName, null };
                    detail[1] = data.Color.ToString();
                    int rowIndex = this.dataGridView.Rows.Add(detail);
                    this.dataGridView.Rows[rowIndex].Tag = data;

                    if (this.dataGridView.SelectedCells.Count == 0)
                        this.dataGridView.Rows[rowIndex].Cells[0].Selected = true;
                }
            }
            else if (this.IsFireCompartmentMode)
            {
                // Fire rows take their labels from this value list by position, so the list needs
                // at least as many entries as the color array.
                string listname = "FireCompartmentCheckModeTypes";
                ValueList firecompartment = ValleLia.Application.ValueLists[listname];

                for (int i = 0; i < this.checkFireCompartmentColors.Length; i++)
                {
                    object[] detail = new object[] { null, null };
                    detail[0] = firecompartment[(int)i];
                    // Unlike the other modes, column 1 here holds the Color value itself.
                    // CellPainting and the click handler cast Cells[1].Value back to Color, and
                    // the Tag holds the enum member.
                    detail[1] = this.checkFireCompartmentColors[i];
                    int rowIndex = this.dataGridView.Rows.Add(detail);
                    this.dataGridView.Rows[rowIndex].Tag = (CheckModeSetting.FireCompartmentCheckModeTypes)i;

                    if (this.dataGridView.SelectedCells.Count == 0)
                        this.dataGridView.Rows[rowIndex].Cells[0].Selected = true;
                }
            }
            else if (this.IsCaltaNoBIMMode)
            {
                if (this.comboBoxWithHeadlineCategory.SelectedIndex < 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // CaltaNoBIM rows come from the selected combo item rather than from a lookup by
                // name.
                var settingsCaltaNoBIM = this.CaltaNoBIMSetting;
                if (settingsCaltaNoBIM == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                foreach (CheckCaltaNoBIMColorData data in settingsCaltaNoBIM)
                {
                    if (data.Color == Color.Empty)
                    {
                        var color = this.GetDefaultColor();
                        data.Color = color;
                    }
                    var detail = new object[] { data.Name, data.Color.ToString() };

                    int rowIndex = this.dataGridView.Rows.Add(detail);
                    this.dataGridView.Rows[rowIndex].Tag = data;

                    if (this.dataGridView.SelectedCells.Count == 0)
                        this.dataGridView.Rows[rowIndex].Cells[0].Selected = true;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 表示している項目の更新を行う。
        /// </summary>
        private void UpdateCategory()
        {
            // Writes the grid back into the item at beforeComboIndex, not the current selection,
            // because during SelectedIndexChanged the grid still shows the previous item. Rows
            // with empty names are dropped: for rows "A", "" and "B", the category ends up with
            // copies of A and B only.
            if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
            {
                if (this.beforeComboIndex < 0)
                {
                    GC.KeepAlive(this);
                    return;
                }


                // 現在入力されている値を通常のデータグリッドビューに反映させるための対処方法
                dataGridView.EndEdit();

                // Tagを更新する
                var propertyName = this.comboBoxWithHeadlineCategory.get_ItemValue(this.beforeComboIndex);
                if (String.IsNullOrEmpty(propertyName))
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (!checkCustomPropertyColorSetting.Contains(propertyName))
                    checkCustomPropertyColorSetting.Add(propertyName);

                // The category is cleared and refilled with clones. After this, the stored entries
                // are no longer the objects in the rows' Tags until the grid is rebuilt.
                var settings = checkCustomPropertyColorSetting[propertyName];
                settings.Clear();
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    CheckCustomPropertyColorData data =
                        (CheckCustomPropertyColorData)this.dataGridView.Rows[i].Tag;
                    if (!String.IsNullOrEmpty(data.Name))
                    {
                        settings.Add(data.Clone());
                    }
                }

            }
            else if (this.IsCaltaNoBIMMode)
            {
                if (this.beforeComboIndex < 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // 現在入力されている値を通常のデータグリッドビューに反映させるための対処方法
                dataGridView.EndEdit();
                var selectedComboBoxWithHeadlineCategoryItem =
                    this.comboBoxWithHeadlineCategory.Items[this.beforeComboIndex]
                    as CheckCaltaNoBIMColorSetting;
                // Tagを更新する
                if (selectedComboBoxWithHeadlineCategoryItem == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Unlike the custom branch, this re-adds the Tag objects themselves, so the item
                // and the grid keep sharing the same data.
                selectedComboBoxWithHeadlineCategoryItem.Clear();
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    CheckCaltaNoBIMColorData data =
                        (CheckCaltaNoBIMColorData)this.dataGridView.Rows[i].Tag;
                    if (!String.IsNullOrEmpty(data.Name))
                    {
                        selectedComboBoxWithHeadlineCategoryItem.Add(data);
                    }
                }
                // Stores the item back under its PropertyName, which keeps the caller's table in
                // step with the combo item that was edited.
                checkCaltaNoBIMColorSettings[selectedComboBoxWithHeadlineCategoryItem.PropertyName]
                    = selectedComboBoxWithHeadlineCategoryItem;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 色選択画面で色が選ばれた。
        /// </summary>
        /// <param name="color"></param>
        private void DropDownRGBColorPalette_Selected(UInt32 color)
        {
            // The palette's Selected callback. The uint ARGB value is reinterpreted as int for
            // Color.FromArgb: for example, 0xFFFF0000 becomes -65536, which is opaque red. The
            // color is written into the edited row's data per mode, and then the swatch cell is
            // invalidated so it repaints.
            if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
            {
                // Beyond the null check, this getter call also creates the category entry if it is
                // missing.
                if (this.Category == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                var data = this.GetDataGridViewCheckCustomPropertyColorData(
                    this.editingColorRowIndex);
                if (data == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                var value = Color.FromArgb((int)color);
                data.Color = value;
            }
            else if (this.IsFloorMode)
            {
                var data = this.GetDataGridViewCheckFloorColorSetting(this.editingColorRowIndex);
                if (data == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                var value = Color.FromArgb((int)color);
                data.Color = value;
            }
            else if (this.IsFireCompartmentMode)
            {
                // In fire mode there is no data object per row, so both the cell value used for
                // painting and the array slot, found through the row's enum Tag, are updated.
                if (this.editingColorRowIndex >= 0 &&
                    this.editingColorRowIndex <= this.dataGridView.RowCount)
                {
                    var data = (CheckModeSetting.FireCompartmentCheckModeTypes)this.dataGridView.Rows[this.editingColorRowIndex].Tag;
                    this.dataGridView.Rows[this.editingColorRowIndex].Cells[1].Value =
                        Color.FromArgb((int)color);
                    var value = Color.FromArgb((int)color);
                    this.checkFireCompartmentColors[(int)data] = Color.FromArgb((int)color);
                }
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            else if (this.IsCaltaNoBIMMode)
            {
                var data =
                    this.GetDataGridViewCheckCaltaNoBIMColorData(
                    this.editingColorRowIndex);
                if (data == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                var value = Color.FromArgb((int)color);
                data.Color = value;
            }

            // Forces a repaint of only the swatch cell of the edited row.
            this.dataGridView.InvalidateCell(1, this.editingColorRowIndex);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads a row's Tag with as, so a negative index or a Tag of another type gives null
        /// instead of throwing. The three helpers differ only in the type they cast to.
        /// </summary>
        private CheckCustomPropertyColorData GetDataGridViewCheckCustomPropertyColorData(
                    int index)
        {
            if (index >= 0 && index <= this.dataGridView.RowCount)
            {
                var retVal = this.dataGridView.Rows[index].Tag as
                    CheckCustomPropertyColorData;
                GC.KeepAlive(this);
                return retVal;
            }
            GC.KeepAlive(this);
            return null;
        }
        private CheckFloorColorSetting GetDataGridViewCheckFloorColorSetting(int index)
        {
            if (index >= 0 && index <= this.dataGridView.RowCount)
            {
                var retVal = this.dataGridView.Rows[index].Tag as CheckFloorColorSetting;
                GC.KeepAlive(this);
                return retVal;
            }
            GC.KeepAlive(this);
            return null;
        }

        private CheckCaltaNoBIMColorData GetDataGridViewCheckCaltaNoBIMColorData(int index)
        {
            if (index >= 0 && index <= this.dataGridView.RowCount)
            {
                var retVal = this.dataGridView.Rows[index].Tag as CheckCaltaNoBIMColorData;
                GC.KeepAlive(this);
                return retVal;
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// 現在の設定に合わせて、ボタンの状態を変更する
        /// </summary>
        private void SetDisplayControl()
        {

            // Add and delete are enabled only when a property is selected, and delete additionally
            // needs at least one row. This runs on every CellEnter as well as after selection
            // changes.
            if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
            {
                if (this.comboBoxWithHeadlineCategory.SelectedIndex == -1)
                {
                    this.flatButtonDel.Enabled = false;
                    this.flatButtonAdd.Enabled = false;
                }
                else
                {
                    this.flatButtonAdd.Enabled = true;
                    if (this.dataGridView.RowCount == 0)
                        this.flatButtonDel.Enabled = false;
                    else
                        this.flatButtonDel.Enabled = true;
                }
            }
            else if (this.IsFloorMode)
            {
                // Floor and fire modes show a fixed list, so the combo box and every editing and
                // import button are hidden.
                this.comboBoxWithHeadlineCategory.Visible = false;
                this.flatButtonGetValues.Visible = false;
                this.flatButtonAdd.Visible = false;
                this.flatButtonDel.Visible = false;
                this.upButton.Visible = false;
                this.downButton.Visible = false;
                this.flatButtonImport.Visible = false;
                var t = this.dataGridView.Location;
                // This sets t.Y to the combo's Y: with the grid at 60 and the combo at 12, 60 -
                // (60 - 12) = 12, so the grid moves into the space the combo leaves.
                t.Y -= t.Y - this.comboBoxWithHeadlineCategory.Location.Y;
                this.dataGridView.Location = t;
                // Stretches the grid to the bottom edge of the hidden Add button. For Add at Y 300
                // with height 24 and the grid at 12, the height is 312. The hidden button keeps
                // its location, so repeated calls give the same layout.
                var height = flatButtonAdd.Location.Y +
                    (this.flatButtonAdd.Height - this.dataGridView.Location.Y);
                this.dataGridView.Height = height;

                // Names come from the model in this mode, so they are made read-only and drag
                // reordering is turned off.
                this.dataGridView.Columns[0].ReadOnly = true;
                this.dataGridView.EnabledRowsMoveInsertByDragDrop = false;
            }
            else if (this.IsFireCompartmentMode)
            {
                this.comboBoxWithHeadlineCategory.Visible = false;
                this.flatButtonGetValues.Visible = false;
                this.flatButtonAdd.Visible = false;
                this.flatButtonDel.Visible = false;
                this.upButton.Visible = false;
                this.downButton.Visible = false;
                this.flatButtonImport.Visible = false;
                var t = this.dataGridView.Location;
                t.Y -= t.Y - this.comboBoxWithHeadlineCategory.Location.Y;
                this.dataGridView.Location = t;
                var height = this.flatButtonAdd.Location.Y +
                    (this.flatButtonAdd.Height - this.dataGridView.Location.Y);
                this.dataGridView.Height = height;

                this.dataGridView.Columns[0].ReadOnly = true;
                this.dataGridView.EnabledRowsMoveInsertByDragDrop = false;
            }
            else if (this.IsCaltaNoBIMMode)
            {
                // CaltaNoBIM lists come from the drawing, so add, delete and import are hidden.
                // The up, down and drag reordering controls stay available.
                this.flatButtonDel.Visible = false;
                this.flatButtonAdd.Visible = false;
                this.flatButtonImport.Visible = false;
                this.flatButtonGetValues.ButtonText = "図面から値と色を取得する";

                // Ends the grid at the top of the hidden Add button, and the get-values button
                // then moves into the Add button's slot.
                var height = this.flatButtonAdd.Location.Y - this.dataGridView.Location.Y;
                this.dataGridView.Height = height;

                var position = this.flatButtonAdd.Location;
                position = new System.Drawing.Point(this.flatButtonAdd.Location.X,
                    this.flatButtonAdd.Location.Y);
                this.flatButtonGetValues.Location = position;

                this.dataGridView.Columns[0].ReadOnly = true;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 現在の色一覧の先頭の色を取得する。
        /// </summary>
        /// <returns></returns>
        private Color GetDefaultColor()
        {
            // Cycles through the ZoneColors list by the current row count: with four colors and
            // six rows, index 6 % 4 = 2 is used. The names are parsed as bare hex digits, so
            // "FFFF0000" gives -65536 (opaque red). A name that is not valid hex makes int.Parse
            // throw.
            if (this.colorList != null && this.colorList.Count != 0)
            {
                int colorIndex = this.dataGridView.RowCount % this.colorList.Count;

                var color = Color.FromArgb(int.Parse(this.colorList.get_NameOfIndex(colorIndex),
                    System.Globalization.NumberStyles.AllowHexSpecifier));
                GC.KeepAlive(this);
                return color;
            }

            GC.KeepAlive(this);
            // With no list or an empty list this returns Color.Empty, which SetDataGridView then
            // stores, leaving those items without a color.
            return Color.Empty;
        }

        /// <summary>
        /// 名称でソートした設定を作成する
        /// </summary>
        private CheckCaltaNoBIMColorSetting GetSortedSetting(CheckCaltaNoBIMColorSetting settingData)
        {

            // Builds a new setting under the same PropertyName, seeded with the source's names
            // sorted by StringNameComparer, and then calls Marge with the source and true on it.
            List<string> names = new List<string>();
            for (int i = 0; i < settingData.Count; i++)
                names.Add(settingData[i].Name);

            names.Sort(new StringNameComparer());
            var SortedSettings = new CheckCaltaNoBIMColorSetting(settingData.PropertyName, names);
            SortedSettings.Marge(settingData, true);
            GC.KeepAlive(this);
            return SortedSettings;
        }

        /// <summary>
        /// 名称でソートした設定を作成する
        /// </summary>
        private CheckCustomPropertyColorSetting GetSortedSetting(CheckCustomPropertyColorSetting settingData)
        {

            // Same procedure as the CaltaNoBIM overload, keyed by PropertyID instead of
            // PropertyName.
            List<string> names = new List<string>();
            for (int i = 0; i < settingData.Count; i++)
                names.Add(settingData[i].Name);

            names.Sort(new StringNameComparer());
            var SortedSettings = new CheckCustomPropertyColorSetting(settingData.PropertyID, names);
            SortedSettings.Marge(settingData, true);
            GC.KeepAlive(this);
            return SortedSettings;
        }

        #endregion
        #region publicメソッド


        /// <summary>
        /// 選択する色設定アイテムを指定する。
        /// </summary>
        /// <param name="index"></param>
        public void SetSelectedIndex(int index)
        {
            // Only stored. OnShown applies it, so calling this after the dialog is shown has no
            // effect.
            this.initComboIndex = index;
        }

        /// <summary>
        /// 図面から読み込んでいる色設定アイテムを指定する。
        /// </summary>
        public void SetReacquiredSettingFromDrawing(CheckCustomPropertyColorSettings list)
        {
            // Passing null makes the get-values button a no-op in the custom and external modes.
            this.reacquiredSettingFromDrawing = list;
        }

        public void SetReacquiredCaltaNoBIMSettingFromDrawing(CheckCaltaNoBIMColorSettings list)
        {
            // Passing null makes the get-values button a no-op in CaltaNoBIM mode.
            this.reacquiredCaltaNoBIMSettingFromDrawing = list;
        }
        #endregion

        #region ControlsEvents
        /// <summary>
        /// Order matters. The old grid is saved into the previous item, the new item is loaded, and
        /// only then does beforeComboIndex advance. Swapping the first and last steps would write
        /// the old rows into the newly selected item.
        /// </summary>
        private void ComboBoxWithHeadlineCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateCategory();
            this.SetDataGridView();
            this.beforeComboIndex = this.comboBoxWithHeadlineCategory.SelectedIndex;

            // 表示している項目を表示する
            this.SetDisplayControl();
        }

        /// <summary>
        /// Draws the color swatch for column 1 by hand. When no data is found for the row, for
        /// example the header row with index -1, the method returns without setting Handled, so
        /// default painting applies.
        /// </summary>
        private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex != 1)
            {
                GC.KeepAlive(this);
                return;
            }

            // 色アイテムではセルの背景色が見えないので、自分でその色を描画する
            // 色サンプルのセルの ForeColor は色のキャプションの色なので背景色としては
            // 役に立たないうえ、このイベント中で ForeColor を参照するとエラーになる。
            Color color = new Color();

            // カテゴリを取得する
            if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
            {
                CheckCustomPropertyColorData data =
                    this.GetDataGridViewCheckCustomPropertyColorData(e.RowIndex);
                if (data == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                color = data.Color;
            }
            else if (this.IsFloorMode)
            {
                var data = this.GetDataGridViewCheckFloorColorSetting(e.RowIndex);
                if (data == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                color = data.Color;
            }
            else if (this.IsFireCompartmentMode)
            {
                if (e.RowIndex >= 0 && e.RowIndex <= this.dataGridView.RowCount)
                    color = (Color)this.dataGridView.Rows[e.RowIndex].Cells[1].Value;
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            else if (this.IsCaltaNoBIMMode)
            {
                CheckCaltaNoBIMColorData data = this.GetDataGridViewCheckCaltaNoBIMColorData(
                    e.RowIndex);
                if (data == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                color = data.Color;
            }
            System.Drawing.Rectangle bounds = e.CellBounds;
            // Shrinking the bounds by one pixel keeps the right and bottom grid lines outside the
            // filled background; they are redrawn below.
            bounds.Width -= 1;
            bounds.Height -= 1;

            bool selected = (e.State == DataGridViewElementStates.Selected);
            e.PaintBackground(bounds, selected);
            System.Drawing.Rectangle sampleRect = bounds;
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
            // The swatch is 16 logical pixels wide, scaled to the device, and 80% as tall. If
            // ToDevice(16) returns 20, the swatch is 20x16; in a 100x22 cell it is offset (40, 3)
            // so it sits centered.
            rect.Width = DpiHelper.ToDevice(16);
            rect.Height = (int)(rect.Width * 0.8);
            int offset = (sampleRect.Width - rect.Width) / 2;
            rect.X = sampleRect.X + offset;
            offset = (sampleRect.Height - rect.Height) / 2;
            rect.Y = sampleRect.Y + offset;

            ControlPaint.FillRectangle(e.Graphics, rect, color);
            ControlPaint.DrawRectangle(e.Graphics, rect, this.dataGridView.ForeColor);

            // Because Handled is set, the grid draws no borders for this cell, so the bottom and
            // right grid lines are drawn here in GridColor.
            Pen pen = new Pen(this.dataGridView.GridColor);
            e.Graphics.DrawLine(pen, bounds.Left, bounds.Bottom, bounds.Right, bounds.Bottom);
            e.Graphics.DrawLine(pen, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom);
            pen.Dispose();

            e.Handled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Re-evaluates the enabled state and layout of the buttons each time the current cell
        /// changes.
        /// </summary>
        private void DataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // セルが変わったら、表示を更新する。
            this.SetDisplayControl();
        }

        /// <summary>
        /// [色]列をクリックした。
        /// </summary>
        private void DataGridView_NotSelectColumnCellClick(object sender,
            DataGridViewCellMouseEventArgs e)
        {
            // Cleared first so that an early return leaves no stale row index for a palette
            // callback.
            this.editingColorRowIndex = -1;

            if (e.ColumnIndex != 1 || e.RowIndex < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The current color of the row, read per mode, becomes the palette's starting
            // selection. Color.Empty converts to 0 through ToArgb.
            Color color = new Color();
            // カテゴリを取得する
            if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
            {
                CheckCustomPropertyColorData data =
                    this.GetDataGridViewCheckCustomPropertyColorData(e.RowIndex);
                if (data == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                color = data.Color;
            }
            else if (this.IsFloorMode)
            {
                var data = this.GetDataGridViewCheckFloorColorSetting(e.RowIndex);
                if (data == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                color = data.Color;
            }
            else if (this.IsFireCompartmentMode)
            {
                if (e.RowIndex >= 0 && e.RowIndex <= this.dataGridView.RowCount)
                    color = (Color)this.dataGridView.Rows[e.RowIndex].Cells[1].Value;
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            else if (this.IsCaltaNoBIMMode)
            {
                CheckCaltaNoBIMColorData data = this.GetDataGridViewCheckCaltaNoBIMColorData(
                    e.RowIndex);
                if (data == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                color = data.Color;
            }
            // カラーパレットを表示する。
            this.editingColorRowIndex = e.RowIndex;

            // A new palette is created for each click. Its position comes from the cell's screen
            // rectangle, and its Selected event feeds DropDownRGBColorPalette_Selected, which uses
            // editingColorRowIndex to find the row.
            DropDownFormRGBColorPalette colorPalette = new DropDownFormRGBColorPalette();
            colorPalette.RecentKey = this.RecentKey;
            colorPalette.SelectedColor = (uint)color.ToArgb();
            colorPalette.EnabledZeroColor = false;
            var rect = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
            var calcRect = this.dataGridView.RectangleToScreen(rect);
            colorPalette.CalcBounds(calcRect);
            colorPalette.Selected += new
                ValleLia.Forms.Controls.DropDownFormRGBColorPaletteSelectedEventHandler(
                    DropDownRGBColorPalette_Selected);
            colorPalette.Show(this);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 名称リストを指定した。
        /// </summary>
        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Commits an edited name into the row's data object. Floor and fire rows are read-only
            // and are skipped.
            if (e.RowIndex < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // This branch covers every mode other than floor, fire and CaltaNoBIM, which means the
            // custom and external modes.
            if (!this.IsFloorMode && !this.IsFireCompartmentMode && !this.IsCaltaNoBIMMode)
            {
                DataGridViewRow dataRow = this.dataGridView.Rows[e.RowIndex];
                CheckCustomPropertyColorData data =
                    this.GetDataGridViewCheckCustomPropertyColorData(e.RowIndex);
                // 入力した値を反映する
                if (dataRow.Cells[0].Value != null)
                {
                    string value = dataRow.Cells[0].Value.ToString();
                    // An unchanged name needs no duplicate check.
                    if (value == data.Name)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    // 既に同じものが入力されていないかチェック
                    bool find = false;
                    // Compares the new name with column 0 of every other row.
                    for (int i = 0; i < this.dataGridView.Rows.Count; i++)
                    {
                        if (i == e.RowIndex)
                            continue;
                        if (value == this.dataGridView.Rows[i].Cells[0].Value.ToString())
                            find = true;
                    }
                    // 既に同じ名称があったら削除する
                    if (!String.IsNullOrEmpty(value) && value != data.Name && find)
                    {
                        ValleLia.Application.MessageBox.ShowError("すでに同じ名称の項目があります。");
                        string name = "";
                        dataRow.Cells[0].Value = name;
                        data.Name = "";
                        GC.KeepAlive(this);
                        return;
                    }
                    data.Name = value;
                }
                else
                {
                    // A cleared cell gives an empty name, so the row is dropped on the next
                    // UpdateCategory.
                    data.Name = "";
                }

            }
            else if (this.IsCaltaNoBIMMode)
            {
                // Same procedure as the custom branch, applied to CheckCaltaNoBIMColorData.
                DataGridViewRow dataRow = this.dataGridView.Rows[e.RowIndex];
                CheckCaltaNoBIMColorData data =
                    this.GetDataGridViewCheckCaltaNoBIMColorData(e.RowIndex);
                // 入力した値を反映する
                if (dataRow.Cells[0].Value != null)
                {
                    string value = dataRow.Cells[0].Value.ToString();
                    if (value == data.Name)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    // 既に同じものが入力されていないかチェック
                    bool find = false;
                    for (int i = 0; i < this.dataGridView.Rows.Count; i++)
                    {
                        if (i == e.RowIndex)
                            continue;
                        if (value == this.dataGridView.Rows[i].Cells[0].Value.ToString())
                            find = true;
                    }
                    // 既に同じ名称があったら削除する
                    if (!String.IsNullOrEmpty(value) && value != data.Name && find)
                    {
                        ValleLia.Application.MessageBox.ShowError("すでに同じ名称の項目があります。");
                        string name = "";
                        dataRow.Cells[0].Value = name;
                        data.Name = "";
                        GC.KeepAlive(this);
                        return;
                    }
                    data.Name = value;
                }
                else
                {
                    data.Name = "";
                }
            }


            GC.KeepAlive(this);
        }

        /// <summary>
        /// Syncs the current property's list with the drawing. Entries whose names are not in the
        /// drawing's settings are removed, the sorted drawing list is merged in through Marge, and
        /// the grid is rebuilt.
        /// </summary>
        private void FlatButtonGetValues_ButtonClick(object sender, EventArgs e)
        {
            if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
            {
                if (this.reacquiredSettingFromDrawing == null)
                    return;
                // 図面のアイテム名を設定
                if (this.comboBoxWithHeadlineCategory.SelectedIndex < 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Requires a selected property that also exists in the drawing's settings under
                // the same PropertyID.
                var settings = this.Category;
                if (settings == null ||
                    !this.reacquiredSettingFromDrawing.Contains(settings.PropertyID))
                {
                    GC.KeepAlive(this);
                    return;
                }
                var from = this.reacquiredSettingFromDrawing[settings.PropertyID];
                // 一覧を設定する
                var copyFrom = GetSortedSetting(from);
                // Removes in place. The decrement undoes the index shift caused by RemoveAt: for
                // names A, X, B with drawing {A, B}, X at index 1 is removed, i returns to 0 and
                // then advances to 1, so B is still checked.
                for (int i = 0; i < settings.Count; i++)
                {
                    if (copyFrom.Contains(settings[i].Name))
                        continue;
                    settings.RemoveAt(i);
                    i += -1;
                }
                // The merge goes into the whole table rather than into the category itself, with
                // the overwrite flag false.
                this.checkCustomPropertyColorSetting.Marge(copyFrom, false);
                this.SetDataGridView();
            }
            else if (this.IsCaltaNoBIMMode)
            {
                // 図面のアイテム名を設定
                if (this.reacquiredCaltaNoBIMSettingFromDrawing == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (this.comboBoxWithHeadlineCategory.SelectedIndex < 0)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // The selected combo item is the list that gets pruned, so the pruning changes the
                // item shown in the combo box.
                var settings = this.CaltaNoBIMSetting;
                if (settings == null ||
                    !this.reacquiredCaltaNoBIMSettingFromDrawing.Contains(settings.PropertyName))
                {
                    GC.KeepAlive(this);
                    return;
                }
                var from = this.reacquiredCaltaNoBIMSettingFromDrawing[settings.PropertyName];
                // 一覧を設定する
                var copyFrom = GetSortedSetting(from);
                // Same in-place pruning as the custom branch, keeping i in step after each
                // RemoveAt.
                for (int i = 0; i < settings.Count; i++)
                {
                    if (copyFrom.Contains(settings[i].Name))
                        continue;
                    settings.RemoveAt(i);
                    i += -1;
                }
                // Unlike the custom-property branch, CaltaNoBIM merges with overwrite on.
                this.checkCaltaNoBIMColorSettings.Marge(copyFrom, true);
                this.SetDataGridView();

            }
        }

        /// <summary>
        /// Adds a row with an empty name and a default color, links it through the Tag, appends the
        /// data to the current list and opens the name cell for editing. If the name stays empty,
        /// UpdateCategory drops the row.
        /// </summary>
        private void FlatButtonAdd_ButtonClick(object sender, EventArgs e)
        {
            if (this.IsCaltaNoBIMMode)
            {
                var dispData = new CheckCaltaNoBIMColorData();
                // The default color is computed before the row is added, so the new row gets the
                // palette entry at the old row count.
                var color = GetDefaultColor();
                dispData.Color = color;

                var info = new object[] { "", null };
                int index = this.dataGridView.Rows.Add(info);
                this.dataGridView.Rows[index].Tag = dispData;

                if (this.CaltaNoBIMSetting != null)
                    this.CaltaNoBIMSetting.Add(dispData);

                this.dataGridView.CurrentCell = this.dataGridView.Rows[index].Cells[0];
                this.dataGridView.BeginEdit(true);
            }
            else
            {
                // All modes other than CaltaNoBIM reach this branch. Calling Category twice may
                // create the category entry on the first call.
                var dispData = new CheckCustomPropertyColorData();
                var color = this.GetDefaultColor();
                dispData.Color = color;

                var info = new object[] { "", null };
                int index = this.dataGridView.Rows.Add(info);
                this.dataGridView.Rows[index].Tag = dispData;

                if (this.Category != null)
                    this.Category.Add(dispData);

                this.dataGridView.CurrentCell = this.dataGridView.Rows[index].Cells[0];
                this.dataGridView.BeginEdit(true);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes the selected row from the grid and the entry at the same index from Category.
        /// This relies on grid row i matching entry i of Category.
        /// </summary>
        private void FlatButtonDel_ButtonClick(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedCells.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            var index = this.comboBoxWithHeadlineCategory.SelectedIndex;
            if (this.Category == null || this.Category != null)
            {
                int rowIndex = 0;
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    rowIndex = cell.RowIndex;
                    this.dataGridView.Rows.RemoveAt(rowIndex);
                    if (this.Category != null)
                        this.Category.RemoveAt(rowIndex);
                }
                // Keeps a selection after deleting. With three rows and row 2 deleted, rowIndex 2
                // is clamped to 1. When the grid is empty, rowIndex becomes -1 and nothing is
                // selected.
                if (rowIndex >= this.dataGridView.RowCount)
                    rowIndex = this.dataGridView.RowCount - 1;
                if (rowIndex >= 0)
                {
                    this.dataGridView[0, rowIndex].Selected = true;
                    this.dataGridView.Focus();
                }

                // 表示している項目を表示する
                this.SetDisplayControl();
            }

        }

        /// <summary>
        /// Opens the load/save menu directly below the import button, with the y offset equal to
        /// the button's height.
        /// </summary>
        private void FlatButtonImport_ButtonClick(object sender, EventArgs e)
        {
            ValleLia.Forms.Controls.FlatButton button = this.flatButtonImport;
            this.contextMenuStripSetting.Show(button, 0, this.flatButtonImport.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Loads a color definition file into a temporary setting, checks it, and merges it into
        /// the table under its PropertyID. The folder is stored only after a successful load.
        /// </summary>
        private void ToolStripMenuItemLoad_Click(object sender, EventArgs e)
        {
            var dialog = new OpenFileDialog();
            string configName = "CheckModeSetting.SaveFolder";
            dialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(configName);
            dialog.Filter = "カスタムプロパティ色定義ファイル (*.RebroCustomPropertyColorDefine)|*.RebroCustomPropertyColorDefine";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            dialog.Title = "カスタムプロパティ色定義の読み込み";
            if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }
            var tempCustomPropertyColorSetting = new CheckCustomPropertyColorSetting();
            if (!tempCustomPropertyColorSetting.Load(dialog.FileName))
            {
                ValleLia.Application.MessageBox.ShowError("指定されたカスタムプロパティ色定義ファイルが読み込めませんでした。");
                GC.KeepAlive(this);
                return;
            }

            configName = "CheckModeSetting.SaveFolder";
            ValleLia.Application.Parameters.set_String(configName,
                Path.GetDirectoryName(dialog.FileName));

            // In external mode, a file whose property is not among the loaded external properties
            // is silently ignored.
            if (this.IsExternalPropertyMode)
            {
                var category = ExternalProperties.ToCategory(tempCustomPropertyColorSetting.PropertyID);
                var name = ExternalProperties.ToName(tempCustomPropertyColorSetting.PropertyID);
                if (!this.LoadedExternalPropertyNames.ContainsKey(category) ||
                    !this.LoadedExternalPropertyNames[category].Contains(name))
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            // An existing entry with the same PropertyID is overwritten only after the user
            // confirms with OK.
            if (this.checkCustomPropertyColorSetting.Contains(
                tempCustomPropertyColorSetting.PropertyID))
            {
                var r = ValleLia.Application.MessageBox.Show("同じ名前のカスタムプロパティがあります。上書きしますか？",
                    "カスタムプロパティ色定義の読み込み", MessageBoxButtons.OKCancel);
                if (r == DialogResult.Cancel)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            if (!this.checkCustomPropertyColorSetting.Contains(
                tempCustomPropertyColorSetting.PropertyID))
                this.checkCustomPropertyColorSetting.Add(tempCustomPropertyColorSetting.PropertyID);
            var setCategory = this.checkCustomPropertyColorSetting[
                tempCustomPropertyColorSetting.PropertyID];
            if (setCategory != null)
            {
                // The loaded entries are sorted by name first and then merged into the target
                // category with the overwrite flag true.
                var mergeTargetCategory = GetSortedSetting(tempCustomPropertyColorSetting);

                setCategory.Marge(mergeTargetCategory, true);
            }
            // ComboBoxを更新する
            this.SetComboBox();

            // Selects the loaded property in the rebuilt combo box. If its ID is not among the
            // items, the setter falls back to the first item.
            this.PropertyName = tempCustomPropertyColorSetting.PropertyID;

            GC.KeepAlive(this);
        }

        private void ToolStripMenuItemSave_Click(object sender, EventArgs e)
        {
            // Stores the grid, including any cell still being edited, into the category before it
            // is read for saving.
            this.UpdateCategory();

            var filename = "RebroCustomPropertyColorSetting";
            var category = this.Category;
            // Category is null outside the custom and external modes, so saving is refused there.
            if (category == null)
            {
                ValleLia.Application.MessageBox.ShowError("保存するカスタムプロパティの色定義がありません。");
                GC.KeepAlive(this);
                return;
            }
            if (this.IsCustomPropertyMode)
                filename = CustomPropertySetting.ToPropertyTitle(category.PropertyID);
            else if (this.IsExternalPropertyMode)
                filename = ExternalProperties.ToTitle(category.PropertyID);

            var dialog = new SaveFileDialog();
            string configName = "CheckModeSetting.SaveFolder";
            dialog.InitialDirectory =
                ValleLia.Application.Parameters.GetDirectory(configName);
            dialog.Filter = "カスタムプロパティ色定義ファイル (*.RebroCustomPropertyColorDefine)|*.RebroCustomPropertyColorDefine";
            dialog.RestoreDirectory = true;
            dialog.DefaultExt = "RebroCustomPropertyColorDefine";
            // The default name is a yyMMdd date, an underscore and the property title, made unique
            // within the starting folder.
            dialog.FileName = DateTime.Today.ToString("yyMMdd") + "_" + filename;
            dialog.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(
                dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
            dialog.Title = "カスタムプロパティ色定義の保存";
            if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }
            // The folder is remembered only when the save succeeds. A failure shows an error and
            // keeps the previous folder.
            if (category.Save(dialog.FileName))
            {
                configName = "CheckModeSetting.SaveFolder";
                ValleLia.Application.Parameters.set_String(configName,
                    Path.GetDirectoryName(dialog.FileName));
            }
            else
            {
                ValleLia.Application.MessageBox.ShowError("カスタムプロパティ色定義ファイルに保存できませんでした。");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The button's DialogResult closes the dialog. Before that, the grid is written back to
        /// the item at beforeComboIndex, so callers reading the settings see the last edits.
        /// </summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            this.UpdateCategory();
        }


        #endregion


    }


}
