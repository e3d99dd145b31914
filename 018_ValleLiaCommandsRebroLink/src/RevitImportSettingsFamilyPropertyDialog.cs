/*
 * Shows a tool-window dialog that lists one MEP family's parameters by group, each row with a
 * check box, a name and a value chosen from a candidate list. The constructor fills the grid and
 * keeps each value cell's candidates in its Tag. Clicking a value cell opens a list box, and the
 * choice is written back through editingCell. Closing the dialog, by Escape as well, saves the
 * check-box setting and passes each checked row's name and value to the Selected handler.
 * SetProperties can pre-check rows, and AcquireParameters restores the saved check-box state,
 * which refilters the rows when it changes the value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using RebroLinkForRevit.Documents;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// Revit(Rebro Link)取り込み設定 属性入力ダイアログクラス
    /// </summary>
    public class RevitImportSettingsFamilyPropertyDialog : Form
    {
        private GroupingDataGridView propertyDataGridView;
        private CheckBox sharedCheckBox;
        /// <summary>
        /// Cells are reached by index everywhere: check column 0, name column 1, value column 2.
        /// This follows the order in which InitializeComponent adds the columns.
        /// </summary>
        private DataGridViewCheckBoxColumn checkColumn;
        private DataGridViewTextBoxColumn nameColumn;
        /// <summary>
        /// Value cells that are DataGridViewCustomComboBoxCell get a List&lt;string&gt; of
        /// candidates in Tag, which the drop-down and selection handlers read back.
        /// </summary>
        private DataGridViewCustomComboBoxColumn valueColumn;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 選択イベントハンドラ
        /// </summary>
        FamilyPropertyDialogSelectedEventHandler eventHandler;

        /// <summary>
        /// 編集中のコンボボックス列のセル
        /// </summary>
        DataGridViewCell editingCell = null;

        /// <summary>
        /// {RevitFileオブジェクト}
        /// </summary>
        RevitFile revitFile;

        /// <summary>
        /// 【コンストラクタ】
        /// </summary>
        /// <param name="mepFamily">MEPファミリオブジェクト</param>
        /// <param name="revitFile">{RevitFileオブジェクト}</param>
        /// <param name="valuesOfProperties">初期値辞書登録</param>
        public RevitImportSettingsFamilyPropertyDialog(
            RevitMEPFamily mepFamily,
            RevitFile revitFile,
            Dictionary<string, StringCollection> valuesOfProperties)
        {
            // A failure while building the rows disposes the half-built form before the exception
            // is rethrown, so its controls are released.
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.revitFile = revitFile;

                // Each parameter becomes one row under param.Group. RowAdd gives the row index,
                // and the grid indexer ties that row to the RevitParameter; that link later tells
                // parameter rows apart from group headers.
                foreach (RevitParameter param in mepFamily.Parameters)
                {
                    int buf = propertyDataGridView.RowAdd(param.Group);

                    // 属性情報をセット
                    propertyDataGridView[buf] = param;

                    // ファミリー属性チェック
                    propertyDataGridView.Rows[buf].Cells[0].Value = false;

                    // 属性名
                    string label = param.Name;
                    propertyDataGridView.Rows[buf].Cells[1].Value = label;

                    // 属性値候補
                    if (propertyDataGridView.Rows[buf].Cells[2] is DataGridViewCustomComboBoxCell cell)
                    {
                        cell.DrawItem += new DataGridViewCellPaintingEventHandler(this.ComboBoxCell_DrawItem);
                        cell.DropDown += new EventHandler(this.ComboBoxCell_DropDown);

                        // Candidates come from the family's PropertyCandidates when the parameter
                        // has a nonzero CandidateCategoryID with a non-empty list. Otherwise they
                        // come from valuesOfProperties by parameter name, and a null dictionary or
                        // a missing name yields an empty list.
                        List<string> values = null;

                        // 通常属性
                        if (param.CandidateCategoryID != 0
                            && mepFamily.PropertyCandidates.TryGetValue(param.CandidateCategoryID, out values)
                            && values.Count > 0)
                        {
                            // The name is decorated only when the category ID resolves in the
                            // RevitFile. For example, a parameter "Size" whose category is named
                            // "Pipe" shows as "Size<Pipe>", while an unresolved ID keeps the plain
                            // name.
                            RevitCategory category = this[param.CandidateCategoryID];
                            if (category != null)
                            {
                                // ラインの属性名とラインの属性に対する参照属性名を表示
                                label = $"{param.Name}<{category.Name}>";
                                propertyDataGridView.Rows[buf].Cells[1].Value = label;
                            }
                        }
                        else
                        {
                            values = new List<string>();
                            StringCollection stringCollection = null;

                            // 値を取得できる場合
                            if (valuesOfProperties != null &&
                                valuesOfProperties.TryGetValue(param.Name, out stringCollection))
                            {
                                // 値を取得
                                foreach (string value in stringCollection)
                                {
                                    values.Add(value);
                                }
                            }
                        }

                        // 候補が存在する場合
                        if (values.Count > 0)
                        {
                            cell.Value = values[0];
                        }
                        else
                        {
                            cell.Value = "";
                        }

                        cell.Tag = values;
                    }
                }

                // Applies the filter for the current check-box state once all rows exist; the
                // handler wired in InitializeComponent only reacts to later changes.
                SharedCheckBox_CheckedChanged(this, null);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer components only on explicit disposal; the base Form disposes
            // the child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネントデザイナで生成されたコード
        /// <summary>
        /// designerサポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RevitImportSettingsFamilyPropertyDialog));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.propertyDataGridView = new GroupingDataGridView();
            this.checkColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueColumn = new ValleLia.Forms.Controls.DataGridViewCustomComboBoxColumn();
            this.sharedCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // propertyDataGridView
            // 
            this.propertyDataGridView.AllowUserToAddRows = false;
            this.propertyDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.propertyDataGridView, "propertyDataGridView");
            this.propertyDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.propertyDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.propertyDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.propertyDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.checkColumn,
            this.nameColumn,
            this.valueColumn});
            this.propertyDataGridView.GroupKeyOrder = null;
            this.propertyDataGridView.GroupNamesOfKey = null;
            this.propertyDataGridView.Name = "propertyDataGridView";
            this.propertyDataGridView.RowHeadersVisible = false;
            this.propertyDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // checkColumn
            // 
            resources.ApplyResources(this.checkColumn, "checkColumn");
            this.checkColumn.Name = "checkColumn";
            this.checkColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // nameColumn
            // 
            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.nameColumn.FillWeight = 146.4539F;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // valueColumn
            // 
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            this.valueColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this.valueColumn.FillWeight = 4.30748F;
            resources.ApplyResources(this.valueColumn, "valueColumn");
            this.valueColumn.Name = "valueColumn";
            this.valueColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.valueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // sharedCheckBox
            // 
            resources.ApplyResources(this.sharedCheckBox, "sharedCheckBox");
            this.sharedCheckBox.Name = "sharedCheckBox";
            this.sharedCheckBox.UseVisualStyleBackColor = true;
            this.sharedCheckBox.CheckedChanged += new System.EventHandler(this.SharedCheckBox_CheckedChanged);
            // 
            // RevitImportSettingsFamilyPropertyDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.sharedCheckBox);
            this.Controls.Add(this.propertyDataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RevitImportSettingsFamilyPropertyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// {RevitFileオブジェクト}の入力ダイアログの選択イベントハンドラを取得・設定する
        /// </summary>
        public FamilyPropertyDialogSelectedEventHandler Selected
        {
            get { return eventHandler; }
            set { eventHandler = value; }
        }

        /// <summary>
        /// {RevitFileオブジェクト}のカテゴリを参照する
        /// </summary>
        [IndexerName("Categories")]
        public RevitCategory this[int categoryID]
        {
            // Searches each RevitContents of revitFile in enumeration order and returns the first
            // category registered under categoryID, or null when none has it.
            get
            {
                RevitCategory result = null;
                foreach (RevitContents contents in revitFile.Values)
                {
                    result = null;
                    if (contents.Categories.TryGetValue(categoryID, out result))
                    {
                        return result;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// ファミリー属性のみの表示を切り替える
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SharedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // When checked, rows whose CandidateCategoryID is 0 are shown, and when unchecked they
            // are hidden. Rows with a nonzero ID stay visible either way.
            bool showSharedOnly = this.sharedCheckBox.Checked;

            // ファミリー属性のみの表示を切り替える
            for (int i = 0; i < this.propertyDataGridView.Rows.Count; i++)
            {
                if (this.propertyDataGridView[i] is RevitParameter param)
                {
                    // ファミリー属性
                    if (param.CandidateCategoryID == 0)
                    {
                        this.propertyDataGridView.Rows[i].Visible = showSharedOnly;
                    }
                    else
                    {
                        this.propertyDataGridView.Rows[i].Visible = true;
                    }
                }
            }

            // グループヘッダ
            for (int i = 0; i < this.propertyDataGridView.Rows.Count; i++)
            {
                // Rows not holding a RevitParameter are group headers. A header is shown only if
                // at least one parameter row after it, up to the next header, is visible; for
                // example, a header whose rows all have ID 0 disappears while the box is
                // unchecked. This pass reads the visibility set by the first loop, so it must run
                // after it.
                if (this.propertyDataGridView[i] is RevitParameter)
                {
                    // 親属性の場合はどうでもいい
                }
                else
                {
                    bool visible = false;

                    // 下位属性のなかに表示対象があれば表示
                    for (int n = i + 1; n < this.propertyDataGridView.Rows.Count; n++)
                    {
                        if (!(this.propertyDataGridView[n] is RevitParameter))
                        {
                            // 次のグループヘッダに着いたら表示終了
                            break;
                        }
                        else
                        {
                            if (this.propertyDataGridView.Rows[n].Visible)
                            {
                                visible = true;
                                break;
                            }
                        }
                    }

                    this.propertyDataGridView.Rows[i].Visible = visible;
                }
            }

            // Moves focus from the check box back to the grid after the rows are refiltered.
            this.propertyDataGridView.Select();
        }

        /// <summary>
        /// Sizes this form as a drop-down for a cell. The width starts as two borders plus a
        /// vertical scroll bar, is raised to the cell width, then clamped between device 400 and
        /// 1000; the height is fixed at device 300. For example, with borders of 1, a 17-pixel
        /// scroll bar, a 250-wide cell and ToDevice leaving values unchanged, the width goes 19,
        /// 250, 400.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds, bool dropup)
        {
            // 境界線
            Size border = SystemInformation.BorderSize;

            Size sz = new Size();

            // 左右の境界
            sz.Width += (border.Width * 2);

            // ドロップダウンリストの高さを設定
            sz.Height = DpiHelper.ToDevice(300);

            // スクロールバーの幅
            sz.Width += SystemInformation.VerticalScrollBarWidth;

            // ドロップダウンリストの最小幅設計
            // セルの幅
            if (sz.Width < cellBounds.Width)
            {
                sz.Width = cellBounds.Width;
            }
            // 最小幅400
            if (sz.Width < DpiHelper.ToDevice(400))
            {
                sz.Width = DpiHelper.ToDevice(400);
            }
            // 最大幅1000
            if (sz.Width > DpiHelper.ToDevice(1000))
            {
                sz.Width = DpiHelper.ToDevice(1000);
            }

            // ドロップアップ
            if (dropup)
            {
                Rectangle dropUpBounds = ValleLia.Forms.ControlPaint.GetDropUpBounds(cellBounds, sz);
                Bounds = dropUpBounds;
            }
            else
            {
                Rectangle dropBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, sz);
                Bounds = dropBounds;
            }
        }

        /// <summary>
        /// 属性範囲を計算する
        /// </summary>
        /// <param name="cellBounds"></param>
        public void CalcBounds(Rectangle cellBounds)
        {
            // Overload that always places the form below the cell.
            CalcBounds(cellBounds, false);
        }

        /// <summary>
        /// 属性値を登録する
        /// </summary>
        /// <param name="properties"></param>
        public void SetProperties(Dictionary<string, string> properties)
        {
            // A null dictionary leaves the grid unchanged. Each parameter row whose name is a key
            // is checked and given that value, even one outside its candidates. Rows sharing a
            // name all get the same value, and rows without a key keep their state.
            if (properties != null)
            {
                for (int i = 0; i < this.propertyDataGridView.RowCount; i++)
                {
                    if (this.propertyDataGridView[i] is RevitParameter param)
                    {
                        DataGridViewRow r = this.propertyDataGridView.Rows[i];
                        string propertyName = param.Name;

                        string propertyValue = null;
                        if (properties.TryGetValue(propertyName, out propertyValue))
                        {
                            r.Cells[0].Value = true;        // 属性チェック
                            r.Cells[2].Value = propertyValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// {RevitFileオブジェクト}の入力ダイアログのパラメータを復元する
        /// </summary>
        public void AcquireParameters()
        {
            string prefix = "Cmd.RebroLink.RevitImportSettingsFamilyPropertyDialog";

            // UpdateParameters writes the same key. A missing setting reads as false, so rows with
            // ID 0 stay hidden.
            sharedCheckBox.Checked = Parameters.GetBoolean(prefix + ".SharedCheck", false);
        }

        /// <summary>
        /// {RevitFileオブジェクト}の入力ダイアログのパラメータを保存する
        /// </summary>
        public void UpdateParameters()
        {
            string prefix = "Cmd.RebroLink.RevitImportSettingsFamilyPropertyDialog";

            // Called from OnClosed, so the check-box state is stored on every close.
            Parameters.set_Boolean(prefix + ".SharedCheck", sharedCheckBox.Checked);
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the dialog instead of being passed on. The close still runs OnClosed,
            // so the checked rows are reported as on any other close.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registers the shown form with FormManager as a drop-down; OnClosed removes it again.
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);

            // ダイアログのパラメータを記録
            UpdateParameters();

            if (eventHandler != null)
            {
                // The result is built only when a handler is set. Only checked parameter rows with
                // a non-empty name are included. A later row with the same name overwrites an
                // earlier one, and a value that is not a string becomes null.
                Dictionary<string, string> properties = new Dictionary<string, string>();

                for (int i = 0; i < this.propertyDataGridView.RowCount; i++)
                {
                    if (this.propertyDataGridView[i] is RevitParameter param)
                    {
                        DataGridViewRow r = this.propertyDataGridView.Rows[i];

                        // 属性チェックされていた場合
                        if ((bool)r.Cells[0].Value)
                        {
                            string propertyName = param.Name;
                            string propertyValue = r.Cells[2].Value as String;

                            // 属性名がある場合
                            if (!string.IsNullOrEmpty(propertyName))
                            {
                                properties[propertyName] = propertyValue;
                            }
                        }
                    }
                }

                eventHandler(this, properties);
            }
        }


        #region 属性の「値」列の表示方法に関する関数（ComboBoxColumnの記述を参考に実装）

        /// <summary>
        /// 属性値候補のドロー処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
        {
            Color color;
            Color backColor;
            // Selected cells use the style's selection colours and others the normal ones. The
            // designer sets both pairs to window colours for the value column, so the two look the
            // same there.
            if ((e.State & DataGridViewElementStates.Selected) != 0)
            {
                // 選択中
                color = e.CellStyle.SelectionForeColor;
                backColor = e.CellStyle.SelectionBackColor;
            }
            else
            {
                // 非選択
                color = e.CellStyle.ForeColor;
                backColor = e.CellStyle.BackColor;
            }

            string str = (string)e.Value;
            Rectangle cellBounds = e.CellBounds;
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, str, e.CellStyle.Font, cellBounds, color, backColor);
        }

        /// <summary>
        /// 属性値候補のドロップダウン処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxCell_DropDown(object sender, EventArgs e)
        {
            if (sender is DataGridViewCell cell)
            {
                // ドロップダウンエリアを取得
                Rectangle cellBounds = this.propertyDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
                // BugNo.763703 対応：ドロップダウンの起点を画面上部からDataGridView上部に変更
                Point zero = new Point(0, 0);
                Point screenTopZero = this.propertyDataGridView.PointToScreen(zero);
                Point dataGridViewLocation = cellBounds.Location;
                dataGridViewLocation.Offset(screenTopZero);
                cellBounds.Location = dataGridViewLocation;
                cellBounds.Y--;  // BugNo.98 対応：多少幅を利かせて細く見せる
                cellBounds.Width--;  // BugNo.98 対応：多少幅を利かせて細く見せる

                // ドロップダウンリストを取得
                if (cell.Tag is List<string> dropItems)
                {
                    // ドロップダウン中のセル
                    editingCell = cell;

                    // 初期選択値
                    int initialSelectedIndex = 0;
                    // The list starts on the first candidate equal to the cell's current value, or
                    // on index 0 when none matches. For example, candidates "A", "B", "C" with
                    // value "B" start at index 1.
                    for (int i = 0; i < dropItems.Count; i++)
                    {
                        string dropItem = dropItems[i];

                        // BugNo.84 対応：値列の選択位置を修正
                        if ((string)cell.Value == dropItem)
                        {
                            // ドロップダウンの初期選択値を記憶しておく
                            initialSelectedIndex = i;
                            break;
                        }
                    }

                    // ドロップダウン作成
                    DropDownFormListBox lb = new DropDownFormListBox();

                    // 表示範囲計算
                    lb.SetDropDownItems(dropItems);
                    lb.CalcBounds(cellBounds);

                    // 初期位置を選択
                    lb.SelectedIndex = initialSelectedIndex;

                    // A new list box is created for each drop-down, and its Selected event reports
                    // the chosen index back to this form.
                    lb.Selected += new SelectedIndexEventHandler(this.DropDownFormListBox_Selected);
                    lb.Show(this.propertyDataGridView);
                }
            }
        }

        /// <summary>
        /// ドロップダウンによって設定された値をプロパティグリッドのセルに適用する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DropDownFormListBox_Selected(object sender, SelectedIndexEventArgs e)
        {
            if (this.editingCell is DataGridViewCell cell)
            {
                if (cell.Tag is List<string> dropItems)
                {
                    // The index is checked against the candidate list in the cell's Tag. An
                    // out-of-range index leaves the value unchanged and keeps editingCell set.
                    if (e.Index >= 0 && e.Index < dropItems.Count)
                    {
                        this.editingCell.Value = dropItems[e.Index];

                        // 編集中セルを初期化
                        this.editingCell = null;
                    }
                }
            }
        }

        #endregion
    }
}
