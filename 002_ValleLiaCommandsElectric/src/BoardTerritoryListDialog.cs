/*
 * Shows the board territory zones of a zone setting as a two-column list of names and color
 * swatches, and lets the user reorder the rows and pick a new color for each one. The constructor
 * clones the given setting and fills the grid, storing each ZoneData in its row's Tag. Color edits
 * change those tagged objects in place, while the up/down buttons or drag and drop move rows.
 * After the dialog closes, GetZoneSetting rebuilds the board territory category from the current
 * row order and returns another clone, so the caller's object is not altered by the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Commands.Electric
{
	public class BoardTerritoryListDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private ValleLia.Forms.Controls.FlatButton upButton;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private ZoneSetting zoneSetting;
		/// <summary>
		/// Row whose color the open palette edits. It is set to -1 on each click in the color
		/// column before a valid row is checked, so a click on no valid row makes
		/// GetDataGridViewZoneData return null and the palette callback changes nothing.
		/// </summary>
		private int editingColorRowIndex;

		public BoardTerritoryListDialog(ZoneSetting zoneSetting)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			this.FormBorderStyle = FormBorderStyle.Sizable;
			// Read after InitializeComponent, so the designed size becomes the smallest size the
			// now resizable dialog can shrink to.
			this.MinimumSize = this.Size;

			DpiHelper.SetupDefaultFont(this);

			// The grid edits this copy only, so the object the caller passed in stays unchanged.
			this.zoneSetting = zoneSetting.Clone();
			SetDataGridView();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardTerritoryListDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[] {
        1};
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// BoardTerritoryListDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BoardTerritoryListDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Null when no row is selected or when the selected row's Tag holds no ZoneData.
		/// </summary>
		public string SelectedBoardName
		{
			get
			{
				if (dataGridView.SelectedRows.Count == 0)
					return null;

				ZoneData zoneData = GetDataGridViewZoneData(dataGridView.SelectedRows[0].Index);
				if (zoneData == null)
					return null;

				return zoneData.Name;
			}
		}

		/// <summary>
		/// Clears the board territory category, creating it if it is missing, and refills it with
		/// the rows' ZoneData in their on-screen order. Moves made with the up/down buttons or by
		/// drag and drop therefore decide the saved order, and color edits are already held in
		/// those objects.
		/// </summary>
		public ZoneSetting GetZoneSetting()
		{
			ZoneCategory zoneCategory = zoneSetting.GetBoardTerritoryCategory();
			if (zoneCategory == null)
				zoneCategory = zoneSetting.AddBoardTerritoryCategory();
			else
				zoneCategory.Clear();

			for (int i = 0; i < dataGridView.RowCount; i++)
			{
				ZoneData zoneData = GetDataGridViewZoneData(i);
				zoneCategory.Add(zoneData);
			}

			// A clone is returned, so later changes to the dialog's own copy do not reach the
			// caller.
			return zoneSetting.Clone();
		}

		private void SetDataGridView()
		{
			dataGridView.Rows.Clear();

			ZoneCategory zoneCategory = zoneSetting.GetBoardTerritoryCategory();
			if (zoneCategory == null)
				return;

			foreach(ZoneData zoneData in zoneCategory)
			{
				object[] values = new object[2];
				values[0] = zoneData.Name;
				// For rows that carry a ZoneData, dataGridView_CellPainting paints a swatch in
				// place of this text.
				values[1] = zoneData.Color.ToString();
				int row = dataGridView.Rows.Add(values);
				// The Tag is the link every other method uses to reach a row's ZoneData.
				dataGridView.Rows[row].Tag = zoneData;
			}

			// Preselects the first row, so SelectedBoardName has a value whenever the list is not
			// empty.
			if (dataGridView.RowCount >= 1)
			{
				if (dataGridView.SelectedRows.Count == 0)
				{
					dataGridView.Rows[0].Selected = true;
				}
			}
		}

		private ZoneData GetDataGridViewZoneData(int index)
		{
			if (index < 0 || index > dataGridView.RowCount)
				return null;

			return dataGridView.Rows[index].Tag as ZoneData;
		}

		private void DropDownRGBColorPalette_Selected(uint color)
		{
			ZoneData zoneData = GetDataGridViewZoneData(editingColorRowIndex);
			if (zoneData != null)
			{
				// The palette's uint value is cast back to the int form that Color.FromArgb takes,
				// mirroring the ToArgb cast made when the palette opened.
				Color c = Color.FromArgb((int)color);
				zoneData.Color = c;
				// Only the color cell is repainted; dataGridView_CellPainting reads the new color
				// from the tagged ZoneData.
				dataGridView.InvalidateCell(1, editingColorRowIndex);
			}
		}

		private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			editingColorRowIndex = -1;

			if (e.ColumnIndex == 1)
			{
				if (e.RowIndex < 0)
					return;

				ZoneData zoneData = GetDataGridViewZoneData(e.RowIndex);
				if (zoneData == null)
					return;

				editingColorRowIndex = e.RowIndex;

				DropDownFormRGBColorPalette dropPalette = new DropDownFormRGBColorPalette();
				dropPalette.RecentKey = "Electric.BoardTerritory.RecentColor";
				dropPalette.SelectedColor = (uint)zoneData.Color.ToArgb();
				dropPalette.EnabledZeroColor = false;
				// The palette is a separate window, so it is placed against the clicked cell in
				// screen coordinates.
				Rectangle cellRect = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
				Rectangle screenRect = dataGridView.RectangleToScreen(cellRect);
				dropPalette.CalcBounds(screenRect);
				// Each click creates a new palette and subscription, and the handler finds its row
				// through editingColorRowIndex.
				dropPalette.Selected += new DropDownFormRGBColorPaletteSelectedEventHandler(DropDownRGBColorPalette_Selected);
				dropPalette.Show(this);
			}
		}

		private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.ColumnIndex != 1)
				return;

			ZoneData zoneData = GetDataGridViewZoneData(e.RowIndex);
			if (zoneData == null)
				return;

			Rectangle r = e.CellBounds;
			// Shrinks the area by one pixel so the grid lines drawn later at r.Right and r.Bottom
			// stay inside the cell.
			r.Width -= 1;
			r.Height -= 1;
			e.PaintBackground(r, e.State == DataGridViewElementStates.Selected);
			Rectangle bounds = r;

			Rectangle rect = new Rectangle();
			// The swatch is 16 logical pixels wide, scaled for DPI, and 80 percent as tall. For
			// example, a width of 16 gives a height of 12 (12.8 truncated), and in a 59 by 19 area
			// it is centered at dx = 21, dy = 3.
			rect.Width = DpiHelper.ToDevice(16);
			rect.Height = (int)(rect.Width * 0.8);
			int dx = (bounds.Width - rect.Width) / 2;
			rect.X = bounds.X + dx;
			int dy = (bounds.Height - rect.Height) / 2;
			rect.Y = bounds.Y + dy;

			Color color = zoneData.Color;
			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, rect, color);
			Color foreColor = dataGridView.ForeColor;
			ValleLia.Forms.ControlPaint.DrawRectangle(e.Graphics, rect, foreColor);

			// Because e.Handled is set, the grid draws no border for this cell, so the bottom and
			// right lines are drawn here in the grid color.
			using (Pen pen = new Pen(dataGridView.GridColor))
			{
				e.Graphics.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Bottom);
				e.Graphics.DrawLine(pen, r.Right, r.Top, r.Right, r.Bottom);
			}

			e.Handled = true;
		}
	}
}
