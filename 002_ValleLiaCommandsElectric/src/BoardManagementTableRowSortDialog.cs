/*
 * Shows a Windows Forms dialog where the user builds an ordered list of sort keys for a board
 * management table. Each grid row pairs an item from the type info's item list with ascending or
 * descending order. The constructor builds the item and order value lists, and AcquireParameters
 * must run after it to fill rows, either from command settings keyed by board classification ID or
 * from one default system item. Item drop-downs hide items that other rows already use.
 * UpdateParameters writes the rows back to settings, and GetSortInfos turns them into item ID and
 * SortOrder pairs in grid order.
 */
namespace ValleLia.Commands.Electric {
	using static ValleLia.Application;
	using ValleLia.Forms;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Tools;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Linq;
	using System.Windows.Forms;
	using Label = System.Windows.Forms.Label;
	using Point = System.Drawing.Point;
	using Rectangle = System.Drawing.Rectangle;
	using SystemColors = System.Drawing.SystemColors;

	public class BoardManagementTableRowSortDialog : Form {
		private Command command;
		private ValleLia.Tools.ElectricBoardTypeSettingTypeInfo typeInfo;
		private uint boardClassificationID;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		/// <summary>
		/// One entry per item in typeInfo.ItemList, with the item title as name and the item ID as
		/// a string value; its count caps how many rows can be added.
		/// </summary>
		private ValueList itemValueList;
		/// <summary>
		/// Rebuilt each time an item drop-down opens; ItemCell_DropDownSelected indexes into it, so
		/// it must match the list that was shown.
		/// </summary>
		private ValueList dropDownItemValueList;
		/// <summary>
		/// Two entries whose values are SortOrder enum names; index 0, ascending, is the default
		/// for new rows and for the seeded row.
		/// </summary>
		private ValueList orderValueList;
		private FlatButton downButton;
		private FlatButton upButton;
		private Label label1;
		private Button cancelButton;
		private Button okButton;
		private FlatButton deleteButton;
		private FlatButton addButton;
		private IContainer components;

