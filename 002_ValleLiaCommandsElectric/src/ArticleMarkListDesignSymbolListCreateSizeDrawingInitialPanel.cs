/*
 * A settings panel holds options for two tables: an article mark list in groupBox1 and a design
 * symbol list in groupBox2. Some options live in the panel's own controls and are exposed as
 * properties. The column widths and the note options are kept in fields and edited in separate
 * windows, which open under the detail and column-width buttons. ImportSettings fills every option
 * from DatabaseSettings, using a default value for each key, and then refreshes which boxes are
 * enabled. ExportSettings writes the same options back under the same keys. The symbol-list
 * getters never return a width below 5 or a row height below 2, so exported values never go below
 * those minimums. ParamChanged fires when a chart-width checkbox changes or the first chart value
 * box changes.
 */
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 物品表図番ｷﾘ表作成 - 初期化パネル
    /// </summary>
    public partial class ArticleMarkListDesignSymbolListCreateSizeDrawingInitialPanel : UserControl, ILocalSettingsPanel
    {
        /// <summary>
        /// 物品票オプションが変更された
        /// </summary>
        public event EventHandler ParamChanged;

        /// <summary>
        /// 親ダイアログ
        /// </summary>
        private ValleLia.Forms.ILocalSettingsDialog parentDialog = null;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ArticleMarkListDesignSymbolListCreateSizeDrawingInitialPanel()
        {
            // Builds both group boxes and wires the button, checkbox and value-change handlers
            // used below.
            InitializeComponent();
        }
        #region 物品表作成情報

        /// <summary>
        /// 表示文字ボックスの値
        /// </summary>
        public double ChartWidth
        {
            set
            {
                // Writes straight into chartValueBox; the panel keeps no separate field for the
                // chart width.
                this.chartValueBox.ValueDouble = value;
            }
            get
            {
                return this.chartValueBox.ValueDouble;
            }
        }

        /// <summary>
        /// 表示文字のチェックの値
        /// </summary>
        public bool ChartWidthFixed
        {
            set
            {
                // When the checked state changes, this setter raises CheckedChanged. That toggles
                // chartValueBox and raises ParamChanged.
                this.chartWidthFixedCheckBox.Checked = value;
            }
            get
            {
                return this.chartWidthFixedCheckBox.Checked;
            }
        }

        /// <summary>
        /// 行間ボックスの値
        /// </summary>
        public double RowHeight
        {
            set
            {
                this.rowHeightValueBox.ValueDouble = value;
            }
            get
            {
                // Returns the box's raw value with no lower limit, unlike RowHeight2.
                return this.rowHeightValueBox.ValueDouble;
            }
        }

        /// <summary>
        /// 物品表 項目欄の幅
        /// </summary>
        public double MarkColumnWidth;
       
        /// <summary>
        /// 物品表 備考欄の幅
        /// </summary>
        public double NoteColumnWidth;
        
        /// <summary>
        /// 備考欄表示の可否
        /// </summary>
        public Boolean NoteColumnEnabled;

        /// <summary>
        /// 備考欄幅のチェックボックス
        /// </summary>
        public bool NoteColumnWidthFixed;

        #endregion


        #region 記号リスト作成情報


        /// <summary>
        /// Maps to chartWidthFixedCheckBox2. A real change fires
        /// ChartWidthFixedCheckBox2_CheckedChanged, which enables chartValueBox2 and raises
        /// ParamChanged.
        /// </summary>
        public bool EnabledChartWidth
        {
            set
            {
                this.chartWidthFixedCheckBox2.Checked = value;
            }
            get
            {
                return this.chartWidthFixedCheckBox2.Checked;
            }
        }

        /// <summary>
        /// 表示文字ボックスの値
        /// </summary>
        public double ChartWidth2
        {
            set
            {
                // The setter stores the value unchanged; only the getter applies the minimum.
                this.chartValueBox2.ValueDouble = value;
            }
            get
            {
                // Values below 5 are raised to 5 on read. For example, a box holding 3 reads as 5
                // and one holding 80 reads as 80.
                if (5 >this.chartValueBox2.ValueDouble)
                    return 5;
                else
                    return this.chartValueBox2.ValueDouble;
            }
        }

        /// <summary>
        /// 項目欄の幅
        /// </summary>
        public double columnWidthMark;
        /// <summary>
        /// The public field columnWidthMark holds the raw value, so it can be written directly.
        /// Reads through this property still apply the minimum.
        /// </summary>
        public double ColumnWidthMark
        {
            set
            {
                columnWidthMark = value;
            }
            get
            {
                // Raises widths below 5.0 to 5.0. A stored 0 reads and exports as 5, and a stored
                // 20 stays 20.
                if (columnWidthMark < 5.0)
                    return 5.0;
                else
                    return columnWidthMark;
            }
        }

        /// <summary>
        /// 名称欄の幅
        /// </summary>
        public double columnWidthName;
        /// <summary>
        /// Same pattern as ColumnWidthMark: raw storage in columnWidthName, and a 5.0 minimum on
        /// read.
        /// </summary>
        public double ColumnWidthName
        {
            set
            {
                columnWidthName = value;
            }
            get
            {
                if (columnWidthName < 5.0)
                    return 5.0;
                else
                    return columnWidthName;
            }
        }

        /// <summary>
        /// 高さ欄の幅
        /// </summary>
        public double columnWidthHeight;
        /// <summary>
        /// Same pattern: raw storage in columnWidthHeight, and a 5.0 minimum on read.
        /// </summary>
        public double ColumnWidthHeight
        {
            set
            {
                columnWidthHeight = value;
            }
            get
            {
                if (columnWidthHeight < 5.0)
                    return 5.0;
                else
                    return columnWidthHeight;
            }
        }

        /// <summary>
        /// 備考欄の幅
        /// </summary>
        public double columnWidthNote;
        /// <summary>
        /// Same pattern: raw storage in columnWidthNote, and a 5.0 minimum on read.
        /// </summary>
        public double ColumnWidthNote
        {
            set
            {
                columnWidthNote = value;
            }
            get
            {
                if (columnWidthNote < 5.0)
                    return 5.0;
                else
                    return columnWidthNote;
            }
        }

        /// <summary>
        /// 行間ボックスの値
        /// </summary>
        public double RowHeight2
        {
            set
            {
                this.rowHeightValueBox2.ValueDouble = value;
            }
            get
            {
                // Row heights below 2 read as 2. For example, 1.5 becomes 2 and 7 stays 7. The box
                // itself keeps the smaller value.
                if (2 > this.rowHeightValueBox2.ValueDouble)
                    return 2;
                else
                    return this.rowHeightValueBox2.ValueDouble;
            }
        }

        /// <summary>
        /// 記号高欄表示の可否
        /// </summary>
        public bool enabledSymbolHeight;
        /// <summary>
        /// Plain wrapper over enabledSymbolHeight with no limit or event. It only matters when it
        /// is passed to or from the column-width window.
        /// </summary>
        public bool EnabledSymbolHeight
        {
            set
            {
                this.enabledSymbolHeight = value;
            }
            get
            {
                return this.enabledSymbolHeight;
            }
        }

        #endregion

      

        /// <summary>
        /// 表示文字のチェックボックスの変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartWidthFixedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // 表示文字ボックス
            this.chartValueBox.Enabled = this.chartWidthFixedCheckBox.Checked;

            // The handler passes null as the EventArgs, so ParamChanged subscribers must not use
            // e.
            this.ParamChanged?.Invoke(this, null);
        }
        
        /// <summary>
        /// 表示文字ボックスの値が変更された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Any change to the chart value box is reported the same way as a checkbox change,
            // again with null arguments.
            this.ParamChanged?.Invoke(this, null);
        }

        /// <summary>
        /// 詳細設定ボタンが押された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetailButton_ButtonClick(object sender, EventArgs e)
        {
            // The four note and mark values are copied from fields into the drop-down's controls
            // before it is shown. The drop-down works on its own copy until it closes.
            var form = new ArticleMarkListCreateSizeDropDown();
            form.MarkColumnWidth = this.MarkColumnWidth;
            form.NoteColumnWidth = this.NoteColumnWidth;
            form.NoteColumnEnabled = this.NoteColumnEnabled;
            form.NoteColumnWidthFixed = this.NoteColumnWidthFixed;

            Size size = form.Size;
            Rectangle r = this.detailButton.Bounds;
            // detailButton.Bounds is relative to groupBox1, so groupBox1 converts it to screen
            // coordinates before placement.
            var r2 = this.groupBox1.RectangleToScreen(r);
            // The returned rectangle keeps the drop-down's designed size and positions it relative
            // to the button's screen rectangle.
            Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(r2, size);
            form.Bounds = rectangle;

            // The window is shown modeless, so this method returns at once. Edited values come
            // back only through OnDropDown_Closed.
            form.Closed += OnDropDown_Closed;
            form.Show(this);
        }

        private void OnDropDown_Closed(object sender, EventArgs e)
        {
            // The as-cast yields null for any other sender, and in that case nothing is copied.
            ArticleMarkListCreateSizeDropDown form = sender as ArticleMarkListCreateSizeDropDown;
            if (form != null)
            {
                // The values are copied back only if at least one of them differs. Neither path
                // raises ParamChanged, so listeners are not told about changes made in the
                // drop-down.
                if ( this.MarkColumnWidth != form.MarkColumnWidth
                 || this.NoteColumnWidth != form.NoteColumnWidth 
                 || this.NoteColumnEnabled != form.NoteColumnEnabled 
                 || this.NoteColumnWidthFixed != form.NoteColumnWidthFixed)
                {
                    this.MarkColumnWidth = form.MarkColumnWidth;
                    this.NoteColumnWidth = form.NoteColumnWidth;
                    this.NoteColumnEnabled = form.NoteColumnEnabled;
                    this.NoteColumnWidthFixed = form.NoteColumnWidthFixed;
                }
            }
        }

        /// <summary>
        /// 列幅ボタンが押された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColumnsWidthButton_ButtonClick(object sender, EventArgs e)
        {
            // The window receives the clamped getter values, so it never starts with a width below
            // 5.
            var form = new DesignSymbolListCreateSizeDialog();
            form.ColumnWidthMark = this.ColumnWidthMark;
            form.ColumnWidthName = this.ColumnWidthName;
            form.ColumnWidthHeight = this.ColumnWidthHeight;
            form.ColumnWidthNote = this.ColumnWidthNote;
            form.EnabledSymbolHeight = this.EnabledSymbolHeight;

            Size size = form.Size;
            Rectangle r = this.columnsWidthButton.Bounds;
            // columnsWidthButton.Bounds is relative to groupBox2, so groupBox2 converts it to
            // screen coordinates.
            var r2 = this.groupBox2.RectangleToScreen(r);
            Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(r2, size);
            form.Bounds = rectangle;

            // The window is shown modeless; its results are read back in DropDown_Closed once it
            // closes.
            form.Closed += DropDown_Closed;
            form.Show(this);
        }

        private void DropDown_Closed(object sender, EventArgs e)
        {
            // Senders that are not a DesignSymbolListCreateSizeDialog are ignored.
            DesignSymbolListCreateSizeDialog form = sender as DesignSymbolListCreateSizeDialog;
            if (form != null)
            {
                // The comparison uses the clamped getters. A stored 3 counts as 5, so a returned 5
                // counts as unchanged and the raw field keeps 3.
                if (this.ColumnWidthMark != form.ColumnWidthMark
                 || this.ColumnWidthName != form.ColumnWidthName
                 || this.ColumnWidthHeight != form.ColumnWidthHeight
                 || this.ColumnWidthNote != form.ColumnWidthNote 
                 || this.EnabledSymbolHeight != form.EnabledSymbolHeight)
                {
                    // The setters store the returned values as they are; the 5.0 minimum is
                    // applied again on the next read.
                    this.ColumnWidthMark = form.ColumnWidthMark;
                    this.ColumnWidthName = form.ColumnWidthName;
                    this.ColumnWidthHeight = form.ColumnWidthHeight;
                    this.ColumnWidthNote = form.ColumnWidthNote;
                    this.EnabledSymbolHeight = form.EnabledSymbolHeight;
                }
            }
        }

        /// <summary>
        /// 各欄のチェックボックスの変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartWidthFixedCheckBox2_CheckedChanged(object sender, EventArgs e)
        {
            // 表示文字
            this.chartValueBox2.Enabled = this.chartWidthFixedCheckBox2.Checked;

            // Like the first group's checkbox, this toggles its value box and notifies listeners
            // with null arguments.
            this.ParamChanged?.Invoke(this, null);
        }

        /// <summary>
        /// データのインポート
        /// </summary>
        /// <param name="data">設定値</param>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            // 物品表置きパネルの表示文字
            this.ChartWidth = data.DatabaseSettings.GetDouble("CmdPanel.Electric.ArticleMarkListCreatePanel.ChartWidth", 50.0);
            // 物品表置きパネルの表示文字の有効化
            this.ChartWidthFixed = data.DatabaseSettings.GetBoolean("CmdPanel.Electric.ArticleMarkListCreatePanel.ChartWidthFixed", false);
            // 物品表置きパネルの項目欄の幅
            this.MarkColumnWidth = data.DatabaseSettings.GetDouble("CmdPanel.Electric.ArticleMarkListCreatePanel.MarkColumnWidth", 20.0);
            // 物品表置きパネルの備考欄表示の可否
            this.NoteColumnEnabled = data.DatabaseSettings.GetBoolean("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnEnabled", true);
            // 物品表置きパネルの備考欄幅（標準）
            this.NoteColumnWidth = data.DatabaseSettings.GetDouble("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnWidth", 20.0);
            // 物品表置きパネルの備考欄幅のチェックボックス
            this.NoteColumnWidthFixed = data.DatabaseSettings.GetBoolean("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnWidthFixed", true);
            // 物品表置きパネルの行間ボックスの値
            this.RowHeight = data.DatabaseSettings.GetDouble("CmdPanel.Electric.ArticleMarkListCreatePanel.RowHeight", 5.0);
            
            // If ChartWidthFixed was already at the imported value, no CheckedChanged fired. This
            // direct call keeps chartValueBox's enabled state in step and also raises
            // ParamChanged.
            this.ChartWidthFixedCheckBox_CheckedChanged(this, null);
            // 記号リスト置きパネルの表示文字の有効化
            this.EnabledChartWidth = data.DatabaseSettings.GetBoolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledChartWidth", true);
            // 記号リスト置きパネルの表示文字
            this.ChartWidth2 = data.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ChartWidth", 80.0);
            // 記号リスト置きパネルの項目欄の幅
            this.ColumnWidthMark = data.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthMark", 20.0);
            // 記号リスト置きパネルの名称欄の幅
            this.ColumnWidthName = data.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthName", 30.0);
            // 記号リスト置きパネルの高さ欄の幅
            this.ColumnWidthHeight = data.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthHeight", 15.0);
            // 記号リスト置きパネルの備考欄の幅
            this.ColumnWidthNote = data.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthNote", 20.0);
            // 記号リスト置きパネルの行間ボックスの値
            this.RowHeight2 = data.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.RowHeight", 7.0);
            // 記号リスト置きパネルの記号高欄表示の可否
            this.EnabledSymbolHeight = data.DatabaseSettings.GetBoolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledSymbolHeight", true);

            // Same for the symbol-list group: chartValueBox2's enabled state is synced even when
            // EnabledChartWidth did not change.
            this.ChartWidthFixedCheckBox2_CheckedChanged(this, null);
        }

        /// <summary>
        /// データのエクスポート
        /// </summary>
        /// <param name="data">設定値</param>
        /// <param name="status">パネル状態</param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // 物品表置きパネルの表示文字
            data.DatabaseSettings.set_Double("CmdPanel.Electric.ArticleMarkListCreatePanel.ChartWidth", this.ChartWidth);
            // 物品表置きパネルの表示文字の有効化
            data.DatabaseSettings.set_Boolean("CmdPanel.Electric.ArticleMarkListCreatePanel.ChartWidthFixed", this.ChartWidthFixed);
            // 物品表置パネルの項目欄の幅
            data.DatabaseSettings.set_Double("CmdPanel.Electric.ArticleMarkListCreatePanel.MarkColumnWidth", this.MarkColumnWidth);
            // 物品表置きパネルの備考欄表示の可否
            data.DatabaseSettings.set_Boolean("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnEnabled", this.NoteColumnEnabled);
            // 物品表置きパネルの備考欄幅
            data.DatabaseSettings.set_Double("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnWidth", this.NoteColumnWidth);
            // 物品表置パネルの備考欄幅のチェックボックス
            data.DatabaseSettings.set_Boolean("CmdPanel.Electric.ArticleMarkListCreatePanel.NoteColumnWidthFixed", this.NoteColumnWidthFixed);
            // 物品表置きパネルの行間ボックスの値
            data.DatabaseSettings.set_Double("CmdPanel.Electric.ArticleMarkListCreatePanel.RowHeight", this.RowHeight);

            // 記号リスト置きパネルの表示文字の有効化
            data.DatabaseSettings.set_Boolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledChartWidth", this.EnabledChartWidth);
            // 記号リスト置きパネルの表示文字
            data.DatabaseSettings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ChartWidth", this.ChartWidth2);
            // 記号リスト置きパネルの項目欄の幅
            data.DatabaseSettings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthMark", this.ColumnWidthMark);
            // 記号リスト置きパネルの名称欄の幅
            data.DatabaseSettings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthName", this.ColumnWidthName);
            // 記号リスト置きパネルの高さ欄の幅
            data.DatabaseSettings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthHeight", this.ColumnWidthHeight);
            // 記号リスト置きパネルの備考欄の幅
            data.DatabaseSettings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthNote", this.ColumnWidthNote);
            // 記号リスト置きパネルの行間ボックスの値
            data.DatabaseSettings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.RowHeight", this.RowHeight2);
            // 記号リスト置きパネルの記号高欄表示の可否
            data.DatabaseSettings.set_Boolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledSymbolHeight", this.EnabledSymbolHeight);
        }

        /// <summary>
        /// パネルがサイド画面に表示された
        /// </summary>
        /// <param name="dialog">親設定ダイアログ</param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            // Only stores the dialog reference; nothing on the panel is refreshed here.
            this.parentDialog = dialog;
        }

        /// <summary>
        /// パネルの DataGridView の状態に変化があった
        /// </summary>
        /// <param name="args">情報</param>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }
    }
}
