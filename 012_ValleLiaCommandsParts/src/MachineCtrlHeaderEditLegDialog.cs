/*
 * Shows a fixed-size OK/Cancel dialog for editing a list of positions along with four size and
 * depth values. Each of the four combo boxes holds a double and offers preset choices. The grid
 * shows one row per position, with three columns: a read-only row number, an editable spacing from
 * the previous position, and a read-only cumulative position. The Legs setter fills the grid from
 * absolute positions, and the getter reads them back from the cumulative column. Editing a spacing
 * recalculates the positions from that row downward.
 */
using ValleLia.Forms;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts {
    /// <summary>
    /// 機構製品ヘッダー 縦リブ編集ダイアログ
    /// </summary>
    public class MachineCtrlHeaderEditLegDialog : Form, IMoveFocusByEnterKey {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MachineCtrlHeaderEditLegDialog() {

            //初期化
            InitializeComponent();

            //フォントを設定する
            Application.DpiHelper.SetupDefaultFont(this);

            //鋼材サイズの入力リストを設定する
            comboBoxWithHeadlineFlangeSize.Items.AddRange(new object[] {400.0,450.0,500.0,550.0,600.0,
                                                                        650.0,700.0,750.0,800.0,850.0,900.0});

            //フランジ奥行きサイズの入力リストを設定する
            comboBoxWithHeadlineFlangeDepth.Items.AddRange(new object[] {20.0,25.0,30.0,35.0,40.0});

            //プレート寸法サイズの入力リストを設定する
            comboBoxWithHeadlinePlateSize.Items.AddRange(new object[] {300.0,400.0, 500.0,600.0});

            //プレート奥行きサイズの入力リストを設定する
            comboBoxWithHeadlinePlateDepth.Items.AddRange(new object[] { 10.0, 12.0, 15.0, 18.0, 20.0 });
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// 縦リブ芯間隔
        /// </summary>
        public List<double> Legs {

            // Reads column 2, the cumulative position, so the caller gets absolute positions
            // rather than spacings.
            get {

                //結果を返す
                List<double> retList = new List<double>();
                for (int i = 0; i < dataGridViewLegs.RowCount; i++) {

                    //値を取得する
                    double legLength = 0.0;
                    // A cell with no value counts as 0.0, so the returned list always has one
                    // entry per grid row.
                    if (dataGridViewLegs[2, i].Value != null) {
                        legLength = StringConvert.ToDouble(dataGridViewLegs[2, i].Value.ToString());
                    }

                    //値を格納する
                    retList.Add(legLength);
                }

                return retList;
            }
            // Rebuilds every row. The list is sorted ascending before use, so each spacing is the
            // difference from the previous position.
            set {

                //グリッドの内容をクリアする
                dataGridViewLegs.Rows.Clear();

                //値を設定する
                value.Sort();
                // For example, {1200, 400, 800} sorts to 400, 800, 1200. That gives the rows (1,
                // 400, 400), (2, 400, 800) and (3, 400, 1200).
                for (int i = 0; i < value.Count; i++) {

                    //先頭行の場合
                    if (i == 0) {
                        // The first row has no predecessor, so its spacing equals its position.
                        dataGridViewLegs.Rows.Add(new object[] { 1, value[0], value[0] });
                    }
                    else {
                        dataGridViewLegs.Rows.Add(new object[] { i + 1, value[i] - value[i - 1], value[i]  });
                    }
                }
            }
        }

        /// <summary>
        /// 鋼材サイズ
        /// </summary>
        public double FlangeSize {
            get {
                // The value comes from the combo box's ValueDouble, so typed text and the preset
                // list entries both come back as a double.
                return comboBoxWithHeadlineFlangeSize.ValueDouble;
            }
            set {
                comboBoxWithHeadlineFlangeSize.ValueDouble = value;
            }
        }

        /// <summary>
        /// 鋼材の奥行き
        /// </summary>
        public double FlangeDepth {
            get {
                return comboBoxWithHeadlineFlangeDepth.ValueDouble;
            }
            set {
                comboBoxWithHeadlineFlangeDepth.ValueDouble = value;
            }
        }

        /// <summary>
        /// プレートサイズ
        /// </summary>
        public double PlateSize {
            get {
                return comboBoxWithHeadlinePlateSize.ValueDouble;
            }
            set {
                comboBoxWithHeadlinePlateSize.ValueDouble = value;
            }
        }

        /// <summary>
        /// プレートの奥行き
        /// </summary>
        public double PlateDepth {
            get {
                return comboBoxWithHeadlinePlateDepth.ValueDouble;
            }
            set {
                comboBoxWithHeadlinePlateDepth.ValueDouble = value;
            }
        }
        #endregion

        #region IMoveFocusByEnterKey members

        /// <summary>
        /// [Enter]キーの移動対象リストを作成
        /// </summary>
        /// <param name="list">リスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {

            // Registers the four combo boxes and then the grid, all with 0 as the second argument,
            // in the order they are listed here.
            list.Add(comboBoxWithHeadlineFlangeSize, 0);
            list.Add(comboBoxWithHeadlineFlangeDepth, 0);
            list.Add(comboBoxWithHeadlinePlateSize, 0);
            list.Add(comboBoxWithHeadlinePlateDepth, 0);
            list.Add(dataGridViewLegs, 0);

        }
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// グリッド編集確定
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">引数</param>
        private void dataGridViewLegs_CellEndEdit(object sender, DataGridViewCellEventArgs e) {

            //指定行より下げ作業部材長を再設定する
            for (int i = e.RowIndex; i < dataGridViewLegs.RowCount; i++) {

                //縦リブ配列の部材長を取得
                double legLength = 0.0;
                // Column 1 is the only editable column because columns 0 and 2 are read-only. An
                // empty spacing counts as 0.0.
                if (dataGridViewLegs[1, i].Value != null) {
                    legLength = StringConvert.ToDouble(dataGridViewLegs[1, i].Value.ToString());
                }

                //先頭行以外の場合、一つ手前の行の値を加算する
                if (i > 0) {

                    //一つ手前の行の作業部材長を取得
                    int pretRowIndex = i - 1;
                    if (dataGridViewLegs[2, pretRowIndex].Value != null) {
                        legLength += StringConvert.ToDouble(dataGridViewLegs[2, pretRowIndex].Value.ToString());
                    }
                }

                //作業部材長を再設定
                dataGridViewLegs[2, i].Value = legLength;
            }
        }

      
        /// <summary>
        /// Holds one delegate instance so the same handler can be removed and added again on each
        /// editing-control show.
        /// </summary>
        PreviewKeyDownEventHandler previewKeyDownDelegate;

        /// <summary>
        /// グリッド編集コントロール表示
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">引数</param>
        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {

            //nullの場合
            if (e.Control == null) {
                return;
            }

            //デリケートを生成
            if (previewKeyDownDelegate == null) {
                // The delegate is created once, on first use, and reused afterwards.
                previewKeyDownDelegate = new PreviewKeyDownEventHandler(this.dataGridViewEditing_PreviewKeyDown);
            }

            //イベントハンドラーを張り替える
            e.Control.PreviewKeyDown -= previewKeyDownDelegate;
            e.Control.PreviewKeyDown += previewKeyDownDelegate;
        }

        /// <summary>
        /// グリッド編集操作キーイベント
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">引数</param>
        private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {

            // Other keys pass through untouched.
            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End) {
                // Only a text-box editor is handled. Any other editing control, or none, returns
                // without action.
                DataGridViewTextBoxEditingControl textBox = dataGridViewLegs.EditingControl as DataGridViewTextBoxEditingControl;
                if (textBox == null) { return; }

                // When the whole text is selected, the selection is cleared so that Home or End
                // acts on the caret position instead of on the selection.
                if (textBox.SelectionLength == textBox.TextLength) {
                    textBox.DeselectAll();
                }
            }
            return;
        }

        #endregion

        #region Windows フォーム デザイナーで生成されたコード

        private Button buttonOK;
        private Button buttonCancel;
        /// <summary>
        /// The grid whose rows the Legs property and the cell-edit handler keep consistent.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridViewLegs;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineFlangeDepth;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineFlangeSize;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePlateDepth;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePlateSize;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        /// <summary>
        /// The grid columns are added in the order Column1, Column3, Column2. That makes Column3
        /// index 1 (the spacing) and Column2 index 2 (the position).
        /// </summary>
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column2;

        /// <summary>
        /// 必要なデザイナー変数
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing) {
            // Disposes the designer container only when called from Dispose(true), and not during
            // finalization.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // The base Form is disposed in every case.
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッド
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MachineCtrlHeaderEditLegDialog));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.dataGridViewLegs = new ValleLia.Forms.Controls.DataGridView();
            this.comboBoxWithHeadlineFlangeDepth = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineFlangeSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlinePlateDepth = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlinePlateSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1 = new GroupBox();
            this.groupBox2 = new GroupBox();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.dataGridViewLegs)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // dataGridViewLegs
            // 
            resources.ApplyResources(this.dataGridViewLegs, "dataGridViewLegs");
            this.dataGridViewLegs.AllowUserToAddRows = false;
            this.dataGridViewLegs.AllowUserToDeleteRows = false;
            this.dataGridViewLegs.AllowUserToResizeRows = false;
            this.dataGridViewLegs.BackgroundColor = SystemColors.Window;
            this.dataGridViewLegs.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewLegs.Columns.AddRange(new DataGridViewColumn[] {
            this.Column1,
            this.Column3,
            this.Column2});
            this.dataGridViewLegs.MultiSelect = false;
            this.dataGridViewLegs.Name = "dataGridViewLegs";
            this.dataGridViewLegs.NotSelectColumns = null;
            this.dataGridViewLegs.RowHeadersVisible = false;
            this.dataGridViewLegs.RowsDownButton = null;
            this.dataGridViewLegs.RowsUpButton = null;
            this.dataGridViewLegs.RowTemplate.Height = 21;
            this.dataGridViewLegs.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewLegs.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridViewLegs_CellEndEdit);
            this.dataGridViewLegs.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
            // 
            // comboBoxWithHeadlineFlangeDepth
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineFlangeDepth, "comboBoxWithHeadlineFlangeDepth");
            this.comboBoxWithHeadlineFlangeDepth.Name = "comboBoxWithHeadlineFlangeDepth";
            this.comboBoxWithHeadlineFlangeDepth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxWithHeadlineFlangeSize
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineFlangeSize, "comboBoxWithHeadlineFlangeSize");
            this.comboBoxWithHeadlineFlangeSize.Name = "comboBoxWithHeadlineFlangeSize";
            this.comboBoxWithHeadlineFlangeSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxWithHeadlinePlateDepth
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePlateDepth, "comboBoxWithHeadlinePlateDepth");
            this.comboBoxWithHeadlinePlateDepth.Name = "comboBoxWithHeadlinePlateDepth";
            this.comboBoxWithHeadlinePlateDepth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxWithHeadlinePlateSize
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePlateSize, "comboBoxWithHeadlinePlateSize");
            this.comboBoxWithHeadlinePlateSize.Name = "comboBoxWithHeadlinePlateSize";
            this.comboBoxWithHeadlinePlateSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineFlangeDepth);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineFlangeSize);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlinePlateSize);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlinePlateDepth);
            this.groupBox2.Controls.Add(this.dataGridViewLegs);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.FillWeight = 50F;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.FillWeight = 50F;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // MachineCtrlHeaderEditLegDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MachineCtrlHeaderEditLegDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.dataGridViewLegs)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
