/*
 * A dialog that lets the user add, rename, delete and reorder smoke exhaust areas grouped by
 * floor, working on the result of Clone() on the setting passed in, which callers read back
 * through EdittedSmokeExhaustAreaSetting. The constructor restores saved column widths, then
 * UpdateDataGridView lists each floor's areas in FloorHeightSetting order, storing the floor name
 * and the area ID in each row. CellFormatting turns IDs into current names and blanks repeated
 * floor names. Buttons, the right-click menu and double-click all route into the same add, edit
 * and delete handlers, which change the clone and then rebuild or repaint the grid. Drag moves
 * stay within one floor, and after a move the grid order is written back with ReOrderAreas.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Point = System.Drawing.Point;
using SystemColors = System.Drawing.SystemColors;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.Facility
{
	public class SmokeExhaustAreaSettingDialog : Form
	{
		#region Consts
		/// <summary>
		/// Floor column index; its cells hold the floor name string.
		/// </summary>
		private const int colIndexFloor = 0;
		/// <summary>
		/// Area column index; its cells hold the area ID as a uint, and the name is produced only
		/// at formatting time.
		/// </summary>
		private const int colIndexExhaustArea = 1;
		#endregion Consts

		#region Fields
		private ValleLia.Forms.Controls.DataGridView areaDataGridView;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private FlatButton areaEditButton;
		private FlatButton itemUpButton;
		private FlatButton itemDownButton;
		private FlatButton areaDeleteButton;
		private FlatButton areaAddButton;
		private ContextMenuStrip listContextMenuStrip;
		private ToolStripMenuItem areaAddToolStripMenuItem;
		private ToolStripMenuItem areaEditToolStripMenuItem;
		private ToolStripMenuItem areaDeleteToolStripMenuItem;
		private DataGridViewTextBoxColumn floorColumn;
		private DataGridViewTextBoxColumn nameColumn;
		private IContainer components;

		/// <summary>
		/// Set last in the constructor so width changes raised during setup and width restore are
		/// not written back to Parameters.
		/// </summary>
		private bool isInitialized = false;

		private Tools.SmokeExhaustAreaSetting edittedSmokeExhaustAreaSetting;
		private FloorHeightSetting floorHeightSetting;
		private Dictionary<uint, Dictionary<string, int>> entityNamesOfAreaIds;
        #endregion Fields

        #region Ctor
        public SmokeExhaustAreaSettingDialog(Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting, FloorHeightSetting floorHeightSetting, uint selectedAreaId, Dictionary<uint, Dictionary<string, int>> entityNamesOfAreaIds)
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

			/// Bug#093480 (Bug)レイアウト変更時（ウィンドウの最大化・最小化時）に枠線が消える
			this.areaDataGridView.AlternatingRowsDefaultCellStyle.BackColor = Color.FromKnownColor(KnownColor.AliceBlue);
			// The designer sets None; this makes the dialog resizable.
			this.FormBorderStyle = FormBorderStyle.Sizable;

			// All edits in this dialog go to this clone.
			this.edittedSmokeExhaustAreaSetting = smokeExhaustAreaSetting.Clone();
			this.floorHeightSetting = floorHeightSetting;
			this.entityNamesOfAreaIds = entityNamesOfAreaIds;

			// floorColumn (AutoSizeMode NotSet by default) qualifies here, while nameColumn (Fill)
			// is skipped because its width follows the grid.
			foreach (DataGridViewColumn col in this.areaDataGridView.Columns)
			{
				if (col.AutoSizeMode != DataGridViewAutoSizeColumnMode.None &&
					col.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
				{
					string parameterName = "Cmd.Facility.SmokeExhaustAreaSettingDialog.ColumnWidth.";
					// The key is the prefix plus the column name, for example
					// "...ColumnWidth.floorColumn"; the designer width is the fallback.
					int width = Parameters.GetDots(parameterName + col.Name, col.Width, false);
					col.Width = width;
				}
			}

			// Needs the clone and floorHeightSetting assigned above.
			this.UpdateDataGridView(selectedAreaId);

			this.isInitialized = true;
		}
		#endregion Ctor

		#region Designer
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SmokeExhaustAreaSettingDialog));
			this.areaDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.floorColumn = new DataGridViewTextBoxColumn();
			this.nameColumn = new DataGridViewTextBoxColumn();
			this.itemDownButton = new FlatButton();
			this.itemUpButton = new FlatButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.areaEditButton = new FlatButton();
			this.areaDeleteButton = new FlatButton();
			this.areaAddButton = new FlatButton();
			this.listContextMenuStrip = new ContextMenuStrip(this.components);
			this.areaAddToolStripMenuItem = new ToolStripMenuItem();
			this.areaEditToolStripMenuItem = new ToolStripMenuItem();
			this.areaDeleteToolStripMenuItem = new ToolStripMenuItem();
			((ISupportInitialize)this.areaDataGridView).BeginInit();
			this.listContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// areaDataGridView
			// 
			resources.ApplyResources(this.areaDataGridView, "areaDataGridView");
			this.areaDataGridView.AllowDrop = true;
			this.areaDataGridView.AllowUserToAddRows = false;
			this.areaDataGridView.AllowUserToDeleteRows = false;
			this.areaDataGridView.AllowUserToResizeRows = false;
			this.areaDataGridView.BackgroundColor = SystemColors.Window;
			this.areaDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			this.areaDataGridView.Columns.AddRange(new DataGridViewColumn[] {
				this.floorColumn,
				this.nameColumn});
			this.areaDataGridView.DisplayDisabled = false;
			this.areaDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.areaDataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.areaDataGridView.Name = "areaDataGridView";
			this.areaDataGridView.NotSelectColumns = new int[0];
			this.areaDataGridView.ReadOnly = true;
			this.areaDataGridView.RowHeadersVisible = false;
			this.areaDataGridView.RowsDownButton = this.itemDownButton;
			this.areaDataGridView.RowsUpButton = this.itemUpButton;
			this.areaDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.areaDataGridView.RowsMoveInserted += new DataGridViewRowsMoveInsertEventHandler(this.AreaDataGridView_RowsMoveInserted);
			this.areaDataGridView.RowsMove += new DataGridViewRowsMoveEventHandler(this.AreaDataGridView_RowsMove);
			this.areaDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.AreaDataGridView_CellFormatting);
			this.areaDataGridView.CellMouseClick += new DataGridViewCellMouseEventHandler(this.AreaDataGridView_CellMouseClick);
			this.areaDataGridView.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.AreaDataGridView_CellMouseDoubleClick);
			this.areaDataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(this.AreaDataGridView_ColumnWidthChanged);
			// 
			// floorColumn
			// 
			resources.ApplyResources(this.floorColumn, "floorColumn");
			this.floorColumn.Name = "floorColumn";
			this.floorColumn.ReadOnly = true;
			this.floorColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// nameColumn
			// 
			this.nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.ReadOnly = true;
			this.nameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// itemDownButton
			// 
			resources.ApplyResources(this.itemDownButton, "itemDownButton");
			this.itemDownButton.ButtonImageKey = "ArrowDown";
			this.itemDownButton.FlatStyle = false;
			this.itemDownButton.Name = "itemDownButton";
			this.itemDownButton.ShowImage = true;
			this.itemDownButton.ShowText = false;
			// 
			// itemUpButton
			// 
			resources.ApplyResources(this.itemUpButton, "itemUpButton");
			this.itemUpButton.ButtonImageKey = "ArrowUp";
			this.itemUpButton.FlatStyle = false;
			this.itemUpButton.Name = "itemUpButton";
			this.itemUpButton.ShowImage = true;
			this.itemUpButton.ShowText = false;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// areaEditButton
			// 
			resources.ApplyResources(this.areaEditButton, "areaEditButton");
			this.areaEditButton.FlatStyle = false;
			this.areaEditButton.Name = "areaEditButton";
			this.areaEditButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.areaEditButton.ButtonClick += new EventHandler(this.AreaEditButton_ButtonClick);
			// 
			// areaDeleteButton
			// 
			resources.ApplyResources(this.areaDeleteButton, "areaDeleteButton");
			this.areaDeleteButton.FlatStyle = false;
			this.areaDeleteButton.Name = "areaDeleteButton";
			this.areaDeleteButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.areaDeleteButton.ButtonClick += new EventHandler(this.AreaDeleteButton_ButtonClick);
			// 
			// areaAddButton
			// 
			resources.ApplyResources(this.areaAddButton, "areaAddButton");
			this.areaAddButton.FlatStyle = false;
			this.areaAddButton.Name = "areaAddButton";
			this.areaAddButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.areaAddButton.ButtonClick += new EventHandler(this.AreaAddButton_ButtonClick);
			// 
			// listContextMenuStrip
			// 
			resources.ApplyResources(this.listContextMenuStrip, "listContextMenuStrip");
			this.listContextMenuStrip.Items.AddRange(new ToolStripItem[] {
				this.areaAddToolStripMenuItem,
				this.areaEditToolStripMenuItem,
				this.areaDeleteToolStripMenuItem});
			this.listContextMenuStrip.Name = "listContextMenuStrip";
			// 
			// areaAddToolStripMenuItem
			// 
			resources.ApplyResources(this.areaAddToolStripMenuItem, "areaAddToolStripMenuItem");
			this.areaAddToolStripMenuItem.Name = "areaAddToolStripMenuItem";
			this.areaAddToolStripMenuItem.Click += new EventHandler(this.AreaAddToolStripMenuItem_Click);
			// 
			// areaEditToolStripMenuItem
			// 
			resources.ApplyResources(this.areaEditToolStripMenuItem, "areaEditToolStripMenuItem");
			this.areaEditToolStripMenuItem.Name = "areaEditToolStripMenuItem";
			this.areaEditToolStripMenuItem.Click += new EventHandler(this.AreaEditToolStripMenuItem_Click);
			// 
			// areaDeleteToolStripMenuItem
			// 
			resources.ApplyResources(this.areaDeleteToolStripMenuItem, "areaDeleteToolStripMenuItem");
			this.areaDeleteToolStripMenuItem.Name = "areaDeleteToolStripMenuItem";
			this.areaDeleteToolStripMenuItem.Click += new EventHandler(this.AreaDeleteToolStripMenuItem_Click);
			// 
			// SmokeExhaustAreaSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.areaEditButton);
			this.Controls.Add(this.itemUpButton);
			this.Controls.Add(this.itemDownButton);
			this.Controls.Add(this.areaDeleteButton);
			this.Controls.Add(this.areaAddButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.areaDataGridView);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SmokeExhaustAreaSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((ISupportInitialize)this.areaDataGridView).EndInit();
			this.listContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion Designer

		#region Properties
		/// <summary>
		/// Returns the single selected row, or null when none or two or more rows are selected.
		/// </summary>
		private DataGridViewRow SelectedRow
		{
			get
			{
				if (this.areaDataGridView.SelectedRows.Count >= 2)
				{
					return null;
				}

				foreach (DataGridViewRow row in this.areaDataGridView.SelectedRows)
				{
					return row;
				}

				return null;
			}
		}
		/// <summary>
		/// 編集した排煙区画情報を返します
		/// </summary>
		public Tools.SmokeExhaustAreaSetting EdittedSmokeExhaustAreaSetting
		{
			get
			{
				return this.edittedSmokeExhaustAreaSetting;
			}
		}
		/// <summary>
		/// 選択した排煙区画IDを返します
		/// </summary>
		public uint SelectedSmokeExhaustAreaID
		{
			// Returns 0 when SelectedRow is null, otherwise the uint ID stored in the area cell.
			get
			{
				if (this.SelectedRow == null)
				{
					return 0;
				}

				uint id = (uint)this.SelectedRow.Cells[colIndexExhaustArea].Value;
				return id;
			}
		}
		#endregion Properties

		#region Methods
		#region Methods:表示制御
		/// <summary>
		/// Rebuilds every row from scratch; areas whose base floor is not in floorHeightSetting get
		/// no row. If no area matches selectedAreaId, nothing stays selected.
		/// </summary>
		private void UpdateDataGridView(uint selectedAreaId)
		{
			this.areaDataGridView.Rows.Clear();

			int selectedRowIndex = -1;
			foreach (FloorHeightSetting.FloorData floorData in this.floorHeightSetting)
			{
				foreach (SmokeExhaustArea area in this.edittedSmokeExhaustAreaSetting.GetAreasByBaseFloorName(floorData.Name))
				{
					int rowIndex;

					rowIndex = this.areaDataGridView.Rows.Add();
					DataGridViewRow row = this.areaDataGridView.Rows[rowIndex];
					string floorCellValue = floorData.Name;
					row.Cells[colIndexFloor].Value = floorCellValue;
					row.Cells[colIndexExhaustArea].Value = area.ID;

					if (selectedAreaId == area.ID)
					{
						selectedRowIndex = rowIndex;
					}
				}
			}

			this.areaDataGridView.ClearSelection();
			if (selectedRowIndex != -1)
			{
				this.areaDataGridView.Rows[selectedRowIndex].Selected = true;
				this.areaDataGridView.SetCurrentCell(colIndexExhaustArea, selectedRowIndex);
			}
		}
		#endregion

		#region Methods:表示データグリッドビュー制御
		/// <summary>
		/// Ignores header clicks (index -1) and out-of-range cells.
		/// </summary>
		private void AreaDataGridView_CellMouseClick(Object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex < 0)
			{
				return;
			}
			if (e.ColumnIndex >= this.areaDataGridView.Columns.Count)
			{
				return;
			}
			if (e.RowIndex < 0)
			{
				return;
			}
			if (e.RowIndex >= this.areaDataGridView.Rows.Count)
			{
				return;
			}

			DataGridViewRow row = this.areaDataGridView.Rows[e.RowIndex];
			if (row == null)
			{
				return;
			}
			if ((e.Button & MouseButtons.Right) != 0)
			{
				// Right-clicking inside an existing multi-selection keeps it, so Delete from the
				// menu acts on all selected rows.
				if (this.areaDataGridView.SelectedRows.Contains(row) == false)
				{
					this.areaDataGridView.ClearSelection();
					row.Selected = true;
					this.areaDataGridView.SetCurrentCell(e.ColumnIndex, e.RowIndex);
				}

				Point point = e.Location;

				point = this.areaDataGridView.PointToScreen(point);
				// e.Location is relative to the cell, so adding the cell rectangle's origin places
				// the menu at the pointer.
				point.Offset(this.areaDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false).Location);
				this.listContextMenuStrip.Show(point);
			}
		}
		private void AreaDataGridView_CellMouseDoubleClick(Object sender, DataGridViewCellMouseEventArgs e)
		{
			// Edits whatever SelectedRow is; the null args are never read.
			this.AreaEditButton_ButtonClick(this, null);
		}
		private void AreaDataGridView_CellFormatting(Object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.ColumnIndex == colIndexFloor)
			{
				// Compares with the previous row's raw Value, not its formatted text, so blanking
				// does not cascade: rows "1F","1F","2F" display "1F","","2F".
				if (e.RowIndex > 0)
				{
					int prevRowIndex = e.RowIndex - 1;
					DataGridViewCell prevCell = this.areaDataGridView.Rows[prevRowIndex].Cells[colIndexFloor];

					string valueAndPrevValue = (prevCell.Value != null) ? prevCell.Value.ToString() : "";
					string cellValue = (e.Value != null) ? e.Value.ToString() : "";
					if (valueAndPrevValue == cellValue)
					{
						e.Value = "";
						e.FormattingApplied = true;
					}
				}
			}
			else if (e.ColumnIndex == colIndexExhaustArea)
			{
				// The name is looked up on every paint, so a rename only needs Invalidate, not a
				// rebuild.
				uint areaID = (uint)e.Value;

				SmokeExhaustArea area = this.edittedSmokeExhaustAreaSetting.get_Area(areaID);
				if (area != null)
				{
					e.Value = area.Name;
				}
				else
				{
					e.Value = "Unset";
				}
				e.FormattingApplied = true;
			}
		}
		private void AreaDataGridView_RowsMove(Object sender, DataGridViewRowsMoveEventArgs e)
		{
			// Only single-row drags are allowed.
			if (e.RowIndexes.Length != 1)
			{
				e.RowsMove = false;
				return;
			}

			DataGridViewCell movedCell = this.areaDataGridView.Rows[e.RowIndexes[0]].Cells[0];
			if (movedCell.Value == null)
			{
				return;
			}

			int targetRowIndex = e.TargetRowIndex;
			// When moving down, removing the moved row shifts later rows up by one, so moving row
			// 2 to target 5 compares against row 4.
			if (e.TargetRowIndex > e.RowIndexes[0])
			{
				targetRowIndex--;
			}

			// Clamps a drop past the last row onto the last row.
			if (targetRowIndex >= this.areaDataGridView.Rows.Count)
			{
				targetRowIndex = this.areaDataGridView.Rows.Count - 1;
			}

			DataGridViewCell newCell = this.areaDataGridView.Rows[targetRowIndex].Cells[0];
			if (newCell.Value == null)
			{
				return;
			}

			string movedCellValue = movedCell.Value.ToString();
			string newCellValue = newCell.Value.ToString();

			// Cells[0] is the floor column, so a row may only be dropped among rows of its own
			// floor.
			if (movedCellValue != newCellValue)
			{
				e.RowsMove = false;
			}
		}

		private void AreaDataGridView_RowsMoveInserted(Object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			// The grid order after the move is taken as the new order of all areas.
			List<uint> orderedAreaIDs = new List<uint>();
			foreach (DataGridViewRow row in this.areaDataGridView.Rows)
			{
				orderedAreaIDs.Add((uint)row.Cells[colIndexExhaustArea].Value);
			}

			this.edittedSmokeExhaustAreaSetting.ReOrderAreas(orderedAreaIDs);
		}
        /// <summary>
        /// 幅変更イベントハンドラ
        /// </summary>
		private void AreaDataGridView_ColumnWidthChanged(Object sender, DataGridViewColumnEventArgs e)
		{
			if (this.isInitialized == true)
			{
				if (e.Column.AutoSizeMode != DataGridViewAutoSizeColumnMode.None &&
					e.Column.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
				{
					string parameterName = "Cmd.Facility.SmokeExhaustAreaSettingDialog.ColumnWidth.";
					Parameters.SetDots(parameterName + e.Column.Name, e.Column.Width);
				}
			}
		}
		#endregion

		#region Methods:表示コントローラ制御
		private void PlusButton_ButtonClick(Object sender, EventArgs e)
		{
		}

		private void MinusButton_ButtonClick(Object sender, EventArgs e)
		{
		}
		/// <summary>
		/// When exactly one row is selected, its floor and a name from GetEnabledNewAreaName based
		/// on that area are prefilled; otherwise the add dialog keeps its own defaults.
		/// </summary>
		private void AreaAddButton_ButtonClick(Object sender, EventArgs e)
		{
			SmokeExhaustAreaSettingAreaAddDialog settingDialog = new SmokeExhaustAreaSettingAreaAddDialog(this.edittedSmokeExhaustAreaSetting, this.floorHeightSetting, false);
			{
				DataGridViewRow row = this.SelectedRow;
				if (row != null)
				{
					uint areaID = (uint)row.Cells[colIndexExhaustArea].Value;
					SmokeExhaustArea area = this.edittedSmokeExhaustAreaSetting.get_Area(areaID);
					if (area != null)
					{
						settingDialog.SelectedBaseFloorName = area.BaseFloorName;
						settingDialog.AreaName = this.edittedSmokeExhaustAreaSetting.GetEnabledNewAreaName(area.BaseFloorName, area.Name);
					}
				}
			}

			if (ModalDialog.Show(settingDialog) == DialogResult.OK)
			{
				SmokeExhaustArea area = this.edittedSmokeExhaustAreaSetting.AddArea(settingDialog.SelectedBaseFloorName, settingDialog.AreaName);

				// Rebuilds so the new area appears under its floor and is selected.
				this.UpdateDataGridView(area.ID);
			}
		}
		private void AreaEditButton_ButtonClick(Object sender, EventArgs e)
		{
			string name = null;

			DataGridViewRow row;
			row = this.SelectedRow;
			if (row != null)
			{
				uint areaID = (uint)row.Cells[colIndexExhaustArea].Value;
				SmokeExhaustArea editArea = this.edittedSmokeExhaustAreaSetting.get_Area(areaID);
				if (editArea == null)
				{
					return;
				}

				// Collects the names of the other areas on the same base floor, excluding the
				// edited one, for NameInputDialog.
				List<string> otherNames = new List<string>();
				foreach (SmokeExhaustArea area in this.edittedSmokeExhaustAreaSetting.GetAreasByBaseFloorName(editArea.BaseFloorName))
				{
					if (editArea.ID != area.ID)
					{
						otherNames.Add(area.Name);
					}
				}

				name = null;
				string label = "Area name";
				if (NameInputDialog.Show("Edit area", label, editArea.Name, otherNames.ToArray(), ref name) == DialogResult.OK)
				{
					editArea.SetName(name);
					// A repaint is enough because CellFormatting reads names live.
					this.areaDataGridView.Invalidate();
				}
			}
		}

		private void AreaDeleteButton_ButtonClick(Object sender, EventArgs e)
		{
			// IDs are gathered first because removing rows changes SelectedRows.
			HashSet<uint> deleteAreaIDs = new HashSet<uint>();
			foreach (DataGridViewRow row in this.areaDataGridView.SelectedRows)
			{
				deleteAreaIDs.Add((uint)row.Cells[colIndexExhaustArea].Value);
			}

			for (int i = 0; i < this.areaDataGridView.Rows.Count; i++)
			{
                uint id = (uint)this.areaDataGridView.Rows[i].Cells[colIndexExhaustArea].Value;

				if (deleteAreaIDs.Contains(id))
				{
					this.areaDataGridView.Rows.RemoveAt(i);
					// Steps back so the row that shifted into index i is checked too.
					i--;
				}
			}

			// The grid is not rebuilt; floor blanking is recomputed on the next repaint.
			foreach (uint id in deleteAreaIDs)
			{
				this.edittedSmokeExhaustAreaSetting.RemoveArea(id);
			}
		}

		private void AreaAddToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			// Menu items forward to the button handlers, which do not read their arguments.
			this.AreaAddButton_ButtonClick(this, null);
		}

		private void AreaEditToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			this.AreaEditButton_ButtonClick(this, null);
		}

		private void AreaDeleteToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			this.AreaDeleteButton_ButtonClick(this, null);
		}
		#endregion
		#endregion Methods
	}
}
