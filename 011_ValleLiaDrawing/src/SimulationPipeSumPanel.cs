/*
 * Shows the five drag slots of a lifting-height set in two grids and keeps a pressure sum and a
 * lifting height in step with them. The first three slots go into the machine grid and the last
 * two into the other grid. Grid edits, Delete presses, the right-click calculation dialog and the
 * add button all end in UpdateSum. UpdateSum writes every row back into the set by position, adds
 * the drag of each named row to the set's own total, updates the labels and raises DataChanged.
 * Most edit paths also mark the document's calculations dirty. A painted button on the selected
 * name cell hands that cell to the simulation panel as a pick target.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Math;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Drawing
{
	/// <summary>
	/// SimulationPipeSumPanel の概要の説明です。
	/// </summary>
	public class SimulationPipeSumPanel : System.Windows.Forms.UserControl
	{
		#region Fields

		/// <summary>
		/// Can be null while the constructor runs, so each dirty-marking call checks it first.
		/// </summary>
		private Document	document										= null;				// ドキュメント

		/// <summary>
		/// Source and destination of all five rows: index 0-2 map to the machine grid and 3-4 to
		/// the other grid. UpdateSum and the handlers call get_Machine on it without a null check.
		/// </summary>
		private LiftingHeightSet	set										= null;				// 水頭の設定
		/// <summary>
		/// The set's own drag total from GetAllDrag, before any grid rows are added.
		/// </summary>
		private double subTotal												= 0.0;
		/// <summary>
		/// The subtotal plus the drag of every row whose name is not empty.
		/// </summary>
		private double sum													= 0.0;
		/// <summary>
		/// Allowance × sum / 9.81, rounded with Calc.Round to 2, recomputed by every UpdateSum.
		/// </summary>
		private double liftingHeight										= 0.0;

		/// <summary>
		/// The drag cell a CalculateDialog was opened for, so its Selected callback knows where to
		/// write the result.
		/// </summary>
		private System.Windows.Forms.DataGridViewCell		calculateCell	= null;				// 計算式入力用 DataGridView のセル

		#endregion

		private System.Windows.Forms.Label labelSum;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.ValueBox textBoxWithUnit;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.Label label4;
		private ValleLia.Forms.Controls.DataGridView dataGridViewMachine;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label labelSum1;
		private System.Windows.Forms.Label labelSumTitle1;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private ValleLia.Forms.Controls.DataGridView dataGridViewOther;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
		private ValleLia.Forms.Controls.FlatButton flatButtonLiftingHeight;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Constructor

		/// <summary>
		/// Builds the controls, lines up two header labels with the value columns, and loads the
		/// set. It then applies unfocused selection colours.
		/// </summary>
		public SimulationPipeSumPanel(Document document, LiftingHeightSet set)
		{
			try
			{

			// Suppresses dataGridView_CellValueChanged while the rows are first filled, so loading
			// does not write names back or mark the document dirty.
			this.initializing							= true;
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			this.InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);

			//...すべて量のラベルを揃える
			{
			Point pt									= this.label6.Location;
			Point ptItemDataGrid						= this.dataGridViewMachine.Location;
			// The grid's right edge minus the value column's width is that column's left edge. For
			// example, grid X 10, width 200 and column width 60 put the label at X 150.
			int left									= ptItemDataGrid.X - this.Column2.Width;
			int width									= this.dataGridViewMachine.Width + left;

			Point pt1									= new Point(width, pt.Y);
			this.label6.Location						= pt1;
			}

			{
			// Same alignment for the other grid's header label; it also subtracts Column2's width.
			Point ptOthr								= this.label9.Location;
			Point ptOtherDataGrid						= this.dataGridViewOther.Location;
			int left									= ptOtherDataGrid.X - this.Column2.Width;
			int width									= this.dataGridViewOther.Width + left;
			Point pt1									= new Point(width, ptOthr.Y);
			this.label9.Location						= pt1;
			}

			//...水頭
			this.LiftingHeightSet						= set;

			//...ドキュメント
			this.document								= document;

			// Leave first hides the selection in both grids by setting it to their background
			// colours. Enter then re-highlights only a grid that already has focus.
			this.SimulationPipeSumPanel_Leave(null, null);
			this.SimulationPipeSumPanel_Enter(null, null);
			this.initializing							= false;
			}
			catch
			{
				// Releases the partly built control before the exception goes on to the caller.
				Dispose();
				throw;
			}
		}

		#endregion

		#region Cleaning Up Resources

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit Dispose, not from a finalizer.
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region プロパティ・インデクサ

		/// <summary>
		/// Write-only. It stores the subtotal and shows it with thousands separators and two
		/// decimals, e.g. 1234.5 gives "1,234.50 kPa".
		/// </summary>
		public double SubTotal
		{
			set
			{
				this.subTotal										= value;
				this.labelSum1.Text									= string.Format("{0:#,##0.00} kPa", value);
			}
		}

		// プロジェクトデータ追加対応
		public string get_MachineName(int no)
		{
			// An index outside the current rows, or a null cell, gives an empty name rather than
			// an exception.
			if (no >= 0 && no < this.dataGridViewMachine.Rows.Count)
			{
				if (this.dataGridViewMachine.Rows[no].Cells[0].Value == null)
				{
					return "";
				}

				return this.dataGridViewMachine.Rows[no].Cells[0].Value.ToString();
			}

			return "";
		}

		// プロジェクトデータ追加対応
		public void set_MachineName(int no, string value)
		{
			if (no >= 0 && no < this.dataGridViewMachine.Rows.Count)
			{
				this.dataGridViewMachine.Rows[no].Cells[0].Value = value;
			}
		}

		// プロジェクトデータ追加対応
		public double get_MachineDrag(int no)
		{
			if (no >= 0 && no < this.dataGridViewMachine.Rows.Count)
			{
				if (this.dataGridViewMachine.Rows[no].Cells[1].Value == null)
				{
					return 0.0;
				}
				return StringConvert.ToDouble(this.dataGridViewMachine.Rows[no].Cells[1].Value.ToString());
			}
			return 0.0;
		}

		// プロジェクトデータ追加対応
		public void set_MachineDrag(int no, double value)
		{
			// Indexes outside the grid are ignored silently, as with the other setters here.
			if (no >= 0 && no < this.dataGridViewMachine.Rows.Count)
			{
				this.dataGridViewMachine.Rows[no].Cells[1].Value = value;
			}
		}

		/// <summary>
		/// Counts the rows in the machine grid, which the setter fills with three; users cannot add
		/// or delete rows.
		/// </summary>
		public int MachineCount
		{
			get{return this.dataGridViewMachine.Rows.Count;}
		}

		/// <summary>
		/// Reads the other grid by its own row index 0-1, which UpdateSum maps to set slots 3-4.
		/// </summary>
		public string get_OtherName(int no)
		{
			if((no >= 0) && (no < this.dataGridViewOther.Rows.Count))
			{
				if(this.dataGridViewOther.Rows[no].Cells[0].Value == null)
				{
					return "";
				}

				return this.dataGridViewOther.Rows[no].Cells[0].Value.ToString();
			}

			return "";
		}

		public void set_OtherName(int no, string value)
		{
			if((no >= 0) && (no < this.dataGridViewOther.Rows.Count))
			{
				this.dataGridViewOther.Rows[no].Cells[0].Value		= value;
			}
		}

		/// <summary>
		/// IndexerName exposes this indexer under the name OtherDrag. It reads and writes the drag
		/// column of the other grid, with the same range and null rules as get_MachineDrag.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OtherDrag")]
		public double this[int no]
		{
			get
			{
				if((no >= 0) && (no < this.dataGridViewOther.Rows.Count))
				{
					if(this.dataGridViewOther.Rows[no].Cells[1].Value == null)
					{
						return 0.0;
					}
					return StringConvert.ToDouble(this.dataGridViewOther.Rows[no].Cells[1].Value.ToString());
				}
				return 0.0;
			}

			set
			{
				if((no >= 0) && (no < this.dataGridViewOther.Rows.Count))
				{
					this.dataGridViewOther.Rows[no].Cells[1].Value	= value;
				}
			}
		}

		public int OtherCount
		{
			get{return this.dataGridViewOther.Rows.Count;}
		}

		/// <summary>
		/// Only valid after an UpdateSum; nothing else assigns it.
		/// </summary>
		public double LiftingHeight
		{
			get	{ return this.liftingHeight; }
		}

		/// <summary>
		/// Write-only. It stores the grand total and formats it into labelSum the same way SubTotal
		/// does.
		/// </summary>
		public double Sum
		{
			set
			{
				this.sum										= value;
				this.labelSum.Text								= string.Format("{0:#,##0.00} kPa", value);
			}
		}

		/// <summary>
		/// Replaces the set and rebuilds both grids from it. It then refreshes the allowance box
		/// and recomputes everything through UpdateSum.
		/// </summary>
		public LiftingHeightSet LiftingHeightSet
		{
			set
			{
				this.set															= value;
				// Both grids are cleared so the loop always ends with exactly three machine rows
				// and two other rows.
				this.dataGridViewMachine.Rows.Clear();
				this.dataGridViewOther.Rows.Clear();
				CalcMachineData machine												= null;
				int no																= 0;
				do
				{
					machine															= this.set.get_Machine(no);
					// Slots 0-2 go to the machine grid and slots 3-4 to the other grid. A null
					// slot still adds a blank row so the row positions keep matching the slot
					// numbers.
					if(no < 3)									// １行目～３行目
					{
						if(machine != null)
						{
							// A zero drag is shown as an empty cell rather than "0".
							if(machine.Drag == 0.0)
							{
								dataGridViewMachine.Rows.Add(new object[]{machine.Name, ""});
							}
							else
							{
								dataGridViewMachine.Rows.Add(new object[]{machine.Name, machine.Drag});
							}
						}
						else
						{
							dataGridViewMachine.Rows.Add(new object[]{"", ""});
						}
					}
					else													// ４行目・５行目
					{
						if(machine != null)
						{
							if(machine.Drag == 0.0)
							{
								dataGridViewOther.Rows.Add(new object[]{machine.Name, ""});
							}
							else
							{
								dataGridViewOther.Rows.Add(new object[]{machine.Name, machine.Drag});
							}
						}
						else
						{
							dataGridViewOther.Rows.Add(new object[]{"", ""});
						}
					}
					no++;
				} while(no < 5);

				// Shows the set's allowance. UpdateSum multiplies by this value when it derives
				// the lifting height.
				this.textBoxWithUnit.ValueDouble					= this.set.Allowance;
				this.UpdateSum();
			}
		}
		#endregion

		#region イベントハンドラ・イベント

		// プロジェクトデータ追加対応
		private System.EventHandler onDataChanged;
		/// <summary>
		/// Explicit accessors over a private delegate. OnDataChanged fires it from the end of every
		/// UpdateSum.
		/// </summary>
		public event System.EventHandler DataChanged
		{
			add { this.onDataChanged += value; }
			remove { this.onDataChanged -= value; }
		}
		/// <summary>
		/// Passes null as the event arguments; handlers should not rely on e.
		/// </summary>
		protected void OnDataChanged(EventArgs e)
		{
			if (this.onDataChanged != null)
			{
				this.onDataChanged(this, e);
			}
		}
		#endregion

		#region パブリックメソッド

		/// <summary>
		/// Recomputes the totals from the grids and copies every row back into the set by position.
		/// It then raises DataChanged.
		/// </summary>
		public void UpdateSum()
		{
			// Commits any cell still being edited, so the reads below see the typed value and not
			// the value from before the edit.
			this.dataGridViewMachine.EndEdit();
			this.dataGridViewOther.EndEdit();
			// Read before the loops below write the grid rows into the set.
			SubTotal															= this.set.GetAllDrag();

			// For example, subtotal 12.5 with machine rows (A, 3.0) and ("", 5.0) and other row
			// (B, 1.5) gives 12.5 + 3.0 + 1.5 = 17.0.
			double sum															= subTotal;
			for(int no = 0; no < 3; no++)										// １行目～３行目
			{
				this.set.get_Machine(no).Name									= get_MachineName(no);	// プロジェクトデータ追加対応
				this.set.get_Machine(no).Drag									= get_MachineDrag(no);	// プロジェクトデータ追加対応
				// A row counts toward the sum only if it has a name. Its drag is still stored in
				// the set even when the name is blank.
				if(!string.IsNullOrEmpty(get_MachineName(no)))
				{
				sum																= get_MachineDrag(no) + sum;
				}
			}

			// The other grid's rows 0-1 are stored in set slots 3-4, matching how the
			// LiftingHeightSet setter loaded them.
			for(int no = 0; no < 2; no++)										// ４行目・５行目
			{
				this.set.get_Machine(no + 3).Name								= get_OtherName(no);
				this.set.get_Machine(no + 3).Drag								= this[no];
				if(!string.IsNullOrEmpty(get_OtherName(no)))
				{
				sum																= this[no] + sum;
				}
			}
			Sum																	= sum;
			// For example, allowance 1.2 and sum 17.0 give 20.4 / 9.81 ≈ 2.0795 before Calc.Round
			// with 2.
			this.liftingHeight													= Calc.Round(this.textBoxWithUnit.ValueDouble * sum / 9.81, 2);

			OnDataChanged(null);
		}

		/// <summary>
		/// Result callback of the CalculateDialog opened by a right-click. An empty result, or a
		/// cell no longer attached to a grid, changes nothing.
		/// </summary>
		private void CalculateDialog_Selected(object sender, SelectedValueEventArgs e)
		{
			if(this.calculateCell != null)
			{
				if(!string.IsNullOrEmpty(e.Value) && (this.calculateCell.DataGridView != null))
				{
					this.calculateCell.Value										= e.Value;

					// Focus goes back to the grid only when the edited cell is in its last row.
					int no															= this.calculateCell.DataGridView.Rows.Count-1;
					if(this.calculateCell.RowIndex == no)
					{
						this.calculateCell.DataGridView.Focus();
					}
					// Recomputes the totals after the value is written, then marks the document
					// dirty.
					UpdateSum();
					if(this.document != null)
					{
						this.document.SetDirtyOfCalculations();
					}
				}
			}
		}

		/// <summary>
		/// Each text change stores the allowance in the set and recomputes the lifting height at
		/// once.
		/// </summary>
		private void textBoxWithUnit_TextChanged(object sender, System.EventArgs e)
		{
			this.set.Allowance													= this.textBoxWithUnit.ValueDouble;
			UpdateSum();
			if(this.document != null)
			{
				this.document.SetDirtyOfCalculations();
			}
		}

		#endregion

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationPipeSumPanel));
			this.labelSum = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxWithUnit = new ValleLia.Forms.Controls.ValueBox();
			this.label1 = new System.Windows.Forms.Label();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.label4 = new System.Windows.Forms.Label();
			this.dataGridViewMachine = new ValleLia.Forms.Controls.DataGridView();
			this.label3 = new System.Windows.Forms.Label();
			this.labelSum1 = new System.Windows.Forms.Label();
			this.labelSumTitle1 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.dataGridViewOther = new ValleLia.Forms.Controls.DataGridView();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.flatButtonLiftingHeight = new ValleLia.Forms.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewMachine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewOther)).BeginInit();
			this.SuspendLayout();
			// 
			// labelSum
			// 
			resources.ApplyResources(this.labelSum, "labelSum");
			this.labelSum.Name = "labelSum";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.Color.AliceBlue;
			this.label2.Name = "label2";
			// 
			// textBoxWithUnit
			// 
			resources.ApplyResources(this.textBoxWithUnit, "textBoxWithUnit");
			this.textBoxWithUnit.BoxOnly = true;
			this.textBoxWithUnit.DropDownMaximumHeight = 200;
			this.textBoxWithUnit.ItemHeight = 11;
			this.textBoxWithUnit.Name = "textBoxWithUnit";
			this.textBoxWithUnit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.textBoxWithUnit.ValueType = ValleLia.Forms.Controls.ValueType.None;
			this.textBoxWithUnit.TextChanged += new System.EventHandler(this.textBoxWithUnit_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BackColor = System.Drawing.SystemColors.ControlText;
			this.label4.Name = "label4";
			// 
			// dataGridViewMachine
			// 
			resources.ApplyResources(this.dataGridViewMachine, "dataGridViewMachine");
			this.dataGridViewMachine.AllowUserToAddRows = false;
			this.dataGridViewMachine.AllowUserToDeleteRows = false;
			this.dataGridViewMachine.AllowUserToResizeColumns = false;
			this.dataGridViewMachine.AllowUserToResizeRows = false;
			this.dataGridViewMachine.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewMachine.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridViewMachine.ColumnHeadersVisible = false;
			this.dataGridViewMachine.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.Column2});
			this.dataGridViewMachine.DisplayDisabled = false;
			this.dataGridViewMachine.MultiSelect = false;
			this.dataGridViewMachine.Name = "dataGridViewMachine";
			this.dataGridViewMachine.RowHeadersVisible = false;
			this.dataGridViewMachine.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
			this.dataGridViewMachine.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEnter);
			this.dataGridViewMachine.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseClick);
			this.dataGridViewMachine.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
			this.dataGridViewMachine.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellMouseLeave);
			this.dataGridViewMachine.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseMove);
			this.dataGridViewMachine.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseUp);
			this.dataGridViewMachine.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
			this.dataGridViewMachine.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
			this.dataGridViewMachine.Enter += new System.EventHandler(this.dataGridView_Enter);
			this.dataGridViewMachine.Leave += new System.EventHandler(this.dataGridView_Enter);
			this.dataGridViewMachine.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.dataGridView_PreviewKeyDown);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.SystemColors.ControlText;
			this.label3.Name = "label3";
			// 
			// labelSum1
			// 
			resources.ApplyResources(this.labelSum1, "labelSum1");
			this.labelSum1.Name = "labelSum1";
			// 
			// labelSumTitle1
			// 
			resources.ApplyResources(this.labelSumTitle1, "labelSumTitle1");
			this.labelSumTitle1.Name = "labelSumTitle1";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.BackColor = System.Drawing.Color.AliceBlue;
			this.label11.Name = "label11";
			// 
			// dataGridViewOther
			// 
			resources.ApplyResources(this.dataGridViewOther, "dataGridViewOther");
			this.dataGridViewOther.AllowUserToAddRows = false;
			this.dataGridViewOther.AllowUserToDeleteRows = false;
			this.dataGridViewOther.AllowUserToResizeColumns = false;
			this.dataGridViewOther.AllowUserToResizeRows = false;
			this.dataGridViewOther.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewOther.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridViewOther.ColumnHeadersVisible = false;
			this.dataGridViewOther.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column3,
			this.Column4});
			this.dataGridViewOther.DisplayDisabled = false;
			this.dataGridViewOther.MultiSelect = false;
			this.dataGridViewOther.Name = "dataGridViewOther";
			this.dataGridViewOther.RowHeadersVisible = false;
			this.dataGridViewOther.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
			this.dataGridViewOther.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEnter);
			this.dataGridViewOther.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseClick);
			this.dataGridViewOther.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
			this.dataGridViewOther.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellMouseLeave);
			this.dataGridViewOther.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseMove);
			this.dataGridViewOther.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseUp);
			this.dataGridViewOther.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
			this.dataGridViewOther.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
			this.dataGridViewOther.Enter += new System.EventHandler(this.dataGridView_Enter);
			this.dataGridViewOther.Leave += new System.EventHandler(this.dataGridView_Enter);
			this.dataGridViewOther.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.dataGridView_PreviewKeyDown);
			// 
			// Column3
			// 
			this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			// 
			// Column4
			// 
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			// 
			// flatButtonLiftingHeight
			// 
			resources.ApplyResources(this.flatButtonLiftingHeight, "flatButtonLiftingHeight");
			this.flatButtonLiftingHeight.FlatStyle = false;
			this.flatButtonLiftingHeight.Name = "flatButtonLiftingHeight";
			this.flatButtonLiftingHeight.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonLiftingHeight.ButtonClick += new System.EventHandler(this.flatButtonLiftingHeight_ButtonClick);
			// 
			// SimulationPipeSumPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.flatButtonLiftingHeight);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.dataGridViewOther);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.labelSum1);
			this.Controls.Add(this.labelSumTitle1);
			this.Controls.Add(this.labelSum);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxWithUnit);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.dataGridViewMachine);
			this.Name = "SimulationPipeSumPanel";
			this.Enter += new System.EventHandler(this.SimulationPipeSumPanel_Enter);
			this.Leave += new System.EventHandler(this.SimulationPipeSumPanel_Leave);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewMachine)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewOther)).EndInit();
			this.ResumeLayout(false);

		}

		#region コールバック

		/// <summary>
		/// Set on mouse-down when the click moves the selection to another cell. It keeps that
		/// first click from drawing the button as pushed or firing it on mouse-up.
		/// </summary>
		private bool selChangeClick					= false;
		/// <summary>
		/// Whether the last paint of a selected name cell found the pointer over its button. Mouse
		/// move and leave compare against it to decide on a repaint.
		/// </summary>
		private bool onButton						= false;

		#region dataGridViewMachine

		private bool selChangeClickDiffuser			= false;
		private bool onButtonDiffuser				= false;
		/// <summary>
		/// True only while the constructor fills the grids; it gates dataGridView_CellValueChanged.
		/// </summary>
		private bool initializing;

		/// <summary>
		/// Shared by both grids. It writes the edited name or drag into get_Machine(e.RowIndex) and
		/// then calls UpdateSum, which rewrites every slot from the grids.
		/// </summary>
		private void dataGridView_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView dataGridView						= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				// A null cell clears the name to empty or the drag to 0.0.
				if(e.ColumnIndex == 0)
				{
					if ((e.RowIndex >= 0) && (e.RowIndex < dataGridView.Rows.Count) &&
						(dataGridView.Rows[e.RowIndex].Cells[0].Value != null))
					{
						this.set.get_Machine(e.RowIndex).Name			= dataGridView.Rows[e.RowIndex].Cells[0].Value.ToString();
					}
					else
					{
						this.set.get_Machine(e.RowIndex).Name			= string.Empty;
					}
				}
				else if(e.ColumnIndex == 1)
				{
					if ((e.RowIndex >= 0) && (e.RowIndex < dataGridView.Rows.Count) &&
						(dataGridView.Rows[e.RowIndex].Cells[1].Value != null))
					{
						this.set.get_Machine(e.RowIndex).Drag			= StringConvert.ToDouble(dataGridView.Rows[e.RowIndex].Cells[1].Value.ToString());
					}
					else
					{
						this.set.get_Machine(e.RowIndex).Drag			= 0.0;
					}
				}
				// Recompute runs for any column, so the sum and lifting height follow every
				// finished edit.
				this.UpdateSum();
				if(this.document != null)
				{
					this.document.SetDirtyOfCalculations();
				}
			}
		}


		/// <summary>
		/// Delete on a name cell removes the whole row and appends a blank one. The grid keeps its
		/// fixed row count and the rows below move up one slot in the set. Delete on a drag cell
		/// only blanks that cell.
		/// </summary>
		private void dataGridView_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView dataGridView						= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				if(e.KeyCode == Keys.Delete)						// [Delete]
				{
					if((dataGridView.SelectedCells != null) && (dataGridView.SelectedCells.Count > 0))
					{
						//...行を削除
						if(dataGridView.SelectedCells[0].ColumnIndex == 0)
						{
							// Removing before adding keeps the count at three or two. UpdateSum
							// then stores the shifted rows into the set by position.
							dataGridView.Rows.RemoveAt(dataGridView.SelectedCells[0].RowIndex);
							dataGridView.Rows.Add(new object[]{"", ""});
						}
						else
						{
							//...セルを消去
							string	str											= "";
							// An empty string, not null, so get_MachineDrag and the indexer still
							// parse the cell.
							dataGridView.SelectedCells[0].Value					= str;
						}

						//...合計を更新
						UpdateSum();
						if(this.document != null)
						{
							this.document.SetDirtyOfCalculations();
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns the IME off on the drag column so only direct numeric input goes in, and leaves it
		/// alone on the name column.
		/// </summary>
		private void dataGridView_CellEnter(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView dataGridView						= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				if(e.ColumnIndex == 1)
				{
					dataGridView.ImeMode										= ImeMode.Off;
				}
				else
				{
					dataGridView.ImeMode										= ImeMode.NoControl;
				}
			}
		}

		/// <summary>
		/// Right-click on a drag cell opens a new modeless CalculateDialog next to the cell, filled
		/// with the cell's current value.
		/// </summary>
		private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView	dataGridView					= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				if(e.ColumnIndex == 1)
				{
					if(e.RowIndex >= 0)
					{
						if(e.Button == MouseButtons.Right)			// 右クリック
						{
							// The cell rectangle is converted to screen coordinates because the
							// dialog is a separate window placed with GetDropDownBounds.
							Rectangle		rect								= dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
							rect												= dataGridView.RectangleToScreen(rect);

							DataGridViewCell		cell						= dataGridView[e.ColumnIndex, e.RowIndex];

							// Stored before the dialog opens, since CalculateDialog_Selected
							// writes into this field and not into the clicked cell.
							this.calculateCell									= cell;
							cell.Selected										= true;

							CalculateDialog				dlg					= new CalculateDialog();
							if(this.calculateCell.Value != null)
							{
								dlg.Value										= this.calculateCell.Value.ToString();
							}
							//...表示位置を決定
							Rectangle	bounds									= ValleLia.Forms.ControlPaint.GetDropDownBounds(rect, dlg.Size);

							dlg.Bounds											= bounds;
							dlg.Selected										+= new SelectedValueEventHandler(this.CalculateDialog_Selected);
							// Shown with the grid as owner and without waiting. The result arrives
							// later through the Selected handler.
							dlg.Show(dataGridView);
						}
					}
				}
			}
		}

		/// <summary>
		/// Custom paint for the selected name cell. It draws the text narrowed by one square and a
		/// button with the "Dropper" image in that square at the right edge.
		/// </summary>
		private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView	dataGridView					= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				if(e.ColumnIndex == 0)										// 列インデックスが 0
				{
					if(e.RowIndex >= 0)										// 行インデックスが 0 以上
					{
						if((e.State & DataGridViewElementStates.Selected) != 0)
						{
							Color	backColor								= dataGridView.BackgroundColor;

							// Only drawn while the selection is highlighted and the grid has
							// focus. After the Leave colours the selection matches the background,
							// so default painting is used.
							if((dataGridView.DefaultCellStyle.SelectionBackColor != backColor) && dataGridView.Focused)
							{
								//...背景
								Color		foreColor						= e.CellStyle.SelectionForeColor;
								Color		backColor1						= e.CellStyle.SelectionBackColor;
								Rectangle	rect							= e.ClipBounds;

								// Paints the highlighted background over the clip area before
								// drawing the text and button on top of it.
								e.PaintBackground(rect, true);

								//...文字
								rect									= e.CellBounds;
								// The button square is as wide as the row is high. A 120×20 cell
								// leaves 100 pixels for the text.
								int		width							= rect.Width - rect.Height;				// ボタン分少なくする
								rect.Width								= width;
								if(e.Value != null)
								{
									ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, e.Value.ToString(), dataGridView.Font, rect, foreColor);
								}

								//...ボタン位置
								Point	pt									= new Point(rect.Right, rect.Top);
								// The button starts where the narrowed text area ends, e.g. at
								// X+100, and is then made square.
								rect.Location								= pt;

								rect.Width									= rect.Height;
								// Shrinks the square by one pixel on each side, e.g. 20×20 becomes
								// 18×18.
								rect										= Rectangle.Inflate(rect, -1, -1);

								//...マウスカーソル位置チェック
								Point	mousePt								= Control.MousePosition;
								Point	ptOnControl							= dataGridView.PointToClient(mousePt);

								// Control.MousePosition is in screen coordinates, so it is turned
								// into grid coordinates before the hit test.
								bool	checkPt								= rect.Contains(ptOnControl);
								if(checkPt)								// ボタン上
								{
									bool	isButtonDown					= Control.MouseButtons == MouseButtons.Left;
									// Drawn pushed only for a held left button that is not the
									// click that just selected this cell.
									if(isButtonDown && !this.selChangeClick)
									{
										string	img							= "";
										ValleLia.Forms.ControlPaint.DrawButton(e.Graphics, rect, img, backColor1, ValleLia.Forms.ButtonState.Pushed);
									}
									else
									{
										string	img							= "";
										ValleLia.Forms.ControlPaint.DrawButton(e.Graphics, rect, img, backColor1, ValleLia.Forms.ButtonState.OverFlat);
									}
									// Records the hover state for CellMouseMove and
									// CellMouseLeave.
									this.onButton							= true;
								}
								else
								{
									string	img								= "";
									ValleLia.Forms.ControlPaint.DrawButton(e.Graphics, rect, img, backColor1, ValleLia.Forms.ButtonState.Normal);
									this.onButton							= false;
								}

								string		resName							= "Dropper";
								Image		image							= Application.SmallImages[resName];

								// The image is inset a further two device pixels on every side so
								// it sits inside the button border.
								int			offsetLength					= -Application.DpiHelper.ToDevice(2);	// ちょっと調整
								rect.Inflate(offsetLength, offsetLength);
								e.Graphics.DrawImage(image, rect);

								//...ペイント完了
								e.Handled									= true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Highlights the selection with the system colours and invalidates the grid.
		/// CellPainting's colour test then lets the button show.
		/// </summary>
		private void dataGridView_Enter(object sender, System.EventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView	dataGridView					= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				Color	backColor1											= SystemColors.Highlight;
				dataGridView.DefaultCellStyle.SelectionBackColor			= backColor1;
				Color	foreColor1											= SystemColors.HighlightText;
				dataGridView.DefaultCellStyle.SelectionForeColor			= foreColor1;

				dataGridView.Invalidate();
			}
		}

		/// <summary>
		/// Hides the selection by giving it the machine grid's background and text colours,
		/// whichever grid raised the event.
		/// </summary>
		private void dataGridView_Leave(object sender, System.EventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView	dataGridView					= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				Color	backColor1											= this.dataGridViewMachine.BackgroundColor;
				dataGridView.DefaultCellStyle.SelectionBackColor			= backColor1;
				Color	foreColor1											= this.dataGridViewMachine.ForeColor;
				dataGridView.DefaultCellStyle.SelectionForeColor			= foreColor1;
			}
		}

		/// <summary>
		/// Copies a changed name into set slot e.RowIndex and marks the document dirty. Drag
		/// changes and the sum are left to CellEndEdit and UpdateSum.
		/// </summary>
		private void dataGridView_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Skipped during construction so the initial Rows.Add calls do not write back into the
			// set.
			if(!this.initializing)
			{
				ValleLia.Forms.Controls.DataGridView	dataGridView			= sender as ValleLia.Forms.Controls.DataGridView;
				if((dataGridView != null) && (dataGridView.Rows[e.RowIndex].Cells[0].Value != null))
				{
					if((e.ColumnIndex == 0) && (this.set != null))
					{
						if((e.RowIndex >= 0) && (e.RowIndex < dataGridView.Rows.Count) &&
							(dataGridView.Rows[e.RowIndex].Cells[0].Value != null))
						{
							this.set.get_Machine(e.RowIndex).Name		= dataGridView.Rows[e.RowIndex].Cells[0].Value.ToString();
						}
						else
						{
							this.set.get_Machine(e.RowIndex).Name		= string.Empty;
						}
						if(this.document != null)
						{
							this.document.SetDirtyOfCalculations();
						}
					}
				}
			}
		}

		/// <summary>
		/// Decides whether this press is also selecting a new cell, which the paint and mouse-up
		/// handlers then treat as "not a button click".
		/// </summary>
		private void dataGridView_CellMouseDown(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView	dataGridView				= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				if(dataGridView.SelectedCells.Count > 0)
				{
					// Negative indices (header or outside a cell) never count as a change. With
					// (0,1) selected, a press on (0,1) gives false and one on (1,0) gives true.
					bool	isRowChanged								= (dataGridView.SelectedCells[0].RowIndex != e.RowIndex) && (e.RowIndex >= 0);
					bool	isColumnChanged								= (dataGridView.SelectedCells[0].ColumnIndex != e.ColumnIndex) && (e.ColumnIndex >= 0);

					this.selChangeClick									= isRowChanged || isColumnChanged;
				}
				else
				{
					// Nothing selected means this press makes the selection, so it is treated as a
					// selecting click.
					this.selChangeClick									= true;
				}
			}
		}

		/// <summary>
		/// A release on the button of an already selected name cell starts the pick command and
		/// hands the cell to the simulation panel.
		/// </summary>
		private void dataGridView_CellMouseUp(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView	dataGridView				= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				//...カレントセル取得
				if(!this.selChangeClick)							// セル選択変更時クリックではない
				{
					if(e.ColumnIndex == 0)								// 列インデックスが 0
					{
						if(e.RowIndex >= 0)								// 行インデックスが 0 以上
						{
							DataGridViewCell	cell						= dataGridView[e.ColumnIndex, e.RowIndex];

							//...現在セルか判定
							if(cell.Selected)								// 現在セル
							{
								//...カレント取得
								if((cell.State & DataGridViewElementStates.Selected) != 0)
								{
									Rectangle	cellRect					= dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
									// The button area is a row-height square at the cell's right
									// edge, the same square CellPainting draws.
									int			left						= cellRect.Right - cellRect.Height;		// ボタン分減らす
									Rectangle	rect						= new Rectangle(left, 1, cellRect.Height, cellRect.Height);

									//...ボタン判定
									Rectangle	bufRect						= rect;
									// e.X and e.Y are relative to the cell, so they are tested
									// against this square.
									if(bufRect.Contains(e.X, e.Y))						// ボタン内
									{
										Document document					= this.document;
										if(document != null)
										{
											// The command is sent first and the target cell is set
											// afterwards, then focus moves to the main form.
											document.OnCommand("Cmd.Facility.CalcSpuit");
											this.document.SimulationPanel.SimulationSetSpuitCell(cell);
											Application.MainForm.Focus();
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Repaints the cell only when the last paint showed the pointer over the button, so the
		/// hover look is cleared.
		/// </summary>
		private void dataGridView_CellMouseLeave(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView	dataGridView				= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				if(this.onButton)
				{
					dataGridView.InvalidateCell(e.ColumnIndex, e.RowIndex);
				}
			}
		}

		/// <summary>
		/// Repaints a selected name cell only when the pointer crosses the button edge, not on
		/// every move.
		/// </summary>
		private void dataGridView_CellMouseMove(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView	dataGridView					= sender as ValleLia.Forms.Controls.DataGridView;
			if(dataGridView != null)
			{
				if(e.ColumnIndex == 0)									// 列インデックスが 0
				{
					if(e.RowIndex >= 0)									// 行インデックスが 0 以上
					{
						if(dataGridView[e.ColumnIndex, e.RowIndex].Selected)		// 現在行
						{
							Point			pt									= e.Location;
							Size			size								= dataGridView[e.ColumnIndex, e.RowIndex].Size;

							int				left								= size.Width - size.Height;		// ボタン分減らす
							// With width 120 and height 20, the edge is 100. Moving from X 95 to
							// 105 while onButton is false repaints once, and that paint sets
							// onButton true.
							if((pt.X > left) != this.onButton)				// 不在からボタンへ移動
							{
								dataGridView.InvalidateCell(dataGridView[e.ColumnIndex, e.RowIndex]);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Highlights the selection only in a grid that holds focus when the panel is entered.
		/// </summary>
		private void SimulationPipeSumPanel_Enter(object sender, System.EventArgs e)
		{
			if(this.dataGridViewMachine.Focused)
			{
				Color	backColor1											= SystemColors.Highlight;
				this.dataGridViewMachine.DefaultCellStyle.SelectionBackColor	= backColor1;
				Color	foreColor1											= SystemColors.HighlightText;
				this.dataGridViewMachine.DefaultCellStyle.SelectionForeColor	= foreColor1;
			}
			if(this.dataGridViewOther.Focused)
			{
				Color	backColor1											= SystemColors.Highlight;
				this.dataGridViewOther.DefaultCellStyle.SelectionBackColor	= backColor1;
				Color	foreColor1											= SystemColors.HighlightText;
				this.dataGridViewOther.DefaultCellStyle.SelectionForeColor	= foreColor1;
			}
		}

		/// <summary>
		/// Sets both grids' selection colours to their own background and text colours, so no
		/// highlight shows while focus is elsewhere.
		/// </summary>
		private void SimulationPipeSumPanel_Leave(object sender, System.EventArgs e)
		{
			Color	backColor1												= this.dataGridViewMachine.BackgroundColor;
			this.dataGridViewMachine.DefaultCellStyle.SelectionBackColor	= backColor1;
			Color	foreColor1												= this.dataGridViewMachine.ForeColor;
			this.dataGridViewMachine.DefaultCellStyle.SelectionForeColor	= foreColor1;

			backColor1														= this.dataGridViewOther.BackgroundColor;
			this.dataGridViewOther.DefaultCellStyle.SelectionBackColor		= backColor1;
			foreColor1														= this.dataGridViewOther.ForeColor;
			this.dataGridViewOther.DefaultCellStyle.SelectionForeColor		= foreColor1;
		}

		#endregion

		#region dataGridViewOther

		/// <summary>
		/// Opens the add dialog modally. On OK its name and pressure go into the first other-grid
		/// row with an empty name.
		/// </summary>
		private void flatButtonLiftingHeight_ButtonClick(object sender, System.EventArgs e)
		{
			SimulationAddLiftingHeightDialog		dlg								= new SimulationAddLiftingHeightDialog();
			if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK)
			{
				int no																= 0;
				for(no = 0; no < this.dataGridViewOther.RowCount; no++)
				{
					DataGridViewCell cell												= this.dataGridViewOther.Rows[no].Cells[0];
					// If every row before the last has a name, the last row is overwritten. With
					// both rows named, row 1 is replaced.
					if ((cell.Value == null) || (string.IsNullOrEmpty(cell.Value.ToString())) ||
						(no == this.dataGridViewOther.RowCount - 1))
					{
						this.dataGridViewOther.Rows[no].Cells[0].Value					= dlg.Name;
						this.dataGridViewOther.Rows[no].Cells[1].Value					= dlg.Pressure;
						// Recomputes the totals, so the new entry counts as soon as it has a
						// non-empty name.
						UpdateSum();
						break;
					}
				}
			}
		}

		#endregion

		#endregion
	}
}
