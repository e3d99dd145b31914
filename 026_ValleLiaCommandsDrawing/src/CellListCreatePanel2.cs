/*
 * Table-settings panel for cell-list creation. On construction it reads each column's check, unit
 * and width, plus the row height, font name and font size, from the drawing settings, using one
 * key per column index. The 表の設定 button opens CellListCreateDialog with the current values. On OK
 * the panel takes the dialog's results, writes them all back and raises ColumnChanged. Callers
 * read the results through Columns, RowHeight, FamilyName and FontSize. Columns returns the
 * panel's own list, not a copy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 桝リスト作成の表の設定パネル: 列の書式、行の高さ、フォントを図面の設定
    /// "CmdPanel.Drawing.CellListCreatePanel2.*" から読み、[表の設定]で変えて書き戻す
    /// (キーと既定値は CellListDrawingInitialPanel と同じ)。
    /// </summary>
    public class CellListCreatePanel2 : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        /// <summary>
        /// Prefix for every stored value; for example, the width of the second column is stored
        /// under KEY + "Width.1".
        /// </summary>
        private const string KEY = "CmdPanel.Drawing.CellListCreatePanel2.";

        private System.Windows.Forms.Button buttonSetting;
        private System.ComponentModel.Container components = null;
        private SettingsProvider settings;
        private List<ColumnFormatSetting> columns;
        private double rowHeight;
        private string familyName;
        private double fontSize;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="settings">図面の設定</param>
        public CellListCreatePanel2(SettingsProvider settings)
        {
            // settings must be non-null, because LoadSettings reads from it immediately.
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.settings = settings;
            this.LoadSettings();
        }

        private void InitializeComponent()
        {
            this.buttonSetting = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonSetting
            // 
            this.buttonSetting.Location = new System.Drawing.Point(8, 6);
            this.buttonSetting.Name = "buttonSetting";
            this.buttonSetting.Size = new System.Drawing.Size(120, 26);
            this.buttonSetting.Text = global::ValleLia.LanguageText.Commands.Drawing.CellListCreate.Text02;
            this.buttonSetting.UseVisualStyleBackColor = true;
            this.buttonSetting.Click += new System.EventHandler(this.buttonSetting_Click);
            // 
            // CellListCreatePanel2
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonSetting);
            this.Name = "CellListCreatePanel2";
            this.Size = new System.Drawing.Size(180, 40);
            this.ResumeLayout(false);
        }

        /// <summary>列の書式が変わった</summary>
        public event EventHandler ColumnChanged;

        /// <summary>列の書式 (GetTitles の順)</summary>
        public List<ColumnFormatSetting> Columns { get { return columns; } }

        /// <summary>行の高さ</summary>
        public double RowHeight { get { return rowHeight; } }

        /// <summary>フォント名</summary>
        public string FamilyName { get { return familyName; } }

        /// <summary>文字サイズ</summary>
        public double FontSize { get { return fontSize; } }

        public virtual void AcquireParameters() { }

        public virtual void UpdateParameters() { }

        private void LoadSettings()
        {
            columns = new List<ColumnFormatSetting>();
            string[] titles = ColumnFormatSetting.GetTitles();
            for (int i = 0; i < titles.Length; i++)
            {
                ColumnFormatSetting c = new ColumnFormatSetting();
                // Title is set first because it fixes the column index that DefaultUnit and
                // DefaultWidth below depend on. Set later, every column would fall back to an
                // empty unit and a width of 15.
                c.Title = titles[i];
                c.Checked = settings.GetBoolean(KEY + "Check." + i, true);
                c.Unit = settings.GetString(KEY + "Unit." + i, c.DefaultUnit);
                if (!string.IsNullOrEmpty(c.Unit))
                {
                    // This runs before ConvertUnit10000005, which resets any unit other than the
                    // mm unit, Text17 or Text18 to the column default, so the replaced text can
                    // still be kept.
                    c.Unit = c.Unit.Replace("少数", "小数");
                }
                c.ConvertUnit10000005();
                // A missing width takes the per-column default, e.g. 15 for column 0 and 30 for
                // column 1.
                c.Width = settings.GetDouble(KEY + "Width." + i, c.DefaultWidth);
                columns.Add(c);
            }
            rowHeight = settings.GetDouble(KEY + "RowHeight", 5);
            familyName = settings.GetString(KEY + "FamilyName", "HGPｺﾞｼｯｸM");
            fontSize = settings.GetDouble(KEY + "FontSize", 4);
        }

        private void SaveSettings()
        {
            // Keys are built from list positions, so the list must stay in GetTitles order, as
            // LoadSettings created it. A reordered list would store each column's values under
            // another column's keys.
            for (int i = 0; i < columns.Count; i++)
            {
                settings.set_Boolean(KEY + "Check." + i, columns[i].Checked);
                settings.set_String(KEY + "Unit." + i, columns[i].Unit);
                settings.set_Double(KEY + "Width." + i, columns[i].Width);
            }
            settings.set_Double(KEY + "RowHeight", rowHeight);
            settings.set_String(KEY + "FamilyName", familyName);
            settings.set_Double(KEY + "FontSize", fontSize);
        }

        /// <summary>
        /// [表の設定]: ダイアログで変えた内容を図面の設定に書き、ColumnChanged を起こす
        /// </summary>
        private void buttonSetting_Click(object sender, EventArgs e)
        {
            using (CellListCreateDialog dialog = new CellListCreateDialog(columns))
            {
                dialog.RowHeight = rowHeight;
                dialog.FamilyName = familyName;
                dialog.FontSize = fontSize;
                // On Cancel nothing is taken over, saved or raised.
                if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
                {
                    columns = dialog.GetColumns();
                    rowHeight = dialog.RowHeight;
                    familyName = dialog.FamilyName;
                    fontSize = dialog.FontSize;
                    SaveSettings();
                    // Raised only after saving, so handlers that read the settings see the new
                    // values.
                    ColumnChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            GC.KeepAlive(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
