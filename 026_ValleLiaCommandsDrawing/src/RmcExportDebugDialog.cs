/*
 * Shows comma-separated data rows in a read-only grid and, when the user selects rows, raises
 * events asking a subscriber to draw each row's model point or line. AddColumns must run before
 * AddRow and before any selection, because it sets the grid's column count and records which
 * column holds the base, start, end and pass points. AddRow fills cells by position in the order
 * the titles were given. The selection handler first raises ClearRubber, then raises DispPoint or
 * DispLine for every selected row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Entities;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// デバック用ダイアログの表示
	/// </summary>
	public class RmcExportDebugDialog : Form
	{
		private DataGridView dataGridView;
		private System.ComponentModel.Container components;

		public delegate void DispLineEventHandler(Point s, Point e);
		public delegate void DispPointEventHandler(Point p);
		public delegate void ClearRubberEventHandler();

		/// <summary>
		/// ベースポイント(モデル)列
		/// </summary>
		private int column_BasePoint = 0;
		/// <summary>
		/// 始点(モデル)列
		/// </summary>
		private int column_StartPoint = 0;
		/// <summary>
		/// 終点(モデル)列
		/// </summary>
		private int column_EndPoint = 0;
		/// <summary>
		/// 通過点(モデル)列
		/// </summary>
		private int column_PassPoint = 0;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RmcExportDebugDialog()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.dataGridView = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridView.Location = new System.Drawing.Point(0, 0);
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowTemplate.Height = 21;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.Size = new System.Drawing.Size(766, 315);
			this.dataGridView.TabIndex = 0;
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// RmcExportDebugDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(766, 315);
			this.Controls.Add(this.dataGridView);
			this.Name = "RmcExportDebugDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "みつもりくん連携";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// ラインの表示
		/// </summary>
		public event DispLineEventHandler DispLine;
		/// <summary>
		/// ポイントの表示
		/// </summary>
		public event DispPointEventHandler DispPoint;
		/// <summary>
		/// ラバーの削除
		/// </summary>
		public event ClearRubberEventHandler ClearRubber ;

		/// <summary>
		/// The handler is copied to a local first, so an unsubscribe between the null check and the
		/// call cannot turn the call into a null invocation.
		/// </summary>
		protected void RaiseDispLine(Point s, Point e)
		{
			DispLineEventHandler handler = DispLine;
			if (handler != null)
			{
				handler(s, e);
			}
		}

		protected void RaiseDispPoint(Point p)
		{
			DispPointEventHandler handler = DispPoint;
			if (handler != null)
			{
				handler(p);
			}
		}

		protected void RaiseClearRubber()
		{
			ClearRubberEventHandler handler = ClearRubber;
			if (handler != null)
			{
				handler();
			}
		}

		/// <summary>
		/// カラム追加
		/// </summary>
		public void AddColumns(string[] titles)
		{
			// Titles are compared exactly. If a point title is missing, its index stays 0 and
			// lookups read the first column. If a title repeats, the later column wins.
			this.dataGridView.ColumnCount = titles.Length;
			for (int i = 0; i < titles.Length; ++i)
			{
				String strColumnName = titles[i];
				this.dataGridView.Columns[i].Name = strColumnName;
				if (titles[i] == "基準点(モデル)")
				{
					this.column_BasePoint = i;
				}
				else if(titles[i] == "始点(モデル)")
				{
					this.column_StartPoint = i;
				}
				else if (titles[i] == "終点(モデル)")
				{
					this.column_EndPoint = i;
				}
				else if (titles[i] == "通過点(モデル)")
				{
					this.column_PassPoint = i;
				}
			}
		}
		/// <summary>
		/// データ行追加
		/// </summary>
		public void AddRow(String dataCsv)
		{
			List<string> list = StringConvert.SplitCsvString(dataCsv);
			// Cells are filled in order, so the CSV fields must follow the same order as the
			// titles given to AddColumns.
			this.dataGridView.Rows.Add(list.ToArray());
		}
		/// <summary>
		/// データ選択が変更された
		/// </summary>
		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// Old rubber is cleared before the empty check, so deselecting everything still
			// removes the previous display.
			RaiseClearRubber();
			if (this.dataGridView.SelectedRows.Count == 0)
			{
				return;
			}
			//表示
			foreach (DataGridViewRow row in dataGridView.SelectedRows)
			{
				//端点か基準点か
				if(this.dataGridView[this.column_BasePoint, row.Index].Value != null && !string.IsNullOrEmpty(this.dataGridView[this.column_BasePoint, row.Index].Value.ToString()))
				{
					//基準点表示
					Point point = Point.Parse(this.dataGridView[this.column_BasePoint, row.Index].Value.ToString());
					this.RaiseDispPoint(point);
				}
				else
				{
					//始点終点表示
					Point sp = Point.Parse(this.dataGridView[this.column_StartPoint, row.Index].Value.ToString());
					// For rows without a base point, the start, end and pass cells are read with
					// Value.ToString(), so these cells need a value.
					Point ep = Point.Parse(this.dataGridView[this.column_EndPoint, row.Index].Value.ToString());
					string strPasses = this.dataGridView[this.column_PassPoint, row.Index].Value.ToString();

					if (string.IsNullOrEmpty(strPasses))
					{
						this.RaiseDispLine(sp, ep);
					}
					else
					{
						string[] passes = strPasses.Split(',');
						// The pass cell is a flat list of X,Y,Z triples. For example,
						// "1,2,3,4,5,6" splits into 6 parts and gives two pass points. An empty
						// cell, or a count that is not a multiple of 3, draws one straight line
						// from start to end.
						if (3 <= passes.Length && passes.Length % 3 == 0)
						{
							//通過点を繋げて表示する
							PointArray pointArray = new PointArray();
							pointArray.Add(sp);
							for (int i = 0; i < passes.Length / 3; i++)
							{
								Point passPoint = new Point();
								int arrayIndex = i * 3;
								passPoint.X = StringConvert.ToDouble(passes[arrayIndex]);
								passPoint.Y = StringConvert.ToDouble(passes[arrayIndex + 1]);
								passPoint.Z = StringConvert.ToDouble(passes[arrayIndex + 2]);
								pointArray.Add(passPoint);
							}
							pointArray.Add(ep);
							// A chain of n points gives n-1 segments, each raised as its own
							// DispLine. With two pass points that is start→p1→p2→end, three lines.
							for (int i = 0; i < pointArray.Count - 1; ++i)
							{
								int nextno = i + 1;
								Point ep2 = pointArray[nextno];
								Point sp2 = pointArray[i];
								this.RaiseDispLine(sp2, ep2);
							}
						}
						else
						{
							this.RaiseDispLine(sp, ep);
						}
					}
				}
			}
		}
	}
}
