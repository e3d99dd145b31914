/*
 * Lets the user reorder a fixed number of viewpoints in a grid where each row shows its current
 * 1-based position (ColumnOrder) and its original 1-based position (ColumnPrevOrder). The caller
 * must set ViewpointCount before the form loads, because OnLoad fills the grid from it once. Rows
 * move by drag and drop or by the two arrow buttons handed to the grid, and each move renumbers
 * only the current-position column. After the dialog closes, GetOrderList reads the original
 * positions in their new order and IsOrderChanged compares them against the identity order.
 */
namespace ValleLia.Shading
{
    /// <summary>
    /// 視点順序指定ダイアログクラスです。
    /// </summary>
    public class SceneViewpointOrderDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private ValleLia.Forms.Controls.DataGridView dataGridViewOrder;
        private ValleLia.Forms.Controls.FlatButton flatButtonUp;
        private ValleLia.Forms.Controls.FlatButton flatButtonDown;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnOrder;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnPrevOrder;
        private System.ComponentModel.Container components;

        /// <summary>
        /// 視点の数を参照または設定します。
        /// </summary>
        /// <value>
        /// 視点の数を表す整数。
        /// </value>
        public int ViewpointCount;

        /// <summary>
        /// 新しい視点順序指定ダイアログのインスタンスを初期化します。
        /// </summary>
        public SceneViewpointOrderDialog() {
                        // If anything below throws, the finally block disposes the half-built form
                        // before the exception leaves the constructor.
                        bool isInitialized = false;
                        try {
                            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            ViewpointCount = 0;
            System.Drawing.Size minimumSize;


            // The designer leaves the form borderless; switching to a sizable frame before
            // measuring makes the edge size below include that frame.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

            System.Drawing.Size dlgClientSize = ClientSize;
            // Outer size minus client size gives the frame thickness, so the minimum size keeps a
            // client area of at least 226 by 116 units converted by DpiHelper.ToDevice.
            System.Drawing.Size dlgEdgeSize = Size - dlgClientSize;
            int height = dlgEdgeSize.Height + Application.DpiHelper.ToDevice(116);
            minimumSize = new System.Drawing.Size(dlgEdgeSize.Width + Application.DpiHelper.ToDevice(226), height);
            MinimumSize = minimumSize;
            System.GC.KeepAlive(this);
            isInitialized = true;
                        } finally {
                            if (!isInitialized) {
                                base.Dispose(true);
                            }
                        }
        }

        /// <summary>
        /// 使用されているすべてのリソースを破棄します。
        /// </summary>
        private void DisposeComponents() {
            if (components != null) {
                components.Dispose();
            }
            System.GC.KeepAlive(this);
        }

