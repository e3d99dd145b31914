/*
 * Provides a panel for editing a list of column format settings in a grid, together with a font
 * family, a font size and a row height. Each grid row holds a visibility checkbox, a read-only
 * title, a unit name and a width shown with an "mm" suffix. The constructor loads unit names from
 * the "CellListUnit" value list, keeps the given settings and adds one row per setting in list
 * order. GetColumns later reads the rows back by index and builds new settings from them. While a
 * width cell is being edited, its suffix is removed, and it is put back when editing ends. Every
 * editing control also gets a key handler for Home and End.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// セルリスト作成 設定パネル
    /// </summary>
    public class CellListCreateSettingPanel : UserControl
    {
        private FontComboBox comboBoxFont;
        private PictureBox pictureBox1;
        private Label label1;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private ValueBox valueBoxRowHeight;
        private ValueBox valueBoxSize;
        private DataGridViewCheckBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewComboBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private Container components;

        /// <summary>
        /// Row i of the grid always stands for columns[i], and GetColumns copies each Title, and
        /// the Unit of any row that cannot be changed, from this list.
        /// </summary>
        private List<ColumnFormatSetting> columns;
        /// <summary>
        /// Holds the "CellListUnit" value list, which may be null, and converts between the unit
        /// names shown in the third column and the unit values stored in settings.
        /// </summary>
        private ValueList valueList2;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="columns">行設定</param>
        public CellListCreateSettingPanel(List<ColumnFormatSetting> columns)
        {
            // This must run first because Column3 and valueBoxSize are created here and are filled
            // with items below.
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // コンボボックスにアイテムを追加
            ValueList unitName = Application.ValueLists["CellListUnit"];
            valueList2 = unitName;
            if (unitName != null)
            {
                // Unit names are added before SetList runs so that combo cells can be given names
                // from this list.
                Column3.Items.AddRange(unitName.GetNameArray());
            }
            // 列を格納
            this.columns = columns;

            // リストの作成
            SetList();

            // 文字サイズの選択リスト
            ValueList size = Application.ValueLists["TextSizePaper"];
            if (size != null)
            {
                valueBoxSize.Items.AddRange(size.GetValueArray());
            }
        }
        /// <summary>
        /// Created once and reused, so the same instance can be detached from and attached to each
        /// editing control.
        /// </summary>
        private PreviewKeyDownEventHandler previewKeyDownDelegate;    // デリゲード

        /// <summary>
        /// 使用中のリソースを解放する
        /// </summary>
        /// <param name="disposing">マネージリソースを解放する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order Column1 to Column4 sets the cell indexes used elsewhere: 0 is the checkbox, 1
        /// the title, 2 the unit name and 3 the width text.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CellListCreateSettingPanel));
            comboBoxFont = new FontComboBox();
            pictureBox1 = new PictureBox();
            label1 = new Label();
            dataGridView = new ValleLia.Forms.Controls.DataGridView();
            valueBoxRowHeight = new ValueBox();
            valueBoxSize = new ValueBox();
            Column1 = new DataGridViewCheckBoxColumn();
            Column2 = new DataGridViewTextBoxColumn();
            Column3 = new DataGridViewComboBoxColumn();
            Column4 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)pictureBox1).BeginInit();
            ((ISupportInitialize)dataGridView).BeginInit();
            SuspendLayout();
            // 
            // comboBoxFont
            // 
            resources.ApplyResources(comboBoxFont, "comboBoxFont");
            comboBoxFont.BoxOnly = true;
            comboBoxFont.Name = "comboBoxFont";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // dataGridView
            // 
            resources.ApplyResources(dataGridView, "dataGridView");
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.BackgroundColor = SystemColors.Window;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.Columns.AddRange(new DataGridViewColumn[] {
                Column1,
                Column2,
                Column3,
                Column4});
            dataGridView.MultiSelect = false;
            dataGridView.Name = "dataGridView";
            dataGridView.RowHeadersVisible = false;
            dataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(DataGridView_CellBeginEdit);
            dataGridView.CellEndEdit += new DataGridViewCellEventHandler(DataGridView_CellEndEdit);
            dataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dataGridView_EditingControlShowing);
            // 
            // valueBoxRowHeight
            // 
            resources.ApplyResources(valueBoxRowHeight, "valueBoxRowHeight");
            valueBoxRowHeight.Name = "valueBoxRowHeight";
            valueBoxRowHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // valueBoxSize
            // 
            resources.ApplyResources(valueBoxSize, "valueBoxSize");
            valueBoxSize.Name = "valueBoxSize";
            valueBoxSize.Style = ValueBoxStyle.DropDown;
            // 
            // Column1
            // 
            resources.ApplyResources(Column1, "Column1");
            Column1.Name = "Column1";
            // 
            // Column2
            // 
            Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Column2.FillWeight = 55F;
            resources.ApplyResources(Column2, "Column2");
            Column2.Name = "Column2";
            Column2.ReadOnly = true;
            // 
            // Column3
            // 
            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Column3.FillWeight = 45F;
            Column3.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(Column3, "Column3");
            Column3.Name = "Column3";
            // 
            // Column4
            // 
            resources.ApplyResources(Column4, "Column4");
            Column4.Name = "Column4";
            // 
            // CellListCreateSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(valueBoxSize);
            Controls.Add(valueBoxRowHeight);
            Controls.Add(dataGridView);
            Controls.Add(comboBoxFont);
            Controls.Add(pictureBox1);
            Controls.Add(label1);
            Name = "CellListCreateSettingPanel";
            ((ISupportInitialize)pictureBox1).EndInit();
            ((ISupportInitialize)dataGridView).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// 行高さ
        /// </summary>
        public double RowHeight
        {
            get { return valueBoxRowHeight.ValueDouble; }
            set { valueBoxRowHeight.ValueDouble = value; }
        }

        /// <summary>
        /// フォント
        /// </summary>
        public string FamilyName
        {
            get { return comboBoxFont.FamilyName; }
            set { comboBoxFont.FamilyName = value; }
        }

        /// <summary>
        /// 文字サイズ
        /// </summary>
        public double FontSize
        {
            get { return valueBoxSize.ValueDouble; }
            set { valueBoxSize.ValueDouble = value; }
        }

        /// <summary>
        /// 表の内容から列の設定を作り直す (行 i が columns[i]: 表示、単位、幅 "NNmm")
        /// </summary>
        public List<ColumnFormatSetting> GetColumns()
        {
            List<ColumnFormatSetting> result = new List<ColumnFormatSetting>();
            // Both counts limit the loop, so if there are more settings than rows, or more rows
            // than settings, the extra entries are skipped rather than indexed.
            for (int i = 0; i < columns.Count && i < dataGridView.Rows.Count; i++)
            {
                DataGridViewRow row = dataGridView.Rows[i];
                ColumnFormatSetting c = new ColumnFormatSetting();
                c.Title = columns[i].Title;
                // A null or non-bool value counts as unchecked.
                c.Checked = row.Cells[0].Value is bool && (bool)row.Cells[0].Value;
                c.Unit = columns[i].Unit;
                // Only rows whose unit can be selected, and that hold a chosen name, replace the
                // unit from the list. All other rows keep the original unit.
                if (columns[i].CanFormatSelect && row.Cells[2].Value != null && valueList2 != null)
                {
                    c.Unit = valueList2.get_ValueOfName(row.Cells[2].Value.ToString());
                }
                // For example, "12.5mm" becomes "12.5" and then 12.5.
                string width = row.Cells[3].Value == null ? "" : row.Cells[3].Value.ToString();
                if (width.EndsWith("mm"))
                {
                    width = width.Remove(width.Length - 2);
                }
                c.Width = StringConvert.ToDouble(width);
                result.Add(c);
            }
            // Keeps this control reachable until the grid has been fully read.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// リストの作成
        /// </summary>
        private void SetList()
        {
            // Rows are appended in list order, and GetColumns relies on that order when it matches
            // rows to settings.
            for (int i = 0; i < columns.Count; i++)
            {
                // コンボボックスの場合
                if (columns[i].CanFormatSelect)
                {
                    object[] objs = new object[]{
                        columns[i].Checked,
                        columns[i].Title,
                        valueList2.get_NameOfValue(columns[i].Unit),
                        columns[i].Width + "mm"
                    };
                    // For example, a width of 30 is shown as "30mm".
                    dataGridView.Rows.Add(objs);
                }
                // 単位に含まれない場合
                else
                {
                    object[] objs = new object[]{
                        columns[i].Checked,
                        columns[i].Title,
                        null,
                        columns[i].Width + "mm"
                    };
                    dataGridView.Rows.Add(objs);
                    int index = dataGridView.Rows.Count - 1;
                    // Rows whose unit cannot be selected get an empty unit cell that is locked and
                    // shaded in the Control color.
                    dataGridView.Rows[index].Cells[2].ReadOnly = true;
                    Color readonlyCol = SystemColors.Control;
                    dataGridView.Rows[index].Cells[2].Style.BackColor = readonlyCol;
                }
            }
        }
        /// <summary>
        /// テキストボックスのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        public void dataGridView_EditingControlShowing(
            object sender, DataGridViewEditingControlShowingEventArgs e)
        {

            if (e.Control == null)
            {
                return;
            }

            if (previewKeyDownDelegate == null)
            {
                previewKeyDownDelegate = new PreviewKeyDownEventHandler(
                    dataGridViewEditing_PreviewKeyDown);
            }

            // いったん削除
            e.Control.PreviewKeyDown -= previewKeyDownDelegate;
            // PreviewKeyDownイベント処理メソッドを追加
            e.Control.PreviewKeyDown += previewKeyDownDelegate;
        }

        /// <summary>
        /// キーダウンイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        public void dataGridViewEditing_PreviewKeyDown(
            object sender, PreviewKeyDownEventArgs e)
        {
            // Only text editing controls are handled. Combo and checkbox editors fail the cast
            // below and are ignored.
            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
            {
                DataGridViewTextBoxEditingControl editingControl =
                    sender as DataGridViewTextBoxEditingControl;
                if (editingControl == null)
                {
                    return;
                }

                // When the whole text is selected, the selection is cleared before the key is
                // processed.
                if (editingControl.SelectionLength == editingControl.TextLength)
                {
                    // 選択解除
                    editingControl.DeselectAll();
                }
            }
        }
        /// <summary>
        /// 編集時に幅から単位を削除する
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント情報</param>
        private void DataGridView_CellBeginEdit(
            object sender, DataGridViewCellCancelEventArgs e)
        {
            // 幅列
            if (e.ColumnIndex == 3 && e.RowIndex >= 0)
            {
                // Column 3 is the width. A negative row index, as on the header, is skipped.
                DataGridViewCell cell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (cell.Value != null)
                {
                    string text = cell.Value.ToString();
                    if (!string.IsNullOrEmpty(text))
                    {
                        if (text.EndsWith("mm"))
                        {
                            // For example, "30mm" becomes "30", so the user edits the bare number.
                            cell.Value = text.Remove(text.Length - 2);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 終了時に単位を付与する
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント情報</param>
        private void DataGridView_CellEndEdit(
            object sender, DataGridViewCellEventArgs e)
        {
            // 幅列
            if (e.ColumnIndex == 3 && e.RowIndex >= 0)
            {
                DataGridViewCell cell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (cell.Value != null)
                {
                    string text = cell.Value.ToString();
                    if (!string.IsNullOrEmpty(text))
                    {
                        // 全角のmmが入っている可能性を考えてendswith
                        if (text.EndsWith("mm") || text.EndsWith("ｍｍ"))
                        {
                            text = text.Remove(text.Length - 2);
                        }
                        // For example, "25.0mm" becomes "25.0", then 25, then "25mm". An empty
                        // string is left as it is.
                        text = StringConvert.ToDouble(text) + "mm";
                        cell.Value = text;
                    }
                }
                else
                {
                    // 空白は 0
                    cell.Value = "0mm";
                }
            }
        }
    }
}
