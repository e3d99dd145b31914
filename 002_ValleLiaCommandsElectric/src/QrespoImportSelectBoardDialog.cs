/*
 * Shows a grid of board records that the caller supplies as string dictionaries, lets the user
 * tick which ones to read, and reports the ticked records by their position. Add gives a grid row
 * only to the first record of each board name. The grid runs in virtual mode, so CellValueNeeded
 * and CellPainting read each row from the LineItem list when the grid asks for it. Checkbox clicks
 * and the select-all and clear-all buttons change LineItem.Select and then recompute whether OK is
 * enabled. Records must be added before the form is shown, because OnShown sets the initial button
 * states from them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using DataGridView = ValleLia.Forms.Controls.DataGridView;


namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// Qrespoからの読み込み　盤選択ダイアログ
    /// </summary>
    public class QrespoImportSelectBoardDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// 行アイテム
        /// </summary>
        private class LineItem
        {
            /// <summary>
            /// 文書選択状態
            /// </summary>
            public bool Select;

            /// <summary>
            /// 文書存在フラグ
            /// </summary>
            public bool Exists;

            /// <summary>
            /// データ部
            /// </summary>
            public Dictionary<string, string> Data;

            /// <summary>
            /// 表示行index
            /// </summary>
            public int DgvRowIndex;
        }

        /// <summary>
        /// コンテナ
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// データグリッドビュー
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;

        /// <summary>
        /// フラットボタン
        /// </summary>
        private ValleLia.Forms.Controls.FlatButton buttonAllClear;

        /// <summary>
        /// ラベル
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// 取消しボタン
        /// </summary>
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// OKボタン
        /// </summary>
        private System.Windows.Forms.Button buttonOK;

        /// <summary>
        /// フラットボタン
        /// </summary>
        private ValleLia.Forms.Controls.FlatButton buttonAllSelect;

        /// <summary>
        /// チェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxChangeSymbol;

        /// <summary>
        /// 行アイテムリスト
        /// </summary>
        private List<LineItem> lineList;

        /// <summary>
        /// 盤名リスト
        /// </summary>
        private ValleLia.Tools.StringCollection boardNames;

        /// <summary>
        /// 盤名
        /// </summary>
        private const string idBoardName = "BoardName";

        /// <summary>
        /// 重量
        /// </summary>
        private const string idWeight = "Property.PartsWeight";

        /// <summary>
        /// 横幅
        /// </summary>
        private const string idWidth = "Property.PartsWidth";

        /// <summary>
        /// 高さ
        /// </summary>
        private const string idHeight = "Property.PartsHeight";

        /// <summary>
        /// 奥行き
        /// </summary>
        private const string idDepth = "Property.PartsDepth";

        /// <summary>
        /// DataGridViewCheckBoxColumn
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnCheckBox;

        /// <summary>
        /// DataGridViewTextBoxColumn
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnBoardName;

        /// <summary>
        /// DataGridViewTextBoxColumn
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnWeight;

        /// <summary>
        /// DataGridViewTextBoxColumn
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnWidth;

        /// <summary>
        /// DataGridViewTextBoxColumn
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDepth;

        /// <summary>
        /// DataGridViewTextBoxColumn
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnHeight;

        /// <summary>
        /// DataGridViewTextBoxColumn
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnNotice;

        /// <summary>
        /// QrespoImportSelectBoardDialogクラスの初期化
        /// </summary>
        public QrespoImportSelectBoardDialog() : base()
        {
            // initialized is set only after setup finishes. If any step throws, the finally block
            // disposes the half-built form before the exception leaves the constructor.
            bool initialized = false;
            try {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                System.Drawing.Size minimumSize;

                this.lineList = new System.Collections.Generic.List<QrespoImportSelectBoardDialog.LineItem>();
                this.boardNames = new ValleLia.Tools.StringCollection();

                {
                    // The minimum client limits are given at 96 DPI (398 by 200) and passed
                    // through DpiHelper.ToDevice, so the resize floor follows the display scaling
                    // like the rest of the layout.
                    minimumSize = new System.Drawing.Size(  // 画面リサイズの最小値
                        ValleLia.Application.DpiHelper.ToDevice(398),
                        ValleLia.Application.DpiHelper.ToDevice(200)
                        );

                }

                // This runs after InitializeComponent, so Sizable replaces the None border set
                // there and the form can be resized, though never below the minimum size.
                this.MinimumSize = minimumSize;
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                initialized = true;
            }
            
            finally {
                if (!initialized) {
                    // Only reached when a step above threw, so the partly built controls are
                    // released before the exception propagates.
                    base.Dispose(true);
                }
            }
        }
 

        /// <summary>
        /// Disposes the components container when one exists; it is called only from Dispose(true).
        /// </summary>
        private void ReleaseComponents()
        {
            // コンポーネントを破棄する
            System.ComponentModel.Container container = this.components;
            if (container != null) {
                ((System.IDisposable)container).Dispose();
            }
            // Keeps this form reachable until this point; the same call closes most methods here.
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// initialization method
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.buttonAllClear = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonAllSelect = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxChangeSymbol = new System.Windows.Forms.CheckBox();
            this.ColumnCheckBox = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnBoardName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnWeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnWidth = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnDepth = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnNotice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnCheckBox,
            this.ColumnBoardName,
            this.ColumnWeight,
            this.ColumnWidth,
            this.ColumnDepth,
            this.ColumnHeight,
            this.ColumnNotice});
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.Location = new System.Drawing.Point(12, 24);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = ((int[])(new int[] {
            0}));
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(610, 163);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.VirtualMode = true;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
            this.dataGridView.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.DataGridView_CellValueNeeded);
            // 
            // buttonAllClear
            // 
            this.buttonAllClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAllClear.ButtonText = "すべて解除";
            this.buttonAllClear.Enabled = false;
            this.buttonAllClear.FlatStyle = false;
            this.buttonAllClear.Location = new System.Drawing.Point(542, 190);
            this.buttonAllClear.Name = "buttonAllClear";
            this.buttonAllClear.Size = new System.Drawing.Size(80, 22);
            this.buttonAllClear.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAllClear.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAllClear.ButtonClick += new System.EventHandler(this.ButtonAllClear_ButtonClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(146, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "読み込む盤を選択してください";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(542, 227);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 22);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(456, 227);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 22);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonAllSelect
            // 
            this.buttonAllSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAllSelect.ButtonText = "すべて選択";
            this.buttonAllSelect.Enabled = false;
            this.buttonAllSelect.FlatStyle = false;
            this.buttonAllSelect.Location = new System.Drawing.Point(462, 190);
            this.buttonAllSelect.Name = "buttonAllSelect";
            this.buttonAllSelect.Size = new System.Drawing.Size(80, 22);
            this.buttonAllSelect.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAllSelect.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAllSelect.ButtonClick += new System.EventHandler(this.ButtonAllSelect_ButtonClick);
            // 
            // checkBoxChangeSymbol
            // 
            this.checkBoxChangeSymbol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxChangeSymbol.AutoSize = true;
            this.checkBoxChangeSymbol.Location = new System.Drawing.Point(12, 193);
            this.checkBoxChangeSymbol.Name = "checkBoxChangeSymbol";
            this.checkBoxChangeSymbol.Size = new System.Drawing.Size(195, 16);
            this.checkBoxChangeSymbol.TabIndex = 2;
            this.checkBoxChangeSymbol.Text = "単線記号(実寸)の大きさを変更する";
            this.checkBoxChangeSymbol.UseVisualStyleBackColor = true;
            this.checkBoxChangeSymbol.CheckedChanged += new System.EventHandler(this.CheckBox1_CheckedChanged);
            // 
            // ColumnCheckBox
            // 
            this.ColumnCheckBox.HeaderText = "";
            this.ColumnCheckBox.MinimumWidth = 30;
            this.ColumnCheckBox.Name = "ColumnCheckBox";
            this.ColumnCheckBox.Width = 30;
            // 
            // ColumnBoardName
            // 
            this.ColumnBoardName.HeaderText = "盤名称";
            this.ColumnBoardName.Name = "ColumnBoardName";
            this.ColumnBoardName.ReadOnly = true;
            this.ColumnBoardName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnWeight
            // 
            this.ColumnWeight.HeaderText = "重量[kg]";
            this.ColumnWeight.Name = "ColumnWeight";
            this.ColumnWeight.ReadOnly = true;
            this.ColumnWeight.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnWidth
            // 
            this.ColumnWidth.HeaderText = "横幅W[mm]";
            this.ColumnWidth.Name = "ColumnWidth";
            this.ColumnWidth.ReadOnly = true;
            this.ColumnWidth.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnDepth
            // 
            this.ColumnDepth.HeaderText = "奥行きD[mm]";
            this.ColumnDepth.Name = "ColumnDepth";
            this.ColumnDepth.ReadOnly = true;
            this.ColumnDepth.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnHeight
            // 
            this.ColumnHeight.HeaderText = "高さH[mm]";
            this.ColumnHeight.Name = "ColumnHeight";
            this.ColumnHeight.ReadOnly = true;
            this.ColumnHeight.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnNotice
            // 
            this.ColumnNotice.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnNotice.HeaderText = "備考";
            this.ColumnNotice.Name = "ColumnNotice";
            this.ColumnNotice.ReadOnly = true;
            this.ColumnNotice.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // QrespoImportSelectBoardDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(634, 261);
            this.Controls.Add(this.checkBoxChangeSymbol);
            this.Controls.Add(this.buttonAllSelect);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonAllClear);
            this.Controls.Add(this.dataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QrespoImportSelectBoardDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Qrespoからの読み込み";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// 単線記号の大きさを実寸でにするフラグ
        /// </summary>
        public bool ChangeSymbolSize
        {
            // No backing field: the value is the checkbox's own Checked state, so reading and
            // writing it always matches what the user sees.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool result = this.checkBoxChangeSymbol.Checked;
                global::System.GC.KeepAlive(this);
                return result;
            }

            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.checkBoxChangeSymbol.Checked = value;
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// OnShown  
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            // The order matters: the base OnShown runs first, then the stored checkbox state is
            // loaded, then the buttons are enabled from the records added before showing.
            base.OnShown(e);
            // This overwrites any ChangeSymbolSize value a caller set before showing, with the
            // stored value, or false when none is stored.
            this.AcquireParameters();
            // OK starts enabled only if some record with Exists true is also selected; Add sets
            // Select to the same value as Exists.
            this.buttonOK.Enabled = this.IsButtonOKEnabled();
            // Select-all and clear-all are enabled here only, and only when at least one record
            // exists; nothing later changes them.
            bool anyBoardExists = this.ContainsBoardExistsItem();
            this.buttonAllSelect.Enabled = anyBoardExists;
            this.buttonAllClear.Enabled = anyBoardExists;
            global::System.GC.KeepAlive(this);
        }

        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
        {
            base.OnFormClosed(e);	// OnFormClosed 基本クラスのメソッド呼び出し 
            // The checkbox state is saved on every close, whether by OK or Cancel, so the next
            // dialog starts from it.
            this.UpdateParameters();
        }

        /// <summary>
        /// Qrespoデータ情報を追加
        /// </summary>
        public void Add([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool exists, System.Collections.Generic.Dictionary<string, string> line)
        {
            // The caller's dictionary is kept by reference and read later by CellValueNeeded.
            QrespoImportSelectBoardDialog.LineItem item = new QrespoImportSelectBoardDialog.LineItem();
            item.Data = line;
            string text;
            // A record without a BoardName key counts as the empty name, so of several unnamed
            // records only the first gets a row.
            if (line.ContainsKey("BoardName")) {
                text = line["BoardName"];
            }
            else {
                text = "";
            }
            // First record with this name: it gets a new grid row, and Select starts equal to
            // exists. For example, adding A, B, A (all with exists true) gives grid rows 0 and 1
            // and list positions 0, 1, 2.
            if (!this.boardNames.Contains(text)) {
                item.Select = exists;
                item.Exists = exists;
                item.DgvRowIndex = this.dataGridView.Rows.Add();
                this.boardNames.Add(text);
            }
            else {
                // A repeated name is kept in the list, so list positions still match the order of
                // Add calls, but it has no grid row (-1), cannot be selected, and is never
                // returned.
                item.Select = false;
                item.Exists = false;
                item.DgvRowIndex = -1;
            }
            this.lineList.Add(item);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択されたデータのインデクス
        /// </summary>
        public ValleLia.Tools.Int32Collection GetSelectedIndexes()
        {
            // The indexes returned are positions in lineList, that is in Add order, not grid row
            // numbers. In the A, B, A example with nothing changed, the result is {0, 1}.
            int i = 0;
            ValleLia.Tools.Int32Collection indexList = new ValleLia.Tools.Int32Collection();
            // The count check stops the do-while from reading lineList[0] when the list is empty;
            // an empty list returns an empty collection.
            if (0 < this.lineList.Count) {
                do {
                    QrespoImportSelectBoardDialog.LineItem item = this.lineList[i];
                    if (item.Exists && item.Select && item.DgvRowIndex >= 0) {
                        indexList.Add(i);
                    }
                    i++;

                } while (i < this.lineList.Count);
            }
            global::System.GC.KeepAlive(this);
            return indexList;

        }

        /// <summary>
        /// セルのアドレスが正しいかどうか
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool IsValidCellAddr(int row, int column)
        {
            // The row is checked against the number of records, not grid rows; Add never creates
            // more grid rows than records, so every grid row passes.
            if (row >= 0 && row < this.lineList.Count && column >= 0 && column < this.dataGridView.Columns.Count) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// OKボタンを有効にするかどうか
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool IsButtonOKEnabled()
        {
            // The first record that both exists and is selected enables OK; an empty list or a
            // list with nothing selected disables it.
            foreach (QrespoImportSelectBoardDialog.LineItem item in this.lineList) {
                if (item.Exists && item.Select) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 文書が存在する盤を含んでいるかどうか
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool ContainsBoardExistsItem()
        {
            foreach (QrespoImportSelectBoardDialog.LineItem item in this.lineList) {
                if (item.Exists) {
                    return true;
                }
            }
            return false;
        }

        private void SetAllCheckBox([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool @checked)
        {
            // Records that do not exist keep Select false, so select-all can never make a missing
            // record selectable.
            foreach (QrespoImportSelectBoardDialog.LineItem current in this.lineList) {
                if (current.Exists) {
                    current.Select = @checked;
                }
            }
            // The whole checkbox column is redrawn so every row shows the new values from
            // CellValueNeeded.
            if (this.dataGridView.Columns.Contains("ColumnCheckBox")) {
                int columnIndex = this.dataGridView.Columns["ColumnCheckBox"].Index;
                System.Windows.Forms.DataGridViewCell dataGridViewCell = this.dataGridView.CurrentCell;
                // If the current cell is in the checkbox column, it is cleared during the redraw
                // and put back afterwards; otherwise the local variable is nulled so nothing is
                // put back.
                if (dataGridViewCell != null && dataGridViewCell.ColumnIndex == columnIndex) {
                    this.dataGridView.CurrentCell = null;
                }
                else {
                    dataGridViewCell = null;
                }
                this.dataGridView.InvalidateColumn(columnIndex);
                if (dataGridViewCell != null) {
                    this.dataGridView.CurrentCell = dataGridViewCell;
                }
            }
            global::System.GC.KeepAlive(this);
        }

        private void AcquireParameters()
        {
            // This key must be the same as the one in UpdateParameters, or the saved state would
            // not be read back.
            string key = "CmdPanel.QrespoImportSelectBoardDialog.ChangeSymbolSize";
            // The default false applies when no value has been stored yet.
            this.ChangeSymbolSize = ValleLia.Application.Parameters.GetBoolean(key, false);
            global::System.GC.KeepAlive(this);
        }

        private void UpdateParameters()
        {
            string key = "CmdPanel.QrespoImportSelectBoardDialog.ChangeSymbolSize";
            ValleLia.Application.Parameters.set_Boolean(key, this.ChangeSymbolSize);
            global::System.GC.KeepAlive(this);
        }

        private void DataGridView_CellValueNeeded(object sender, System.Windows.Forms.DataGridViewCellValueEventArgs e)
        {
            // In virtual mode the grid holds no values, so every visible cell is filled here on
            // demand.
            if (this.IsValidCellAddr(e.RowIndex, e.ColumnIndex)) {
                QrespoImportSelectBoardDialog.LineItem lineItem = null;
                // This is a linear search for the record that owns this grid row; repeated names
                // have row -1 and are never matched.
                using (System.Collections.Generic.List<QrespoImportSelectBoardDialog.LineItem>.Enumerator enumerator = this.lineList.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        QrespoImportSelectBoardDialog.LineItem current = enumerator.Current;
                        if (current.DgvRowIndex != e.RowIndex) {
                            continue;
                        }
                        lineItem = current;
                        break;
                    }
                }
                // A grid row with no record shows an empty value.
                if (lineItem == null) {
                    e.Value = "";
                }
                else {
                    string name = this.dataGridView.Columns[e.ColumnIndex].Name;
                    if (name == "ColumnCheckBox") {
                        // A null value leaves the checkbox for a missing record unset;
                        // CellPainting then draws it as an inactive indeterminate box.
                        if (!lineItem.Exists) {
                            e.Value = null;
                        }
                        else {
                            e.Value = lineItem.Select;
                        }
                    }
                    else {
                        // Each text column name maps to one dictionary key. Any other column
                        // leaves the key null and falls to the notice branch below.
                        string key = null;
                        if (name == "ColumnBoardName") {
                            key = "BoardName";
                        }
                        else {
                            if (name == "ColumnWeight") {
                                key = "Property.PartsWeight";
                            }
                            else {
                                if (name == "ColumnWidth") {
                                    key = "Property.PartsWidth";
                                }
                                else {
                                    if (name == "ColumnDepth") {
                                        key = "Property.PartsDepth";
                                    }
                                    else {
                                        if (name == "ColumnHeight") {
                                            key = "Property.PartsHeight";
                                        }
                                    }
                                }
                            }
                        }
                        string value = null;
                        if (!string.IsNullOrEmpty(key)) {
                            // A key missing from the record's dictionary leaves the value null,
                            // and the cell shows empty.
                            if (lineItem.Data.ContainsKey(key)) {
                                value = lineItem.Data[key];
                            }
                        }
                        else {
                            // The notice column gets an empty string for missing records and null
                            // otherwise, so both paths end in an empty cell below.
                            if (name == "ColumnNotice" && !lineItem.Exists) {
                                value = "";
                            }
                        }
                        // Null and empty both show as an empty string, so the grid never receives
                        // a null text value.
                        if (!string.IsNullOrEmpty(value))
                        {
                            e.Value = value;
                        }
                        else
                        {
                            e.Value = "";
                        }
                    }
                }
            }
            global::System.GC.KeepAlive(this);
        }

        private void DataGridView_NotSelectColumnCellClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            // Handles clicks from the grid's NotSelectColumnCellClick event; only clicks in the
            // checkbox column of a record that exists toggle anything.
            if (this.IsValidCellAddr(e.RowIndex, e.ColumnIndex)) {
                string text = "ColumnCheckBox";
                if (this.dataGridView.Columns[e.ColumnIndex].Name == text) {
                    QrespoImportSelectBoardDialog.LineItem lineItem = this.lineList.Find(item => item.DgvRowIndex == e.RowIndex);
                    if (lineItem != null && lineItem.Exists) {
                        System.Windows.Forms.DataGridViewCell dataGridViewCell = this.dataGridView.CurrentCell;
                        // When the clicked cell is the current cell, it is cleared during the
                        // redraw and restored afterwards, the same way SetAllCheckBox does it.
                        if (dataGridViewCell != null && dataGridViewCell.ColumnIndex == e.ColumnIndex && dataGridViewCell.RowIndex == e.RowIndex) {
                            this.dataGridView.CurrentCell = null;
                        }
                        else {
                            dataGridViewCell = null;
                        }
                        // Flips the record's Select value and redraws this cell only; the grid
                        // reads the new value back through CellValueNeeded.
                        lineItem.Select = !lineItem.Select;
                        this.dataGridView.InvalidateCell(e.ColumnIndex, e.RowIndex);
                        if (dataGridViewCell != null) {
                            this.dataGridView.CurrentCell = dataGridViewCell;
                        }
                        // OK is recomputed after each toggle, so unticking the last selected
                        // record disables it.
                        this.buttonOK.Enabled = this.IsButtonOKEnabled();
                    }
                }
            }
            global::System.GC.KeepAlive(this);
        }

        private void DataGridView_CellPainting(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
        {
            if (this.IsValidCellAddr(e.RowIndex, e.ColumnIndex)) {
                string text = "ColumnCheckBox";
                // The row's record is looked up for every valid cell, but custom drawing happens
                // only in the checkbox column of a missing record.
                QrespoImportSelectBoardDialog.LineItem paintItem = this.lineList.Find(item => item.DgvRowIndex == e.RowIndex);
                if (this.dataGridView.Columns[e.ColumnIndex].Name == text && paintItem != null && !paintItem.Exists) {
                        System.Drawing.Rectangle clipBounds = e.ClipBounds;
                        
                        // セル全体(文字列はまだ)をペイントする
                        e.Paint(clipBounds, e.PaintParts);

                        System.Drawing.Rectangle r = e.CellBounds;

                        ValleLia.Forms.ControlPaint.DrawCheckBox(e.Graphics, r, System.Windows.Forms.CheckState.Indeterminate,
                            ValleLia.Forms.ButtonState.Inactive);
                        // Handled tells the grid to skip its default drawing, which would
                        // otherwise paint a normal checkbox over the inactive one.
                        e.Handled = true;
                }
            }
            global::System.GC.KeepAlive(this);
        }

#pragma warning disable IDE0060 // 未使用のパラメーターを削除します	
        private void ButtonAllSelect_ButtonClick(object sender, System.EventArgs e)
#pragma warning restore IDE0060 // 未使用のパラメーターを削除します	
        {
            // Ticks every record that exists, then re-enables OK, since there is at least one such
            // record whenever this button is enabled.
            this.SetAllCheckBox(true);
            this.buttonOK.Enabled = this.IsButtonOKEnabled();
            global::System.GC.KeepAlive(this);
        }

#pragma warning disable IDE0060 // 未使用のパラメーターを削除します	
        private void ButtonAllClear_ButtonClick(object sender, System.EventArgs e)
#pragma warning restore IDE0060 // 未使用のパラメーターを削除します	
        {
            // Unticks every record that exists, which always leaves OK disabled.
            this.SetAllCheckBox(false);
            this.buttonOK.Enabled = this.IsButtonOKEnabled();
            global::System.GC.KeepAlive(this);
        }

#pragma warning disable IDE0060 // 未使用のパラメーターを削除します	
        private void CheckBox1_CheckedChanged(object sender, System.EventArgs e)
#pragma warning restore IDE0060 // 未使用のパラメーターを削除します	
        {

        }

        /// <summary>
        /// リソースの破棄
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // On explicit disposal the components container is released first; the finally block
            // makes sure the base form is disposed even if that throws.
            if (disposing) {
                try {
                    this.ReleaseComponents();
                }
                finally {
                    base.Dispose(true);
                }
                // Returning here keeps base.Dispose from running a second time with false.
                return;
            }

            // The finalizer path skips the components container and only lets the base form
            // release its own resources.
            base.Dispose(false);
        }

    }
}
