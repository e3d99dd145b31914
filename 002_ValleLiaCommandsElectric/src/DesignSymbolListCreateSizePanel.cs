/*
 * Panel for the symbol list's sizes: the chart width and whether it is fixed, the row height, four
 * column widths, and whether symbol height follows the row height. Chart width and row height live
 * in text boxes. The column widths and the symbol height flag live in private fields, which are
 * edited through a drop-down dialog opened from the columns button. Values are loaded and saved
 * through the SettingsProvider passed to the constructor, and ReflectParameters reloads them when
 * a matching ID is in the checked list. The getters clamp widths to at least 5 and row height to
 * at least 2.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 記号一覧化 サイズパレットのサマリの説明です。
    /// </summary>
    public class DesignSymbolListCreateSizePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IReflectableChildPanel
    {
        #region フィールド

        private TextBoxWithHeadline rowHeightTextBox;
        private TextBoxWithHeadline chartWidthTextBox;
        private CheckBox chartWidthFixedCheckBox;
        private FlatButton columnsWidthButton;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion
        #region コンストラクタ

        /// <summary>
        /// settings is kept for AcquireParameters, UpdateParameters and ReflectParameters. If
        /// construction fails, the panel is disposed and the exception rethrown.
        /// </summary>
        public DesignSymbolListCreateSizePanel(SettingsProvider settings)
        {
            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //

                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.Text = "Size";

                //****共通設定ファイル****
                this.databaseSetting = settings;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region メソッド

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolListCreateSizePanel));
            this.rowHeightTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.chartWidthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.chartWidthFixedCheckBox = new System.Windows.Forms.CheckBox();
            this.columnsWidthButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // rowHeightTextBox
            // 
            resources.ApplyResources(this.rowHeightTextBox, "rowHeightTextBox");
            this.rowHeightTextBox.Name = "rowHeightTextBox";
            this.rowHeightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // chartWidthTextBox
            // 
            resources.ApplyResources(this.chartWidthTextBox, "chartWidthTextBox");
            this.chartWidthTextBox.Name = "chartWidthTextBox";
            this.chartWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // chartWidthFixedCheckBox
            // 
            resources.ApplyResources(this.chartWidthFixedCheckBox, "chartWidthFixedCheckBox");
            this.chartWidthFixedCheckBox.Name = "chartWidthFixedCheckBox";
            this.chartWidthFixedCheckBox.UseVisualStyleBackColor = true;
            this.chartWidthFixedCheckBox.CheckedChanged += new System.EventHandler(this.ChartWidthFixedCheckBox_CheckedChanged);
            // 
            // columnsWidthButton
            // 
            resources.ApplyResources(this.columnsWidthButton, "columnsWidthButton");
            this.columnsWidthButton.FlatStyle = false;
            this.columnsWidthButton.Name = "columnsWidthButton";
            this.columnsWidthButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.columnsWidthButton.ButtonClick += new System.EventHandler(this.ColumnsWidthButton_ButtonClick);
            // 
            // DesignSymbolListCreateSizePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.columnsWidthButton);
            this.Controls.Add(this.rowHeightTextBox);
            this.Controls.Add(this.chartWidthTextBox);
            this.Controls.Add(this.chartWidthFixedCheckBox);
            this.Name = "DesignSymbolListCreateSizePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        #endregion
        #region プロパティ
        /// <summary>
        /// Mirrors the check box. Setting it raises CheckedChanged only when the value actually
        /// changes, which is why AcquireParameters syncs the text box itself.
        /// </summary>
        public bool EnabledChartWidth
        {
            get { return this.chartWidthFixedCheckBox.Checked; }
            set { this.chartWidthFixedCheckBox.Checked = value; }
        }
        /// <summary>
        /// The getter floors the width at 5, while the setter stores the raw value. With 3 in the
        /// text box, ChartWidth reads 5 but the box still shows 3, and UpdateParameters saves the
        /// clamped 5.
        /// </summary>
        public double ChartWidth
        {
            get
            {
                if (this.chartWidthTextBox.ValueDouble < 5)
                {
                    return 5;
                }
                else
                {
                    return this.chartWidthTextBox.ValueDouble;
                }
            }
            set
            {
                this.chartWidthTextBox.ValueDouble = value;
            }
        }
        /// <summary>
        /// The column widths are held in fields, not controls, and share the floor of 5, so a
        /// stored 2.5 reads back as 5. The dialog is filled from these clamped getters, so it is
        /// never handed a value under 5.
        /// </summary>
        public double ColumnWidthMark
        {
            get
            {
                double dbl = this.columnWidthMark;
                if (dbl < 5)
                {
                    return 5;
                }
                else
                {
                    return dbl;
                }
            }
            set
            {
                this.columnWidthMark = value;
            }
        }
        public double ColumnWidthName
        {
            get
            {
                double dbl = this.columnWidthName;
                if (dbl < 5)
                {
                    return 5;
                }
                else
                {
                    return dbl;
                }
            }
            set
            {
                this.columnWidthName = value;
            }
        }
        public double ColumnWidthHeight
        {
            get
            {
                double dbl = this.columnWidthHeight;
                if (dbl < 5)
                {
                    return 5;
                }
                else
                {
                    return dbl;
                }
            }
            set
            {
                this.columnWidthHeight = value;
            }
        }
        public double ColumnWidthNote
        {
            get
            {
                double dbl = this.columnWidthNote;
                if (dbl < 5)
                {
                    return 5;
                }
                else
                {
                    return dbl;
                }
            }
            set
            {
                this.columnWidthNote = value;
            }
        }
        /// <summary>
        /// Row height has a floor of 2 instead of 5, so a box value of 1.5 reads as 2.
        /// </summary>
        public double RowHeight
        {
            get
            {
                if (this.rowHeightTextBox.ValueDouble < 2)
                {
                    return 2;
                }
                else
                {
                    return this.rowHeightTextBox.ValueDouble;
                }
            }
            set
            {
                this.rowHeightTextBox.ValueDouble = value;
            }
        }
        /// <summary>
        /// A plain flag with no floor. It is set from loaded settings or from the columns dialog
        /// when that dialog closes.
        /// </summary>
        public bool EnabledSymbolHeight
        {
            get { return this.enabledSymbolHeight; }
            set { this.enabledSymbolHeight = value; }
        }
        #endregion

        #region ICommandChildPanel メンバ

        /// <summary>
        /// Each setter takes the loaded value raw. The fallback values passed in are: chart width
        /// 80 and fixed; columns 20, 30, 15 and 20; row height 7; symbol height following the row
        /// set to true.
        /// </summary>
        public virtual void AcquireParameters()
        {
            //図表幅を固定するか
            this.EnabledChartWidth = this.databaseSetting.GetBoolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledChartWidth", true);
            //図表幅
            this.ChartWidth = this.databaseSetting.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ChartWidth", 80d);
            //列の幅
            this.ColumnWidthMark = this.databaseSetting.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthMark", 20d);
            this.ColumnWidthName = this.databaseSetting.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthName", 30d);
            this.ColumnWidthHeight = this.databaseSetting.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthHeight", 15d);
            this.ColumnWidthNote = this.databaseSetting.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthNote", 20d);
            //行の高さ
            this.RowHeight = this.databaseSetting.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.RowHeight", 7d);
            //記号の高さを上記の行の高さにそろえる
            this.EnabledSymbolHeight = this.databaseSetting.GetBoolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledSymbolHeight", true);
            // Called directly so that the chart width box's Enabled state matches the loaded flag.
            // This matters when the Checked setter raised no event because the value did not
            // change.
            this.ChartWidthFixedCheckBox_CheckedChanged(this, null);
        }

        /// <summary>
        /// Values pass through the clamping getters, so a width below 5 is saved as 5 and a row
        /// height below 2 is saved as 2.
        /// </summary>
        public virtual void UpdateParameters()
        {
            //図表幅を固定するか
            this.databaseSetting.set_Boolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledChartWidth", this.EnabledChartWidth);
            //図表幅
            this.databaseSetting.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ChartWidth", this.ChartWidth);
            //列の幅
            this.databaseSetting.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthMark", this.ColumnWidthMark);
            this.databaseSetting.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthName", this.ColumnWidthName);
            this.databaseSetting.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthHeight", this.ColumnWidthHeight);
            this.databaseSetting.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthNote", this.ColumnWidthNote);
            //行の高さ
            this.databaseSetting.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.RowHeight", this.RowHeight);
            //記号の高さを上記の行の高さにそろえる
            this.databaseSetting.set_Boolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledSymbolHeight", this.EnabledSymbolHeight);
        }
        #endregion

        #region IReflectableChildPanel メンバ

        public virtual void ReflectParameters(StringCollection checkedIDs)
        {
            // Reloads every size value from settings only when this ID is in the checked list;
            // otherwise the panel keeps its current values.
            if (checkedIDs.Contains("Commands.Electric.ArticleMarkListDesignSymbolListCreateSizeDrawingInitialPanel"))
            {
                AcquireParameters();
            }
        }

        #endregion

        private void ColumnsWidthButton_ButtonClick(object sender, EventArgs e)
        {

            // The dialog is filled with the current clamped column values. It is positioned by
            // GetDropDownBounds, using the button's bounds converted to screen coordinates and the
            // dialog's own size.
            DesignSymbolListCreateSizeDialog sd = new DesignSymbolListCreateSizeDialog();
            sd.ColumnWidthMark = this.ColumnWidthMark;
            sd.ColumnWidthName = this.ColumnWidthName;
            sd.ColumnWidthHeight = this.ColumnWidthHeight;
            sd.ColumnWidthNote = this.ColumnWidthNote;
            sd.EnabledSymbolHeight = this.EnabledSymbolHeight;
            System.Drawing.Size size = sd.Size;
            System.Drawing.Rectangle bounds = this.columnsWidthButton.Bounds;
            Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size);
            sd.Bounds = rectangle;
            // Show is modeless, so no results are read here. DropDown_Closed copies them back when
            // the dialog closes.
            sd.Closed += new EventHandler(this.DropDown_Closed);
            sd.Show(this);
        }
        private void DropDown_Closed(object sender, System.EventArgs e)
        {
            DesignSymbolListCreateSizeDialog dialog = sender as DesignSymbolListCreateSizeDialog;
            if (dialog != null)
            {
                // Values are copied back only when at least one differs from the panel's value.
                // The compare uses the clamping getters, so a raw field of 3 and a dialog value of
                // 5 count as equal and nothing is copied.
                if (this.ColumnWidthMark != dialog.ColumnWidthMark
                    || this.ColumnWidthName != dialog.ColumnWidthName
                    || this.ColumnWidthHeight != dialog.ColumnWidthHeight
                    || this.ColumnWidthNote != dialog.ColumnWidthNote
                    || this.EnabledSymbolHeight != dialog.EnabledSymbolHeight)
                {

                    this.ColumnWidthMark = dialog.ColumnWidthMark;
                    this.ColumnWidthName = dialog.ColumnWidthName;
                    this.ColumnWidthHeight = dialog.ColumnWidthHeight;
                    this.ColumnWidthNote = dialog.ColumnWidthNote;
                    this.EnabledSymbolHeight = dialog.EnabledSymbolHeight;
                }
            }
        }

        private void ChartWidthFixedCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // The chart width box is editable only while the width is fixed. ChartWidth is still
            // read and saved when it is not fixed.
            this.chartWidthTextBox.Enabled = this.chartWidthFixedCheckBox.Checked;
        }

        /// <summary>
        /// Raw column widths as set; the public getters apply the floor of 5 when read.
        /// </summary>
        private double columnWidthMark;
        private double columnWidthName;
        private double columnWidthHeight;
        private double columnWidthNote;
        private bool enabledSymbolHeight;
        /// <summary>
        /// 共通設定ファイル
        /// </summary>
        private SettingsProvider databaseSetting;
    }
}