        #region コンポーネント デザイナ生成コード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SceneViewpointOrderDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.dataGridViewOrder = new ValleLia.Forms.Controls.DataGridView();
            this.flatButtonDown = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonUp = new ValleLia.Forms.Controls.FlatButton();
            this.ColumnOrder = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnPrevOrder = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewOrder)).BeginInit();
            this.SuspendLayout();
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
            // dataGridViewOrder
            //
            resources.ApplyResources(this.dataGridViewOrder, "dataGridViewOrder");
            this.dataGridViewOrder.AllowDrop = true;
            this.dataGridViewOrder.AllowUserToAddRows = false;
            this.dataGridViewOrder.AllowUserToDeleteRows = false;
            this.dataGridViewOrder.AllowUserToResizeRows = false;
            this.dataGridViewOrder.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewOrder.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnOrder,
            this.ColumnPrevOrder});
            this.dataGridViewOrder.DisplayDisabled = false;
            this.dataGridViewOrder.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridViewOrder.Name = "dataGridViewOrder";
            this.dataGridViewOrder.RowHeadersVisible = false;
            this.dataGridViewOrder.RowsDownButton = this.flatButtonDown;
            this.dataGridViewOrder.RowsUpButton = this.flatButtonUp;
            this.dataGridViewOrder.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewOrder.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridViewOrder_RowsMoveInserted);
            // 
            // flatButtonDown
            // 
            resources.ApplyResources(this.flatButtonDown, "flatButtonDown");
            this.flatButtonDown.ButtonImageKey = "ArrowDown";
            this.flatButtonDown.FlatStyle = false;
            this.flatButtonDown.Name = "flatButtonDown";
            this.flatButtonDown.ShowImage = true;
            this.flatButtonDown.ShowText = false;
            // 
            // flatButtonUp
            // 
            resources.ApplyResources(this.flatButtonUp, "flatButtonUp");
            this.flatButtonUp.ButtonImageKey = "ArrowUp";
            this.flatButtonUp.FlatStyle = false;
            this.flatButtonUp.Name = "flatButtonUp";
            this.flatButtonUp.ShowImage = true;
            this.flatButtonUp.ShowText = false;
            // 
            // ColumnOrder
            //
            resources.ApplyResources(this.ColumnOrder, "ColumnOrder");
            this.ColumnOrder.Name = "ColumnOrder";
            this.ColumnOrder.ReadOnly = true;
            this.ColumnOrder.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnPrevOrder
            //
            this.ColumnPrevOrder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ColumnPrevOrder, "ColumnPrevOrder");
            this.ColumnPrevOrder.Name = "ColumnPrevOrder";
            this.ColumnPrevOrder.ReadOnly = true;
            this.ColumnPrevOrder.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.flatButtonDown);
            this.Controls.Add(this.flatButtonUp);
            this.Controls.Add(this.dataGridViewOrder);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SceneViewpointOrderDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewOrder)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);
            // Rows are built here rather than in the constructor, so a ViewpointCount assigned
            // after construction is still used.
            Initialize();
        }


        /// <summary>
        /// 視点順序指定リストを取得します。
        /// </summary>
        /// <returns>
        /// 視点順序指定リストを表す整数型のリストクラスのインスタンス。
        /// </returns>
        public System.Collections.Generic.List<int> GetOrderList() {
                        var resultList = new System.Collections.Generic.List<int>();
            foreach (System.Windows.Forms.DataGridViewRow row in dataGridViewOrder.Rows) {
                object value = row.Cells["ColumnPrevOrder"].Value;
                // Cells holding anything other than a boxed int are skipped, so the list can be
                // shorter than the row count.
                if (value != null && value.GetType() == typeof(int)) {
                    // Converts the stored 1-based original position into a 0-based index; rows now
                    // showing originals 2, 1, 3 give [1, 0, 2].
                    resultList.Add((int)value - 1);
                }
            }
            System.GC.KeepAlive(this);
            return resultList;
        }

        /// <summary>
        /// 順序が変更されたか否かを判定します。
        /// </summary>
        /// <returns>
        /// 順序が変更されていればtrue、さもなければfalse。
        /// </returns>
        public bool IsOrderChanged() {
                        var orderList = GetOrderList();

            // Lists with fewer than two entries always count as unchanged; otherwise the first
            // index that differs from its position, such as 1 at position 0 in [1, 0, 2], reports
            // a change.
            if (orderList.Count >= 2) {
                for (int counter = 0; counter < orderList.Count; counter += 1) {
                    if (orderList[counter] != counter) {
                        System.GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 視点順序指定ダイアログを初期化します。
        /// </summary>
        private void Initialize() {
                        for (int i = 0; i < ViewpointCount; i += 1) {
                int index = dataGridViewOrder.Rows.Add();
                System.Windows.Forms.DataGridViewRow row = dataGridViewOrder.Rows[index];
                int no = index + 1;
                row.Cells["ColumnOrder"].Value = no;
                row.Cells["ColumnPrevOrder"].Value = no;
            }

            //	最小の幅を表示する
                    var column = dataGridViewOrder.Columns["ColumnOrder"];
                    var cell = column.HeaderCell;
                    var rect = cell.ContentBounds;
                    // Sizes the order column to just fit its header: the header content's left
                    // offset plus the header's preferred width.
                    var width = rect.Left + cell.PreferredSize.Width;
                    column.Width = width;

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// DataGridViewにおける行の移動を操作します。
        /// </summary>
        /// <param name="sender">
        /// このイベントの発生元を参照するインスタンス。
        /// </param>
        /// <param name="e">
        /// イベントの内容を格納するインスタンス。
        /// </param>
        private void DataGridViewOrder_RowsMoveInserted(System.Object sender, ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventArgs e) {
            foreach (System.Windows.Forms.DataGridViewRow row in dataGridViewOrder.Rows) {
                // Only the current-position column is rewritten; ColumnPrevOrder moves with its
                // row, which is what GetOrderList relies on.
                int no = row.Index + 1;
                row.Cells["ColumnOrder"].Value = no;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 使用されているリソースをすべて解放します。
        /// </summary>
        /// <param name="disposing">
        /// マネージ リソースを解放するか否か。
        /// </param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing) {
            if (disposing) {
                        // base.Dispose(true) runs in the finally even if disposing the components
                        // throws, and the return stops the trailing call from disposing the base a
                        // second time.
                        try {
                            DisposeComponents();
                            return;
                        } finally {
                            base.Dispose(true);
                        }
            }

            base.Dispose(disposing);

        }

    }
}