		public BoardManagementTableRowSortDialog(Command command, ValleLia.Tools.ElectricBoardTypeSettingTypeInfo typeInfo, uint boardClassificationID)
		{
			// If any step in the try throws, the finally block disposes the half-built form before
			// the exception propagates.
			bool initialized = false;
			try {
				this.InitializeComponent();
				// Runs after InitializeComponent because it needs the grid object; it adds columns
				// only when the grid has none.
				this.InitializeDataGridView();
				ContainerControl containerControl = (ContainerControl)this;
				DpiHelper.SetupDefaultFont(containerControl);
				this.FormBorderStyle = FormBorderStyle.Sizable;
				// The minimum size is taken after layout and DPI font setup, so the now resizable
				// dialog cannot shrink below its laid-out size.
				Size size = this.Size;
				this.MinimumSize = size;
				this.command = command;
				this.typeInfo = typeInfo;
				this.boardClassificationID = boardClassificationID;
				this.itemValueList = new ValueList();
				ElectricBoardTypeSettingItemInfo electricBoardTypeSettingItemInfo;
				foreach (ElectricBoardTypeSettingItemInfo item in this.typeInfo.ItemList) {
					electricBoardTypeSettingItemInfo = item;
					uint itemId = electricBoardTypeSettingItemInfo.ItemId;
					// The ID is stored as its decimal string; settings entries and GetSortInfos
					// parse this string back to a number.
					ValueListItem valueListItem = new ValueListItem(electricBoardTypeSettingItemInfo.ItemTitle, itemId.ToString());
					this.itemValueList.Add(valueListItem);
				}
				this.orderValueList = new ValueList();
				// The stored value is the enum name, for example "Ascending", which GetSortInfos
				// parses back with ToEnum.
				this.orderValueList.Add("升序", SortOrder.Ascending.ToString());
				this.orderValueList.Add("降序", SortOrder.Descending.ToString());
				initialized = true;
			}
			finally {
				if (!initialized)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Disposes the designer container when one exists; Dispose(true) calls it before the base
		/// dispose.
		/// </summary>
		private void DisposeComponents()
		{
			IContainer components = this.components;
			if (components == null)
				return;
			components.Dispose();
		}

		/// <summary>
		/// Builds the controls from resources. The up and down buttons get no click handler in this
		/// class; they are handed to the grid through RowsUpButton and RowsDownButton, and the grid
		/// also allows rows to be moved by drag and drop.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BoardManagementTableRowSortDialog));
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.downButton = new FlatButton();
			this.upButton = new FlatButton();
			this.label1 = new Label();
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.deleteButton = new FlatButton();
			this.addButton = new FlatButton();
			((ISupportInitialize)this.dataGridView).BeginInit();
			this.SuspendLayout();
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources((object)this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[0];
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.SelectionChanged += new EventHandler(this.DataGridView_SelectionChanged);
			resources.ApplyResources((object)this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			resources.ApplyResources((object)this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			resources.ApplyResources((object)this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources((object)this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources((object)this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			resources.ApplyResources((object)this.deleteButton, "deleteButton");
			this.deleteButton.FlatStyle = false;
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.TextHorizontalAlignment = FlatButton.TextAlignment.Right;
			this.deleteButton.ButtonClick += new EventHandler(this.DeleteButton_ButtonClick);
			resources.ApplyResources((object)this.addButton, "addButton");
			this.addButton.FlatStyle = false;
			this.addButton.Name = "addButton";
			this.addButton.TextHorizontalAlignment = FlatButton.TextAlignment.Right;
			this.addButton.ButtonClick += new EventHandler(this.AddButton_ButtonClick);
			resources.ApplyResources((object)this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = (IButtonControl)this.cancelButton;
			this.Controls.Add((Control)this.deleteButton);
			this.Controls.Add((Control)this.addButton);
			this.Controls.Add((Control)this.cancelButton);
			this.Controls.Add((Control)this.okButton);
			this.Controls.Add((Control)this.label1);
			this.Controls.Add((Control)this.downButton);
			this.Controls.Add((Control)this.upButton);
			this.Controls.Add((Control)this.dataGridView);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = nameof(BoardManagementTableRowSortDialog);
			this.ShowIcon = false;
			((ISupportInitialize)this.dataGridView).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Keys are the prefix plus an entry index, or plus "Count". Example: classification 5 with
		/// two saved rows reads Count = 2, then entries 0 and 1 under
		/// "Cmd.Electric.BoardManagement.5.SortRowInfo", each holding "itemId|orderName".
		/// </summary>
		public void AcquireParameters()
		{
			uint boardClassificationId = this.boardClassificationID;
			string str1 = "Cmd.Electric.BoardManagement." + (object)boardClassificationId + ".SortRowInfo";
			SettingsProvider settings = this.command.Settings;
			if (settings.ContainsKey(str1 + "Count")) {
				int savedCount = settings.get_Int32(str1 + "Count");
				int entryIndex = 0;
				if (0 < savedCount) {
					do {
						// A row is added for every saved entry, even a malformed one; such a row
						// keeps the defaults that SetRow chose, the first unused item and
						// ascending order.
						int index = this.AddRow();
						char[] chArray = new char[1] {
              '|'
            };
						string[] strArray = settings.get_String(str1 + (object)entryIndex).Split(chArray);
						// An entry with fewer than two parts leaves the defaults in place, and any
						// parts beyond the second are ignored.
						if (strArray.Length >= 2) {
							string v1 = strArray[0];
							// The saved value is written into the cell only when the lookup gives
							// a non-negative index, so an ID no longer in the item list keeps the
							// default.
							int index1 = this.itemValueList.get_IndexOfValue(v1);
							if (index1 >= 0)
								this.dataGridView.Rows[index].Cells[1].Value = (object)this.itemValueList[index1];
							string v2 = strArray[1];
							int index2 = this.orderValueList.get_IndexOfValue(v2);
							if (index2 >= 0)
								this.dataGridView.Rows[index].Cells[2].Value = (object)this.orderValueList[index2];
						}
						entryIndex = entryIndex + 1;
					} while (entryIndex < savedCount);
				}
			}
			else {
				ElectricBoardTypeSettingTypeInfo electricBoardTypeSettingTypeInfo = this.typeInfo;
				// With no saved settings, switch board types seed the circuit breaker model title
				// item and other types seed the board model title item.
				ElectricBoardTypeSettingItemInfo.SystemItem systemItem = !electricBoardTypeSettingTypeInfo.IsSwitchBoardType ? ElectricBoardTypeSettingItemInfo.SystemItem.BOARD_MODEL_TITLE : ElectricBoardTypeSettingItemInfo.SystemItem.CIRCUIT_BREAKER_MODEL_TITLE;
				ElectricBoardTypeSettingItemInfo mItemInfo = (ElectricBoardTypeSettingItemInfo)null;
				// If the type info has no such item, the grid starts empty.
				if (electricBoardTypeSettingTypeInfo.TryGetItemInfo(systemItem, ref mItemInfo)) {
					int rowIndex = this.AddRow();
					int index = 0;
					if (0 < this.itemValueList.Count) {
						do {
							// The match is by item ID string, and the matching row gets ascending
							// order.
							if (this.itemValueList[index].Value == mItemInfo.ItemId.ToString()) {
								this.dataGridView.Rows[rowIndex].Cells[1].Value = (object)this.itemValueList[index];
								this.dataGridView.Rows[rowIndex].Cells[2].Value = (object)this.orderValueList[0];
							}
							index = index + 1;
						} while (index < this.itemValueList.Count);
					}
				}
			}
			// Buttons are refreshed because rows were added without a selection change.
			this.SetButtonEnable();
		}

		/// <summary>
		/// Each row that has a ValueListItem in both the item and order cells is written as
		/// "itemId|orderName" under the prefix plus its grid row index; Count is then set to the
		/// number of rows written.
		/// </summary>
		public void UpdateParameters()
		{
			uint boardClassificationId = this.boardClassificationID;
			string str1 = "Cmd.Electric.BoardManagement." + (object)boardClassificationId + ".SortRowInfo";
			SettingsProvider settings = this.command.Settings;
			int savedCount = 0;
			int rowIndex = 0;
			if (0 < this.dataGridView.Rows.Count) {
				do {
					if (this.dataGridView.Rows[rowIndex].Cells[1].Value is ValueListItem ValueListItem1 && this.dataGridView.Rows[rowIndex].Cells[2].Value is ValueListItem ValueListItem2) {
						settings.set_String(str1 + (object)rowIndex, ValueListItem1.Value + "|" + ValueListItem2.Value);
						++savedCount;
					}
					++rowIndex;
				} while (rowIndex < this.dataGridView.Rows.Count);
			}
			settings.set_Int32(str1 + "Count", savedCount);
		}

		/// <summary>
		/// The grid order is the priority order, and rows missing either value are skipped.
		/// Example: rows (ID 3, descending) and (ID 7, ascending) give [(3, Descending), (7,
		/// Ascending)].
		/// </summary>
		public List<Tuple<uint, SortOrder>> GetSortInfos()
		{
			List<Tuple<uint, SortOrder>> Tuple1 = new List<Tuple<uint, SortOrder>>();
			int rowIndex = 0;
			if (0 < this.dataGridView.Rows.Count) {
				do {
					if (this.dataGridView.Rows[rowIndex].Cells[1].Value is ValueListItem ValueListItem1 && this.dataGridView.Rows[rowIndex].Cells[2].Value is ValueListItem ValueListItem2) {
						uint itemValue = StringConvert.ToUInt32(ValueListItem1.Value);
						SortOrder sortOrder = StringConvert.ToEnum<System.Windows.Forms.SortOrder>(ValueListItem2.Value);
						Tuple1.Add(new Tuple<uint, System.Windows.Forms.SortOrder>(itemValue, sortOrder));
					}
					++rowIndex;
				} while (rowIndex < this.dataGridView.Rows.Count);
			}
			return Tuple1;
		}

		/// <summary>
		/// Creates three columns whose positions the other methods rely on: 0 for the row number, 1
		/// for the item and 2 for the order.
		/// </summary>
		private void InitializeDataGridView()
		{
			if (this.dataGridView.Columns.Count >= 1)
				return;
			// The number column is read-only and holds an empty string;
			// NumberCell_CellContentPainting draws the number.
			DataGridViewCustomTextColumn customTextColumn1 = new DataGridViewCustomTextColumn();
			((DataGridViewColumn)customTextColumn1).HeaderText = "";
			((DataGridViewColumn)customTextColumn1).Name = "numberColumn";
			((DataGridViewColumn)customTextColumn1).ReadOnly = true;
			((DataGridViewColumn)customTextColumn1).AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			((DataGridViewTextBoxColumn)customTextColumn1).SortMode = DataGridViewColumnSortMode.NotSortable;
			this.dataGridView.Columns.Add((DataGridViewColumn)customTextColumn1);
			DataGridViewCustomComboBoxColumn columnItem = new DataGridViewCustomComboBoxColumn();
			((DataGridViewColumn)columnItem).HeaderText = "项目名";
			((DataGridViewColumn)columnItem).Name = "itemColumn";
			((DataGridViewColumn)columnItem).ReadOnly = false;
			((DataGridViewColumn)columnItem).AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			((DataGridViewTextBoxColumn)columnItem).SortMode = DataGridViewColumnSortMode.NotSortable;
			this.dataGridView.Columns.Add((DataGridViewColumn)columnItem);
			DataGridViewCustomComboBoxColumn customComboBoxColumn1 = new DataGridViewCustomComboBoxColumn();
			((DataGridViewColumn)customComboBoxColumn1).HeaderText = "顺序";
			((DataGridViewColumn)customComboBoxColumn1).Name = "orderColumn";
			((DataGridViewColumn)customComboBoxColumn1).ReadOnly = false;
			((DataGridViewColumn)customComboBoxColumn1).AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			((DataGridViewTextBoxColumn)customComboBoxColumn1).SortMode = DataGridViewColumnSortMode.NotSortable;
			this.dataGridView.Columns.Add((DataGridViewColumn)customComboBoxColumn1);
		}

		/// <summary>
		/// Appends a row, applies the per-cell defaults and handlers, and returns the new row
		/// index.
		/// </summary>
		private int AddRow()
		{
			int index = this.dataGridView.Rows.Add();
			this.SetRow(this.dataGridView.Rows[index]);
			return index;
		}

		/// <summary>
		/// Same as AddRow but places the single new row at the given index.
		/// </summary>
		private void InsertRow(int index)
		{
			this.dataGridView.Rows.Insert(index, 1);
			this.SetRow(this.dataGridView.Rows[index]);
		}

		/// <summary>
		/// Sets default values and attaches drawing and drop-down handlers, choosing the work for
		/// each cell by its column index.
		/// </summary>
		private void SetRow(DataGridViewRow row)
		{
			foreach (System.Windows.Forms.DataGridViewCell dataGridViewCell in row.Cells) {
				if (dataGridViewCell.ColumnIndex == 0) {
					dataGridViewCell.Value = (object)"";
					(dataGridViewCell as DataGridViewCustomTextCell).CellContentPainting += new EventHandler<DataGridViewCellContentPaintingEventArgs>(this.NumberCell_CellContentPainting);
				}
				else if (dataGridViewCell.ColumnIndex == 1) {
					DataGridViewCustomComboBoxCell customComboBoxCell = (DataGridViewCustomComboBoxCell)dataGridViewCell;
					// Collects the item IDs of rows whose item cell already holds a ValueListItem.
					StringCollection usedItemIds = this.GetUsedItemIDs();
					int index;
					// Takes the first item in list order that no row uses. Example: with IDs 1, 2
					// and 3 and rows using 1 and 3, the new row gets 2. If every item is used, the
					// cell is left without a value.
					for (index = 0; index < this.itemValueList.Count; index = index + 1) {
						if (!((KeyedCollection<string, string>)usedItemIds).Contains(this.itemValueList[index].Value)) {
							dataGridViewCell.Value = (object)this.itemValueList[index];
							break;
						}
					}
					customComboBoxCell.DrawItem += new DataGridViewCellPaintingEventHandler(this.ItemCell_DrawItem);
					customComboBoxCell.DropDown += new EventHandler(this.ItemCell_DropDown);
				}
				else if (dataGridViewCell.ColumnIndex == 2) {
					dataGridViewCell.Value = (object)this.orderValueList[0];
					DataGridViewCustomComboBoxCell customComboBoxCell = (DataGridViewCustomComboBoxCell)dataGridViewCell;
					customComboBoxCell.DrawItem += new DataGridViewCellPaintingEventHandler(this.OrderCell_DrawItem);
					customComboBoxCell.DropDown += new EventHandler(this.OrderCell_DropDown);
				}
			}
			// Refreshes the buttons now that the row count has changed.
			this.SetButtonEnable();
		}

		private void SetButtonEnable()
		{
			// Add is allowed only with zero or one selected row and fewer rows than items, so each
			// row can hold a distinct item. Example: with 3 items and 3 rows, Add is disabled.
			this.addButton.Enabled = this.dataGridView.SelectedRows.Count <= 1 && this.dataGridView.Rows.Count < this.itemValueList.Count;
			this.deleteButton.Enabled = this.dataGridView.SelectedRows.Count > 0;
		}

		private StringCollection GetUsedItemIDs()
		{
			StringCollection stringCollection = new StringCollection();
			foreach (System.Windows.Forms.DataGridViewRow dataGridViewRow in this.dataGridView.Rows) {
				if (dataGridViewRow.Cells[1].Value is ValueListItem Value)
					stringCollection.Add(Value.Value);
			}
			return stringCollection;
		}

		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			this.SetButtonEnable();
		}

		private void NumberCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
		{
			// Paints the row's position plus one, so the numbers follow the rows after moves,
			// inserts and deletes.
			if (!(sender is System.Windows.Forms.DataGridViewCell dataGridViewCell))
				return;
			bool isSelected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			Color foreColor = !isSelected ? e.Style.ForeColor : e.Style.SelectionForeColor;
			Color backColor = !isSelected ? e.Style.BackColor : e.Style.SelectionBackColor;
			string sText = dataGridViewCell.OwningRow == null ? "" : (dataGridViewCell.OwningRow.Index + 1).ToString();
			Rectangle bounds = e.Bounds;
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, sText, e.Style.Font, bounds, foreColor, backColor);
		}

		private void ItemCell_DrawItem(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
		{
			if (!(sender is System.Windows.Forms.DataGridViewCell dataGridViewCell))
				return;
			bool isSelected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			Color foreColor = !isSelected ? e.CellStyle.ForeColor : e.CellStyle.SelectionForeColor;
			Color backColor = !isSelected ? e.CellStyle.BackColor : e.CellStyle.SelectionBackColor;
			// Draws the string form of the cell value, or an empty string when there is no value.
			string itemValue = dataGridViewCell.Value?.ToString() ?? "";
			Rectangle cellBounds = e.CellBounds;
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, itemValue, e.CellStyle.Font, cellBounds, foreColor, backColor);
		}

		private void ItemCell_DropDown(object sender, EventArgs e)
		{
			// Commits any pending edit before cell values are read.
			this.dataGridView.EndEdit();
			if (!(sender is System.Windows.Forms.DataGridViewCell dataGridViewCell))
				return;
			// The cell rectangle is in grid client coordinates, so it is offset by the grid's
			// screen origin to place the popup over the cell on screen.
			Rectangle cellDisplayRectangle = this.dataGridView.GetCellDisplayRectangle(dataGridViewCell.ColumnIndex, dataGridViewCell.RowIndex, true);
			Point empty = Point.Empty;
			Point point = ((Control)this.dataGridView).PointToScreen(empty);
			cellDisplayRectangle.Offset(new Point(point.X, point.Y));
			DropDownFormListBox dropDownFormListBox = new DropDownFormListBox();
			this.dropDownItemValueList = new ValueList();
			// Items used by other rows are excluded, but the cell's own item is removed from the
			// used set so the current choice stays listed.
			StringCollection usedItemIds = this.GetUsedItemIDs();
			if (dataGridViewCell.Value is ValueListItem Value)
				usedItemIds.Remove(Value.Value);
			foreach (ValueListItem ValueListItem in (List<ValueListItem>)this.itemValueList) {
				if (!((KeyedCollection<string, string>)usedItemIds).Contains(ValueListItem.Value))
					this.dropDownItemValueList.Add(ValueListItem);
			}
			dropDownFormListBox.SetDropDownItems((object)this.dropDownItemValueList);
			// The current choice is selected by matching its string against item names.
			dropDownFormListBox.SelectedIndex = this.dropDownItemValueList.get_IndexOfName(dataGridViewCell.Value?.ToString() ?? "");
			dropDownFormListBox.CalcBounds(cellDisplayRectangle);
			dropDownFormListBox.Selected += new SelectedIndexEventHandler(this.ItemCell_DropDownSelected);
			((Form)dropDownFormListBox).Show((IWin32Window)this.dataGridView);
		}

		private void ItemCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
		{
			// The chosen value goes to the grid's current cell, not directly to the cell that
			// raised the drop-down.
			System.Windows.Forms.DataGridViewCell dataGridViewCell = this.dataGridView.CurrentCell;
			if (dataGridViewCell == null || !(dataGridViewCell is DataGridViewCustomComboBoxCell))
				return;
			// e.Index refers to the filtered drop-down list, not to itemValueList.
			ValueListItem dropDownItemValue = this.dropDownItemValueList[e.Index];
			if (dropDownItemValue != null)
				dataGridViewCell.Value = (object)dropDownItemValue;
		}

		private void OrderCell_DrawItem(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
		{
			if (!(sender is System.Windows.Forms.DataGridViewCell dataGridViewCell))
				return;
			bool isSelected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			Color foreColor = !isSelected ? e.CellStyle.ForeColor : e.CellStyle.SelectionForeColor;
			Color backColor = !isSelected ? e.CellStyle.BackColor : e.CellStyle.SelectionBackColor;
			string itemValue = dataGridViewCell.Value.ToString();
			Rectangle cellBounds = e.CellBounds;
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, itemValue, e.CellStyle.Font, cellBounds, foreColor, backColor);
		}

		private void OrderCell_DropDown(object sender, EventArgs e)
		{
			this.dataGridView.EndEdit();
			if (!(sender is System.Windows.Forms.DataGridViewCell dataGridViewCell))
				return;
			Rectangle cellDisplayRectangle = this.dataGridView.GetCellDisplayRectangle(dataGridViewCell.ColumnIndex, dataGridViewCell.RowIndex, true);
			Point empty = Point.Empty;
			Point point = ((Control)this.dataGridView).PointToScreen(empty);
			cellDisplayRectangle.Offset(new Point(point.X, point.Y));
			DropDownFormListBox dropDownFormListBox = new DropDownFormListBox();
			// The order list is shown unfiltered, because several rows may share the same order.
			dropDownFormListBox.SetDropDownItems((object)this.orderValueList);
			dropDownFormListBox.SelectedIndex = this.orderValueList.get_IndexOfName(dataGridViewCell.Value.ToString());
			dropDownFormListBox.CalcBounds(cellDisplayRectangle);
			dropDownFormListBox.Selected += new SelectedIndexEventHandler(this.OrderCell_DropDownSelected);
			((Form)dropDownFormListBox).Show((IWin32Window)this.dataGridView);
		}

		private void OrderCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
		{
			System.Windows.Forms.DataGridViewCell dataGridViewCell = this.dataGridView.CurrentCell;
			if (dataGridViewCell == null || !(dataGridViewCell is DataGridViewCustomComboBoxCell))
				return;
			ValueListItem dropDownItemValue = this.orderValueList[e.Index];
			if (dropDownItemValue != null)
				dataGridViewCell.Value = (object)dropDownItemValue;
		}

		/// <summary>
		/// With one selected row, the new row is inserted just below it (selected index 1 gives a
		/// new row at index 2). With no selection the row is appended, and with several selected
		/// nothing happens. The new row's number cell becomes the current cell.
		/// </summary>
		private void AddButton_ButtonClick(object sender, EventArgs e)
		{
			this.dataGridView.EndEdit();
			if (this.dataGridView.SelectedRows.Count > 1)
				return;
			int index;
			if (this.dataGridView.SelectedRows.Count == 1) {
				index = this.dataGridView.SelectedRows[0].Index + 1;
				this.InsertRow(index);
			}
			else
				index = this.AddRow();
			this.dataGridView.CurrentCell = this.dataGridView.Rows[index].Cells[0];
		}

		/// <summary>
		/// Copies the selection into a separate list first, because removing rows changes
		/// SelectedRows while it is being enumerated; duplicate entries are skipped.
		/// </summary>
		private void DeleteButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.dataGridView.SelectedRows.Count <= 0)
				return;
			List<System.Windows.Forms.DataGridViewRow> dataGridViewRowList = new List<System.Windows.Forms.DataGridViewRow>();
			foreach (System.Windows.Forms.DataGridViewRow dataGridViewRow in (IEnumerable)this.dataGridView.SelectedRows) {
				if (!dataGridViewRowList.Contains(dataGridViewRow))
					dataGridViewRowList.Add(dataGridViewRow);
			}
			foreach (System.Windows.Forms.DataGridViewRow dataGridViewRow in dataGridViewRowList)
				this.dataGridView.Rows.Remove(dataGridViewRow);
		}

		/// <summary>
		/// On disposing, the components are released first, and the finally block makes sure the
		/// base dispose still runs if that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				try {
					this.DisposeComponents();
				}
				finally {
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}

}
