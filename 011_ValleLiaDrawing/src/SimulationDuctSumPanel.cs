/*
 * Edits one StaticPressureSet through a panel with two grids and an allowance box. One grid has
 * two diffuser rows (label, name, pressure loss) and the other has five machine rows (name,
 * pressure loss). The StaticPressureSet setter loads the set into the grids. Committed cell edits,
 * the Delete key, the calculator dialog and allowance text changes each end in UpdateSum, which
 * copies the grids back into the set, recomputes the subtotal, total and static pressure, and
 * raises DataChanged. Each of these handlers also marks the owning Document's calculations dirty
 * when a document is present. The selected name cell of a focused grid is owner-painted with a
 * dropper button that starts the document's CalcSpuit command for that cell, and right-clicking a
 * loss cell opens a CalculateDialog whose chosen value is written back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Drawing
{
    /// <summary>
    /// The constructor needs a non-null set, because the StaticPressureSet setter it calls reads
    /// set.DiffuserIn and set.DiffuserOut at once.
    /// </summary>
    public class SimulationDuctSumPanel : UserControl
    {
        #region 器具設定シート用の変数

        /// <summary>
        /// Owning document, used to mark calculations dirty and to start the dropper command; when
        /// it is null, both of these are skipped. It is assigned only after the set has been loaded
        /// in the constructor.
        /// </summary>
        private Document document;
        // 値を受け取る内部で使うのフィールド
        private StaticPressureSet set;
        /// <summary>
        /// 器具の部材の合計値
        /// </summary>
        private double subTotal;
        /// <summary>
        /// 圧損+許容値の合計値
        /// </summary>
        private double sum;
        /// <summary>
        /// 静圧
        /// </summary>
        private double staticPressure;
        /// <summary>
        /// 圧損計算機を利用した場合のセルを保持する
        /// </summary>
        private DataGridViewCell calculateCell;
        // データセット中か判断するフラグ
        private bool initializing = false;

        #endregion

        #region データチェンジイベント
        /// <summary>
        /// Raised at the end of every UpdateSum with null event arguments, after SubTotal, Sum and
        /// StaticPressure have been refreshed.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// Raises DataChanged with this panel as sender; does nothing when no handler is attached.
        /// </summary>
        protected void OnDataChanged(EventArgs e)
        {
            if (DataChanged != null)
                DataChanged(this, e);
        }
        #endregion

        #region データセットプロパティ ##################################

        /// <summary>
        /// 静圧データからの合計値
        /// </summary>
        public double SubTotal
        {
            // Write-only. It stores the value that UpdateSum uses as the starting total and shows
            // it in labelSum1 with thousands separators and two decimals, so 1234.5 shows as
            // "1,234.50 Pa".
            set
            {
                subTotal = value;
                this.labelSum1.Text = string.Format("{0:#,##0.00} Pa", value);
            }
        }

        /// <summary>
        /// 器具名
        /// </summary>
        /// <param name="no">行番号</param>
        /// <returns></returns>
        public string get_MachineName(int no)
        {
            // Returns the text in column 0 of machine row no, or an empty string when the row is
            // out of range or the cell holds null. UpdateSum treats an empty name as an unused
            // row.
            if (no >= 0 && no < dataGridView1.RowCount)
            {
                if (dataGridView1.Rows[no].Cells[0].Value == null)
                {
                    return "";
                }
                else
                {
                    return dataGridView1.Rows[no].Cells[0].Value.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// 器具名
        /// </summary>
        /// <param name="no">行番号</param>
        /// <returns></returns>
        public void set_MachineName(int no, string value)
        {
            // Rows out of range are ignored without error. The value is written only to the grid
            // and reaches the set on the next UpdateSum.
            if (no >= 0 && no < dataGridView1.RowCount)
            {
                dataGridView1.Rows[no].Cells[0].Value = value;
            }
        }

        /// <summary>
        /// 圧損
        /// </summary>
        /// <param name="no">行番号</param>
        /// <returns></returns>
        public double get_MachineDrag(int no)
        {
            if (no >= 0 && no < dataGridView1.RowCount)
            {
                if (dataGridView1.Rows[no].Cells[1].Value == null)
                {
                    return 0.0;
                }
                else
                {
                    return Math.StringConvert.ToDouble(dataGridView1.Rows[no].Cells[1].Value.ToString());
                }
            }
            return 0;
        }

        /// <summary>
        /// 圧損
        /// </summary>
        /// <param name="no">行番号</param>
        /// <returns></returns>
        public void set_MachineDrag(int no, double value)
        {
            // Stores the double itself; get_MachineDrag later reads it back through ToString and
            // parsing.
            if (no >= 0 && no < dataGridView1.RowCount)
            {
                dataGridView1.Rows[no].Cells[1].Value = value;
            }
        }

        /// <summary>
        /// 型式名
        /// </summary>
        /// <param name="no">行番号</param>
        /// <returns></returns>
        public string get_DiffuserName(int no)
        {
            // Diffuser row 0 is the inlet and row 1 the outlet, as the StaticPressureSet setter
            // adds them. The name sits in column 1 because column 0 holds the read-only label.
            if (no >= 0 && no < dataGridViewDiffuser.RowCount)
            {
                if (dataGridViewDiffuser.Rows[no].Cells[1].Value == null)
                {
                    return "";
                }
                else
                {
                    return dataGridViewDiffuser.Rows[no].Cells[1].Value.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// 型式名
        /// </summary>
        /// <param name="no">行番号</param>
        /// <returns></returns>
        public void set_DiffuserName(int no, string value)
        {
            // Writes only the grid; SetMachineData copies the value into the set on the next
            // UpdateSum.
            if (no >= 0 && no < dataGridViewDiffuser.RowCount)
            {
                dataGridViewDiffuser.Rows[no].Cells[1].Value = value;
            }
        }

        /// <summary>
        /// 圧損
        /// </summary>
        /// <param name="no">行番号</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("DiffuserDrag")]
        public double this[int no]
        {
            // Pressure loss of diffuser row no (0 inlet, 1 outlet), read from column 2.
            // IndexerName exposes this indexer to other .NET languages under the name
            // DiffuserDrag. A null cell or an out-of-range row reads as 0.
            get
            {
                if (no >= 0 && no < dataGridViewDiffuser.RowCount)
                {
                    if (dataGridViewDiffuser.Rows[no].Cells[2].Value == null)
                    {
                        return 0.0;
                    }
                    else
                    {
                        return Math.StringConvert.ToDouble(dataGridViewDiffuser.Rows[no].Cells[2].Value.ToString());
                    }
                }
                return 0;
            }
            set
            {
                // Writes to rows out of range are dropped; the double is stored in the cell as is.
                if (no >= 0 && no < dataGridViewDiffuser.RowCount)
                {
                    dataGridViewDiffuser.Rows[no].Cells[2].Value = value;
                }
            }
        }

        /// <summary>
        /// Five after the StaticPressureSet setter runs. The Delete handler removes a row and then
        /// appends one, so the count stays the same.
        /// </summary>
        public int MachineCount
        {
            get
            {
                return dataGridView1.Rows.Count;
            }
        }

        /// <summary>
        /// 静圧
        /// </summary>
        public double StaticPressure
        {
            // Value from the last UpdateSum; it is not recomputed when read.
            get
            {
                return staticPressure;
            }
        }

        /// <summary>
        /// 器具の部材と許容値の合計値
        /// </summary>
        public double Sum
        {
            // Write-only. It keeps the total and shows it in labelSum with the same "#,##0.00 Pa"
            // format as SubTotal.
            set
            {
                sum = value;
                this.labelSum.Text = string.Format("{0:#,##0.00} Pa", value);
            }
        }

        public StaticPressureSet StaticPressureSet
        {
            // Replaces the grid contents with the given set. The diffuser grid gets exactly two
            // rows (inlet, then outlet) and the machine grid exactly five; then the allowance box
            // is filled and UpdateSum recomputes. The grids must be filled before UpdateSum,
            // because UpdateSum reads them back into the set.
            set
            {
                set = value;
                // Both grids are cleared first, so a repeated assignment does not append rows to
                // the old ones.
                dataGridViewDiffuser.Rows.Clear();
                dataGridView1.Rows.Clear();
                // A missing or empty diffuser still gets its labelled row with a blank name and
                // loss, so row indices 0 and 1 always mean inlet and outlet.
                if (set.DiffuserIn != null && !set.DiffuserIn.IsEmpty())
                {
                    dataGridViewDiffuser.Rows.Add("吸込口", set.DiffuserIn.Name, set.DiffuserIn.Drag);
                }
                else
                {
                    dataGridViewDiffuser.Rows.Add("吸込口", "", "");
                }
                if (set.DiffuserOut != null && !set.DiffuserOut.IsEmpty())
                {
                    dataGridViewDiffuser.Rows.Add("吹出口", set.DiffuserOut.Name, set.DiffuserOut.Drag);
                }
                else
                {
                    dataGridViewDiffuser.Rows.Add("吹出口", "", "");
                }
                {
                    // Machines 0 to 4 map to grid rows 0 to 4; a null machine becomes a blank row.
                    for (int i = 0; i < 5; i++)
                    {
                        CalcMachineData data = set.get_Machine(i);
                        if (data != null)
                        {
                            // A loss of exactly 0 is shown as a blank cell instead of 0.
                            if (data.Drag == 0)
                            {
                                dataGridView1.Rows.Add(data.Name, "");
                            }
                            else
                            {
                                dataGridView1.Rows.Add(data.Name, data.Drag);
                            }
                        }
                        else
                        {
                            dataGridView1.Rows.Add("", "");
                        }
                    }
                    // The allowance is loaded before UpdateSum, because UpdateSum multiplies the
                    // total by this box's value.
                    this.textBoxWithUnit.ValueDouble = set.Allowance;
                    UpdateSum();
                }
            }
        }

        #endregion

        #region データセットメンバ関数 ################
        /// <summary>
        /// 集計を更新する
        /// </summary>
        public void UpdateSum()
        {
            // 集計値を得るためにデーターグリットビューの編集を確定する
            dataGridView1.EndEdit();
            dataGridViewDiffuser.EndEdit();

            // SetMachineData copies the diffuser grid into set.DiffuserIn and DiffuserOut and
            // creates them when they are null. From here on neither is null, and only the IsEmpty
            // checks below decide whether their losses count.
            SetMachineData();

            double drag = 0.0;
            if (set.DiffuserIn != null && !set.DiffuserIn.IsEmpty())
            {
                drag = set.DiffuserIn.Drag + 0.0;
            }
            if (set.DiffuserOut != null && !set.DiffuserOut.IsEmpty())
            {
                drag = set.DiffuserOut.Drag + drag;
            }
            // SubTotal is set.GetAllPressure() plus the diffuser losses. For example, 100 Pa from
            // GetAllPressure with a 10 Pa inlet and a 15 Pa outlet gives 125 Pa.
            this.SubTotal = set.GetAllPressure() + drag;
            // This local shadows the sum field and starts from the subTotal just stored; the field
            // is updated through the Sum setter after the loop.
            double sum = subTotal;
            // Each machine row is copied into set.get_Machine(i), but only rows with a non-empty
            // name add their loss. A loss typed next to a blank name is therefore stored but not
            // counted. Continuing the example, rows ("A", 20) and ("", 5) give 125 + 20 = 145 Pa.
            for (int i = 0; i < dataGridView1.RowCount; i++)
            {
                set.get_Machine(i).Name = get_MachineName(i);
                set.get_Machine(i).Drag = get_MachineDrag(i);
                if (!string.IsNullOrEmpty(get_MachineName(i)))
                {
                    sum = get_MachineDrag(i) + sum;
                }
            }
            this.Sum = sum;
            // Static pressure is the allowance box value times the total, passed through
            // Math.Calc.Round with 2. With 145 Pa and an allowance of 1.1, the product is 159.5.
            staticPressure = Math.Calc.Round(this.textBoxWithUnit.ValueDouble * sum, 2);
            // Listeners receive null event arguments.
            OnDataChanged(null);
        }

        #endregion

        #region コンポーネントデザイナで生成されたコード

        private System.Windows.Forms.Label labelSumTitle1;
        /// <summary>
        /// Shows SubTotal: the set's pressures plus the diffuser losses.
        /// </summary>
        private System.Windows.Forms.Label labelSum1;
        /// <summary>
        /// Five machine rows: Column1 (index 0) holds the name and Column2 (index 1) the pressure
        /// loss. Users cannot add or delete rows directly.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Allowance input. Its TextChanged handler writes set.Allowance and recomputes, and
        /// UpdateSum multiplies the total by its value.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnit;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        /// <summary>
        /// Shows Sum: the subtotal plus the losses of named machine rows.
        /// </summary>
        private System.Windows.Forms.Label labelSum;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// Two diffuser rows: Column3 (index 0) is the read-only label, index 1 the name and index
        /// 2 the pressure loss.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridViewDiffuser;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージリソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only when disposing is true. The finally block
            // makes the base Dispose run even if a component throws, and the else branch runs it
            // for the finalizer path.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Drawing.SimulationDuctSumPanel));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle17 = new System.Windows.Forms.DataGridViewCellStyle();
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
            this.label9 = new System.Windows.Forms.Label();
            this.dataGridViewDiffuser = new ValleLia.Forms.Controls.DataGridView();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDiffuser)).BeginInit();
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
            this.dataGridView1.Enter += new System.EventHandler(this.dataGridView1_Enter);
            this.dataGridView1.Leave += new System.EventHandler(this.dataGridView1_Leave);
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
            this.textBoxWithUnit.ValueType = ValleLia.Forms.Controls.ValueType.Pressure;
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
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.BackColor = System.Drawing.Color.AliceBlue;
            this.label9.Name = "label9";
            // 
            // dataGridViewDiffuser
            // 
            this.dataGridViewDiffuser.AllowUserToAddRows = false;
            this.dataGridViewDiffuser.AllowUserToDeleteRows = false;
            this.dataGridViewDiffuser.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewDiffuser, "dataGridViewDiffuser");
            this.dataGridViewDiffuser.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewDiffuser.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewDiffuser.ColumnHeadersVisible = false;
            this.dataGridViewDiffuser.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2});
            this.dataGridViewDiffuser.DisplayDisabled = false;
            this.dataGridViewDiffuser.MultiSelect = false;
            this.dataGridViewDiffuser.Name = "dataGridViewDiffuser";
            this.dataGridViewDiffuser.RowHeadersVisible = false;
            this.dataGridViewDiffuser.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewDiffuser_CellEndEdit);
            this.dataGridViewDiffuser.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewDiffuser_CellEnter);
            this.dataGridViewDiffuser.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewDiffuser_CellMouseClick);
            this.dataGridViewDiffuser.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewDiffuser_CellMouseDown);
            this.dataGridViewDiffuser.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewDiffuser_CellMouseLeave);
            this.dataGridViewDiffuser.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewDiffuser_CellMouseMove);
            this.dataGridViewDiffuser.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewDiffuser_CellMouseUp);
            this.dataGridViewDiffuser.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewDiffuser_CellPainting);
            this.dataGridViewDiffuser.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewDiffuser_CellValueChanged);
            this.dataGridViewDiffuser.Enter += new System.EventHandler(this.dataGridViewDiffuser_Enter);
            this.dataGridViewDiffuser.Leave += new System.EventHandler(this.dataGridViewDiffuser_Leave);
            this.dataGridViewDiffuser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.dataGridViewDiffuser_PreviewKeyDown);
            // 
            // Column3
            // 
            dataGridViewCellStyle17.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.Column3.DefaultCellStyle = dataGridViewCellStyle17;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // SimulationDuctSumPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.dataGridViewDiffuser);
            this.Controls.Add(this.label9);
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
            this.Name = "SimulationDuctSumPanel";
            this.Enter += new System.EventHandler(this.SimulationDuctSumPanel_Enter);
            this.Leave += new System.EventHandler(this.SimulationDuctSumPanel_Leave);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDiffuser)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region 器具設定シート用のデフォルトコンストラクタ
        /// <summary>
        /// SimulationDuctSumPanel の新しいインスタンスを初期化します。
        /// </summary>
        public SimulationDuctSumPanel(Document document, StaticPressureSet set)
        {
            // If any step throws, the partly built control is disposed and the exception rethrown,
            // so the caller never receives a half-initialized panel.
            try
            {
                // Stays true while the grids are filled, so the CellValueChanged handlers return
                // without touching the set or the document.
                this.initializing = true;

                InitializeComponent();  // windows フォーム デザイナで生成されたコード

                // デフォルトフォントの指定
                Application.DpiHelper.SetupDefaultFont(this);

                // Fixes the label column at 80 converted by DpiHelper.ToDevice for the current
                // display scaling.
                this.dataGridViewDiffuser.Columns[0].Width = Application.DpiHelper.ToDevice(80);
                // Moves label10 and label6 to the left edge of each grid's last column: grid X
                // plus grid width minus that column's width. For example, 10 + 300 - 70 = 240.
                this.label10.Location = new Point(dataGridViewDiffuser.Location.X - dataGridViewTextBoxColumn2.Width + dataGridViewDiffuser.Width, label10.Location.Y);
                this.label6.Location = new Point(dataGridView1.Location.X - Column2.Width + dataGridView1.Width, label6.Location.Y);

                // The set is loaded before document is assigned, so any handler reached during
                // loading sees a null document and marks nothing dirty.
                this.StaticPressureSet = set;
                this.document = document;

                // Leave sets both grids' selection colors to their normal background and fore
                // colors, and Enter restores highlight colors only for a grid that has focus.
                // Unless a grid is already focused, the selection therefore starts unhighlighted
                // and the dropper button unpainted.
                this.SimulationDuctSumPanel_Leave(null, null);
                this.SimulationDuctSumPanel_Enter(null, null);

                this.initializing = false;
            }
            catch
            {
                // Releases the designer components before the exception is rethrown.
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 'CalculateDialog' ダイアログから値を受け取ったとき
        /// </summary>
        private void CalculateDialog_Selected(object sender, SelectedValueEventArgs e)
        {
            // 値が入っているか判断する
            if (calculateCell != null &&
                !string.IsNullOrEmpty(e.Value) &&
                calculateCell.DataGridView != null)
            {
                // The value is written only when a target cell is recorded, the dialog returned
                // non-empty text and the cell still belongs to a grid. Otherwise the selection is
                // ignored entirely, with no recompute and no dirty mark. The text goes into the
                // cell as a string and is parsed later by the getters.
                calculateCell.Value = e.Value;
                // 最後の行かどうかを判断する
                int rowCount = calculateCell.DataGridView.Rows.Count - 1;
                if (calculateCell.RowIndex == rowCount)
                {
                    // フォーカスをデータグリッドビューに戻す
                    calculateCell.DataGridView.Focus();
                }
                // 集計を更新する
                UpdateSum();
                // 静圧計算書が変更されたことを通知する
                Document doc = document;
                if (doc != null)
                {
                    doc.SetDirtyOfCalculations();
                }
            }
        }

        /// <summary>
        /// Copies diffuser rows 0 and 1 into set.DiffuserIn and DiffuserOut, first creating empty
        /// CalcMachineData objects when they are null. A blank name cell becomes an empty string
        /// and a null loss becomes 0.
        /// </summary>
        private void SetMachineData()
        {
            if (set.DiffuserIn == null) set.DiffuserIn = new CalcMachineData();
            if (set.DiffuserOut == null) set.DiffuserOut = new CalcMachineData();
            set.DiffuserIn.Name = get_DiffuserName(0);
            set.DiffuserIn.Drag = this[0];
            set.DiffuserOut.Name = get_DiffuserName(1);
            set.DiffuserOut.Drag = this[1];
        }

        /// <summary>
        /// Copies only the edited column into the set. UpdateSum then copies every row again and
        /// recomputes, so the set ends up matching the whole grid.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                set.get_Machine(e.RowIndex).Name = get_MachineName(e.RowIndex);
            }
            else if (e.ColumnIndex == 1)
            {
                set.get_Machine(e.RowIndex).Drag = get_MachineDrag(e.RowIndex);
            }
            UpdateSum();
            // 静圧計算書が変更されたことを通知する
            Document doc = document;
            if (doc != null)
            {
                doc.SetDirtyOfCalculations();
            }
        }

        #endregion
        #region 器具設定シート用のイベントハンドラ

        /// <summary>
        /// Runs on every text change of the allowance box, so the totals and the dirty mark follow
        /// each change as it is typed.
        /// </summary>
        private void textBoxWithUnit_TextChanged(object sender, EventArgs e)
        {
            // 静圧データの許容値を更新する
            set.Allowance = textBoxWithUnit.ValueDouble;
            UpdateSum();
            // 静圧計算書が変更されたことを通知する
            Document doc = document;
            if (doc != null)
            {
                doc.SetDirtyOfCalculations();
            }
        }

        /// <summary>
        /// Handles Delete before the grid processes the key. On the name column the whole row is
        /// removed and a blank row appended at the end, so later machines move up one index while
        /// the grid keeps five rows. UpdateSum then writes the shifted rows into set machines 0 to
        /// 4. On the loss column only that cell is cleared.
        /// </summary>
        private void dataGridView1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (dataGridView1.SelectedCells != null
                    && dataGridView1.SelectedCells.Count > 0)
                {
                    if (dataGridView1.SelectedCells[0].ColumnIndex == 0)
                    {
                        this.dataGridView1.Rows.RemoveAt(this.dataGridView1.SelectedCells[0].RowIndex);
                        this.dataGridView1.Rows.Add(new object[] { "", "" });
                    }
                    else
                    {
                        dataGridView1.SelectedCells[0].Value = "";
                    }
                    UpdateSum();
                    // 静圧計算書が変更されたことを通知する
                    Document doc = document;
                    if (doc != null)
                    {
                        doc.SetDirtyOfCalculations();
                    }
                }
            }
        }

        /// <summary>
        /// Every committed edit in the diffuser grid triggers a full recompute and a dirty mark.
        /// </summary>
        private void dataGridViewDiffuser_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            UpdateSum();
            // 静圧計算書が変更されたことを通知する
            Document doc = document;
            if (doc != null)
            {
                doc.SetDirtyOfCalculations();
            }
        }

        /// <summary>
        /// Delete on the name column clears both the name and its loss, so an unnamed diffuser
        /// keeps no loss; on the loss column only the loss is cleared. On the label column nothing
        /// is cleared, but the totals are still recomputed and the document marked dirty.
        /// </summary>
        private void dataGridViewDiffuser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (dataGridViewDiffuser.SelectedCells != null
                    && dataGridViewDiffuser.SelectedCells.Count > 0)
                {
                    int rowIndex = dataGridViewDiffuser.SelectedCells[0].RowIndex;
                    if (dataGridViewDiffuser.SelectedCells[0].ColumnIndex == 1)
                    {
                        string value = "";
                        this.dataGridViewDiffuser.Rows[rowIndex].Cells[1].Value = value;
                        value = "";
                        this.dataGridViewDiffuser.Rows[rowIndex].Cells[2].Value = value;
                    }
                    else if (dataGridViewDiffuser.SelectedCells[0].ColumnIndex == 2)
                    {
                        dataGridViewDiffuser.SelectedCells[0].Value = "";
                    }
                    UpdateSum();
                    // 静圧計算書が変更されたことを通知する
                    Document doc = document;
                    if (doc != null)
                    {
                        doc.SetDirtyOfCalculations();
                    }
                }
            }
        }

        #endregion

        #region セルが入力状態に入ったとき

        /// <summary>
        /// The input method is turned off in the numeric loss column and left unchanged elsewhere,
        /// so names can still be typed with one.
        /// </summary>
        private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 1)
            {
                this.dataGridView1.ImeMode = ImeMode.Off;
            }
            else
            {
                this.dataGridView1.ImeMode = ImeMode.NoControl;
            }
        }

        /// <summary>
        /// Same rule for the diffuser grid, where the loss is in column 2.
        /// </summary>
        private void dataGridViewDiffuser_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 2)
            {
                this.dataGridViewDiffuser.ImeMode = ImeMode.Off;
            }
            else
            {
                this.dataGridViewDiffuser.ImeMode = ImeMode.NoControl;
            }
        }

        #endregion

        #region セルがクリックされたとき

        /// <summary>
        /// A right click on a diffuser loss cell opens a CalculateDialog. Its bounds come from the
        /// cell's screen rectangle through GetDropDownBounds, it is preset with the cell's current
        /// text, and it is shown with dataGridView1 as owner.
        /// </summary>
        private void dataGridViewDiffuser_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // 右クリック時
            if (e.ColumnIndex == 2 && e.RowIndex >= 0 && e.Button == MouseButtons.Right)
            {
                // 対象のセルの領域を表す長方形を取得する
                Rectangle rect = this.dataGridViewDiffuser.GetCellDisplayRectangle(e.ColumnIndex,
                    e.RowIndex, false);
                rect = this.dataGridViewDiffuser.RectangleToScreen(rect);
                // 対象のセルを取得する
                DataGridViewCell cell = this.dataGridViewDiffuser[e.ColumnIndex, e.RowIndex];
                // calculateCell is shared with the machine grid, so only the target of the most
                // recently opened dialog is remembered; CalculateDialog_Selected writes the result
                // there.
                this.calculateCell = cell;
                // セルの選択状態を設定する
                cell.Selected = true;
                // 計算機を作る
                CalculateDialog dlg = new CalculateDialog();
                if (this.calculateCell.Value != null) dlg.Value = this.calculateCell.Value.ToString();
                // 計算機の寸法を指定する
                dlg.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(rect, dlg.Size);
                // 'Selectedイベント'を登録する
                dlg.Selected += new SelectedValueEventHandler(CalculateDialog_Selected);
                // CalculateDialogを表示する
                dlg.Show(dataGridView1);
            }
        }

        /// <summary>
        /// Same as the diffuser handler, but for the machine grid's loss column 1.
        /// </summary>
        private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // 右クリック時
            if (e.ColumnIndex == 1 && e.RowIndex >= 0 && e.Button == MouseButtons.Right)
            {
                // 対象のセルの領域を表す長方形を取得する
                Rectangle rect = this.dataGridView1.GetCellDisplayRectangle(e.ColumnIndex,
                    e.RowIndex, false);
                rect = this.dataGridView1.RectangleToScreen(rect);
                // 対象のセルを取得する
                DataGridViewCell cell = this.dataGridView1[e.ColumnIndex, e.RowIndex];
                this.calculateCell = cell;
                // セルの選択状態を設定する
                cell.Selected = true;
                // 計算機を作る
                CalculateDialog dlg = new CalculateDialog();
                if (this.calculateCell.Value != null) dlg.Value = this.calculateCell.Value.ToString();
                // 計算機の寸法を指定する
                dlg.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(rect, dlg.Size);
                // 'Selectedイベント'を登録する
                dlg.Selected += new SelectedValueEventHandler(CalculateDialog_Selected);
                // CalculateDialogを表示する
                dlg.Show(dataGridView1);
            }
        }

        #endregion

        #region セルがペイントされるとき

        /// <summary>
        /// Owner-paints the selected diffuser name cell only while the grid is focused and its
        /// selection back color differs from its background, which is the state set by the Enter
        /// handlers. The text fills the left part and a square Dropper button fills the right end.
        /// Setting e.Handled suppresses the default painting.
        /// </summary>
        private void dataGridViewDiffuser_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex == 1 && e.RowIndex >= 0
                && (e.State & DataGridViewElementStates.Selected) != 0
                && this.dataGridViewDiffuser.DefaultCellStyle.SelectionBackColor
                != this.dataGridViewDiffuser.BackgroundColor
                && dataGridViewDiffuser.Focused)
            {
                // Text is drawn in the style's selection fore color and the button in the
                // selection back color.
                Color selectionBackColor = e.CellStyle.SelectionForeColor;
                Color backColor = e.CellStyle.SelectionBackColor;

                e.PaintBackground(e.ClipBounds, true);

                Rectangle rect = e.CellBounds;
                // The text area is the cell width minus its height. A 200x22 cell leaves 178
                // pixels for text and a 22x22 square for the button, which Inflate by -1 shrinks
                // to 20x20.
                rect.Width -= rect.Height;
                if (e.Value != null)
                {
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics,
                        e.Value.ToString(), dataGridViewDiffuser.Font, rect, selectionBackColor);
                }

                rect.Location = new Point(rect.Right, rect.Top);
                rect.Width = rect.Height;
                rect = Rectangle.Inflate(rect, -1, -1);

                // Hover is tested against the live cursor position converted to grid client
                // coordinates, because the paint arguments carry no mouse data.
                Point cursor = Cursor.Position;
                Point pt = this.dataGridViewDiffuser.PointToClient(cursor);
                if (rect.Contains(pt))
                {
                    // Pushed is drawn only while the left button is held and the press did not
                    // change the selection, which matches the condition under which CellMouseUp
                    // runs the command.
                    if (MouseButtons == MouseButtons.Left && !this.selChangeClickDiffuser)
                    {
                        ValleLia.Forms.ControlPaint.DrawButton(e.Graphics,
                            rect, "", backColor, ValleLia.Forms.ButtonState.Pushed);
                    }
                    else
                    {
                        ValleLia.Forms.ControlPaint.DrawButton(e.Graphics,
                            rect, "", backColor, ValleLia.Forms.ButtonState.Normal);
                    }
                    // Records whether the button was drawn hovered, so CellMouseMove and
                    // CellMouseLeave know when a repaint is needed.
                    onButtonDiffuser = true;
                }
                else
                {
                    ValleLia.Forms.ControlPaint.DrawButton(e.Graphics,
                        rect, "", backColor, ValleLia.Forms.ButtonState.Inactive);
                    onButtonDiffuser = false;
                }
                Image smallImage = Application.SmallImages["Dropper"];
                // The icon is inset by a further 2, scaled by DpiHelper.ToDevice.
                int diff = -Application.DpiHelper.ToDevice(2);
                rect.Inflate(diff, diff);
                e.Graphics.DrawImage(smallImage, rect);
                e.Handled = true;
            }
        }

        /// <summary>
        /// True when the last press in the machine grid landed on a different cell than the
        /// selected one, or when nothing was selected. Such a press only selects, so it shows no
        /// pushed button and runs no command.
        /// </summary>
        private bool selChangeClick;
        /// <summary>
        /// Whether the pointer was over the machine grid's dropper button at the last paint.
        /// </summary>
        private bool onButton;
        /// <summary>
        /// Diffuser-grid counterpart of selChangeClick.
        /// </summary>
        private bool selChangeClickDiffuser;
        /// <summary>
        /// Diffuser-grid counterpart of onButton.
        /// </summary>
        private bool onButtonDiffuser;

        /// <summary>
        /// Machine-grid version of the diffuser painting, applied to the name column 0 with the
        /// selChangeClick and onButton flags.
        /// </summary>
        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0
                && (e.State & DataGridViewElementStates.Selected) != 0
                && this.dataGridView1.DefaultCellStyle.SelectionBackColor
                != this.dataGridView1.BackgroundColor
                && dataGridView1.Focused)
            {
                Color selectionBackColor = e.CellStyle.SelectionForeColor;
                Color backColor = e.CellStyle.SelectionBackColor;

                e.PaintBackground(e.ClipBounds, true);

                Rectangle rect = e.CellBounds;
                rect.Width -= rect.Height;
                if (e.Value != null)
                {
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics,
                        e.Value.ToString(), dataGridView1.Font, rect, selectionBackColor);
                }

                rect.Location = new Point(rect.Right, rect.Top);
                rect.Width = rect.Height;
                rect = Rectangle.Inflate(rect, -1, -1);

                Point cursor = Cursor.Position;
                Point pt = this.dataGridView1.PointToClient(cursor);
                if (rect.Contains(pt))
                {
                    if (MouseButtons == MouseButtons.Left && !this.selChangeClick)
                    {
                        ValleLia.Forms.ControlPaint.DrawButton(e.Graphics,
                            rect, "", backColor, ValleLia.Forms.ButtonState.Pushed);
                    }
                    else
                    {
                        ValleLia.Forms.ControlPaint.DrawButton(e.Graphics,
                            rect, "", backColor, ValleLia.Forms.ButtonState.Normal);
                    }
                    onButton = true;
                }
                else
                {
                    ValleLia.Forms.ControlPaint.DrawButton(e.Graphics,
                        rect, "", backColor, ValleLia.Forms.ButtonState.Inactive);
                    onButton = false;
                }
                Image smallImage = Application.SmallImages["Dropper"];
                int diff = -Application.DpiHelper.ToDevice(2);
                rect.Inflate(diff, diff);
                e.Graphics.DrawImage(smallImage, rect);
                e.Handled = true;
            }
        }

        #endregion

        #region コントロールのフォーカスが変わったとき

        /// <summary>
        /// On entering the panel, highlight colors are restored only for the grid that currently
        /// has focus.
        /// </summary>
        private void SimulationDuctSumPanel_Enter(object sender, EventArgs e)
        {
            if (this.dataGridView1.Focused)
            {
                this.dataGridView1.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
                this.dataGridView1.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            }
            if (this.dataGridViewDiffuser.Focused)
            {
                this.dataGridViewDiffuser.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
                this.dataGridViewDiffuser.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            }
        }

        /// <summary>
        /// On leaving, both grids' selection colors become their normal background and fore colors.
        /// This hides the selection and, through the CellPainting condition, the dropper button.
        /// </summary>
        private void SimulationDuctSumPanel_Leave(object sender, EventArgs e)
        {
            this.dataGridView1.DefaultCellStyle.SelectionBackColor = this.dataGridView1.BackgroundColor;
            this.dataGridView1.DefaultCellStyle.SelectionForeColor = this.dataGridView1.ForeColor;
            this.dataGridViewDiffuser.DefaultCellStyle.SelectionBackColor = this.dataGridViewDiffuser.BackgroundColor;
            this.dataGridViewDiffuser.DefaultCellStyle.SelectionForeColor = this.dataGridViewDiffuser.ForeColor;
        }

        #endregion

        #region データグリットビューのフォーカスが変わったとき

        /// <summary>
        /// Restores highlight colors and repaints, so the selected name cell is drawn again with
        /// its dropper button.
        /// </summary>
        private void dataGridView1_Enter(object sender, EventArgs e)
        {
            this.dataGridView1.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            this.dataGridView1.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            this.dataGridView1.Invalidate();
        }

        /// <summary>
        /// Hides the machine grid's selection, and with it the dropper button, when the grid loses
        /// focus.
        /// </summary>
        private void dataGridView1_Leave(object sender, EventArgs e)
        {
            this.dataGridView1.DefaultCellStyle.SelectionBackColor = this.dataGridView1.BackgroundColor;
            this.dataGridView1.DefaultCellStyle.SelectionForeColor = this.dataGridView1.ForeColor;
        }

        /// <summary>
        /// Restores the diffuser grid's highlight colors when it gains focus.
        /// </summary>
        private void dataGridViewDiffuser_Enter(object sender, EventArgs e)
        {
            this.dataGridViewDiffuser.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            this.dataGridViewDiffuser.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            this.dataGridView1.Invalidate();
        }

        /// <summary>
        /// Hides the diffuser grid's selection when it loses focus.
        /// </summary>
        private void dataGridViewDiffuser_Leave(object sender, EventArgs e)
        {
            this.dataGridViewDiffuser.DefaultCellStyle.SelectionBackColor = this.dataGridViewDiffuser.BackgroundColor;
            this.dataGridViewDiffuser.DefaultCellStyle.SelectionForeColor = this.dataGridViewDiffuser.ForeColor;
        }

        #endregion

        #region セルの値が変更されたとき

        /// <summary>
        /// Ignored while initializing. A changed machine name is copied into the set and the
        /// document marked dirty at once, without recomputing totals; loss changes wait for
        /// CellEndEdit and UpdateSum.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (this.initializing) return;
            if (e.ColumnIndex == 0 && set != null)
            {
                set.get_Machine(e.RowIndex).Name = get_MachineName(e.RowIndex);
                // 静圧計算書が変更されたことを通知する
                Document doc = document;
                if (doc != null)
                {
                    doc.SetDirtyOfCalculations();
                }
            }
        }

        /// <summary>
        /// A changed diffuser name copies both diffuser rows into the set through SetMachineData;
        /// changes in other columns are left to CellEndEdit.
        /// </summary>
        private void dataGridViewDiffuser_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (this.initializing) return;
            if (e.ColumnIndex == 1 && set != null)
            {
                SetMachineData();
                // 静圧計算書が変更されたことを通知する
                Document doc = document;
                if (doc != null)
                {
                    doc.SetDirtyOfCalculations();
                }
            }
        }

        #endregion

        #region 数式計算の場合の処理

        /// <summary>
        /// True when the press is on a cell whose row or column differs from the first selected
        /// cell, or when nothing is selected. With (0,1) selected, pressing (1,1) gives true and
        /// pressing (0,1) again gives false. An index of -1 in one coordinate does not by itself
        /// count as a difference.
        /// </summary>
        private void dataGridViewDiffuser_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (this.dataGridViewDiffuser.SelectedCells.Count > 0)
            {
                this.selChangeClickDiffuser = this.dataGridViewDiffuser.SelectedCells[0].RowIndex != e.RowIndex && e.RowIndex >= 0 ||
                    this.dataGridViewDiffuser.SelectedCells[0].ColumnIndex != e.ColumnIndex && e.ColumnIndex >= 0;
            }
            else
            {
                this.selChangeClickDiffuser = true;
            }
        }

        /// <summary>
        /// Runs the dropper command when the release is on a diffuser name cell that was already
        /// selected before the press and falls inside the button square. The square starts at the
        /// cell width minus its height, at y 1, and is one cell height on each side, tested against
        /// the cell-relative mouse position. The document then starts Cmd.Facility.CalcSpuit,
        /// receives the cell as its target, and focus moves to the main form.
        /// </summary>
        private void dataGridViewDiffuser_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (!this.selChangeClickDiffuser && e.ColumnIndex == 1 && e.RowIndex >= 0)
            {
                DataGridViewCell cell = dataGridViewDiffuser[e.ColumnIndex, e.RowIndex];
                if ((cell.State & DataGridViewElementStates.Selected) != 0)
                {
                    Rectangle cellRect = this.dataGridViewDiffuser.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                    {
                        int width = cellRect.Width - cellRect.Height;
                        Rectangle rect = new Rectangle(width, 1, cellRect.Height, cellRect.Height);
                        if (rect.Contains(e.X, e.Y))
                        {
                            Document doc = document;
                            if (doc != null)
                            {
                                doc.OnCommand("Cmd.Facility.CalcSpuit");
                                doc.SimulationPanel.SimulationSetSpuitCell(cell);
                                Application.MainForm.Focus();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repaints on leave only if the button was last drawn hovered, so the hover look is
        /// cleared.
        /// </summary>
        private void dataGridViewDiffuser_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (this.onButtonDiffuser)
            {
                this.dataGridViewDiffuser.InvalidateCell(e.ColumnIndex, e.RowIndex);
            }
        }

        /// <summary>
        /// Repaints a selected name cell only when the pointer crosses the button's left edge,
        /// which is the cell width minus its height. This happens when the over-button state
        /// differs from what the last paint recorded, so ordinary moves do not cause a repaint.
        /// </summary>
        private void dataGridViewDiffuser_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 1 && e.RowIndex >= 0 && dataGridViewDiffuser[e.ColumnIndex, e.RowIndex].Selected)
            {
                Point pt = e.Location;
                int width = dataGridViewDiffuser[e.ColumnIndex, e.RowIndex].Size.Width
                    - dataGridViewDiffuser[e.ColumnIndex, e.RowIndex].Size.Height;
                if ((pt.X > width) != this.onButtonDiffuser)
                {
                    this.dataGridViewDiffuser.InvalidateCell(dataGridViewDiffuser[e.ColumnIndex, e.RowIndex]);
                }
            }
        }

        /// <summary>
        /// Machine-grid version of the selection-change test, stored in selChangeClick.
        /// </summary>
        private void dataGridView1_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (this.dataGridView1.SelectedCells.Count > 0)
            {
                this.selChangeClick = this.dataGridView1.SelectedCells[0].RowIndex != e.RowIndex && e.RowIndex >= 0 ||
                    this.dataGridView1.SelectedCells[0].ColumnIndex != e.ColumnIndex && e.ColumnIndex >= 0;
            }
            else
            {
                this.selChangeClick = true;
            }
        }

        /// <summary>
        /// Machine-grid version of the dropper click: same conditions on column 0, with the
        /// button's left edge taken as cellRect.Right minus the cell height.
        /// </summary>
        private void dataGridView1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (!this.selChangeClick && e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                DataGridViewCell cell = dataGridView1[e.ColumnIndex, e.RowIndex];
                if (!cell.Selected)
                {
                    return;
                }
                if ((cell.State & DataGridViewElementStates.Selected) != 0)
                {
                    Rectangle cellRect = this.dataGridView1.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                    {
                        int width = cellRect.Right - cellRect.Height;
                        Rectangle rect = new Rectangle(width, 1, cellRect.Height, cellRect.Height);
                        if (rect.Contains(e.X, e.Y))
                        {
                            Document doc = document;
                            if (doc != null)
                            {
                                doc.OnCommand("Cmd.Facility.CalcSpuit");
                                doc.SimulationPanel.SimulationSetSpuitCell(cell);
                                Application.MainForm.Focus();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repaints on leave only if the machine grid's button was last drawn hovered.
        /// </summary>
        private void dataGridView1_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (this.onButton)
            {
                this.dataGridView1.InvalidateCell(e.ColumnIndex, e.RowIndex);
            }
        }

        /// <summary>
        /// Machine-grid version of the hover tracking, repainting only when the pointer crosses the
        /// button edge.
        /// </summary>
        private void dataGridView1_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0 && dataGridView1[e.ColumnIndex, e.RowIndex].Selected)
            {
                Point pt = e.Location;
                int width = dataGridView1[e.ColumnIndex, e.RowIndex].Size.Width
                    - dataGridView1[e.ColumnIndex, e.RowIndex].Size.Height;
                if ((pt.X > width) != this.onButton)
                {
                    this.dataGridView1.InvalidateCell(dataGridView1[e.ColumnIndex, e.RowIndex]);
                }
            }
        }
        #endregion
    }
}
