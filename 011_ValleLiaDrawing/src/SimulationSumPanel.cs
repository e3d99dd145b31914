/*
 * Shows a five-row grid of names and kPa values loaded from a LiftingHeightSet, plus an allowance
 * box, and keeps totals and a lifting height in step with them. The LiftingHeightSet setter fills
 * the grid and then calls UpdateSum. UpdateSum commits the edit, writes every row back into the
 * set, refreshes the labels and the liftingHeight field, and raises DataChanged. Cell edits, the
 * Delete key, the right-click calculator dialog, the add dialog and the allowance box each go
 * through UpdateSum, and most then mark the document's calculations dirty. A selected name cell is
 * drawn with a small button, and clicking it sends a command to the document.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using System.Drawing;
using ControlPaint = ValleLia.Forms.ControlPaint;
using ButtonState = ValleLia.Forms.ButtonState;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing {
    public class SimulationSumPanel : UserControl {
        private System.Windows.Forms.Label labelSumTitle1;
        private System.Windows.Forms.Label labelSum1;
        private ValleLia.Forms.Controls.DataGridView dataGridView1;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnit;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label labelSum;
        private ValleLia.Forms.Controls.FlatButton flatButtonLiftingHeight;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.ComponentModel.IContainer components;
        private Document document;
        /// <summary>
        /// Grid rows are written back into this set by index, so rows 0 to 4 must match machines 0
        /// to 4 of the set.
        /// </summary>
        private LiftingHeightSet set;
        /// <summary>
        /// Holds the last values given to the SubTotal and Sum setters; UpdateSum reads subTotal
        /// back as the base of its total.
        /// </summary>
        private double subTotal;
        private double sum;
        /// <summary>
        /// Computed only in UpdateSum and exposed read-only through LiftingHeight.
        /// </summary>
        private double liftingHeight;
        /// <summary>
        /// Cell that was right-clicked to open the calculator dialog; CalculateDialog_Selected
        /// writes the chosen value into it.
        /// </summary>
        private DataGridViewCell calculateCell;
        /// <summary>
        /// True only while the constructor runs, so that dataGridView1_CellValueChanged ignores the
        /// rows added during setup.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// Set on mouse-down when the click moves the selection to another cell; it stops that same
        /// click from pressing the name-cell button.
        /// </summary>
        private bool selChangeClick;
        /// <summary>
        /// Whether the pointer was over the name-cell button at the last paint; used to decide when
        /// to repaint.
        /// </summary>
        private bool onButton;

        #region 初期化
        /// <summary>
        /// 初期化
        /// </summary>
        public SimulationSumPanel(Document document, LiftingHeightSet set) {
            initializing = true;
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            Point point = this.label6.Location;
            // Places label6 at the grid's X plus its width minus Column2's width, the left edge of
            // the value column: grid X 10, width 200, Column2 80 gives 130.
            int width = this.dataGridView1.Location.X - this.Column2.Width;
            this.label6.Location = new Point((width + this.dataGridView1.Width), point.Y);
            // Runs before document is assigned, so handlers fired while rows and the allowance are
            // loaded see a null document and skip SetDirtyOfCalculations.
            LiftingHeightSet = set;
            this.document = document;
            initializing = false;
        }

        /// <summary>
        /// Disposes the designer container only for an explicit dispose, then lets the base class
        /// release the control.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout: resources give text and position, and the grid's cell events,
        /// the allowance box and the button are wired to the handlers below.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationSumPanel));
            this.labelSumTitle1 = new System.Windows.Forms.Label();
            this.labelSum1 = new System.Windows.Forms.Label();
            this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxWithUnit = new ValleLia.Forms.Controls.ValueBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.labelSum = new System.Windows.Forms.Label();
            this.flatButtonLiftingHeight = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelSumTitle1
            // 
            resources.ApplyResources(this.labelSumTitle1, "labelSumTitle1");
            this.labelSumTitle1.Name = "labelSumTitle1";
            // 
            // labelSum1
            // 
            resources.ApplyResources(this.labelSum1, "labelSum1");
            this.labelSum1.Name = "labelSum1";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.ColumnHeadersVisible = false;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.dataGridView1.DisplayDisabled = false;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
            this.dataGridView1.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseClick);
            this.dataGridView1.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseDown);
            this.dataGridView1.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellMouseLeave);
            this.dataGridView1.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseMove);
            this.dataGridView1.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseUp);
            this.dataGridView1.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.dataGridView1_PreviewKeyDown);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxWithUnit
            // 
            resources.ApplyResources(this.textBoxWithUnit, "textBoxWithUnit");
            this.textBoxWithUnit.BoxOnly = true;
            this.textBoxWithUnit.Name = "textBoxWithUnit";
            this.textBoxWithUnit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxWithUnit.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithUnit.TextChanged += new System.EventHandler(this.textBoxWithUnit_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.AliceBlue;
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.SystemColors.ControlText;
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.SystemColors.ControlText;
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // labelSum
            // 
            resources.ApplyResources(this.labelSum, "labelSum");
            this.labelSum.Name = "labelSum";
            // 
            // flatButtonLiftingHeight
            // 
            resources.ApplyResources(this.flatButtonLiftingHeight, "flatButtonLiftingHeight");
            this.flatButtonLiftingHeight.FlatStyle = false;
            this.flatButtonLiftingHeight.Name = "flatButtonLiftingHeight";
            this.flatButtonLiftingHeight.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonLiftingHeight.ButtonClick += new System.EventHandler(this.flatButtonLiftingHeight_ButtonClick);
            // 
            // SimulationSumPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.flatButtonLiftingHeight);
            this.Controls.Add(this.labelSum);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxWithUnit);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.labelSum1);
            this.Controls.Add(this.labelSumTitle1);
            this.Name = "SimulationSumPanel";
            this.Enter += new System.EventHandler(this.SimulationSumPanel_Enter);
            this.Leave += new System.EventHandler(this.SimulationSumPanel_Leave);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 小計
        /// </summary>
        public double SubTotal {
            set {
                subTotal = value;
                // Formats with thousands separators and two decimals, so 1234.5 shows as "1,234.50
                // kPa".
                labelSum1.Text = String.Format("{0:#,##0.00} kPa", value);
            }
        }
        /// <summary>
        /// マシン装置名
        /// </summary>
        public string get_MachineName(int no) {
            // An index outside the rows and an empty name cell both give "", which UpdateSum
            // treats as an unused row.
            if ((no >= 0) && (no < dataGridView1.Rows.Count)) {
                if (dataGridView1.Rows[no].Cells[0].Value == null) {
                    return "";
                }
                else {
                    return dataGridView1.Rows[no].Cells[0].Value.ToString();
                }
            }
            else {
                return "";
            }
        }
        /// <summary>
        /// マシン装置名
        /// </summary>
        public void set_MachineName(int no, string value) {
            if ((no >= 0) && (no < dataGridView1.Rows.Count)) {
                dataGridView1.Rows[no].Cells[0].Value = value;
            }
        }
        /// <summary>
        /// マシン離型剤付
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("MachineDrag")]
        public double this[int no] {
            get {
                if ((no >= 0) && (no < dataGridView1.Rows.Count)) {
                    if (dataGridView1.Rows[no].Cells[1].Value == null) {
                        return 0;
                    }
                    else {
                        return StringConvert.ToDouble(dataGridView1.Rows[no].Cells[1].Value.ToString());
                    }
                }
                else {
                    return 0;
                }
            }
            set {
                if ((no >= 0) && (no < dataGridView1.Rows.Count)) {
                    // Stores the double itself, not its text; the getter parses it through
                    // ToString either way.
                    dataGridView1.Rows[no].Cells[1].Value = value;
                }
            }
        }
        /// <summary>
        /// マシンの数
        /// </summary>
        public int MachineCount {
            get {
                return dataGridView1.Rows.Count;
            }
        }
        /// <summary>
        /// 吸い込み揚程
        /// </summary>
        public double LiftingHeight {
            get {
                return liftingHeight;
            }
        }
        /// <summary>
        /// 合計
        /// </summary>
        public double Sum {
            set {
                sum = value;
                labelSum.Text = String.Format("{0:#,##0.00} kPa", value);
            }
        }
        /// <summary>
        /// 吸い込み揚程表
        /// </summary>
        public LiftingHeightSet LiftingHeightSet {
            set {
                set = value;
                dataGridView1.Rows.Clear();
                int j = 0;
                // Always adds exactly five rows, j from 0 to 4, whatever the set contains; a
                // missing machine gives a blank row, and a value of 0 is shown as an empty cell.
                do {
                    CalcMachineData machine = set.get_Machine(j);
                    if (machine != null) {
                        if (machine.Drag == 0.0) {
                            dataGridView1.Rows.Add(new object[] {
                            machine.Name,
                            ""});
                        }
                        else {
                            dataGridView1.Rows.Add(new object[] {
                            machine.Name,
                            machine.Drag});
                        }
                    }
                    else {
                        dataGridView1.Rows.Add(new object[] {
                        "",
                        ""});
                    }
                    j++;
                }
                while (j < 5);
                // Loads the allowance before the sums are computed, because UpdateSum reads the
                // box and not the set.
                this.textBoxWithUnit.ValueDouble = set.Allowance;
                this.UpdateSum();
            }
        }
        #endregion
        #region イベント
        /// <summary>
        /// データ変更イベントの発生
        /// </summary>
        public event EventHandler DataChanged;
        #endregion

        #region 合計を再計算する
        /// <summary>
        /// 合計を再計算する
        /// </summary>
        public void UpdateSum() {
            //編集を確定する
            this.dataGridView1.EndEdit();
            // The starting total is whatever the set reports from GetAllDrag; the loop then adds
            // only rows that have a name.
            SubTotal = set.GetAllDrag();
            double total = subTotal;
            for (int i = 0; i < this.dataGridView1.Rows.Count; i++) {
                // Each row's name and value are copied back into the machine at the same index,
                // including blank rows.
                this.set.get_Machine(i).Name = this.get_MachineName(i);
                this.set.get_Machine(i).Drag = this[i];
                if (!string.IsNullOrEmpty(this.get_MachineName(i))) {
                    // Example: a subtotal of 10, a named row of 2.5 and an unnamed row of 4 give a
                    // total of 12.5.
                    total += this[i];
                }
            }
            this.Sum = total;
            // With an allowance of 1.2 and a total of 12.5, this is 15 / 9.81, about 1.529, before
            // Calc.Round with 2.
            this.liftingHeight = Calc.Round(this.textBoxWithUnit.ValueDouble * total / 9.81, 2);
            if (DataChanged != null) {
                DataChanged(this, null);
            }
        }
        #endregion

        #region CalculateDialog_Selected

        void CalculateDialog_Selected(object sender, SelectedValueEventArgs e) {
            // Skips an empty choice, a dialog opened before any right-click, and a cell no longer
            // attached to a grid.
            if (calculateCell != null && !string.IsNullOrEmpty(e.Value) && calculateCell.DataGridView != null) {
                calculateCell.Value = e.Value;
                int lastRow = calculateCell.DataGridView.Rows.Count - 1;
                // After a value is picked for the last row, focus goes back to the grid.
                if (calculateCell.RowIndex == lastRow) {
                    calculateCell.DataGridView.Focus();
                }
                this.UpdateSum();
                if (document != null) {
                    document.SetDirtyOfCalculations();
                }
            }
        }

        private void textBoxWithUnit_TextChanged(object sender, EventArgs e) {
            // Stores the new allowance in the set before recomputing, so the set and the box stay
            // in step.
            this.set.Allowance = this.textBoxWithUnit.ValueDouble;
            this.UpdateSum();
            if (this.document != null) {
                document.SetDirtyOfCalculations();
            }
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e) {
            // Copies only the edited column into the set; UpdateSum then copies every row again.
            if (e.ColumnIndex == 0) {
                this.set.get_Machine(e.RowIndex).Name = this.get_MachineName(e.RowIndex);
            }
            else if (e.ColumnIndex == 1) {
                this.set.get_Machine(e.RowIndex).Drag = this[e.RowIndex];
            }
            this.UpdateSum();
            if (this.document != null) {
                document.SetDirtyOfCalculations();
            }
        }

        private void dataGridView1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if (e.KeyCode == Keys.Delete && this.dataGridView1.SelectedCells != null && this.dataGridView1.SelectedCells.Count > 0) {
                if (this.dataGridView1.SelectedCells[0].ColumnIndex == 0) {
                    // Deleting in the name column removes the whole row and appends a blank one,
                    // so the grid keeps five rows: deleting row 1 moves rows 2 to 4 up to rows 1
                    // to 3 and leaves row 4 blank.
                    this.dataGridView1.Rows.RemoveAt(this.dataGridView1.SelectedCells[0].RowIndex);
                    this.dataGridView1.Rows.Add(new object[] {
                    "",
                    ""});
                }
                else {
                    string value = "";
                    // In the value column only that cell is cleared, and the value then reads as
                    // 0.
                    this.dataGridView1.SelectedCells[0].Value = value;
                }
                this.UpdateSum();
                if (this.document != null) {
                    document.SetDirtyOfCalculations();
                }
            }
        }

        private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e) {
            // Only the value column takes typed input.
            if (e.ColumnIndex == 1) {
                //入力可セルは半角英数モードに移行する
                dataGridView1.ImeMode = ImeMode.Off;
            }
            else {
                //入力不可セルはIMEをNoControlモードに移行する
                dataGridView1.ImeMode = ImeMode.NoControl;
            }
        }

        private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
            // Only a right-click on a data row of the value column opens the calculator; header
            // clicks have RowIndex -1.
            if ((e.ColumnIndex == 1) && (e.RowIndex >= 0) && (e.Button == MouseButtons.Right)) {
                Rectangle bounds = dataGridView1.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                bounds = dataGridView1.RectangleToScreen(bounds);
                DataGridViewCell cell = dataGridView1[e.ColumnIndex, e.RowIndex];
                this.calculateCell = cell;
                cell.Selected = true;
                //ダイアログ表示
                CalculateDialog f = new CalculateDialog();
                if (calculateCell.Value != null) {
                    f.Value = calculateCell.Value.ToString();
                }
                // Places the dialog as a drop-down from the cell's screen rectangle; the dialog is
                // shown modeless and reports back through Selected.
                Rectangle rectangle = ControlPaint.GetDropDownBounds(bounds, f.Size);
                f.Bounds = rectangle;
                f.Selected += new SelectedValueEventHandler(this.CalculateDialog_Selected);
                f.Show(dataGridView1);
            }
        }

        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
            // Custom drawing applies only to selected name cells.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0 && (e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.None) {
                //セルの背景を消す
                Color backgroundColor = dataGridView1.BackgroundColor;
                // The Leave handler sets the selection color to the background color, so the
                // button is drawn only while the panel has focus.
                if (dataGridView1.DefaultCellStyle.SelectionBackColor != backgroundColor) {
                    Color selectionForeColor = e.CellStyle.SelectionForeColor;
                    Color selectionBackColor = e.CellStyle.SelectionBackColor;
                    Rectangle clipBounds = e.ClipBounds;
                    e.PaintBackground(clipBounds, true);
                    //テキスト描画
                    Rectangle cellBounds = e.CellBounds;
                    // The text area is narrowed by the cell height so the square button fits on
                    // the right: a 120 by 22 cell leaves 98 for text.
                    cellBounds.Width -= cellBounds.Height;
                    if (e.Value != null) {
                        ControlPaint.DrawTextItem(e.Graphics, e.Value.ToString(), this.dataGridView1.Font, cellBounds, selectionForeColor);
                    }
                    //ボタンの矩形
                    Point location = new Point(cellBounds.Right, cellBounds.Top);
                    cellBounds.Location = location;
                    cellBounds.Width = cellBounds.Height;
                    // The button is a square with the cell's height, shrunk by one pixel on each
                    // side, for example 22 by 22 to 20 by 20.
                    cellBounds = Rectangle.Inflate(cellBounds, -1, -1);
                    //マウス座標（画面の座標系）
                    Point position = Control.MousePosition;
                    //マウス座標（クライアントの座標系）
                    Point p = dataGridView1.PointToClient(position);

                    if (cellBounds.Contains(p) == true) {
                        onButton = true;
                        // It is drawn pushed only while the left button is held and the mouse-down
                        // did not just change the selection.
                        if (Control.MouseButtons != MouseButtons.Left || selChangeClick == true) {
                            //マウス押下されていないか更新中
                            string btnText = "";
                            ControlPaint.DrawButton(e.Graphics, cellBounds, btnText, selectionBackColor, ButtonState.Normal);
                        }
                        else {
                            //マウス押下されている
                            string btnText = "";
                            ControlPaint.DrawButton(e.Graphics, cellBounds, btnText, selectionBackColor, ButtonState.Pushed);
                        }
                    }
                    else {
                        onButton = false;
                        string btnText = "";
                        ControlPaint.DrawButton(e.Graphics, cellBounds, btnText, selectionBackColor, ButtonState.Flat);
                    }
                    string key = "Dropper";
                    Image image = Application.SmallImages[key];
                    int k = -Application.DpiHelper.ToDevice(2);
                    // The icon is inset a further two device pixels on each side inside the
                    // button.
                    cellBounds.Inflate(k, k);
                    e.Graphics.DrawImage(image, cellBounds);
                    // Marks the cell as painted so the grid does not draw its default content over
                    // it.
                    e.Handled = true;
                }
            }
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            if (!initializing) {
                // Only name changes are saved here; values are saved through CellEndEdit and
                // UpdateSum. The set check covers rows added before a set is assigned.
                if (e.ColumnIndex == 0 && set != null) {
                    this.set.get_Machine(e.RowIndex).Name = this.get_MachineName(e.RowIndex);
                    if (this.document != null) {
                        document.SetDirtyOfCalculations();
                    }
                }
            }
        }

        private void dataGridView1_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e) {
            if (this.dataGridView1.SelectedCells.Count > 0) {
                // True when the click is on another row or column than the current selection; -1
                // header indices do not count as a change.
                selChangeClick = (((this.dataGridView1.SelectedCells[0].RowIndex != e.RowIndex) && (e.RowIndex >= 0)) || ((this.dataGridView1.SelectedCells[0].ColumnIndex != e.ColumnIndex) && (e.ColumnIndex >= 0)));
            }
            else {
                selChangeClick = true;
            }
        }

        private void dataGridView1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e) {
            // Acts only when the mouse-down did not change the selection, so the click that first
            // selects a name cell does not start the command.
            if (selChangeClick == false && e.ColumnIndex == 0 && e.RowIndex >= 0) {
                DataGridViewCell viewCell = dataGridView1[e.ColumnIndex, e.RowIndex];
                if ((viewCell.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.None) {
                    Rectangle cellDisplayRectangle = dataGridView1.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                    //フラットボタンの矩形
                    int k = cellDisplayRectangle.Right - cellDisplayRectangle.Height;
                    // Tests a square as wide as the cell's height, its left edge at the display
                    // rectangle's right minus that height and its top at 1, against the click
                    // position.
                    Rectangle rectangle = new Rectangle(k, 1, cellDisplayRectangle.Height, cellDisplayRectangle.Height);
                    if (rectangle.Contains(e.X, e.Y)) {
                        //フラットボタンをクリックした
                        if (document != null) {
                            // Starts the document's command and then passes the clicked cell to
                            // the simulation panel before focus returns to the main form.
                            document.OnCommand("Cmd.Facility.CalcSpuit");
                            document.SimulationPanel.SimulationSetSpuitCell(viewCell);
                            Application.MainForm.Focus();
                        }
                    }
                }
            }
        }

        private void dataGridView1_CellMouseLeave(object sender, DataGridViewCellEventArgs e) {
            // Repaints the cell when the pointer leaves it over the button, so the pushed or hover
            // state is cleared.
            if (onButton) {
                dataGridView1.InvalidateCell(e.ColumnIndex, e.RowIndex);
            }
        }

        private void dataGridView1_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e) {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0 && dataGridView1[e.ColumnIndex, e.RowIndex].Selected == true) {
                //セルの右上
                int buttonLeft = this.dataGridView1[e.ColumnIndex, e.RowIndex].Size.Width - this.dataGridView1[e.ColumnIndex, e.RowIndex].Size.Height;
                // Repaints only when the hover state differs from the last paint: moving from X 90
                // to 100 flips it from false to true; moving within one side does not repaint.
                if (e.Location.X > buttonLeft != onButton) {
                    //移動したか
                    this.dataGridView1.InvalidateCell(this.dataGridView1[e.ColumnIndex, e.RowIndex]);
                }
            }
        }

        private void SimulationSumPanel_Enter(object sender, EventArgs e) {
            Color selectionBackColor = System.Drawing.SystemColors.Highlight;
            // While the panel has focus the selection uses the system highlight colors, which
            // turns on the button painting.
            dataGridView1.DefaultCellStyle.SelectionBackColor = selectionBackColor;
            Color highlightText = System.Drawing.SystemColors.HighlightText;
            this.dataGridView1.DefaultCellStyle.SelectionForeColor = highlightText;
        }

        private void SimulationSumPanel_Leave(object sender, EventArgs e) {
            Color selectionBackColor = dataGridView1.BackgroundColor;
            // On leaving, the selection blends into the grid background and text color, so the
            // selection no longer shows.
            dataGridView1.DefaultCellStyle.SelectionBackColor = selectionBackColor;
            Color foreColor = dataGridView1.ForeColor;
            this.dataGridView1.DefaultCellStyle.SelectionForeColor = foreColor;
        }


        private void flatButtonLiftingHeight_ButtonClick(object sender, EventArgs e) {
            SimulationAddLiftingHeightDialog f = new SimulationAddLiftingHeightDialog();
            if (Application.ModalDialog.Show(f, this) == DialogResult.OK) {
                int i = 0;
                // This check keeps an empty grid from entering the loop.
                if (i < dataGridView1.RowCount) {
                    do {
                        DataGridViewCell v = this.dataGridView1.Rows[i].Cells[0];
                        // Skips named rows and stops at the first empty one; if all are named, the
                        // last row is overwritten: names in rows 0 to 2 put the new entry in row
                        // 3, and five names put it in row 4.
                        if (v.Value != null && !string.IsNullOrEmpty(v.Value.ToString()) && i != dataGridView1.RowCount - 1) {
                            i++;
                            continue;
                        }
                        this.dataGridView1.Rows[i].Cells[0].Value = f.Name;
                        this.dataGridView1.Rows[i].Cells[1].Value = f.Pressure;
                        // Recomputes right after the write, and the loop then ends.
                        this.UpdateSum();
                        break;
                    } while (i < dataGridView1.RowCount);
                }
            }
        }

        #endregion

    }
}
