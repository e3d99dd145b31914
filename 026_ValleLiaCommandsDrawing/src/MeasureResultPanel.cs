/*
 * Displays measurement results as rows in a read-only grid. Each row can hold 2D and 3D lengths
 * and angles, point coordinates, or directional components, and two text boxes show the totals of
 * the 2D and 3D length columns. Callers add rows through the AddData overloads and AddDataLine and
 * remove them through RemoveData or ClearData; adding or removing length rows recomputes both
 * totals through SetSum. The radio-button pairs decide which column groups, which total box and
 * whether "FirstPoint" rows are shown. Clicking a cell or a total copies its value to the
 * clipboard, and the three mode flags are loaded from and saved to application parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ValleLia.Primitives;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// MeasureResultPanel　の概要の説明です。
	/// </summary>
	public class MeasureResultPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		#region -- UI部品 --
		/// <summary>
		/// Grid columns are addressed by index in AddRange order, not by field name: 0 and 1 hold
		/// the 2D length and angle, 2 and 3 the 3D length and angle, 4 to 6 the point X, Y and Z,
		/// and 7 to 9 the x, y and z components. Column7 therefore sits at index 3.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxSum2D;
		private System.Windows.Forms.RadioButton radioButton3D;
		private System.Windows.Forms.RadioButton radioButton2D;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxSum3D;
		private ValleLia.Forms.Controls.FlatButton buttonReset;
		private ValleLia.Forms.Controls.FlatButton buttonDlg;
		private System.Windows.Forms.RadioButton radioButtonDistance;
		private System.Windows.Forms.RadioButton radioButtonCoordinate;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column7;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column8;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column9;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column10;
		private System.Windows.Forms.CheckBox checkBoxCopyToClipboard;
		private System.Windows.Forms.Panel panelSelectDistanceCoodinate;
		private System.Windows.Forms.Panel panelSelect2D3D;
		#endregion // -- UI部品 --

		#region -- イベント --
		/// <summary>
		/// ResetChanged is raised after the Reset button empties the grid, and ModeChanged is
		/// raised with null sender and args after any radio-button change.
		/// </summary>
		public event System.EventHandler ResetChanged;
		public event System.EventHandler ModeChanged;
		#endregion // -- イベント --

		#region -- プライベートフィールド --
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Only SetTwoLineMode sets isTwoLineMode; while it is true, 2D is forced and the 2D/3D
		/// radios are disabled. is2DModeBackup keeps the user's own 2D choice so it can be restored
		/// and saved.
		/// </summary>
		bool isTwoLineMode = false;
		bool is2DModeBackup;
		#endregion // -- プライベートフィールド --

		#region -- 初期化 --
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MeasureResultPanel()
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				this.Text = "測定結果";

				// Every radio combination leaves exactly five columns visible (one length/angle
				// pair plus one group of three), so each column gets a fifth of the grid width
				// minus one; a 500-pixel grid gives 99 per column.
				for (int i = 0; i < dataGridView1.ColumnCount; i++)
				{
					int w = (dataGridView1.Width / 5) - 1;
					dataGridView1.Columns[i].Width = w;
				}
			}
			catch
			{
				// A control that fails partway through construction is disposed before the
				// exception is rethrown with its original stack.
				this.Dispose();
				throw;
			}
		}

		/// <summary>
		/// リソースの後処理
		/// </summary>
		private void ReleasePanelResource()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		#region Windows フォーム デザイナ生成コード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureResultPanel));
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.textBoxSum2D = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.radioButton3D = new System.Windows.Forms.RadioButton();
			this.radioButton2D = new System.Windows.Forms.RadioButton();
			this.textBoxSum3D = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.buttonReset = new ValleLia.Forms.Controls.FlatButton();
			this.buttonDlg = new ValleLia.Forms.Controls.FlatButton();
			this.radioButtonDistance = new System.Windows.Forms.RadioButton();
			this.radioButtonCoordinate = new System.Windows.Forms.RadioButton();
			this.checkBoxCopyToClipboard = new System.Windows.Forms.CheckBox();
			this.panelSelectDistanceCoodinate = new System.Windows.Forms.Panel();
			this.panelSelect2D3D = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.panelSelectDistanceCoodinate.SuspendLayout();
			this.panelSelect2D3D.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column7,
            this.Column4,
            this.Column5,
            this.Column6,
            this.Column8,
            this.Column9,
            this.Column10});
			this.dataGridView1.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.False;
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.NotSelectColumns = null;
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView1.RowsDownButton = null;
			this.dataGridView1.RowsUpButton = null;
			this.dataGridView1.RowTemplate.Height = 21;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column1.FillWeight = 30F;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.Column2.FillWeight = 30F;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			// 
			// Column3
			// 
			this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column3.FillWeight = 30F;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// 
			// Column7
			// 
			this.Column7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.Column7.FillWeight = 30F;
			resources.ApplyResources(this.Column7, "Column7");
			this.Column7.Name = "Column7";
			this.Column7.ReadOnly = true;
			// 
			// Column4
			// 
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			// 
			// Column5
			// 
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			this.Column5.ReadOnly = true;
			// 
			// Column6
			// 
			resources.ApplyResources(this.Column6, "Column6");
			this.Column6.Name = "Column6";
			this.Column6.ReadOnly = true;
			// 
			// Column8
			// 
			resources.ApplyResources(this.Column8, "Column8");
			this.Column8.Name = "Column8";
			this.Column8.ReadOnly = true;
			// 
			// Column9
			// 
			resources.ApplyResources(this.Column9, "Column9");
			this.Column9.Name = "Column9";
			this.Column9.ReadOnly = true;
			// 
			// Column10
			// 
			resources.ApplyResources(this.Column10, "Column10");
			this.Column10.Name = "Column10";
			this.Column10.ReadOnly = true;
			// 
			// textBoxSum2D
			// 
			resources.ApplyResources(this.textBoxSum2D, "textBoxSum2D");
			this.textBoxSum2D.Name = "textBoxSum2D";
			this.textBoxSum2D.ReadOnly = true;
			this.textBoxSum2D.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxSum2D.Click += new System.EventHandler(this.textBoxSum_Click);
			// 
			// radioButton3D
			// 
			resources.ApplyResources(this.radioButton3D, "radioButton3D");
			this.radioButton3D.Name = "radioButton3D";
			this.radioButton3D.TabStop = true;
			this.radioButton3D.UseVisualStyleBackColor = true;
			this.radioButton3D.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButton2D
			// 
			resources.ApplyResources(this.radioButton2D, "radioButton2D");
			this.radioButton2D.Name = "radioButton2D";
			this.radioButton2D.TabStop = true;
			this.radioButton2D.UseVisualStyleBackColor = true;
			this.radioButton2D.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// textBoxSum3D
			// 
			resources.ApplyResources(this.textBoxSum3D, "textBoxSum3D");
			this.textBoxSum3D.Name = "textBoxSum3D";
			this.textBoxSum3D.ReadOnly = true;
			this.textBoxSum3D.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxSum3D.Click += new System.EventHandler(this.textBoxSum_Click);
			// 
			// buttonReset
			// 
			resources.ApplyResources(this.buttonReset, "buttonReset");
			this.buttonReset.FlatStyle = false;
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
			this.buttonReset.ButtonClick += new System.EventHandler(this.buttonReset_Click);
			// 
			// buttonDlg
			// 
			resources.ApplyResources(this.buttonDlg, "buttonDlg");
			this.buttonDlg.ButtonImageKey = "Cmd.Drawing.MeasureResultPanel.Dlg";
			this.buttonDlg.FlatStyle = false;
			this.buttonDlg.Name = "buttonDlg";
			this.buttonDlg.ShowImage = true;
			this.buttonDlg.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
			this.buttonDlg.ButtonClick += new System.EventHandler(this.buttonDlg_Click);
			// 
			// radioButtonDistance
			// 
			resources.ApplyResources(this.radioButtonDistance, "radioButtonDistance");
			this.radioButtonDistance.Name = "radioButtonDistance";
			this.radioButtonDistance.TabStop = true;
			this.radioButtonDistance.UseVisualStyleBackColor = true;
			this.radioButtonDistance.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonCoordinate
			// 
			resources.ApplyResources(this.radioButtonCoordinate, "radioButtonCoordinate");
			this.radioButtonCoordinate.Name = "radioButtonCoordinate";
			this.radioButtonCoordinate.TabStop = true;
			this.radioButtonCoordinate.UseVisualStyleBackColor = true;
			this.radioButtonCoordinate.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// checkBoxCopyToClipboard
			// 
			resources.ApplyResources(this.checkBoxCopyToClipboard, "checkBoxCopyToClipboard");
			this.checkBoxCopyToClipboard.Name = "checkBoxCopyToClipboard";
			this.checkBoxCopyToClipboard.UseVisualStyleBackColor = true;
			// 
			// panelSelectDistanceCoodinate
			// 
			resources.ApplyResources(this.panelSelectDistanceCoodinate, "panelSelectDistanceCoodinate");
			this.panelSelectDistanceCoodinate.Controls.Add(this.radioButtonDistance);
			this.panelSelectDistanceCoodinate.Controls.Add(this.radioButtonCoordinate);
			this.panelSelectDistanceCoodinate.Name = "panelSelectDistanceCoodinate";
			// 
			// panelSelect2D3D
			// 
			resources.ApplyResources(this.panelSelect2D3D, "panelSelect2D3D");
			this.panelSelect2D3D.Controls.Add(this.radioButton2D);
			this.panelSelect2D3D.Controls.Add(this.radioButton3D);
			this.panelSelect2D3D.Name = "panelSelect2D3D";
			// 
			// MeasureResultPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panelSelect2D3D);
			this.Controls.Add(this.panelSelectDistanceCoodinate);
			this.Controls.Add(this.checkBoxCopyToClipboard);
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.buttonDlg);
			this.Controls.Add(this.textBoxSum3D);
			this.Controls.Add(this.textBoxSum2D);
			this.Controls.Add(this.dataGridView1);
			this.Name = "MeasureResultPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.panelSelectDistanceCoodinate.ResumeLayout(false);
			this.panelSelectDistanceCoodinate.PerformLayout();
			this.panelSelect2D3D.ResumeLayout(false);
			this.panelSelect2D3D.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion // -- 初期化 --

		#region -- パブリックメソッド --
        #region クラス情報
        /// <summary>
        /// The setter writes both radios so they stay opposite. Because the Checked change raises
        /// CheckedChanged, radioButton_CheckedChanged reruns, refreshing column visibility and
        /// raising ModeChanged. GC.KeepAlive keeps the panel reachable until the control access has
        /// finished.
        /// </summary>
        public bool Is2DMode
        {
            get
            {
				bool result = this.radioButton2D.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.radioButton2D.Checked = value;
				this.radioButton3D.Checked = !this.radioButton2D.Checked;
				GC.KeepAlive(this);
			}
        }
        #endregion

        #region クラス情報
        public bool IsDistanceMode
        {
            get
            {
				bool result = this.radioButtonDistance.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.radioButtonDistance.Checked = value;
				this.radioButtonCoordinate.Checked = !this.radioButtonDistance.Checked;
				GC.KeepAlive(this);
			}
        }
        #endregion

        #region クラス情報
        /// <summary>
        /// When true, AddData(MeasureMark) and AddDataLine put each newly added value on the
        /// clipboard.
        /// </summary>
        public bool IsCopyToClipboard
        {
            get
            {
				bool result = this.checkBoxCopyToClipboard.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.checkBoxCopyToClipboard.Checked = value;
				GC.KeepAlive(this);
			}
        }
        #endregion

        #region クラス情報
        /// <summary>
        /// 2Dモードをバックアップした値を取得する
        /// </summary>
        public bool Is2DModeBackup
        {
            get
            {
				return is2DModeBackup;
			}
        }
        #endregion
        #endregion // -- パブリックメソッド --
        /// <summary>
        /// Called after a clicked cell or total has been copied to the clipboard.
        /// </summary>
        protected void DisplayInfomationDialog()
        {
            ValleLia.Forms.InfomationDialog.ShowMessage("測定", "クリックした数値をクリップボードにコピーしました。", null, "CmdPanel.Drawing.MeasureResultPanel.IgnoreMeasureClipCopy", true);
			GC.KeepAlive(this);
		}

		#region メソッド - 必要に応じdataGridView1にデータを挿入する。
		/// <summary>
		/// データを挿入する
		/// </summary>
		/// <param name="measureMark"></param>
		public int AddData(MeasureMark measureMark, Boolean angleSet )
		{
			// The row is created through the point overload with the line's end point and no
			// FirstPoint tag, so it stays visible in every mode. Length columns 0 and 2 are always
			// filled, angle columns only when angleSet is true.
			int result = this.AddData( measureMark.Shape.E, false );
			// ２D距離を表示する。
			this.dataGridView1[0, result].Value = Calc.Round(measureMark.Length2D, 2);
			
			// ３D距離を表示する。
			this.dataGridView1[2, result].Value = Calc.Round(measureMark.Length3D, 2);
			if( angleSet == true )
			{
				// ２D角度を表示する。
				this.dataGridView1[1, result].Value = Calc.Round(measureMark.Angle2D, 2);
				// ３D角度を表示する。
				this.dataGridView1[3, result].Value = Calc.Round(measureMark.Angle3D, 2);
			}

			//２D座標系
			ValleLia.Math.Line ln = measureMark.Shape;
			// L2 serves only to detect a zero-length line; x and y below are made non-negative
			// with Abs, while z keeps its sign.
			double L2 = ln.S.Distance( ln.E );
			double x2D = System.Math.Abs(ValleLia.Math.Point.Valvavan( ln.E - ln.S, measureMark.Vector ));
			ValleLia.Math.Point vecY = measureMark.YVector;
			double y2D = System.Math.Abs(ValleLia.Math.Point.Valvavan( ln.E - ln.S, vecY ));
			double z2D = ValleLia.Math.Point.Valvavan( ln.E - ln.S, measureMark.Normal );
			// For a zero-length line the components are written as plain zeros rather than the
			// computed valvavan products.
			if( !Calc.IsNearZero( L2 ) )
			{
				// ２D, x方向
				this.dataGridView1[7, result].Value = Calc.Round(x2D, 2);
				// ２D, y方向
				this.dataGridView1[8, result].Value = Calc.Round(y2D, 2);
				// ２D, z方向
				this.dataGridView1[9, result].Value = Calc.Round(z2D, 2);
			}
			else
			{
				// ２D, x方向
				this.dataGridView1[7, result].Value = 0.0;
				// ２D, y方向
				this.dataGridView1[8, result].Value = 0.0;
				// ２D, z方向
				this.dataGridView1[9, result].Value = 0.0;
			}
			// SetSum runs after columns 0 and 2 are filled so the totals include this row.
			SetSum();
			// クリップボードに保存
			if( this.IsCopyToClipboard == true )
			{
				// The clipboard gets the length of whichever mode is currently shown.
				if( Is2DMode == true )
					CopyToClipboard( measureMark.Length2D );
				else
					CopyToClipboard( measureMark.Length3D );				
			}
			return result;
		}

		/// <summary>
		/// 座標系表示の時の、行の挿入
		/// </summary>
		/// <param name="pos"></param>
		/// <param name="firstPoint">一線になる最初の点を表す</param>
		public int AddData( ValleLia.Math.Point pos, Boolean firstPoint )
		{
			// The current cell moves to whichever length column is visible (0 in 2D, 2 in 3D),
			// because WinForms throws when CurrentCell is set to a hidden cell.
			int r = this.dataGridView1.Rows.Add();
			if( dataGridView1.Columns[0].Visible == true )
				this.dataGridView1.CurrentCell = this.dataGridView1[0, r];
			else
				this.dataGridView1.CurrentCell = this.dataGridView1[2, r];
			this.dataGridView1[4, r].Value = Calc.Round(pos.X, 2);
			
			this.dataGridView1[5, r].Value = Calc.Round(pos.Y, 2);
			
			this.dataGridView1[6, r].Value = Calc.Round(pos.Z, 2);
			// First-point rows are tagged "FirstPoint" and hidden in distance mode;
			// IsFirstPointData and radioButton_CheckedChanged read the tag. Their length cells
			// stay null, so SetSum skips them, and this overload does not call SetSum itself.
			if (firstPoint)
			{
				string fff = "FirstPoint";
				this.dataGridView1.Rows[r].Tag = fff;
				this.dataGridView1.Rows[r].Visible = !this.IsDistanceMode;
			}	
			GC.KeepAlive(this);
			return r;
		}
		
		/// <summary>
		/// 線専用データ
		/// </summary>
		/// <param name="angleMode"></param>
		/// <param name="length2D"></param>
		/// <param name="angle2D"></param>
		public int AddDataLine( Boolean angleMode, double length2D, double angle2D )
		{
			// The same rounded value goes into both the 2D and 3D columns, so both totals grow by
			// it whatever mode is shown. In angle mode the length cells stay null and the totals
			// do not change.
			int r = this.dataGridView1.Rows.Add();

			if( angleMode == true )
			{
				// Picks the visible angle column for the same hidden-cell reason as the length
				// case below.
				if( dataGridView1.Columns[1].Visible == true )
					this.dataGridView1.CurrentCell = this.dataGridView1[1, r];
				else
					this.dataGridView1.CurrentCell = this.dataGridView1[3, r];
				this.dataGridView1[1, r].Value = Calc.Round(angle2D, 2);
				this.dataGridView1[3, r].Value = Calc.Round(angle2D, 2);
				if (this.IsCopyToClipboard)
				{
					CopyToClipboard(angle2D);
				}
			}
			else
			{
				if( dataGridView1.Columns[0].Visible == true )
					this.dataGridView1.CurrentCell = this.dataGridView1[0, r];
				else
					this.dataGridView1.CurrentCell = this.dataGridView1[2, r];
				this.dataGridView1[0, r].Value = Calc.Round(length2D, 2);
				this.dataGridView1[2, r].Value = Calc.Round(length2D, 2);
				if (this.IsCopyToClipboard)
				{
					CopyToClipboard(length2D);
				}
			}
			SetSum();
			return r;
		}
		
		public bool IsFirstPointData(int index)
		{
			// An index outside the grid returns false instead of throwing.
			if (index >= 0 && index < this.dataGridView1.Rows.Count )
			{
				string fff = this.dataGridView1.Rows[index].Tag as string;
				if (!string.IsNullOrEmpty(fff))
				{
					if (fff == "FirstPoint")
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}
		#endregion

		#region メソッド - dataGridView1からselectedのデータを削除する
		/// <summary>
		/// データを削除する
		/// </summary>
		public void RemoveData(bool multiLine )
		{
			// Removes the last row; an empty grid is left as is.
			if (this.dataGridView1.Rows.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			int findindex = this.dataGridView1.Rows.Count - 1;
			this.dataGridView1.Rows.RemoveAt(findindex);
			if (multiLine == false)
			{
				if (this.dataGridView1.Rows.Count > 0)
				{
					int d3 = this.dataGridView1.Rows.Count - 1;
					// When not multiLine, the new last row is also removed if both its 2D length
					// and 2D angle are null, such as a point row added before a measurement. For
					// example, rows [point, measurement] become empty after one call.
					if (this.dataGridView1[0, d3].Value == null)
					{
						int d2 = this.dataGridView1.Rows.Count - 1;
						if (this.dataGridView1[1, d2].Value == null)
						{
							int d1 = this.dataGridView1.Rows.Count - 1;
							this.dataGridView1.Rows.RemoveAt(d1);
						}
					}
				}
			}
			SetSum();
		}
		
        /// <summary>
        /// The index must be a valid row, or RemoveAt throws. After removal the current cell moves
        /// to the row above, and at index 0 it is left where the grid puts it.
        /// </summary>
        public void RemoveData(int index)
        {
			this.dataGridView1.Rows.RemoveAt(index);
            if (index > 0)
            {
                if (this.dataGridView1.Columns[0].Visible == true)
                    this.dataGridView1.CurrentCell = this.dataGridView1[0, index - 1];
                else
                    this.dataGridView1.CurrentCell = this.dataGridView1[2, index - 1];
            }
            SetSum();
        }
		
		public void ClearData()
		{
			this.dataGridView1.Rows.Clear();
			SetSum();
		}
		#endregion

		/// <summary>
		/// The count includes rows hidden in distance mode; AllowUserToAddRows is false, so no
		/// placeholder row is counted.
		/// </summary>
		public int DataCount()
		{
			int result = this.dataGridView1.RowCount;
			GC.KeepAlive(this);
			return result;
		}
		
		#region メソッド - 1行モード, 2行モードを切り換える
		/// <summary>
		/// Acts only on a change, so a repeated true does not overwrite the backup with the forced
		/// 2D value. Example: a user in 3D calls true, the backup becomes false and 2D is shown; a
		/// later false restores 3D.
		/// </summary>
		public void SetTwoLineMode(bool value)
		{
			if( this.isTwoLineMode != value )
			{
				this.isTwoLineMode = value;
				if (value)
				{
					this.is2DModeBackup = this.Is2DMode;
					this.Is2DMode = true;
				}
				else
				{
					this.Is2DMode = this.Is2DModeBackup;
				}
				this.radioButton2D.Enabled = !value;
				this.radioButton3D.Enabled = !value;
			}
		}
		#endregion

		#region メソッド - パラメータ群の復旧・保存
		/// <summary>
		/// 各パラメータ群の復旧を行います
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Each flag is read with true as the second argument. The backup is synced afterwards
			// so UpdateParameters saves the loaded value if two-line mode starts later.
			string key;
			key = "Cmd.Drawing.MeasureResultPanel.Is2DMode";
			this.Is2DMode = ValleLia.Application.Parameters.GetBoolean(key, true);
			key = "Cmd.Drawing.MeasureResultPanel.IsDistanceMode";
			this.IsDistanceMode = ValleLia.Application.Parameters.GetBoolean(key, true);
			key = "Cmd.Drawing.MeasureResultPanel.IsCopyToClipboard";
			this.IsCopyToClipboard = ValleLia.Application.Parameters.GetBoolean(key, true);
			this.is2DModeBackup = this.Is2DMode;
		}

		/// <summary>
		/// 各パラメータ群の保存を行います
		/// </summary>
		public virtual void UpdateParameters()
		{
			// During two-line mode the user's backed-up choice is saved instead of the forced 2D
			// state.
			bool show;
			if (this.isTwoLineMode)
			{
				show = this.is2DModeBackup;
			}
			else
			{
				show = Is2DMode;
			}
			string key;
			key = "Cmd.Drawing.MeasureResultPanel.Is2DMode";
			ValleLia.Application.Parameters.set_Boolean(key, show);
			key = "Cmd.Drawing.MeasureResultPanel.IsDistanceMode";
			ValleLia.Application.Parameters.set_Boolean(key, this.IsDistanceMode);
			key = "Cmd.Drawing.MeasureResultPanel.IsCopyToClipboard";
			ValleLia.Application.Parameters.set_Boolean(key, this.IsCopyToClipboard);
			GC.KeepAlive( this );
		}
		#endregion // -- パラメータ群の復旧・保存 --

		#region プライベート部

        /// <summary>
        /// Sums columns 0 and 2 over every row, hidden rows included, skipping null cells. The cast
        /// needs each non-null cell to hold a boxed double. For example, 1.25 and 2.5 give a total
        /// of 3.75.
        /// </summary>
        private void SetSum()
        {
			double v = 0.0;
			double val = 0.0;
			for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
			{
				if (this.dataGridView1[0, i].Value != null)
					v += (double)this.dataGridView1[0, i].Value;
				if (this.dataGridView1[2, i].Value != null)
					val += (double)this.dataGridView1[2, i].Value;
			}
			this.textBoxSum2D.ValueDouble = Calc.Round(v, 2);
			this.textBoxSum3D.ValueDouble = Calc.Round(val, 2);
			GC.KeepAlive( this );
        }
		
		/// <summary>
		/// Stores the value both as a double and as fixed-point text. Passing true to SetDataObject
		/// keeps the data after the application exits, and failures are reported through the error
		/// message instead of being thrown.
		/// </summary>
		private void CopyToClipboard(double value)
		{
			try
			{
				System.Windows.Forms.DataObject dat = new System.Windows.Forms.DataObject();
				dat.SetData(value);
				dat.SetText(value.ToString("f"));
				System.Windows.Forms.Clipboard.SetDataObject(dat, true);
			}
			catch (System.Exception)
			{
				ValleLia.Application.Message.Error("クリップボードへの保存に失敗しました");
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Clears the rows and zeros the totals directly instead of calling SetSum, then notifies
		/// listeners.
		/// </summary>
		private void buttonReset_Click(object sender, System.EventArgs e)
		{
			this.dataGridView1.Rows.Clear();
			this.textBoxSum2D.ValueDouble = 0.0;
			this.textBoxSum3D.ValueDouble = 0.0;
			if (this.ResetChanged != null)
				this.ResetChanged(this, e);
		}

		/// <summary>
		/// Header clicks carry index -1 and are excluded, and empty cells are ignored. Any filled
		/// cell is cast to double.
		/// </summary>
		private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if( e.ColumnIndex >=0 && e.RowIndex >= 0 )
			{
				if (this.dataGridView1[e.ColumnIndex, e.RowIndex].Value != null)
				{
					double value = (double)this.dataGridView1[e.ColumnIndex, e.RowIndex].Value;
					CopyToClipboard(value);
					DisplayInfomationDialog();
				}
			}
		}
		#endregion

		#region -- イベントハンドラ --
		/// <summary>
		/// The dialog receives the panel's own grid object and the current modes. Its distance
		/// choice is read back after ModalDialog.Show returns, which reruns the radio handler if
		/// the value changed.
		/// </summary>
		private void buttonDlg_Click(object sender, System.EventArgs e)
		{
			MeasureResultDialog dlg = new MeasureResultDialog();
			ValleLia.Forms.Controls.DataGridView dataGridView = this.dataGridView1;
			dlg.SetData(this.Is2DMode, dataGridView);
			dlg.IsDistanceMode = this.IsDistanceMode;
			ValleLia.Application.ModalDialog.Show(dlg);
			this.IsDistanceMode = dlg.IsDistanceMode;
			GC.KeepAlive( this );
		}
		#endregion

		#region イベントハンドラ
		/// <summary>
		/// 各値が変化した時用(2D・3D)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// 2D shows columns 0 and 1 and the 2D total, while 3D shows columns 2 and 3 and the 3D
			// total. Distance mode shows columns 7 to 9 and hides first-point rows; coordinate
			// mode shows columns 4 to 6 and every row.
			bool b1 = this.Is2DMode;
			this.textBoxSum2D.Visible = b1;
			this.dataGridView1.Columns[0].Visible = b1;
			this.dataGridView1.Columns[1].Visible = b1;
			this.textBoxSum3D.Visible = !b1;
			this.dataGridView1.Columns[2].Visible = !b1;
			this.dataGridView1.Columns[3].Visible = !b1;
			bool b2 = this.IsDistanceMode;
			this.dataGridView1.Columns[4].Visible = !b2;
			this.dataGridView1.Columns[5].Visible = !b2;
			this.dataGridView1.Columns[6].Visible = !b2;
			this.dataGridView1.Columns[7].Visible = b2;
			this.dataGridView1.Columns[8].Visible = b2;
			this.dataGridView1.Columns[9].Visible = b2;
			
			if (b2)
			{
				for( int i = 0; i < this.dataGridView1.Rows.Count; i++ )
				{
                    this.dataGridView1.Rows[i].Visible = !this.IsFirstPointData(i);
				}
			}
			else
			{
				for( int i = 0; i < this.dataGridView1.Rows.Count; i++ )
				{
					this.dataGridView1.Rows[i].Visible = true;
				}
			}
			if (ModeChanged != null)
				ModeChanged(null, null);
		}
		
		/// <summary>
		/// Copies the clicked total the same way CopyToClipboard does, but on failure it returns
		/// before showing the information dialog.
		/// </summary>
		private void textBoxSum_Click(object sender, System.EventArgs e)
		{
			ValleLia.Forms.Controls.TextBoxWithHeadline tb = sender as ValleLia.Forms.Controls.TextBoxWithHeadline;
			if( tb != null )
			{
				double value = tb.ValueDouble;
				try
				{
					System.Windows.Forms.DataObject dat = new System.Windows.Forms.DataObject();
					dat.SetData(value);
					dat.SetText(value.ToString("f"));
					System.Windows.Forms.Clipboard.SetDataObject(dat, true);
				}
				catch (System.Exception )
				{
					ValleLia.Application.Message.Error("クリップボードへの保存に失敗しました");
					GC.KeepAlive( this );
					return;
				}
				DisplayInfomationDialog();
			}
		}
		#endregion

		/// <summary>
		/// base.Dispose runs in finally, so base cleanup still happens if releasing the components
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ReleasePanelResource();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
