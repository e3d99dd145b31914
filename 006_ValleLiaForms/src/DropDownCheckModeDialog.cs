/*
 * Shows a borderless drop-down that lists, for the active check mode, each category with a drawn
 * color swatch, and lets the user pick a property or zone kind, reload values or open a color
 * editor. SetCheckModeSetting, plus whatever zone, property or tree data the mode reads, must be
 * called before the form is shown, because OnShown lays out the controls and fills the grid from
 * that setting. SetDataGridView rebuilds rows tagged with their source objects, and the paint
 * handler reads those tags back. Selections go back into the setting on each combo change and on
 * close, and IsDirty and the events report changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms
{
    /// <summary>
    /// ドロップダウンのチェックモード設定のためのダイアログクラスです。
    /// </summary>
    public partial class DropDownCheckModeDialog : Form
    {
        /// <summary>
        /// Opens the per-mode color editor or runs the room or board command; see
        /// ButtonSetting_Click. The constructor hides it, and SetVisibleControlByCheckMode hides it
        /// again on every layout.
        /// </summary>
        private FlatButton buttonSetting;
        /// <summary>
        /// Read-only grid with a swatch column and a name column. Each row's Tag holds the object
        /// the row was built from, and the paint handler and the GetDataGridView helpers read it
        /// back.
        /// </summary>
        private DataGridView dataGridView;
        /// <summary>
        /// Holds the color's ToString text, or the Color itself in the fire compartment mode.
        /// DataGridView_CellPainting paints a swatch over it.
        /// </summary>
        private DataGridViewTextBoxColumn Column1;
        /// <summary>
        /// Fills the remaining width and shows the item name.
        /// </summary>
        private DataGridViewTextBoxColumn Column2;
        /// <summary>
        /// Reloads the selected property's values from the drawing-side data handed in through the
        /// setters; see FlatButtonGetValues_ButtonClick.
        /// </summary>
        private FlatButton flatButtonGetValues;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        /// <summary>
        /// Closes the form and then raises LegendButtonClicked.
        /// </summary>
        private FlatButton flatButtonLegend;
        private Label labelDataGridView;
        /// <summary>
        /// Drop-down list whose items depend on the mode: property keys, ZoneCategory objects or
        /// CheckCaltaNoBIMColorSetting objects. Its Value, Text and SelectedItem are the keys the
        /// rest of the form reads and stores.
        /// </summary>
        private ValueBox comboBoxWithHeadlineKinds;
        private Container components;

        private static int beforeIndex;
        /// <summary>
        /// Working setting shared with the caller. It must be assigned through SetCheckModeSetting
        /// before the form is shown, because OnShown, the grid builder and every button read it and
        /// write into it directly.
        /// </summary>
        private CheckModeSetting checkModeSetting;
        /// <summary>
        /// Mode that drives layout, grid contents and painting. OnShown copies it from
        /// checkModeSetting, and UpdateCheckModeSetting writes it back.
        /// </summary>
        private CheckModeSetting.CheckModeTypes checkModeType;
        /// <summary>
        /// Source of room, board and zone categories. It starts as the new ZoneSetting created in
        /// the constructor until SetZoneSetting replaces it.
        /// </summary>
        private ZoneSetting zoneSetting;
        private FloorHeightSetting floorHeightSetting;
        /// <summary>
        /// Property values taken from the drawing, stored through SetCustomPropertyColorDatas. It
        /// stays null until then, which is why the property branches raise ButtomClicked before
        /// they read it.
        /// </summary>
        private CheckCustomPropertyColorSettings customPropertyColorData;
        /// <summary>
        /// Rows for the ツリー図 mode. SetDataGridView enumerates it without a null check, so it must
        /// be set before that mode is shown.
        /// </summary>
        private List<EntityTreeColorData> entityTreeColorDatas;
        /// <summary>
        /// Palette read once from the ZoneColors value list; GetDefaultColor cycles through it by
        /// row number.
        /// </summary>
        private ValueList colorList;
        /// <summary>
        /// S_BIM counterpart of customPropertyColorData. SetCaltaNoBimProperties and
        /// SetCaltaNoBIMColorSettings both write it, so whichever is called last wins.
        /// </summary>
        private CheckCaltaNoBIMColorSettings caltaNoBIMColorSettings;

        /// <summary>
        /// Reports to the owner whether settings changed. The apply paths set it directly, and on
        /// close IsReNewalCheck sets it if nothing else has.
        /// </summary>
        public bool IsDirty;
        /// <summary>
        /// Snapshot of the mode and each selection, taken in OnShown after layout and before the
        /// user changes anything.
        /// </summary>
        public CheckModeSetting.CheckModeTypes StartCheckMode;
        public string StartCustomPropertySelected;
        public string StartExternalPropertySelected;
        public string StartZoneSelected;
        public string StartCaltaNoBIMPropertySelected;
        /// <summary>
        /// Passed on to the color editor only in the 外部属性チェック branch of ButtonSetting_Click.
        /// </summary>
        public LoadedExternalPropertyNames LoadedExternalPropertyNames;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public DropDownCheckModeDialog()
        {
            // Any failure while building the form disposes the controls created so far and
            // rethrows, so no partly initialised window is left open.
            try
            {
            InitializeComponent();
                // Set after InitializeComponent, which assigns FormBorderStyle.None; set before
                // that call, it would be overwritten. MinimumSize then takes the designer size, so
                // the form can grow but never shrink below its initial layout.
                this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            // 最小サイズを制限
            this.MinimumSize = this.Size;
            DpiHelper.SetupDefaultFont(this);

                this.colorList = Application.ValueLists["ZoneColors"];
            this.zoneSetting = new ZoneSetting();

            this.IsDirty = false;
            // Both buttons start hidden. SetVisibleControlByCheckMode repeats this for every mode
            // before it lays out the rest.
            this.buttonSetting.Visible = false;
            this.flatButtonGetValues.Visible = false;
            GC.KeepAlive(this);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Cleanup runs only for an explicit Dispose, not on the finalizer path. base.Dispose
            // sits in finally so the base form is released even if Cleanup throws.
            try
            {
                if (disposing)
                {
                    Cleanup();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void Cleanup()
        {
            if (this.components != null)
                this.components.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンポーネントの初期化メソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DropDownCheckModeDialog));
            this.labelDataGridView = new Label();
            this.buttonSetting = new FlatButton();
            this.dataGridView = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.flatButtonGetValues = new FlatButton();
            this.comboBoxWithHeadlineKinds = new ValueBox();
            this.flatButtonLegend = new FlatButton();
                        ((ISupportInitialize)(this.dataGridView)).BeginInit();
                        this.SuspendLayout();
            // 
            // labelDataGridView
            // 
            resources.ApplyResources(this.labelDataGridView, "labelDataGridView");
            this.labelDataGridView.Name = "labelDataGridView";
            // 
            // buttonSetting
            // 
            resources.ApplyResources(this.buttonSetting, "buttonSetting");
            this.buttonSetting.FlatStyle = false;
            this.buttonSetting.Name = "buttonSetting";
            this.buttonSetting.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonSetting.ButtonClick +=new EventHandler(ButtonSetting_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ColumnHeadersVisible = false;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeightTemplate = 22;
            this.dataGridView.CellPainting +=new DataGridViewCellPaintingEventHandler(DataGridView_CellPainting);
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // flatButtonGetValues
            // 
            resources.ApplyResources(this.flatButtonGetValues, "flatButtonGetValues");
            this.flatButtonGetValues.FlatStyle = false;
            this.flatButtonGetValues.Name = "flatButtonGetValues";
            this.flatButtonGetValues.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonGetValues.ButtonClick +=new EventHandler(FlatButtonGetValues_ButtonClick);
            // 
            // comboBoxWithHeadlineKinds
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineKinds, "comboBoxWithHeadlineKinds");
            this.comboBoxWithHeadlineKinds.Name = "comboBoxWithHeadlineKinds";
            this.comboBoxWithHeadlineKinds.Style = ValueBoxStyle.DropdownList;
            this.comboBoxWithHeadlineKinds.SelectedIndexChanged +=new EventHandler(ComboBoxWithHeadlineKinds_SelectedIndexChanged);
            // 
            // flatButtonLegend
            // 
            resources.ApplyResources(this.flatButtonLegend, "flatButtonLegend");
            this.flatButtonLegend.FlatStyle = false;
            this.flatButtonLegend.Name = "flatButtonLegend";
            this.flatButtonLegend.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonLegend.ButtonClick +=new EventHandler(FlatButtonLegend_Click);
            // 
            // DropDownCheckModeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.flatButtonLegend);
            this.Controls.Add(this.flatButtonGetValues);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.buttonSetting);
            this.Controls.Add(this.labelDataGridView);
            this.Controls.Add(this.comboBoxWithHeadlineKinds);
            this.ForeColor = SystemColors.ControlText;
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DropDownCheckModeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
                        ((ISupportInitialize)(this.dataGridView)).EndInit();
                        this.ResumeLayout(false);

        }

        #region プロパティ
        /// <summary>
        /// チェックモードが指定されます。
        /// チェックモードは、指定した項目ごとに色付きのレイアウトをするために使用します。
        /// </summary>
        public CheckModeSetting.CheckModeTypes CheckMode
        {
            get { return checkModeType; }
            set { checkModeType = value; }
        }

        /// <summary>
        /// チェックモードの設定情報を返します。
        /// </summary>
        public CheckModeSetting Setting
        {
            // Returns the working setting, including whatever UpdateCheckModeSetting and the apply
            // paths have written into it.
            get { return this.checkModeSetting; }
        }

        /// <summary>
        /// 現在選択している属性チェックの色設定を返します。
        /// </summary>
        public CheckCustomPropertyColorSetting CurrentCustomPropertyColorSetting
        {
            get
            {
                // Reading this property has a side effect. When the combo's key has no entry yet,
                // an empty entry is added to the collection first, so the indexer below always
                // finds one. Modes other than the two property checks get null.
                if (this.CheckMode == CheckModeSetting.CheckModeTypes.属性チェック)
                {
                    var propertyID = this.comboBoxWithHeadlineKinds.Value;
                    if (!checkModeSetting.CheckCustomPropertyColorSettings.Contains(propertyID))
                    {
                        checkModeSetting.CheckCustomPropertyColorSettings.Add(propertyID);
                    }
                    var result = checkModeSetting.CheckCustomPropertyColorSettings[propertyID];
                    GC.KeepAlive(this);
                    return result;
                }
                else if (this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
                {
                    // Same lookup and auto-add as the branch above, but against the
                    // external-property collection, keyed by property name.
                    var propertyName = this.comboBoxWithHeadlineKinds.Value;
                    if (!checkModeSetting.CheckExternalPropertyColorSettings.Contains(propertyName))
                    {
                        checkModeSetting.CheckExternalPropertyColorSettings.Add(propertyName);
                    }
                    var result = checkModeSetting.CheckExternalPropertyColorSettings[propertyName];
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
        }

        /// <summary>
        /// 現在選択しているS+BIM属性チェックの色設定を返します。
        /// </summary>
        public CheckCaltaNoBIMColorSetting CurrentCaltaNoBIMColorSetting
        {
            get
            {
                // In this mode the combo items are the setting objects themselves, so the selected
                // item is returned directly instead of being looked up by key.
                if (this.CheckMode == CheckModeSetting.CheckModeTypes.S_BIM属性チェック)
                {
                    // This returns null when nothing is selected or the selected item is not a
                    // CheckCaltaNoBIMColorSetting.
                    var result = this.comboBoxWithHeadlineKinds.SelectedItem as CheckCaltaNoBIMColorSetting;
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
        }

        public event EventHandler CheckModeChanged;
        protected void raise_CheckModeChanged(object value0, EventArgs value1)
        {
            if (CheckModeChanged != null) CheckModeChanged(value0, value1);
        }

        /// <summary>
        /// Raised when the drawing-side data is still null, before a property editor opens or
        /// values are reloaded, and always before the floor and fire compartment editors. A handler
        /// can call the setters here, and the caller checks the data again afterwards.
        /// </summary>
        public event EventHandler ButtomClicked;
        protected void raise_ButtomClicked(object value0, EventArgs value1)
        {
            if (ButtomClicked != null) ButtomClicked(value0, value1);
        }

        /// <summary>
        /// Raised after the room or board setting command returns, so the owner can hand in a new
        /// ZoneSetting before the grid is rebuilt.
        /// </summary>
        public event EventHandler ZoneSettingUpdated;
        protected void raise_ZoneSettingUpdated(object value0, EventArgs value1)
        {
            if (ZoneSettingUpdated != null) ZoneSettingUpdated(value0, value1);
        }

        /// <summary>
        /// Raised by the legend button only after the form has been closed.
        /// </summary>
        public event EventHandler LegendButtonClicked;
        protected void raise_LegendButtonClicked(object value0, EventArgs value1)
        {
            if (LegendButtonClicked != null) LegendButtonClicked(value0, value1);
        }

        #endregion    //プロパティ

        /// <summary>
        /// とじます。
        /// </summary>
        /// <param name="keyData">押されたキーデータが指定されます。</param>
        /// <returns>EnterキーまたはEscキーが押された場合はtrue、それ以外は基底クラスの結果が返されます。</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter and Escape both just close the form. Neither cancels anything, because
            // OnClosed writes the current selection back either way.
            if (keyData == Keys.Enter)
            {
                this.Close();
                return true;
            }

            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// ダイアログが表示された時に呼ばれます。
        /// </summary>
        /// <param name="e">起動時の引数を指定します。</param>
        protected override void OnShown(EventArgs e)
        {
            // checkModeSetting must already be set. The mode is taken from it rather than from the
            // CheckMode property, so a CheckMode assigned before Show is overwritten here.
            this.CheckMode = checkModeSetting.CheckModeType;
            this.SetVisibleControlByCheckMode();

            // The snapshot is taken after layout. SetVisibleControlByCheckMode may already have
            // written a fallback first item into the stored property, and if so the Start values
            // hold that fallback.
            var setting = this.checkModeSetting;

            this.StartCheckMode = setting.CheckModeType;
            this.StartCustomPropertySelected = setting.CheckCustomProperty;
            this.StartExternalPropertySelected = setting.CheckExternalProperty;
            this.StartZoneSelected = setting.CheckZoneCategory;
            this.StartCaltaNoBIMPropertySelected = setting.CheckCaltaNoBIMProperty;

            base.OnShown(e);
            // Registration happens after base.OnShown; OnClosed removes the form again.
            ValleLia.Application.FormManager.AddDropDown(this);
        }

        /// <summary>
        /// ダイアログを閉じるときに呼ばれます。
        /// </summary>
        /// <param name="e">閉じるときの引数を指定します。</param>
        protected override void OnClosed(EventArgs e)
        {
            // Writes the last combo selection into the setting before the dirty check, so the
            // check runs on the final state.
            this.UpdateCheckModeSetting();

            // If an apply during this session already set IsDirty, the check is skipped.
            if (!this.IsDirty)
            {
                this.IsDirty = IsReNewalCheck();
            }

            // SetDialogSizePosition reads the same key, so the next drop-down opens at the size
            // this one had when it closed.
            string key = "DropDownCheckModeDialog.";
            ValleLia.Application.Parameters.SetWindowSize(key, this);

            base.OnClosed(e);
            ValleLia.Application.FormManager.Remove(this);
        }

        /// <summary>
        /// データをデータグライッドビューに設定処理を行います。
        /// </summary>
        private void SetDataGridView()
        {
            // Rebuilds from scratch on every call. Each branch adds rows of color text and name,
            // tags each row with its source, and selects the first cell of the first row added. A
            // mode with no branch leaves the grid empty.
            this.dataGridView.Rows.Clear();

            if (this.CheckMode == CheckModeSetting.CheckModeTypes.属性チェック
                || this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
            {
                // This getter may just have added an empty entry for the selected key; that entry
                // yields no rows.
                var customPropertyColorData = this.CurrentCustomPropertyColorSetting;
                if (null != customPropertyColorData)
                {
                    foreach (CheckCustomPropertyColorData checkModeSetting in customPropertyColorData)
                    {
                        // An item with no color gets a palette color and keeps it, because the
                        // color is written into the data object. GetDefaultColor uses the row
                        // count before this row is added, so with a 3-color palette rows 0 to 4
                        // get palette entries 0, 1, 2, 0, 1.
                        if (checkModeSetting.Color == Color.Empty)
                        {
                            var defaultColor = this.GetDefaultColor();
                            checkModeSetting.Color = defaultColor;
                        }

                        object[] lineArgs = new object[]{checkModeSetting.Color.ToString(), checkModeSetting.Name};
                        int index = this.dataGridView.Rows.Add(lineArgs);
                        this.dataGridView.Rows[index].Tag = checkModeSetting;
                        // After Rows.Clear nothing is selected, so only the first row added here
                        // receives the selection.
                        if (this.dataGridView.SelectedCells.Count == 0)
                            this.dataGridView.Rows[index].Cells[0].Selected = true;
                    }
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.部屋名称照合)
            {
                // Room categories come from zoneSetting. A null result leaves the grid empty.
                var zones = this.zoneSetting.GetRoomCategory();
                if (null != zones)
                {
                    foreach (ZoneData zone in zones)
                    {
                        object[] lineArgs = new object[]{zone.Color.ToString(), zone.Name};
                        int index = this.dataGridView.Rows.Add(lineArgs);
                        this.dataGridView.Rows[index].Tag = zone;
                        if (this.dataGridView.SelectedCells.Count == 0)
                            this.dataGridView.Rows[index].Cells[0].Selected = true;
                    }

                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.盤回路名称照合)
            {
                // Same as the room branch, but with board territory categories from zoneSetting.
                var boardTerritoryCategory = this.zoneSetting.GetBoardTerritoryCategory();
                if (null != boardTerritoryCategory)
                {
                    foreach (ZoneData boardTerritory in boardTerritoryCategory)
                    {
                        object[] lineArgs = new object[]{boardTerritory.Color.ToString(), boardTerritory.Name};
                        int index = this.dataGridView.Rows.Add(lineArgs);
                        this.dataGridView.Rows[index].Tag = boardTerritory;
                        if (this.dataGridView.SelectedCells.Count == 0)
                            this.dataGridView.Rows[index].Cells[0].Selected = true;
                    }
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.ゾーン名称照合)
            {
                // Without a combo selection there is no category, so the method returns before
                // adding any rows.
                if (this.comboBoxWithHeadlineKinds.SelectedIndex < 0)
                    return;
                // Each combo item in this mode is a ZoneCategory that enumerates its ZoneData
                // entries.
                var zonecategory = this.comboBoxWithHeadlineKinds.Items[this.comboBoxWithHeadlineKinds.SelectedIndex] as ZoneCategory;
                if (null != zonecategory)
                {
                    foreach (ZoneData zone in zonecategory)
                    {
                        object[] lineArgs = new object[]{zone.Color.ToString(), zone.Name};

                        int index = this.dataGridView.Rows.Add(lineArgs);
                        this.dataGridView.Rows[index].Tag = zone;
                        if (this.dataGridView.SelectedCells.Count == 0)
                            this.dataGridView.Rows[index].Cells[0].Selected = true;
                    }
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.床下端高さ)
            {
                // Floor rows come straight from the setting and are named by FloorName; this
                // branch has no palette fallback for empty colors.
                foreach (CheckFloorColorSetting setting in this.checkModeSetting.CheckFloorColorSettings)
                {
                    object[] lineArgs = new object[]{setting.Color.ToString(), setting.FloorName};
                    int index = this.dataGridView.Rows.Add(lineArgs);
                    this.dataGridView.Rows[index].Tag = setting;
                    if (this.dataGridView.SelectedCells.Count == 0)
                        this.dataGridView.Rows[index].Cells[0].Selected = true;
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.ツリー図)
            {
                // ツリー管理のデータからリストを作成
                foreach (var setting in this.entityTreeColorDatas)
                {
                    // Tree rows show the stored color's text and are tagged with the
                    // EntityTreeColorData itself.
                    object[] lineArgs = new object[]{setting.Color.ToString(), setting.Name};
                    int index = this.dataGridView.Rows.Add(lineArgs);
                    this.dataGridView.Rows[index].Tag = setting;
                    if (this.dataGridView.SelectedCells.Count == 0)
                        this.dataGridView.Rows[index].Cells[0].Selected = true;
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.防火区画チェック)
            {
                // Names are read by position from a value list, in step with the color array. Row
                // i shows CheckFireCompartmentColors[i] and list entry i, and its Tag is i cast to
                // FireCompartmentCheckModeTypes, so the list needs at least as many entries as
                // there are colors.
                string valueListName = "FireCompartmentCheckModeTypes";
                var valueList = ValleLia.Application.ValueLists[valueListName];
                // 表示する分繰り返し
                for (var i = 0; i < this.checkModeSetting.CheckFireCompartmentColors.Length; i++)
                {
                    // Here the first cell holds the Color value rather than its text; the paint
                    // handler casts it back from the cell.
                    object[] lineArgs = new object[]{this.checkModeSetting.CheckFireCompartmentColors[i], valueList[i]};
                    int index = this.dataGridView.Rows.Add(lineArgs);
                    this.dataGridView.Rows[index].Tag = (CheckModeSetting.FireCompartmentCheckModeTypes)i;
                    if (this.dataGridView.SelectedCells.Count == 0)
                        this.dataGridView.Rows[index].Cells[0].Selected = true;
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.S_BIM属性チェック)
            {
                // Empty colors are filled from the palette in the same way as in the property
                // branch.
                var checkCaltaNoBIMSettings = this.CurrentCaltaNoBIMColorSetting;
                if (null != checkCaltaNoBIMSettings)
                {
                    foreach (CheckCaltaNoBIMColorData checkModeSetting in checkCaltaNoBIMSettings)
                    {
                        if (checkModeSetting.Color == Color.Empty)
                        {
                            var defaultColor = this.GetDefaultColor();
                            checkModeSetting.Color = defaultColor;
                        }

                        object[] lineArgs = new object[]{checkModeSetting.Color.ToString(), checkModeSetting.Name};
                        int index = this.dataGridView.Rows.Add(lineArgs);
                        this.dataGridView.Rows[index].Tag = checkModeSetting;
                        if (this.dataGridView.SelectedCells.Count == 0)
                            this.dataGridView.Rows[index].Cells[0].Selected = true;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択しているチェックモードによって表示するコントロールを切り替えます。
        /// </summary>
        private void SetVisibleControlByCheckMode()
        {
            // All three buttons are hidden first for every mode. The branches below only
            // reposition or hide them again.
            this.flatButtonGetValues.Visible = false;
            this.buttonSetting.Visible = false;
            this.flatButtonLegend.Visible = false;

            // The combo is filled and then SelectedIndex is set. If that assignment raises
            // SelectedIndexChanged, its handler has already rebuilt the grid and written the
            // selection back before SetDataGridView runs again at the end.
            if (this.CheckMode == CheckModeSetting.CheckModeTypes.属性チェック)
            {
                this.comboBoxWithHeadlineKinds.Title = "プロパティ";
                this.SetComboBox();
                this.comboBoxWithHeadlineKinds.SelectedIndex = this.GetComboBoxSelectedIndex();
            }
            if (this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
            {
                this.comboBoxWithHeadlineKinds.Title = "プロパティ";
                this.SetComboBox();
                this.comboBoxWithHeadlineKinds.SelectedIndex = this.GetComboBoxSelectedIndex();
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.部屋名称照合)
            {
                // Modes without a choice hide the combo and move the label and grid up by its
                // height, growing the grid by the same amount. For example, with a 24-pixel combo,
                // a grid at top 60 and height 200 moves to top 36 with height 224, and its bottom
                // edge stays put.
                this.comboBoxWithHeadlineKinds.Visible = false;

                int labelDataGridViewTop = this.labelDataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.labelDataGridView.Top = labelDataGridViewTop;

                int dataGridViewTop = this.dataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.dataGridView.Top = dataGridViewTop;
                int height = this.dataGridView.Height;
                int comboHeight = this.comboBoxWithHeadlineKinds.Height + height;
                this.dataGridView.Height = comboHeight;
                this.flatButtonGetValues.Visible = false;
                // buttonSetting takes the horizontal position of the hidden get-values button.
                this.buttonSetting.Left = this.flatButtonGetValues.Left;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.盤回路名称照合)
            {
                this.comboBoxWithHeadlineKinds.Visible = false;

                int labelDataGridViewTop = this.labelDataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.labelDataGridView.Top = labelDataGridViewTop;

                int dataGridViewTop = this.dataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.dataGridView.Top = dataGridViewTop;
                int height = this.dataGridView.Height;
                int comboHeight = this.comboBoxWithHeadlineKinds.Height + height;
                this.dataGridView.Height = comboHeight;
                this.flatButtonGetValues.Visible = false;
                this.buttonSetting.Left = this.flatButtonGetValues.Left;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.ゾーン名称照合)
            {
                // The zone mode keeps the combo so a zone category can be picked. Its items are
                // matched by Name in GetComboBoxSelectedIndex.
                this.comboBoxWithHeadlineKinds.Title = "種類";
                this.flatButtonGetValues.Visible = false;
                this.buttonSetting.Visible = false;
                this.SetComboBox();
                this.comboBoxWithHeadlineKinds.SelectedIndex = this.GetComboBoxSelectedIndex();
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.床下端高さ)
            {
                this.comboBoxWithHeadlineKinds.Visible = false;

                int labelDataGridViewTop = this.labelDataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.labelDataGridView.Top = labelDataGridViewTop;

                int dataGridViewTop = this.dataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.dataGridView.Top = dataGridViewTop;
                int height = this.dataGridView.Height;
                int comboHeight = this.comboBoxWithHeadlineKinds.Height + height;
                this.dataGridView.Height = comboHeight;

                this.flatButtonGetValues.Visible = false;
                this.buttonSetting.Left = this.flatButtonGetValues.Left;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.ツリー図)
            {
                // The tree mode shifts the grid like the other combo-less modes but leaves
                // buttonSetting where it is.
                this.comboBoxWithHeadlineKinds.Visible = false;

                int labelDataGridViewTop = this.labelDataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.labelDataGridView.Top = labelDataGridViewTop;

                int dataGridViewTop = this.dataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.dataGridView.Top = dataGridViewTop;
                int height = this.dataGridView.Height;
                int comboHeight = this.comboBoxWithHeadlineKinds.Height + height;
                this.dataGridView.Height = comboHeight;
                this.flatButtonGetValues.Visible = false;
                this.buttonSetting.Visible = false;

            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.防火区画チェック)
            {
                this.comboBoxWithHeadlineKinds.Visible = false;

                int labelDataGridViewTop = this.labelDataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.labelDataGridView.Top = labelDataGridViewTop;

                int dataGridViewTop = this.dataGridView.Top - this.comboBoxWithHeadlineKinds.Height;
                this.dataGridView.Top = dataGridViewTop;
                int height = this.dataGridView.Height;
                int comboHeight = this.comboBoxWithHeadlineKinds.Height + height;
                this.dataGridView.Height = comboHeight;
                this.flatButtonGetValues.Visible = false;
                this.buttonSetting.Left = this.flatButtonGetValues.Left;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.S_BIM属性チェック)
            {
                this.comboBoxWithHeadlineKinds.Title = "プロパティ";
                this.SetComboBox();
                this.comboBoxWithHeadlineKinds.SelectedIndex = this.GetComboBoxSelectedIndex();
            }

            // Runs for every mode, including those that changed nothing above, so the grid always
            // matches CheckMode after layout.
            this.SetDataGridView();
        }

        /// <summary>
        /// 指定のインデックスからゾーン情報を返します。
        /// </summary>
        /// <param name="index">返すゾーン情報のインデックスを指定します。</param>
        /// <returns>指定したインデックスのゾーン情報を返します。</returns>
        private ZoneData GetDataGridViewZoneData(int index)
        {
            // Rejects negative indexes, because the grid raises paint events with RowIndex -1 for
            // its header row. Returns null when the Tag holds another type, and the paint handler
            // treats that as nothing to draw.
            if (0 <= index && index <= this.dataGridView.RowCount)
            {
                var result = this.dataGridView.Rows[index].Tag as ZoneData;
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 指定のインデックスからチェックモード設定データを返します。
        /// </summary>
        /// <param name="index">返すチェックモード設定データのインデックスを指定します。</param>
        /// <returns>指定したインデックスのチェックモード設定データを返します。</returns>
        private CheckCustomPropertyColorData GetDataGridViewCheckCustomPropertyColorData(int index)
        {
            // Same check as GetDataGridViewZoneData, for rows tagged with property color data in
            // either property mode.
            if (0 <= index && index <= this.dataGridView.RowCount)
            {
                var result = this.dataGridView.Rows[index].Tag as CheckCustomPropertyColorData;
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 指定のインデックスから床下端高さチェックモード設定データを返します。
        /// </summary>
        /// <param name="index">返す床下端高さチェックモード設定データのインデックスを指定します。</param>
        /// <returns>指定したインデックスの床下端高さチェックモード設定データを返します。</returns>
        private CheckFloorColorSetting GetDataGridViewCheckFloorColorData(int index)
        {
            // Floor rows are tagged with the CheckFloorColorSetting taken from the setting's list.
            if (0 <= index && index <= this.dataGridView.RowCount)
            {
                var result = this.dataGridView.Rows[index].Tag as CheckFloorColorSetting;
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 指定のインデックスからエンティティツリーデータを返します。
        /// </summary>
        /// <param name="index">返すエンティティツリーデータのインデックスを指定します。</param>
        /// <returns>指定したインデックスのエンティティツリーデータを返します。</returns>
        private EntityTreeColorData GetDataGridViewEntityTreeColorData(int index)
        {
            // Tree rows carry the EntityTreeColorData object from entityTreeColorDatas.
            if (0 <= index && index <= this.dataGridView.RowCount)
            {
                var result = this.dataGridView.Rows[index].Tag as EntityTreeColorData;
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 指定のインデックスからチェックモード設定データを返します。
        /// </summary>
        /// <param name="index">返すチェックモード設定データのインデックスを指定します。</param>
        /// <returns>指定したインデックスのチェックモード設定データを返します。</returns>
        private CheckCaltaNoBIMColorData GetDataGridViewCheckCaltaNoBIMColorData(int index)
        {
            // S_BIM rows carry the CheckCaltaNoBIMColorData enumerated from the selected setting.
            if (0 <= index && index <= this.dataGridView.RowCount)
            {
                var result = this.dataGridView.Rows[index].Tag as CheckCaltaNoBIMColorData;
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// コンボボックスが選択しているインデックスを返します。
        /// </summary>
        /// <returns>選択しているインデックスを返します。</returns>
        private int GetComboBoxSelectedIndex()
        {
            // Stays at -1 when nothing matches and no fallback applies. Modes without a combo
            // always get -1.
            var index = -1;

            if (this.CheckMode == CheckModeSetting.CheckModeTypes.属性チェック)
            {
                // Compares each item's value with the stored property ID; when several items
                // match, the last one wins.
                for (var j = 0; j < this.comboBoxWithHeadlineKinds.Items.Count; j++)
                {
                    for (var i = 0; i < this.comboBoxWithHeadlineKinds.Items.Count; i++)
                    {
                        var propertyID = this.checkModeSetting.CheckCustomProperty;
                        if (this.comboBoxWithHeadlineKinds.get_ItemValue(i) == propertyID)
                        {
                            index = i;
                        }
                    }
                }
                //見つからない場合は先頭とする
                if (index == -1)
                {
                    // Fallback when no item matched: the first item is chosen and its PropertyID
                    // is written into the setting, so the stored property changes without any user
                    // input. This happens only when the first item is a
                    // CheckCustomPropertyColorSetting.
                    if (this.comboBoxWithHeadlineKinds.Items.Count > 0)
                    {
                        var e = this.comboBoxWithHeadlineKinds.Items[0] as CheckCustomPropertyColorSetting;
                        if (e != null)
                        {
                            this.checkModeSetting.CheckCustomProperty = e.PropertyID;
                            index = 0;
                        }
                    }
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
            {
                // External properties have no fallback, so a missing name leaves -1 and no
                // selection.
                for (var i = 0; i < this.comboBoxWithHeadlineKinds.Items.Count; i++)
                {
                    var propertyName = this.checkModeSetting.CheckExternalProperty;
                    if (this.comboBoxWithHeadlineKinds.get_ItemValue(i) == propertyName)
                    {
                        index = i;
                    }
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.ゾーン名称照合)
            {
                // Zone categories are matched by Name against the stored category name.
                for (var i = 0; i < this.comboBoxWithHeadlineKinds.Items.Count; i++)
                {
                    var zone = this.comboBoxWithHeadlineKinds.Items[i] as ZoneCategory;
                    if (zone != null)
                    {
                        var categoryName = this.checkModeSetting.CheckZoneCategory;
                        if (zone.Name == categoryName)
                        {
                            index = i;
                        }
                    }
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.S_BIM属性チェック)
            {
                // Matches the setting objects in the combo by PropertyName. As in the property
                // mode, the first item is the fallback and its name is written back into the
                // setting.
                for (var j = 0; j < this.comboBoxWithHeadlineKinds.Items.Count; j++)
                {
                    var setting = this.comboBoxWithHeadlineKinds.Items[j] as CheckCaltaNoBIMColorSetting;
                    if (setting != null)
                    {
                        var propertyName = this.checkModeSetting.CheckCaltaNoBIMProperty;
                        if (setting.PropertyName == propertyName)
                        {
                            index = j;
                        }
                    }
                }
                //見つからない場合は先頭とする
                if (index == -1)
                {
                    if (this.comboBoxWithHeadlineKinds.Items.Count > 0)
                    {
                        var e = this.comboBoxWithHeadlineKinds.Items[0] as CheckCaltaNoBIMColorSetting;
                        if (e != null)
                        {
                            this.checkModeSetting.CheckCaltaNoBIMProperty = e.PropertyName;
                            index = 0;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// チェックモードの設定を更新します。
        /// </summary>
        private void UpdateCheckModeSetting()
        {
            // The mode is always written. The key is written only when the combo shows something,
            // so an empty combo keeps the previous key.
            this.checkModeSetting.CheckModeType = this.CheckMode;
            if (this.CheckMode == CheckModeSetting.CheckModeTypes.属性チェック)
            {
                // The check looks at the display Text, but the stored value is the combo's Value
                // key.
                if (!String.IsNullOrEmpty(this.comboBoxWithHeadlineKinds.Text))
                {
                    this.checkModeSetting.CheckCustomProperty = this.comboBoxWithHeadlineKinds.Value;
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
            {
                if (!String.IsNullOrEmpty(this.comboBoxWithHeadlineKinds.Value))
                {
                    // The external key goes through SetCheckExternalProperty rather than a plain
                    // assignment.
                    this.checkModeSetting.SetCheckExternalProperty(this.comboBoxWithHeadlineKinds.Value);
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.ゾーン名称照合)
            {
                if (!String.IsNullOrEmpty(this.comboBoxWithHeadlineKinds.Text))
                {
                    // The zone and S_BIM modes store the display Text, which is what
                    // GetComboBoxSelectedIndex compares against Name and PropertyName.
                    this.checkModeSetting.CheckZoneCategory = this.comboBoxWithHeadlineKinds.Text;
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.S_BIM属性チェック)
            {
                if (!String.IsNullOrEmpty(this.comboBoxWithHeadlineKinds.Text))
                {
                    this.checkModeSetting.CheckCaltaNoBIMProperty = this.comboBoxWithHeadlineKinds.Text;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 現在のインデックスからデフォルトの色を返します。
        /// </summary>
        /// <returns>色を返します。</returns>
        private Color GetDefaultColor()
        {
            // Picks the palette entry at RowCount modulo the palette size, so consecutive rows
            // cycle through the palette; with 8 colors and 10 rows already in the grid, entry 2 is
            // used. Each entry's name is parsed as a hexadecimal ARGB value. A missing or empty
            // palette yields Color.Empty.
            if (this.colorList != null && this.colorList.Count > 0)
            {
                int index;
                var total = this.colorList.Count;
                int gridIndex = index = this.dataGridView.RowCount;

                index = gridIndex % total;

                var color = Color.FromArgb(int.Parse(this.colorList.get_NameOfIndex(index), System.Globalization.NumberStyles.AllowHexSpecifier));
                GC.KeepAlive(this);
                return color;
            }
            else
            {
                GC.KeepAlive(this);
                return Color.Empty;
            }
        }

        /// <summary>
        /// 対象のDictionaryをソートしたものを返します/
        /// </summary>
        /// <param name="settingData">精査対象のDictionaryを指定します。</param>
        /// <returns>ソートしたDictionaryを返します。</returns>
        private CheckCaltaNoBIMColorSetting GetSortedSetting(CheckCaltaNoBIMColorSetting settingData)
        {
            // Copies the entry names, sorts them with StringNameComparer, and builds a new setting
            // with the same PropertyName whose names are in that order. It then calls Marge with
            // the original, so the original's entries are combined into the sorted object that is
            // returned.
            List<string> names = new List<string>();
            for (int i = 0; i < settingData.Count; i++)
            {
                names.Add(settingData[i].Name);
            }

            names.Sort(new StringNameComparer());

            ValleLia.Tools.CheckCaltaNoBIMColorSetting newSetting = new CheckCaltaNoBIMColorSetting(settingData.PropertyName, names);
            newSetting.Marge(settingData, false);
            GC.KeepAlive(this);
            return newSetting;
        }

        /// <summary>
        /// 対象のDictionaryをソートしたものを返します/
        /// </summary>
        /// <param name="settingData">精査対象のDictionaryを指定します。</param>
        /// <returns>ソートしたDictionaryを返します。</returns>
        private CheckCustomPropertyColorSetting GetSortedSetting(CheckCustomPropertyColorSetting settingData)
        {
            // Same as the overload above, but for property settings keyed by PropertyID.
            List<string> names = new List<string>();
            for (int i = 0; i < settingData.Count; i++)
            {
                names.Add(settingData[i].Name);
            }

            names.Sort(new StringNameComparer());

            ValleLia.Tools.CheckCustomPropertyColorSetting newSetting = new CheckCustomPropertyColorSetting(settingData.PropertyID, names);
            newSetting.Marge(settingData, false);
            GC.KeepAlive(this);
            return newSetting;
        }

        /// <summary>
        /// ドロップダウンリストのダイアログの位置サイズを決定します。
        /// </summary>
        /// <param name="positionX">ダイアログのX座標を指定します。</param>
        /// <param name="positionY">ダイアログのY座標を指定します。</param>
        public void SetDialogSizePosition(string positionX, string positionY)
        {
            // ダイアログサイズを前回終了時と合わせる
            string key = "DropDownCheckModeDialog.";
            // The saved size is restored first, because the position below is computed from Width
            // and Height.
            ValleLia.Application.Parameters.GetWindowSize(key, this);

            // The given point becomes the form's bottom-right corner, with the bottom edge one
            // pixel above it. For example, point (800, 600) and a 300 by 400 form give location
            // (500, 199), so the form spans down to y = 599.
            int parameterHeight = -1;

            int x = StringConvert.ToInt32(positionX);
            int y = StringConvert.ToInt32(positionY);

            Point point = new Point(x, y);

            Point location = point;

            location.X -= this.Width;
            location.Y += (parameterHeight - this.Height);

            this.Location = location;
        }

        /// <summary>
        /// 文字建てのツールが作成したゾーン設定を設定します。
        /// </summary>
        /// <param name="zoneSettingInfo">ゾーン情報が指定されます。</param>
        public void SetZoneSetting(ZoneSetting zoneSettingInfo)
        {
            // Replaces the ZoneSetting the constructor created. The room, board and zone modes
            // read their categories from it.
            this.zoneSetting = zoneSettingInfo;
        }

        /// <summary>
        /// ドロップダウンリストのダイアログのチェックモード設定をセットします。
        /// </summary>
        /// <param name="setting">チェックモード設定が指定されます。</param>
        public void SetCheckModeSetting(CheckModeSetting setting)
        {
            // Must be called before the form is shown, since OnShown reads this setting first.
            this.checkModeSetting = setting;
        }

        /// <summary>
        /// 立体物属性色設定をセットします。
        /// </summary>
        /// <param name="list">チェックモード設定の属性色設定が指定されます。</param>
        public void SetCustomPropertyColorDatas(CheckCustomPropertyColorSettings list)
        {
            // Stores list.Clone(). This is the drawing-side source that
            // FlatButtonGetValues_ButtonClick and the property editors compare against.
            this.customPropertyColorData = list.Clone();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティツリー設定リストをセットします。
        /// </summary>
        public void SetEntityTreeColorDatas(List<EntityTreeColorData> datas)
        {
            // Stored as given. It is required before the ツリー図 mode is shown or repainted.
            this.entityTreeColorDatas = datas;
        }

        /// <summary>
        /// S+BIMの立体物属性色設定情報をセットします。
        /// </summary>
        /// <param name="caltaNoBimPropertiesInfo">チェックモード設定のS+BIMの立体物属性色設定が指定されます。</param>
        public void SetCaltaNoBimProperties(CaltaNoBimProperties caltaNoBimPropertiesInfo)
        {
            // Builds the S_BIM source from raw properties. SetCaltaNoBIMColorSettings writes the
            // same field.
            this.caltaNoBIMColorSettings = new CheckCaltaNoBIMColorSettings(caltaNoBimPropertiesInfo);
        }

        /// <summary>
        /// S+BIM属性色設定をセットします。
        /// </summary>
        /// <param name="checkCaltaNoBIMColorSettings">チェックモード設定のS+BIM属性チェック設定が指定されます。</param>
        public void SetCaltaNoBIMColorSettings(CheckCaltaNoBIMColorSettings checkCaltaNoBIMColorSettings)
        {
            this.caltaNoBIMColorSettings = checkCaltaNoBIMColorSettings.Clone();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンボボックスで選択されたインデックスが変更された時に呼ばれます。
        /// </summary>
        /// <param name="sender">起動元のオブジェクトが指定されます。</param>
        /// <param name="e">起動時の引数を指定します。</param>
        void ComboBoxWithHeadlineKinds_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // The event can arrive while the form is being torn down; nothing is rebuilt then.
            if (this.IsDisposed)
                return;

            // The grid comes first, reading the combo directly, and the setting is then updated to
            // match the new selection.
            this.SetDataGridView();
            this.UpdateCheckModeSetting();
        }

        /// <summary>
        /// データグリッドビューが描かれた時に呼ばれます。
        /// </summary>
        /// <param name="sender">起動元のオブジェクトが指定されます。</param>
        /// <param name="e">起動時の引数を指定します。</param>
        private void DataGridView_CellPainting(Object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only the swatch column is custom-painted; the name column keeps default painting.
            if (e.ColumnIndex != 0)
                return;

            // Each mode reads its color from the row's Tag. A row without a matching Tag, or a
            // mode not listed, returns early and leaves the cell to default painting.
            Color color = new Color();
            if (this.CheckMode == CheckModeSetting.CheckModeTypes.属性チェック
                || this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
            {
                var setting = this.GetDataGridViewCheckCustomPropertyColorData(e.RowIndex);
                if (setting != null)
                    color = setting.Color;
                else
                    return;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.部屋名称照合)
            {
                var zone = this.GetDataGridViewZoneData(e.RowIndex);
                if (null != zone)
                    color = zone.Color;
                else
                    return;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.盤回路名称照合)
            {
                var zone = this.GetDataGridViewZoneData(e.RowIndex);
                if (null != zone)
                    color = zone.Color;
                else
                    return;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.ゾーン名称照合)
            {
                var zone = this.GetDataGridViewZoneData(e.RowIndex);
                if (null != zone)
                    color = zone.Color;
                else
                    return;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.床下端高さ)
            {
                var setting = this.GetDataGridViewCheckFloorColorData(e.RowIndex);
                if (setting != null)
                    color = setting.Color;
                else
                    return;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.ツリー図)
            {
                // Tree colors are stored as a number, cast to int and converted with
                // Color.FromArgb.
                var setting = this.GetDataGridViewEntityTreeColorData(e.RowIndex);
                if (setting != null)
                    color = Color.FromArgb((int)setting.Color);
                else
                    return;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.防火区画チェック)
            {
                // Fire compartment rows keep the Color in the cell value, not in the Tag, so it is
                // read from the first cell.
                int index = e.RowIndex;
                if (0 <= index && index <= this.dataGridView.RowCount)
                {
                    color = (Color)this.dataGridView.Rows[index].Cells[0].Value;
                }
                else
                    return;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.S_BIM属性チェック)
            {
                var setting = this.GetDataGridViewCheckCaltaNoBIMColorData(e.RowIndex);
                if (setting != null)
                    color = setting.Color;
                else
                    return;
            }
            else
                return;

            Rectangle cellBounds = e.CellBounds;
            // Shrinking by one pixel keeps the right and bottom edges free for the grid lines
            // drawn below.
            cellBounds.Width -= 1;
            cellBounds.Height -= 1;
            // The selected state chooses the highlight background.
            e.PaintBackground(cellBounds, e.State == DataGridViewElementStates.Selected);

            Rectangle rect = cellBounds;
            Rectangle retangleSize = new Rectangle();
            // The swatch is 16 logical pixels wide, scaled for DPI, and 80 percent as tall,
            // centred in the cell. At 20 device pixels wide it is 16 tall, and in a cell 60 wide
            // at X 0 its left edge is (60 - 20) / 2 = 20.
            retangleSize.Width = DpiHelper.ToDevice(16);
            retangleSize.Height = (int)(retangleSize.Width * 0.8);
            var left = (rect.Width - retangleSize.Width) / 2 + rect.X;
            retangleSize.X = left;
            var top = (rect.Height - retangleSize.Height) / 2 + rect.Y;
            retangleSize.Y = top;

            // Fills the swatch and outlines it in the grid's text color.
            ControlPaint.FillRectangle(e.Graphics, retangleSize, color);
            var gridForeColor = this.dataGridView.ForeColor;
            ControlPaint.DrawRectangle(e.Graphics, retangleSize, gridForeColor);

            var gridLinePen = new Pen(this.dataGridView.GridColor);
            // The lines along the bottom and right edges replace the grid lines that default
            // painting would have drawn.
            e.Graphics.DrawLine(gridLinePen, cellBounds.Left, cellBounds.Bottom, cellBounds.Right, cellBounds.Bottom);
            e.Graphics.DrawLine(gridLinePen, cellBounds.Right, cellBounds.Top, cellBounds.Right, cellBounds.Bottom);
            if (gridLinePen != null)
                gridLinePen.Dispose();

            // Handled stops the grid from painting the cell's color text over the swatch.
            e.Handled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [取得]ボタンがクリックされたときに呼ばれます。
        /// </summary>
        /// <param name="sender">起動元のオブジェクトが指定されます。</param>
        /// <param name="e">起動時の引数を指定します。</param>
        private void FlatButtonGetValues_ButtonClick(Object sender, EventArgs e)
        {
            // colorSetting is the live entry inside checkModeSetting, returned by the getter, so
            // the pruning below changes the setting itself.
            if (this.CheckMode == CheckModeSetting.CheckModeTypes.属性チェック
                || this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
            {
                var colorSetting = this.CurrentCustomPropertyColorSetting;
                if (colorSetting != null)
                {
                    if (this.customPropertyColorData == null)
                    {
                        this.raise_ButtomClicked(this, e);
                    }

                    // Nothing changes when the source has no entry for this property, and IsDirty
                    // stays as it was.
                    if (this.customPropertyColorData != null && this.customPropertyColorData.Contains(colorSetting.PropertyID))
                    {
                        var settings = customPropertyColorData;
                        var setting = GetSortedSetting(settings[colorSetting.PropertyID]);
                        // Drops values the source no longer has. i steps back after RemoveAt so
                        // the item that moved into slot i is not skipped: for [A, B, C] with B
                        // gone, B is removed at 1, i returns to 0, and the next pass checks C at
                        // 1.
                        for (var i = 0; i < colorSetting.Count; i++)
                        {
                            if (!setting.Contains(colorSetting[i].Name))
                            {
                                colorSetting.RemoveAt(i);
                                i--;
                            }
                        }
                        // The sorted source is merged into the collection for the active mode,
                        // then the grid is rebuilt and the form marked dirty.
                        if (this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
                        {
                            checkModeSetting.CheckExternalPropertyColorSettings.Marge(setting, false);
                        }
                        else
                        {
                            checkModeSetting.CheckCustomPropertyColorSettings.Marge(setting, false);
                        }
                        this.SetDataGridView();
                        this.IsDirty = true;
                    }
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.S_BIM属性チェック)
            {
                var colorSetting = this.CurrentCaltaNoBIMColorSetting;
                if (colorSetting != null)
                {
                    // This works the same way as the custom property branch: a ButtomClicked
                    // handler gets the chance to supply caltaNoBIMColorSettings before it is checked
                    // again.
                    if (this.caltaNoBIMColorSettings == null)
                    {
                        this.raise_ButtomClicked(this, e);
                    }

                    if (this.caltaNoBIMColorSettings != null && this.caltaNoBIMColorSettings.Contains(colorSetting.PropertyName))
                    {
                        var caltaNoBIMSettings = caltaNoBIMColorSettings;
                        // Same pruning and merge as the property branch, keyed by PropertyName
                        // instead of PropertyID.
                        var setting = GetSortedSetting(caltaNoBIMSettings[colorSetting.PropertyName]);
                        for (var i = 0; i < colorSetting.Count; i++)
                        {
                            if (!setting.Contains(colorSetting[i].Name))
                            {
                                colorSetting.RemoveAt(i);
                                i--;
                            }
                        }
                        // S_BIM has a single collection, so the merge needs no mode test.
                        checkModeSetting.CheckCaltaNoBIMColorSettings.Marge(setting, false);
                        this.SetDataGridView();
                        this.IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// [設定]ボタンがクリックされたときに呼ばれます。
        /// </summary>
        /// <param name="sender">起動元のオブジェクトが指定されます。</param>
        /// <param name="e">起動時の引数を指定します。</param>
        void ButtonSetting_Click(Object sender, EventArgs e)
        {
            // Each editing branch hands the color dialog a Clone of the current settings, so
            // cancelling leaves checkModeSetting untouched. Only DialogResult.OK replaces it.
            if (this.CheckMode == CheckModeSetting.CheckModeTypes.属性チェック)
            {
                if (customPropertyColorData == null)
                {
                    this.raise_ButtomClicked(this, e);
                }
                CheckModeColorSettingDialog dialog = new CheckModeColorSettingDialog();
                dialog.RecentKey = "CustomPropertyColor";
                dialog.CheckMode = this.CheckMode;
                dialog.CustomPropertySettings = checkModeSetting.CheckCustomPropertyColorSettings.Clone();
                dialog.SetReacquiredSettingFromDrawing(customPropertyColorData);
                // The dialog opens on the property picked in the combo.
                dialog.SetSelectedIndex(this.comboBoxWithHeadlineKinds.SelectedIndex);

                string name = "DropDownCheckModeDialog.WindowSize.CustomProperty";
                // The name keys the editor's saved window size; both property modes share this
                // key.
                if (ModalDialog.Show(dialog, this, name) == DialogResult.OK)
                {
                    this.checkModeSetting.CheckCustomPropertyColorSettings = dialog.CustomPropertySettings;

                    // After OK the combo is refilled and reselected, since the editor's result
                    // replaces the property list. The external branch below only rebuilds the
                    // grid.
                    this.SetComboBox();
                    this.comboBoxWithHeadlineKinds.SelectedIndex = this.GetComboBoxSelectedIndex();
                    this.SetDataGridView();
                    this.IsDirty = true;
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
            {
                if (customPropertyColorData == null)
                {
                    this.raise_ButtomClicked(this, e);
                }
                CheckModeColorSettingDialog dialog = new CheckModeColorSettingDialog();
                dialog.RecentKey = "CustomPropertyColor";
                dialog.CheckMode = this.CheckMode;
                dialog.CustomPropertySettings = checkModeSetting.CheckExternalPropertyColorSettings.Clone();
                dialog.SetReacquiredSettingFromDrawing(customPropertyColorData);
                dialog.SetSelectedIndex(this.comboBoxWithHeadlineKinds.SelectedIndex);
                // Only the external branch passes the loaded external property names.
                dialog.LoadedExternalPropertyNames = LoadedExternalPropertyNames;

                string name = "DropDownCheckModeDialog.WindowSize.CustomProperty";
                if (ModalDialog.Show(dialog, this, name) == DialogResult.OK)
                {
                    this.checkModeSetting.CheckExternalPropertyColorSettings = dialog.CustomPropertySettings;

                    this.SetDataGridView();
                    this.IsDirty = true;
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.部屋名称照合)
            {
                // Room settings run as a main-form command instead of through a local dialog.
                string name = "Cmd.General.RoomSetting";
                ValleLia.Application.MainForm.OnCommand(name);
                // The command can dispose this form. In that case nothing after it runs, including
                // the grid rebuild.
                if (this.IsDisposed)
                    return;
                // Owners can respond by calling SetZoneSetting, and the grid then reloads from the
                // new data.
                this.raise_ZoneSettingUpdated(this, e);
                this.SetDataGridView();
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.盤回路名称照合)
            {
                string name = "Cmd.Electric.BoardTerritorySetting";
                ValleLia.Application.MainForm.OnCommand(name);
                if (this.IsDisposed)
                    return;
                this.raise_ZoneSettingUpdated(this, e);
                this.SetDataGridView();
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.床下端高さ)
            {
                // Raised unconditionally here, unlike the property branches, which raise it only
                // when their source is null.
                this.raise_ButtomClicked(this, e);
                CheckModeColorSettingDialog dialog = new CheckModeColorSettingDialog();
                dialog.RecentKey = "FloorColor";
                dialog.CheckMode = this.CheckMode;
                dialog.FloorColorSettings = checkModeSetting.CheckFloorColorSettings.Clone();

                string name = "DropDownCheckModeDialog.WindowSize.Floor";
                if (ModalDialog.Show(dialog, this, name) == DialogResult.OK)
                {
                    this.checkModeSetting.CheckFloorColorSettings = dialog.FloorColorSettings;
                    this.SetDataGridView();
                    this.IsDirty = true;
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.防火区画チェック)
            {
                this.raise_ButtomClicked(this, e);
                CheckModeColorSettingDialog dialog = new CheckModeColorSettingDialog();
                dialog.RecentKey = "FireCompartmentColor";
                dialog.CheckMode = this.CheckMode;
                // Array.Clone gives the dialog its own array, so its edits reach the setting only
                // when OK assigns the array back.
                dialog.CheckFireCompartmentColors = (Color[])this.checkModeSetting.CheckFireCompartmentColors.Clone();

                string name = "DropDownCheckModeDialog.WindowSize.FireCompartment";
                if (ModalDialog.Show(dialog, this, name) == DialogResult.OK)
                {
                    this.checkModeSetting.CheckFireCompartmentColors = dialog.CheckFireCompartmentColors;
                    this.SetDataGridView();
                    this.IsDirty = true;
                }
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.S_BIM属性チェック)
            {
                if (this.caltaNoBIMColorSettings == null)
                {
                    this.raise_ButtomClicked(this, e);
                }
                CheckModeColorSettingDialog dialog = new CheckModeColorSettingDialog();
                dialog.RecentKey = "CaltaNoBIM";
                dialog.CheckMode = this.CheckMode;
                dialog.CaltaNoBIMColorSettings = checkModeSetting.CheckCaltaNoBIMColorSettings.Clone();
                dialog.SetReacquiredCaltaNoBIMSettingFromDrawing(caltaNoBIMColorSettings);
                dialog.SetSelectedIndex(this.comboBoxWithHeadlineKinds.SelectedIndex);

                string name = "DropDownCheckModeDialog.WindowSize.CaltaNoBIM";
                if (ModalDialog.Show(dialog, this, name) == DialogResult.OK)
                {
                    this.checkModeSetting.CheckCaltaNoBIMColorSettings = dialog.CaltaNoBIMColorSettings;

                    // Reselects by the stored CaltaNoBIM property, falling back to the first item
                    // when it is gone.
                    this.comboBoxWithHeadlineKinds.SelectedIndex = this.GetComboBoxSelectedIndex();
                    this.SetDataGridView();
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// [図例を表示]ボタンがクリックされたときに呼ばれます。
        /// </summary>
        /// <param name="sender">起動元のオブジェクトが指定されます。</param>
        /// <param name="e">起動時の引数を指定します。</param>
        void FlatButtonLegend_Click(Object sender, EventArgs e)
        {
            // Close comes first, so OnClosed saves the selection and window size before owners
            // react to the legend request.
            this.Close();
            this.raise_LegendButtonClicked(this, e);
        }
    }
}
