/*
 * Shows a modal table of point-cloud layers from a project and lets the user turn each layer's
 * display on or off, switch its two colours between two alpha states, and set a CG display flag
 * and a point size. The constructor fills the grid from five per-layer dictionaries keyed by layer
 * number. Clicks on the display and colour columns change only the cell values, and custom
 * painting turns those values into icons or coloured cells. Callers read the results back through
 * the Get...List methods and properties after the dialog closes. Only the point size is written to
 * the application parameters, and only when the dialog closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using System.Collections.Generic;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The grid cells are the only store of edited layer state, and the getters rebuild
	/// dictionaries from them.
	/// </summary>
	public class InfiPointsLayerDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private ValleLia.Forms.Controls.FlatButton displayAllButton;
		private ValleLia.Forms.Controls.FlatButton displayAllOffButton;
		private System.Windows.Forms.CheckBox CGDisplayCheckBox;
		private ValleLia.Forms.Controls.ValueBox pointSizeValueBox;
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Column positions must match the order of the designer's columns. Index 2 holds the layer
		/// name and needs no constant. The grid's NotSelectColumns are {0, 4, 5}, which matches
		/// Display, Color1 and Color2, so clicks there raise NotSelectColumnCellClick instead of
		/// selecting the row.
		/// </summary>
		private const int DisplayColumnIndex = 0;
		private const int NumberColumnIndex = 1;
		private const int PointNumColumnIndex = 3;
		private const int Color1ColumnIndex = 4;
		private const int Color2ColumnIndex = 5;

		public InfiPointsLayerDialog(ValleLia.InfiPoints.Project infiPointsProject)
		{
			// The flag stays false if any step throws, so the finally block disposes the
			// half-built form before the exception propagates.
			bool flag = false;
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				this.InitializeComponent();
				// The designer sets no border, so this makes the form resizable at run time. The
				// designed size becomes the minimum, and the maximum is 1280x720 scaled to the
				// device DPI.
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
				base.MinimumSize = base.Size;
				base.MaximumSize = new System.Drawing.Size(ValleLia.Application.DpiHelper.ToDevice(1280), ValleLia.Application.DpiHelper.ToDevice(720));
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				// This must come after InitializeComponent because the property writes straight
				// into the checkbox.
				this.CGDisplay = infiPointsProject.GetCGDisplay();
				this.InitDataGridView(infiPointsProject);
				// パラメータ読み込み
				this.AcquireParameters();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// When disposing is true, the designer components are released first, and the finally
		/// block ensures the base form is disposed even if that throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions] protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
					GC.KeepAlive(this);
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
			return;
		}
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfiPointsLayerDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.displayAllButton = new ValleLia.Forms.Controls.FlatButton();
			this.displayAllOffButton = new ValleLia.Forms.Controls.FlatButton();
			this.CGDisplayCheckBox = new System.Windows.Forms.CheckBox();
			this.pointSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column6});
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[] {
        0,
        4,
        5};
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column5
			// 
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			this.Column5.ReadOnly = true;
			this.Column5.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column6
			// 
			resources.ApplyResources(this.Column6, "Column6");
			this.Column6.Name = "Column6";
			this.Column6.ReadOnly = true;
			this.Column6.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// displayAllButton
			// 
			resources.ApplyResources(this.displayAllButton, "displayAllButton");
			this.displayAllButton.ButtonImageKey = "DisplayOn";
			this.displayAllButton.FlatStyle = false;
			this.displayAllButton.Name = "displayAllButton";
			this.displayAllButton.ShowImage = true;
			this.displayAllButton.ButtonClick += new System.EventHandler(this.DisplayAllButton_ButtonClick);
			// 
			// displayAllOffButton
			// 
			resources.ApplyResources(this.displayAllOffButton, "displayAllOffButton");
			this.displayAllOffButton.ButtonImageKey = "DisplayOff";
			this.displayAllOffButton.FlatStyle = false;
			this.displayAllOffButton.Name = "displayAllOffButton";
			this.displayAllOffButton.ShowImage = true;
			this.displayAllOffButton.ButtonClick += new System.EventHandler(this.DisplayAllOffButton_ButtonClick);
			// 
			// CGDisplayCheckBox
			// 
			resources.ApplyResources(this.CGDisplayCheckBox, "CGDisplayCheckBox");
			this.CGDisplayCheckBox.Name = "CGDisplayCheckBox";
			this.CGDisplayCheckBox.UseVisualStyleBackColor = true;
			// 
			// pointSizeValueBox
			// 
			resources.ApplyResources(this.pointSizeValueBox, "pointSizeValueBox");
			this.pointSizeValueBox.Items.AddRange(new object[] {
            resources.GetString("pointSizeValueBox.Items"),
            resources.GetString("pointSizeValueBox.Items1"),
            resources.GetString("pointSizeValueBox.Items2"),
            resources.GetString("pointSizeValueBox.Items3"),
            resources.GetString("pointSizeValueBox.Items4"),
            resources.GetString("pointSizeValueBox.Items5"),
            resources.GetString("pointSizeValueBox.Items6")});
			this.pointSizeValueBox.Name = "pointSizeValueBox";
			this.pointSizeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.pointSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.AutoEllipsis = true;
			this.label.Name = "label";
			this.label.UseMnemonic = false;
			// 
			// InfiPointsLayerDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.label);
			this.Controls.Add(this.CGDisplayCheckBox);
			this.Controls.Add(this.pointSizeValueBox);
			this.Controls.Add(this.displayAllButton);
			this.Controls.Add(this.displayAllOffButton);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfiPointsLayerDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InfiPointsLayerDialog_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Backed directly by the checkbox, so a read returns the user's current choice.
		/// </summary>
		public bool CGDisplay
		{
			[return: MarshalAs(UnmanagedType.U1)] get
			{
				bool cgdisplay = this.CGDisplayCheckBox.Checked;
				GC.KeepAlive(this);
				return cgdisplay;
			}
			[param: MarshalAs(UnmanagedType.U1)] set
			{
				this.CGDisplayCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Stored only in the value box, whose ValueType is Single, so reads and writes go through
		/// ValueSingle.
		/// </summary>
		public float PointSize
		{
			get
			{
				float pointSize = this.pointSizeValueBox.ValueSingle;
				GC.KeepAlive(this);
				return pointSize;
			}
			set
			{
				this.pointSizeValueBox.ValueSingle = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// パラメータ読み込み
		/// </summary>
		public void AcquireParameters()
		{
			// レジストリ名
			string sec = "CmdPanel.InfiPointsLayerDialog.PointSize";
			// パラメータ読み込み
			this.PointSize = ValleLia.Application.Parameters.GetSingle(sec, 1.0F);
			// Uses the same key string as UpdateParameters, so a value saved on OK is the one
			// loaded the next time the dialog opens.
			GC.KeepAlive(this);
		}
		/// <summary>
		/// パラメータ保存
		/// </summary>
		public void UpdateParameters()
		{
			// レジストリ名
			string sec = "CmdPanel.InfiPointsLayerDialog.PointSize";
			// パラメータ保存
			ValleLia.Application.Parameters.set_Single(sec, this.PointSize);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Adds one row per key of the point-count dictionary. Every other dictionary must also
		/// contain that key, or the indexer throws KeyNotFoundException.
		/// </summary>
		private void InitDataGridView(ValleLia.InfiPoints.Project infiPointsProject)
		{
		    Dictionary<int, bool> layerVisibleList = infiPointsProject.GetLayerVisibleList();
		    Dictionary<int, string> layerNameList = infiPointsProject.GetLayerNameList();
		    Dictionary<int, long> layerNumList = infiPointsProject.GetLayerPointNumList();
		    Dictionary<int, Color> layerColorList = infiPointsProject.GetLayerColor1List();
		    Dictionary<int, Color> layerColorList2 = infiPointsProject.GetLayerColor2List();
            foreach (int key in layerNumList.Keys)
            {
                long layerNumValue = layerNumList[key];
                // For example, 1234567 becomes "1,234,567", because the invariant culture always
                // uses commas as group separators.
                string layerNumString = layerNumValue.ToString("N0", CultureInfo.InvariantCulture);
                DataGridViewRow dataGridViewRow = new DataGridViewRow();
				// ReSharper disable once AssignNullToNotNullAttribute
				dataGridViewRow.Height = this.dataGridView.RowTemplate.Height;
				// The order of the values must match the column constants, because the getters and
				// painters read cells by index.
				dataGridViewRow.CreateCells(
					this.dataGridView,
					new object[]
					{
						layerVisibleList[key],
						key.ToString(),
						layerNameList[key], // (NameColumnIndex)
						layerNumString, // (PointNumColumnIndex)
						layerColorList[key], // (Color1ColumnIndex)
						layerColorList2[key] // Color2ColumnIndex
					});
				dataGridViewRow.Cells[NumberColumnIndex].Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
				dataGridViewRow.Cells[PointNumColumnIndex].Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
				this.dataGridView.Rows.Add(dataGridViewRow);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// The layer number is parsed back from the Number column string that InitDataGridView
		/// wrote. The keys come from dictionary keys, so Add never sees a duplicate.
		/// </summary>
		public Dictionary<int, bool> GetLayerVisibleList()
		{
			Dictionary<int, bool> dictionary = new Dictionary<int, bool>();
		    // ReSharper disable once LoopCanBeConvertedToQuery
			foreach (DataGridViewRow dataGridViewRow in this.dataGridView.Rows)
			{
				string cellValue = (string)dataGridViewRow.Cells[NumberColumnIndex].Value;
				bool value = (bool)dataGridViewRow.Cells[DisplayColumnIndex].Value;
				dictionary.Add(int.Parse(cellValue), value);
			}
			GC.KeepAlive(this);
			return dictionary;
		}
		/// <summary>
		/// Returns each row's Color1 cell, including any alpha change made by clicks.
		/// </summary>
		public Dictionary<int, Color> GetLayerColor1List()
		{
			Dictionary<int, Color> dictionary = new Dictionary<int, Color>();
		    // ReSharper disable once LoopCanBeConvertedToQuery
			foreach (DataGridViewRow dataGridViewRow in this.dataGridView.Rows)
			{
				string cellValue = (string)dataGridViewRow.Cells[NumberColumnIndex].Value;
				Color value = (Color)dataGridViewRow.Cells[Color1ColumnIndex].Value;
				dictionary.Add(int.Parse(cellValue), value);
			}
			GC.KeepAlive(this);
			return dictionary;
		}
		/// <summary>
		/// Same as GetLayerColor1List, but reads the Color2 column.
		/// </summary>
		public Dictionary<int, Color> GetLayerColor2List()
		{
			Dictionary<int, Color> dictionary = new Dictionary<int, Color>();
		    // ReSharper disable once LoopCanBeConvertedToQuery
			foreach (DataGridViewRow dataGridViewRow in this.dataGridView.Rows)
			{
				string cellValue = (string)dataGridViewRow.Cells[NumberColumnIndex].Value;
				Color value = (Color)dataGridViewRow.Cells[Color2ColumnIndex].Value;
				dictionary.Add(int.Parse(cellValue), value);
			}
			GC.KeepAlive(this);
			return dictionary;
		}
		private void InfiPointsLayerDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// If the dialog is cancelled or closed any other way, the stored point size is left
			// untouched.
			if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
			    // パラメータ保存
			    this.UpdateParameters();
			}
		}
		/// <summary>
		/// Sets only the cell values. The display column repaints itself through
		/// DataGridView_CellPainting.
		/// </summary>
		private void DisplayAllButton_ButtonClick(object sender, System.EventArgs e)
		{
			// ReSharper disable once LoopCanBeConvertedToQuery
			foreach (DataGridViewRow dataGridViewRow in this.dataGridView.Rows)
			{
				dataGridViewRow.Cells[DisplayColumnIndex].Value = true;
			}
			GC.KeepAlive(this);
		}
		private void DisplayAllOffButton_ButtonClick(object sender, System.EventArgs e)
		{
			// ReSharper disable once LoopCanBeConvertedToQuery
			foreach (DataGridViewRow dataGridViewRow in this.dataGridView.Rows)
			{
				dataGridViewRow.Cells[DisplayColumnIndex].Value = false;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Reached only for the columns listed in NotSelectColumns. A negative row index means the
		/// header was clicked, and it is ignored.
		/// </summary>
		private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Header
            if (e.RowIndex < 0)
			{
				GC.KeepAlive(this);
				return;
            }
			switch (e.ColumnIndex)
			{
				case DisplayColumnIndex:
				{
				    // ReSharper disable once PossibleInvalidCastExceptionInFormattedString
					var value = (bool)this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
					// Flips the flag: true gives 0, and 0 != 0 is false; false gives 1, which
					// becomes true.
					var result = value ? 0 : 1;
					this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = (byte)result != 0;
					this.dataGridView.InvalidateColumn(DisplayColumnIndex);
					break;
				}
				case Color1ColumnIndex:
				{
					this.NotSelectColumnCellClickColorCell(e);
					this.dataGridView.InvalidateColumn(Color1ColumnIndex);
					// 点群の色変更
				    // ReSharper disable once PossibleNullReferenceException
				    var c1 = (Color)this.dataGridView.Rows[e.RowIndex].Cells[Color1ColumnIndex].Value;
					var c2 = (Color)this.dataGridView.Rows[e.RowIndex].Cells[Color2ColumnIndex].Value;
					// After the clicked cell is toggled, if Color1 now has alpha 1 while Color2
					// has alpha 255, Color2 also gets alpha 1. This keeps the row out of that
					// state after a Color1 click.
					if ((c1.A == 1) && (c2.A == 255))
					{
						var r1 = c2.R;
						var g1 = c2.G;
						var b1 = c2.B;
						c2 = Color.FromArgb(1, r1, g1, b1);
						this.dataGridView.Rows[e.RowIndex].Cells[Color2ColumnIndex].Value = c2;
						this.dataGridView.InvalidateColumn(Color2ColumnIndex);
					}
					break;
				}
				case Color2ColumnIndex:
				{
					this.NotSelectColumnCellClickColorCell(e);
					this.dataGridView.InvalidateColumn(Color2ColumnIndex);
					// 点群の色変更
				    // ReSharper disable once PossibleInvalidCastExceptionInForeachLoop
				    var c2 = (Color)this.dataGridView.Rows[e.RowIndex].Cells[Color2ColumnIndex].Value;
					var c1 = (Color)this.dataGridView.Rows[e.RowIndex].Cells[Color1ColumnIndex].Value;
					// Mirror of the Color1 rule: if Color2 is now at alpha 255 while Color1 is at
					// alpha 1, Color1 is raised to 255. After either kind of click, a row never
					// ends with Color1 at 1 and Color2 at 255.
					if ((c2.A == 255) && (c1.A == 1))
					{
						var r1 = c1.R;
						var g1 = c1.G;
						var b1 = c1.B;
						c1 = Color.FromArgb(255, r1, g1, b1);
						this.dataGridView.Rows[e.RowIndex].Cells[Color1ColumnIndex].Value = c1;
						this.dataGridView.InvalidateColumn(Color1ColumnIndex);
					}
					break;
				}
			}
			GC.KeepAlive(this);
		}
		private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// Header
			if (e.RowIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}
			// Setting Handled to true suppresses the grid's default painting for the display and
			// colour columns. All other columns keep the standard text rendering.
			switch (e.ColumnIndex)
			{
				case DisplayColumnIndex:
					this.DrawDisplayCell(e);
					e.Handled = true;
					break;
				case Color1ColumnIndex:
				case Color2ColumnIndex:
					this.DrawColorCell(e);
					e.Handled = true;
					break;
				default:
					e.Handled = false;
					break;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Toggles only the alpha and keeps the RGB values. Alpha 1 becomes 255, and any other
		/// alpha becomes 1; for example, (255, 10, 20, 30) becomes (1, 10, 20, 30). A colour whose
		/// Name is "0" is left unchanged.
		/// </summary>
		private void NotSelectColumnCellClickColorCell(System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			Color color = (Color)this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			if (color.Name == "0")
			{
				GC.KeepAlive(this);
				return;
			}
		    if (color.A == 1)
		    {
		        var b1 = color.B;
		        var g1 = color.G;
		        color = Color.FromArgb(255, color.R, g1, b1);
		    }
		    else
		    {
		        var b1 = color.B;
		        var g1 = color.G;
		        color = Color.FromArgb(1, color.R, g1, b1);
		    }
		    this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = color;
		    GC.KeepAlive(this);
		}
		private void DrawDisplayCell(DataGridViewCellPaintingEventArgs e)
		{
			Color color = this.dataGridView.BackgroundColor;
			// 列背景色の塗りつぶし
			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, color);
			var value = (bool)e.Value;
			Image smallIcon;
			if (value)
			{
                // Both icons use the same image keys as the two display-all buttons.
                smallIcon = ValleLia.Application.Images.GetSmallIcon("DisplayOn");
			}
			else
			{
                smallIcon = ValleLia.Application.Images.GetSmallIcon("DisplayOff");
			}
            // Without an icon, the cell shows only the background fill, because Handled is still
            // set to true by the caller.
            if (smallIcon == null)
            {
				GC.KeepAlive(this);
				return;
            }
			// Centres the icon. For example, a cell at X = 100 and 40 pixels wide with a 16-pixel
			// icon gives x = 100 + 24 / 2 = 112.
			var x = e.CellBounds.X + (e.CellBounds.Width - smallIcon.Width) / 2;
			var y = e.CellBounds.Y + (e.CellBounds.Height - smallIcon.Height) / 2;
			e.Graphics.DrawImage(smallIcon, x, y, smallIcon.Width, smallIcon.Height);
			GC.KeepAlive(this);
		}
		private void DrawColorCell(DataGridViewCellPaintingEventArgs e)
		{
			var color = (Color)e.Value;
		    // A colour whose Name is "0" is drawn as a centred "-" on the grid background, not as
		    // a colour swatch.
		    if (color.Name == "0")
		    {
		        var rectangle = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width, e.CellBounds.Height);
		        Color textBackColor = this.dataGridView.BackgroundColor;
		        Color textColor = System.Drawing.SystemColors.ControlText;
		        string text = "-";
                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, rectangle, textColor, textBackColor, HorizontalAlignment.Center);
            }
		    else if (color.A != 1)
		    {
		        Rectangle rectangle = e.CellBounds;
                ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, rectangle, color);
		    }
		    else
		    {
		        // For alpha 1, the cell is filled with the opaque version of the colour and then
		        // crossed out with two diagonals.
		        var g1 = color.G;
		        var b1 = color.B;
		        color = Color.FromArgb(255, color.R, g1, b1);
		        Rectangle rectangle = e.CellBounds;
		        ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, rectangle, color);
		        Color penColor = Color.Red;
		        // If the fill itself is pure red, the cross is drawn in the control-text colour so
		        // that it stays visible.
		        if (color.ToArgb() == Color.Red.ToArgb())
		        {
		            penColor = System.Drawing.SystemColors.ControlText;
		        }

		        var pen = new Pen(penColor, 2.0f);
		        e.Graphics.DrawLine(pen, e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width + e.CellBounds.X, e.CellBounds.Height + e.CellBounds.Y);
		        e.Graphics.DrawLine(pen, e.CellBounds.X, e.CellBounds.Height + e.CellBounds.Y, e.CellBounds.Width + e.CellBounds.X, e.CellBounds.Y);
		        pen?.Dispose();
		    }
			GC.KeepAlive(this);
		}
	}
}
