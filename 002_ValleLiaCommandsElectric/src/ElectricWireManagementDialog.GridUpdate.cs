/*
 * Builds and refreshes the two grids of the electric wire management dialog. The main line grid
 * gets its rows from the child main lines of switchboard-type boards, each matched against the
 * board's secondary table rows and the main line management branches. The wire grid gets its rows
 * from the wire management infos, padded with blank rows. Each side keeps a full row list
 * (mainLineRows, wireRows) and a filtered display list (mainLineDisplayRows, wireDisplayRows)
 * built from the three filter combo boxes; each grid refresh clears the grid and adds one row per
 * display entry, so grid row i matches display row i. UpdateMainLineRows refills the filter combos
 * before filtering, and ApplyWireRows writes the non-blank wire rows back to wireManagementInfos.
 * The Initialize methods create the grid columns in the order that the fixed column indices and
 * the saved width keys rely on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 電線管理ダイアログクラス
	/// </summary>
	public partial class ElectricWireManagementDialog : Form
	{
		/// <summary>
		/// Rebuilds mainLineRows from scratch. Only classifications whose board type is a
		/// switchboard type contribute, and each child main line of such a board must be found both
		/// in the board management info and in the main line management info, or it is skipped. The
		/// main line's branches are then paired one by one with consecutive rows of the board's
		/// secondary table, starting at the main line's own row, and each pair becomes one
		/// MainLineRow. Ends by refreshing the filter combos and the displayed rows.
		/// </summary>
		private void UpdateMainLineRows()
		{
			// Every row is rebuilt, so a DraftLayer set on a previous row is discarded here.
			mainLineRows.Clear();
			ElectricBoardTypeSettingTypeInfo typeInfo = null;
			foreach (ElectricBoardClassificationItem itemClass in boardManagementInfo.BoardClassificationItems)
			{
				// typeInfo is passed by ref, so it is cleared before each lookup; a classification
				// whose board type ID has no type info is skipped.
				typeInfo = null;
				if (!boardTypeSetting.TryGetTypeInfo(itemClass.BoardTypeID, ref typeInfo))
				{
					continue;
				}

				// Other board types are left out of the main line grid entirely, together with
				// every board and main line under them.
				if (!typeInfo.IsSwitchBoardType)
				{
					continue;
				}

				foreach (ElectricBoardManagementInfoBoardItem itemBoard in itemClass.BoardItems)
				{
					foreach (uint mainLineID in itemBoard.GetChildMainLineIDs())
					{
						ElectricBoardManagementInfoMainLineItem mainLineItemBoardManagement
							= boardManagementInfo.get_MainLineItem(mainLineID);
						if (mainLineItemBoardManagement == null)
						{
							continue;
						}

						// The branch list is looked up with both the parent board's ID and the
						// main line ID.
						ElectricMainLineManagementInfoMainLineItem mainLineItemMainLineManagement
							= mainLineManagementInfo.FindMainLine(itemBoard.ID, mainLineID);
						if (mainLineItemMainLineManagement == null)
						{
							continue;
						}

						// The secondary table row where this main line starts; branch i is
						// expected at index + i. Example: index 4 with three branches pairs
						// branches 0, 1 and 2 with table rows 4, 5 and 6.
						int index = itemBoard.BoardManagementSecondaryTable.IndexOfMainLineRow(mainLineID);

						// The run stops at the table's end or at a row naming a different main
						// line, so a main line can yield fewer rows than it has branches. A row
						// whose main line ID cannot be read does not stop the run and is taken as
						// a further branch row.
						for (int i = 0; i < mainLineItemMainLineManagement.Branches.Count; )
						{
							int idxBranch = i + index;
							if (idxBranch >= itemBoard.BoardManagementSecondaryTable.Rows.Count)
							{
								break;
							}

							ElectricBoardManagementSecondaryTableRow rowBranch = itemBoard.BoardManagementSecondaryTable.Rows[idxBranch];
							uint mainLineIDBranch = default;
							// Example: with branches at rows 4, 5 and 6 and row 6 naming another
							// main line, only the first two branches get rows.
							if (rowBranch.TryGetMainLineID(ref mainLineIDBranch) && mainLineIDBranch != mainLineID)
							{
								break;
							}

							// The child board is the board named by the table row; it stays null
							// when the row carries no board ID. The display filter, the floor
							// column and the combos all treat null as "no child board".
							uint childBoardID = default;
							ElectricBoardManagementInfoBoardItem childBoardItemBoardManagement = null;
							if (rowBranch.TryGetBoardID(ref childBoardID))
							{
								childBoardItemBoardManagement = boardManagementInfo.get_BoardItem(childBoardID);
							}

							MainLineRow mainLineRow = new MainLineRow();
							mainLineRow.BoardManagementInfoBoardItem = itemBoard;
							mainLineRow.BoardManagementInfoMainLineItem = mainLineItemBoardManagement;
							mainLineRow.BoardManagementInfoChildBoardItem = childBoardItemBoardManagement;
							mainLineRow.BoardManagementSecondaryTableRow = rowBranch;
							mainLineRow.BoardManagementSecondaryTableRowIndex = idxBranch;
							mainLineRow.MainLineManagementInfoMainLineItem = mainLineItemMainLineManagement;
							mainLineRow.MainLineManagementInfoBranchItem = mainLineItemMainLineManagement.Branches[i];
							// SequenceNumber is 1-based within the main line. Value 1 marks the
							// first branch, which UpdateMainLineDisplayRows uses to find where
							// each main line starts and UpdateMainLineDataGridView uses to show
							// the board and main line names only once.
							int sequenceNumber = i + 1;
							mainLineRow.SequenceNumber = sequenceNumber;
							mainLineRow.DraftLayer = null;
							// DraftLayer is null on every fresh row, so the layer column falls
							// back to the branch's stored layer ID.
							UpdateMainLineValues(mainLineRow);
							mainLineRows.Add(mainLineRow);
							// Same as ++i; the loop header has no increment of its own.
							i = sequenceNumber;
						}
					}
				}
			}

			// The filter combos are refilled from the new rows before filtering, so
			// UpdateMainLineDisplayRows reads a selection that still exists. A previous choice
			// that no longer appears falls back to the blank entry and stops filtering.
			UpdateElBoardComboBox();
			UpdateFloorComboBox();
			UpdateRemarkComboBox();
			UpdateMainLineDisplayRows();
		}

		/// <summary>
		/// Rebuilds mainLineDisplayRows from mainLineRows using the three filters. Main lines are
		/// filtered as whole groups: when any one branch passes every active filter, all branches
		/// of that main line are shown, keeping the branch sequence intact in the grid.
		/// </summary>
		private void UpdateMainLineDisplayRows()
		{
			mainLineDisplayRows.Clear();
			// Index 0 of each combo is the blank entry and yields null, meaning no filter; any
			// other index filters on the chosen name.
			string nameElBoard = (comboBoxElBoard.SelectedIndex >= 1 ? comboBoxElBoard.Value : null);
			string nameFloor = (comboBoxFloor.SelectedIndex >= 1 ? comboBoxFloor.Value : null);
			string nameRemark = (comboBoxRemark.SelectedIndex >= 1 ? comboBoxRemark.Value : null);

			for (int i = 0; i < mainLineRows.Count; )
			{
				// 枝の数を算出する
				int branchCount = 1;
				// Each pass handles one main line: i is its first row and branchCount its number
				// of rows, found by scanning forward to the next row whose SequenceNumber is 1 or
				// to the list end. Example: sequence numbers 1, 2, 3, 1, 2 give groups of 3 and 2,
				// with i taking the values 0 and 3.
				int j = i + 1;
				if (j < mainLineRows.Count)
				{
					while (mainLineRows[j].SequenceNumber != 1)
					{
						++branchCount;
						++j;
						if (j >= mainLineRows.Count)
						{
							break;
						}
					}
				}

				for (j = 0; j < branchCount; ++j)
				{
					MainLineRow mainLineRow = mainLineRows[j + i];
					// The board filter passes a branch when either its parent board or its child
					// board has the chosen name; a branch without a child board can pass only
					// through its parent board.
					if (nameElBoard != null
						&& (mainLineRow.BoardManagementInfoBoardItem.Name != nameElBoard
							&& (mainLineRow.BoardManagementInfoChildBoardItem == null
								|| mainLineRow.BoardManagementInfoChildBoardItem.Name != nameElBoard)))
					{
						continue;
					}
					// An active floor filter drops every branch without a child board or whose
					// child board's entity key is invalid, because the floor is read from the
					// child board's entity.
					if (nameFloor != null)
					{
						ElectricBoardManagementInfoBoardItem childBoardItem = mainLineRow.BoardManagementInfoChildBoardItem;
						if (childBoardItem == null || childBoardItem.EntityKey.IsInvalid)
						{
							continue;
						}
						if (GetEntityFloor(mainLineRow.BoardManagementInfoChildBoardItem.EntityKey) != nameFloor)
						{
							continue;
						}
					}
					// The remark filter compares only the branch's own remark.
					if (nameRemark != null && mainLineRow.MainLineManagementInfoBranchItem.Remark != nameRemark)
					{
						continue;
					}

					// The first passing branch adds the whole group and ends the check; failing
					// branches are only skipped, so a group is added at most once.
					for (int jj = 0; jj < branchCount; ++jj)
					{
						mainLineDisplayRows.Add(mainLineRows[jj + i]);
					}
					break;
				}

				// Moves to the next main line's first row. branchCount is at least 1, so the loop
				// always advances and ends.
				i += branchCount;
			}

			// The names collected do not depend on the display rows, so this refill keeps the
			// filter just applied unless its chosen name has disappeared.
			UpdateElBoardComboBox();
			UpdateFloorComboBox();
			UpdateRemarkComboBox();
			UpdateMainLineDataGridView();
		}

		/// <summary>
		/// Sets the length-type box from the main line management info (0 when RightAngleRouting is
		/// false, 1 when it is true) and recomputes the length cell of every displayed main line
		/// row, where grid row i is display row i. isComboBoxUpdating stays raised for the whole
		/// refresh, the same flag FillFilterComboBox raises while it changes an index.
		/// </summary>
		private void UpdateMainLineLengthType()
		{
			isComboBoxUpdating = true;
			int selectedIndex = (!mainLineManagementInfo.RightAngleRouting ? 0 : 1);
			valueBoxLengthType.SelectedIndex = selectedIndex;
			for (int i = 0; i < mainLineDisplayRows.Count; ++i)
			{
				UpdateMainLineLength(i);
			}
			isComboBoxUpdating = false;
		}

		/// <summary>
		/// Rebuilds wireRows from the stored wire infos, in order, followed by blank infos. The row
		/// count is the larger of infos + 30 and 50, so there are always at least 30 blank rows and
		/// at least 50 rows in all. Example: 12 infos give max(42, 50) = 50 rows, 38 of them blank;
		/// 40 infos give 70 rows, 30 of them blank. ApplyWireRows later drops the blank rows that
		/// stayed empty.
		/// </summary>
		private void UpdateWireRows()
		{
			wireRows.Clear();
			int count =  System.Math.Max(wireManagementInfos.Count + 30, 50);
			for (int i = 0; i < count; ++i)
			{
				WireRow wireRow = new WireRow();
				ElectricWireManagementInfo wireInfo;
				if (i < wireManagementInfos.Count)
				{
					wireInfo = wireManagementInfos[i];
				}
				else
				{
					wireInfo = new ElectricWireManagementInfo();
				}
				wireRow.WireManagementInfo = wireInfo;
				wireRow.DraftLayer = null;
				wireRows.Add(wireRow);
			}

			UpdateWireDisplayRows();
		}

		/// <summary>
		/// Rebuilds wireDisplayRows from wireRows, in order. A row that is empty and has no draft
		/// layer is always shown, whatever the filters, so blank rows stay available for input. Any
		/// other row must match every active filter on its parent board, base floor and remark.
		/// Ends by rebuilding the wire grid.
		/// </summary>
		private void UpdateWireDisplayRows()
		{
			wireDisplayRows.Clear();
			string nameElBoard = (comboBoxElBoard.SelectedIndex >= 1 ? comboBoxElBoard.Value : null);
			string nameFloor = (comboBoxFloor.SelectedIndex >= 1 ? comboBoxFloor.Value : null);
			string nameRemark = (comboBoxRemark.SelectedIndex >= 1 ? comboBoxRemark.Value : null);

			for (int i = 0; i < wireRows.Count; ++i)
			{
				WireRow row = wireRows[i];
				// Example: with a board filter set and the other two blank, a filled row of
				// another board is hidden while an untouched blank row is kept; a blank row given
				// a draft layer is filtered like a filled row.
				if ((row.WireManagementInfo.IsEmpty() && row.DraftLayer == null)
					|| ((nameElBoard == null || row.WireManagementInfo.ParentBoardName == nameElBoard)
						&& (nameFloor == null || row.WireManagementInfo.BaseFloorName == nameFloor)
						&& (nameRemark == null || row.WireManagementInfo.Remark == nameRemark)))
				{
					wireDisplayRows.Add(row);
				}
			}

			UpdateWireDataGridView();
		}

		/// <summary>
		/// Writes the wire rows back into wireManagementInfos in grid order. A row is kept when its
		/// info is not empty or it has a draft layer, so rows that stayed blank are dropped. The
		/// list is cleared first, so it ends with exactly the kept rows. Rows hidden by the filters
		/// are kept too, since wireRows and not wireDisplayRows is read.
		/// </summary>
		private void ApplyWireRows()
		{
			wireManagementInfos.Clear();
			for (int i = 0; i < wireRows.Count; ++i)
			{
				WireRow row = wireRows[i];
				// This is the negation of the blank test in UpdateWireDisplayRows, so exactly the
				// rows shown there as blank regardless of filter are left out here.
				if (!row.WireManagementInfo.IsEmpty() || row.DraftLayer != null)
				{
					wireManagementInfos.Add(row.WireManagementInfo);
				}
			}

			// GC.KeepAlive keeps the dialog reachable for the garbage collector up to this point
			// and has no other effect.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Creates the 21 main line grid columns, ParentBoard at 0 through Dummy at 20, in the
		/// order of the Add calls. InitializeMainLineDataGridViewColumnWidths addresses several of
		/// them by literal index, so inserting or moving a column here shifts those indices. The
		/// first six columns are frozen, so board, main line, system, number, branch and board name
		/// stay visible when scrolling sideways. Branch, Material, Weight, Pipe, Start, End,
		/// ExtraLength and Remark are not read-only.
		/// </summary>
		private void InitializeMainLineDataGridView()
		{
			mainLineDataGridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "ParentBoard";
				dataGridViewColumn.HeaderText = "Switchboard";
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.DarkGreen;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				dataGridViewColumn.ReadOnly = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "MainLine";
				dataGridViewColumn.HeaderText = "Main line number";
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.DarkGreen;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				dataGridViewColumn.ReadOnly = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			{
				// The system cell is read-only text. Its content is drawn by
				// SystemDiagramCellContentPainting, and its drop-down button calls
				// DropDownDiagramColor.
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Diagram";
				dataGridViewColumn.HeaderText = "System";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				dataGridViewColumn.ReadOnly = true;
				dataGridViewColumn.ShowDropDownButton = true;
				dataGridViewColumn.CellContentPainting += new EventHandler<DataGridViewCellContentPaintingEventArgs>(SystemDiagramCellContentPainting);
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownDiagramColor);
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "Number";
				dataGridViewColumn.HeaderText = "No";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				dataGridViewColumn.ReadOnly = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Branch";
				dataGridViewColumn.HeaderText = "Main line branch number";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "Board";
				dataGridViewColumn.HeaderText = "Board name";
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.Blue;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				dataGridViewColumn.ReadOnly = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "Floor";
				dataGridViewColumn.HeaderText = "Floor";
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.Blue;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			{
				// Layer and installation method are read-only and are changed only through their
				// drop-down buttons, which call DropDownLayer and DropDownConstructDivision.
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Layer";
				dataGridViewColumn.HeaderText = "Class";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				dataGridViewColumn.ShowDropDownButton = true;
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownLayer);
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Material";
				dataGridViewColumn.HeaderText = "Main line type";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Weight";
				dataGridViewColumn.HeaderText = "Main line weigth";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Pipe";
				dataGridViewColumn.HeaderText = "Pipe";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Constr";
				dataGridViewColumn.HeaderText = "how to install";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				dataGridViewColumn.ShowDropDownButton = true;
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownConstructDivision);
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				// The image button, keyed by the Dropper image, calls SpuitStartEntity, and the
				// "+" text button calls SelectStartPoint; the End column below is built the same
				// way with its own handlers.
				DataGridViewCustomTextColumn dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Start";
				dataGridViewColumn.HeaderText = "Start";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ShowDropDownButton = false;
				dataGridViewColumn.ShowImageButton = true;
				dataGridViewColumn.ShowTextButton = true;
				dataGridViewColumn.ButtonImageKey = "Dropper";
				dataGridViewColumn.ButtonText = "+";
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownStartEntity);
				dataGridViewColumn.ImageButtonClicked += new DataGridViewCellEventHandler(SpuitStartEntity);
				dataGridViewColumn.TextButtonClicked += new DataGridViewCellEventHandler(SelectStartPoint);
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				DataGridViewCustomTextColumn dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "End";
				dataGridViewColumn.HeaderText = "End";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ShowDropDownButton = false;
				dataGridViewColumn.ShowImageButton = true;
				dataGridViewColumn.ShowTextButton = true;
				dataGridViewColumn.ButtonImageKey = "Dropper";
				dataGridViewColumn.ButtonText = "+";
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownEndEntity);
				dataGridViewColumn.ImageButtonClicked += new DataGridViewCellEventHandler(SpuitEndEntity);
				dataGridViewColumn.TextButtonClicked += new DataGridViewCellEventHandler(SelectEndPoint);
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				// The route cell is read-only; routes are chosen through the "..." button, which
				// calls SelectRoute.
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Route";
				dataGridViewColumn.HeaderText = "Route";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				dataGridViewColumn.ShowTextButton = true;
				dataGridViewColumn.ButtonText = "...";
				dataGridViewColumn.TextButtonClicked += new DataGridViewCellEventHandler(SelectRoute);
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				// Extra length can be typed, while the Length column after it is read-only.
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "ExtraLength";
				dataGridViewColumn.HeaderText = "Extra len.";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "Length";
				dataGridViewColumn.HeaderText = "Length";
				dataGridViewColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			{
				// The two load capacity columns are read-only. UpdateMainLineDataGridView fills
				// them from the board's secondary table row and finds them by these names.
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "LoadCapacityVA";
				dataGridViewColumn.HeaderText = "Load capacity[kVA]";
				dataGridViewColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.Blue;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "LoadCapacity";
				dataGridViewColumn.HeaderText = "Load capacity[kW]";
				dataGridViewColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.Blue;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Remark";
				dataGridViewColumn.HeaderText = "Remarks";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ShowDropDownButton = false;
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownRemark);
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
			}

			{
				// The trailing Dummy column has an empty header, is read-only and gets no saved
				// width.
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "Dummy";
				dataGridViewColumn.HeaderText = "";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				this.mainLineDataGridView.Columns.Add(dataGridViewColumn);
				this.mainLineDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}

			// Widths are applied only after every column exists, since they are addressed by
			// index.
			InitializeMainLineDataGridViewColumnWidths();
		}

		/// <summary>
		/// Gives the main line columns the widths saved when the dialog last closed (the keys
		/// OnClosed writes); a column with no saved width keeps its own.
		/// </summary>
		private void InitializeMainLineDataGridViewColumnWidths()
		{
			// Indices 0 to 13 and 16 are literal positions taken from the Add order in
			// InitializeMainLineDataGridView; the others use named constants.
			SetMainLineColumnWidth(0, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.ParentBoard");
			SetMainLineColumnWidth(1, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.MainLine");
			SetMainLineColumnWidth(2, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Diagram");
			SetMainLineColumnWidth(3, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Number");
			SetMainLineColumnWidth(4, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Branch");
			SetMainLineColumnWidth(5, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Board");
			SetMainLineColumnWidth(6, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Floor");
			SetMainLineColumnWidth(7, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Layer");
			SetMainLineColumnWidth(8, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Material");
			SetMainLineColumnWidth(9, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Size");
			SetMainLineColumnWidth(10, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Pipe");
			SetMainLineColumnWidth(11, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Constr");
			SetMainLineColumnWidth(12, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Start");
			SetMainLineColumnWidth(13, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.End");
			SetMainLineColumnWidth(MainLineRouteColumnIndex, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Route");
			SetMainLineColumnWidth(MainLineExtraLengthColumnIndex, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.ExtraLength");
			SetMainLineColumnWidth(16, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Length");
			SetMainLineColumnWidth(MainLineLoadCapacityVAColumnIndex, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.LoadCapacityVA");
			SetMainLineColumnWidth(MainLineLoadCapacityColumnIndex, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.LoadCapacity");
			SetMainLineColumnWidth(MainLineRemarkColumnIndex, "Cmd.Electric.ElectricWireManagementDialog.Width.MainLine.Remark");
		}

		/// <summary>
		/// The wire grid, in WireColumnIndex order (the Wire*ColumnIndex constants, the cell filling
		/// of UpdateWireDataGridView and the widths OnClosed saves): the wire's board, floor and
		/// circuit are read-only and frozen; layer, installation method, start, end, route and
		/// remark are edited as in the main line grid; the last column is an empty one.
		/// </summary>
		private void InitializeWireDataGridView()
		{
			wireDataGridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "ElBoard";
				dataGridViewColumn.HeaderText = "Switchboard";
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.DarkGreen;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				dataGridViewColumn.ReadOnly = true;
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
				this.wireDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}
			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "Floor";
				dataGridViewColumn.HeaderText = "Floor";
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.DarkGreen;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				dataGridViewColumn.ReadOnly = true;
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
				this.wireDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}
			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "CType";
				dataGridViewColumn.HeaderText = "Circuit type";
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.DarkGreen;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				dataGridViewColumn.ReadOnly = true;
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
				this.wireDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}
			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "CNumber";
				dataGridViewColumn.HeaderText = "Circuit number";
				dataGridViewColumn.DefaultCellStyle.ForeColor = Color.DarkGreen;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.Frozen = true;
				dataGridViewColumn.ReadOnly = true;
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
				this.wireDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}
			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Layer";
				dataGridViewColumn.HeaderText = "Class";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				dataGridViewColumn.ShowDropDownButton = true;
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownLayer);
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
			}
			{
				// Unlike in the main line grid, the material column here is read-only;
				// UpdateWireDataGridView fills it with the article mark or the material name.
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Material";
				dataGridViewColumn.HeaderText = "Wire type";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
			}
			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Constr";
				dataGridViewColumn.HeaderText = "how to install";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				dataGridViewColumn.ShowDropDownButton = true;
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownConstructDivision);
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
			}
			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Start";
				dataGridViewColumn.HeaderText = "Start";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ShowDropDownButton = false;
				dataGridViewColumn.ShowImageButton = true;
				dataGridViewColumn.ShowTextButton = true;
				dataGridViewColumn.ButtonImageKey = "Dropper";
				dataGridViewColumn.ButtonText = "+";
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownStartEntity);
				dataGridViewColumn.ImageButtonClicked += new DataGridViewCellEventHandler(SpuitStartEntity);
				dataGridViewColumn.TextButtonClicked += new DataGridViewCellEventHandler(SelectStartPoint);
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
			}
			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "End";
				dataGridViewColumn.HeaderText = "End";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ShowDropDownButton = false;
				dataGridViewColumn.ShowImageButton = true;
				dataGridViewColumn.ShowTextButton = true;
				dataGridViewColumn.ButtonImageKey = "Dropper";
				dataGridViewColumn.ButtonText = "+";
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownEndEntity);
				dataGridViewColumn.ImageButtonClicked += new DataGridViewCellEventHandler(SpuitEndEntity);
				dataGridViewColumn.TextButtonClicked += new DataGridViewCellEventHandler(SelectEndPoint);
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
			}
			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Route";
				dataGridViewColumn.HeaderText = "Route";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				dataGridViewColumn.ShowTextButton = true;
				dataGridViewColumn.ButtonText = "...";
				dataGridViewColumn.TextButtonClicked += new DataGridViewCellEventHandler(SelectRoute);
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
			}
			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "ExtraLength";
				dataGridViewColumn.HeaderText = "Extra len.";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
			}
			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "Length";
				dataGridViewColumn.HeaderText = "Length";
				dataGridViewColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
				this.wireDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}
			{
				var dataGridViewColumn = new DataGridViewCustomTextColumn();
				dataGridViewColumn.Name = "Remark";
				dataGridViewColumn.HeaderText = "Remarks";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ShowDropDownButton = false;
				dataGridViewColumn.DropDownButtonClicked += new DataGridViewCellEventHandler(DropDownRemark);
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
			}
			{
				DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn();
				dataGridViewColumn.Name = "Dummy";
				dataGridViewColumn.HeaderText = "";
				dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
				dataGridViewColumn.ReadOnly = true;
				this.wireDataGridView.Columns.Add(dataGridViewColumn);
				this.wireDataGridView.DragAutoFillDisableColumns.Add(dataGridViewColumn);
			}
			// Widths are applied after every column exists, from the keys OnClosed writes.
			string[] keys = { "ElBoard", "Floor", "CType", "CNumber", "Layer", "Material", "Constr", "Start", "End", "Route", "ExtraLength", "Length", "Remark" };
			// keys[i] goes with column i, so this array must follow the Add order above. The
			// trailing Dummy column at index 13 has no key and keeps its default width. The
			// current width is passed to GetDots as the value to use when nothing is stored.
			for (int i = 0; i < keys.Length; i++)
			{
				DataGridViewColumn column = wireDataGridView.Columns[i];
				column.Width = ValleLia.Application.Parameters.GetDots("Cmd.Electric.ElectricWireManagementDialog.Width.Wire." + keys[i], column.Width, false);
			}
		}

		/// <summary>
		/// Reads the stored width for one main line column and passes its current width as the
		/// fallback. columnIndex must be a valid position in mainLineDataGridView.Columns, or the
		/// collection indexer throws.
		/// </summary>
		private void SetMainLineColumnWidth(int columnIndex, string key)
		{
			DataGridViewColumn column = mainLineDataGridView.Columns[columnIndex];
			column.Width = ValleLia.Application.Parameters.GetDots(key, column.Width, false);
		}

		/// <summary>
		/// Refills the board filter with the boards of every main line (parent and child board)
		/// and wire (parent board). Index 0 is the blank "no filter" entry; the chosen board stays
		/// chosen while it is still in the list.
		/// </summary>
		private void UpdateElBoardComboBox()
		{
			// Names are collected in order of first appearance, main line rows first and then wire
			// rows, so the combo follows the order of the rows.
			var names = new System.Collections.Generic.List<string>();
			foreach (MainLineRow row in mainLineRows)
			{
				if (row.BoardManagementInfoBoardItem != null)
				{
					AddFilterName(names, row.BoardManagementInfoBoardItem.Name);
				}
				if (row.BoardManagementInfoChildBoardItem != null)
				{
					AddFilterName(names, row.BoardManagementInfoChildBoardItem.Name);
				}
			}
			// Every wire row is read, the blank padding rows included; AddFilterName skips their
			// names when these are null or empty.
			foreach (WireRow row in wireRows)
			{
				AddFilterName(names, row.WireManagementInfo.ParentBoardName);
			}
			FillFilterComboBox(comboBoxElBoard, names);
		}

		/// <summary>
		/// Refills the floor filter: the floors of the main lines' child boards (as the main line
		/// filter reads them) and the wires' base floors.
		/// </summary>
		private void UpdateFloorComboBox()
		{
			var names = new System.Collections.Generic.List<string>();
			// Uses the same floor source as the main line filter, so every listed floor can match:
			// only child boards with a valid entity key contribute.
			foreach (MainLineRow row in mainLineRows)
			{
				ElectricBoardManagementInfoBoardItem childBoardItem = row.BoardManagementInfoChildBoardItem;
				if (childBoardItem != null && !childBoardItem.EntityKey.IsInvalid)
				{
					AddFilterName(names, GetEntityFloor(childBoardItem.EntityKey));
				}
			}
			foreach (WireRow row in wireRows)
			{
				AddFilterName(names, row.WireManagementInfo.BaseFloorName);
			}
			FillFilterComboBox(comboBoxFloor, names);
		}

		/// <summary>
		/// Refills the remark filter with the remarks of the main line branches and the wires.
		/// </summary>
		private void UpdateRemarkComboBox()
		{
			var names = new System.Collections.Generic.List<string>();
			foreach (MainLineRow row in mainLineRows)
			{
				if (row.MainLineManagementInfoBranchItem != null)
				{
					AddFilterName(names, row.MainLineManagementInfoBranchItem.Remark);
				}
			}
			foreach (WireRow row in wireRows)
			{
				AddFilterName(names, row.WireManagementInfo.Remark);
			}
			FillFilterComboBox(comboBoxRemark, names);
		}

		/// <summary>
		/// Adds a name once and keeps the order of first appearance. Null and empty names are
		/// skipped so they never duplicate the blank entry at index 0. Example: adding A, "", B, A
		/// yields [A, B]. Contains is a linear search, so collecting n names costs up to n²
		/// comparisons.
		/// </summary>
		private static void AddFilterName(System.Collections.Generic.List<string> names, string name)
		{
			if (!string.IsNullOrEmpty(name) && !names.Contains(name))
			{
				names.Add(name);
			}
		}

		/// <summary>
		/// isComboBoxUpdating is raised while the list is refilled, so the display rows are not
		/// filtered again on each change of index.
		/// </summary>
		private void FillFilterComboBox(ValueBox comboBox, System.Collections.Generic.List<string> names)
		{
			// The current choice is read before the items are cleared, since clearing loses it.
			string selected = (comboBox.SelectedIndex >= 1 ? comboBox.Value : null);
			isComboBoxUpdating = true;
			comboBox.Items.Clear();
			comboBox.Items.Add(string.Empty);
			foreach (string name in names)
			{
				comboBox.Items.Add(name);
			}
			// Item 0 is blank, so names[k] sits at index k + 1. Example: names [A, B] with B
			// chosen give index 2; a choice no longer in names gives IndexOf -1 + 1 = 0, the blank
			// entry, which turns that filter off.
			int index = (selected != null ? names.IndexOf(selected) + 1 : 0);
			comboBox.SelectedIndex = index;
			isComboBoxUpdating = false;
		}

		/// <summary>
		/// Rebuilds the main line grid from the displayed rows, one grid row each, with the texts
		/// the Excel export writes. The board and main line names stand on the first branch of
		/// each main line only; the diagram column is drawn by CellContentPainting.
		/// </summary>
		private void UpdateMainLineDataGridView()
		{
			// Grid rows are rebuilt in display order, so grid row i and mainLineDisplayRows[i] are
			// the same branch; the per-row helpers below take that shared index.
			mainLineDataGridView.Rows.Clear();
			// The load capacity columns are found by name, while the other columns use index
			// constants.
			int loadCapacityVAColumnIndex = mainLineDataGridView.Columns["LoadCapacityVA"].Index;
			int loadCapacityColumnIndex = mainLineDataGridView.Columns["LoadCapacity"].Index;
			for (int i = 0; i < mainLineDisplayRows.Count; ++i)
			{
				MainLineRow row = mainLineDisplayRows[i];
				ElectricMainLineManagementInfoBranchItem branch = row.MainLineManagementInfoBranchItem;
				ElectricBoardManagementInfoBoardItem childBoardItem = row.BoardManagementInfoChildBoardItem;
				mainLineDataGridView.Rows.Add();
				// Only a main line's first branch (SequenceNumber 1) shows the board and main line
				// names; later branches leave them blank so the group reads as one block.
				SetDataGridViewCellValue(mainLineDataGridView, MainLineParentBoardColumnIndex, i, row.SequenceNumber == 1 ? row.BoardManagementInfoBoardItem.Name : "");
				SetDataGridViewCellValue(mainLineDataGridView, MainLineMainLineColumnIndex, i, row.SequenceNumber == 1 ? row.BoardManagementInfoMainLineItem.Name : "");
				SetDataGridViewCellValue(mainLineDataGridView, MainLineNumberColumnIndex, i, row.SequenceNumber);
				SetDataGridViewCellValue(mainLineDataGridView, MainLineBranchColumnIndex, i, branch.Number);
				SetDataGridViewCellValue(mainLineDataGridView, MainLineBoardColumnIndex, i, childBoardItem != null ? childBoardItem.Name : "");
				SetDataGridViewCellValue(mainLineDataGridView, MainLineFloorColumnIndex, i, childBoardItem != null ? GetEntityFloor(childBoardItem.EntityKey) : "");
				// A non-null DraftLayer takes precedence over the layer stored on the branch.
				SetDataGridViewCellValue(mainLineDataGridView, MainLineLayerColumnIndex, i, row.DraftLayer != null ? GetLayerName(row.DraftLayer) : GetLayerName(branch.LayerID));
				SetDataGridViewCellValue(mainLineDataGridView, MainLineMaterialColumnIndex, i, branch.Material);
				SetDataGridViewCellValue(mainLineDataGridView, MainLineSizeColumnIndex, i, branch.Size);
				SetDataGridViewCellValue(mainLineDataGridView, MainLinePipeColumnIndex, i, branch.Pipe);
				// The installation method shown is that of the first route; a branch without
				// routes shows nothing.
				SetDataGridViewCellValue(mainLineDataGridView, MainLineConstrColumnIndex, i, branch.Routes.Count >= 1 ? GetConstructionDivisionName(branch.Routes[0].ConstructionID) : "");
				// Start and end show the connected entity's name when an entity ID is set
				// (non-zero), and otherwise the stored point as text.
				SetDataGridViewCellValue(mainLineDataGridView, MainLineStartColumnIndex, i, branch.StartEntityID != 0 ? GetEdgeEntityName(branch.StartEntityKey) : GetPointText(branch.StartPoint));
				SetDataGridViewCellValue(mainLineDataGridView, MainLineEndColumnIndex, i, branch.EndEntityID != 0 ? GetEdgeEntityName(branch.EndEntityKey) : GetPointText(branch.EndPoint));
				SetDataGridViewCellValue(mainLineDataGridView, MainLineRouteColumnIndex, i, GetRoutesText(branch));
				// The extra length cell is set before UpdateMainLineLength recomputes the length
				// cell of the same row.
				SetMainLineExtraLength(i, branch.ExtraLengthExpression, false);
				UpdateMainLineLength(i);
				// Load capacities come from the board's secondary table row, not from the branch.
				SetDataGridViewCellValue(mainLineDataGridView, loadCapacityVAColumnIndex, i, GetLoadCapacityTextVA(row.BoardManagementSecondaryTableRow));
				SetDataGridViewCellValue(mainLineDataGridView, loadCapacityColumnIndex, i, GetLoadCapacityText(row.BoardManagementSecondaryTableRow));
				SetDataGridViewCellValue(mainLineDataGridView, MainLineRemarkColumnIndex, i, branch.Remark);
			}
		}

		/// <summary>
		/// Rebuilds the wire grid from the displayed rows, one grid row each. The material column
		/// shows the article mark when the wire has one (as SetWireArticleMark does).
		/// </summary>
		private void UpdateWireDataGridView()
		{
			// Same pairing as the main line grid: grid row i is wireDisplayRows[i].
			wireDataGridView.Rows.Clear();
			for (int i = 0; i < wireDisplayRows.Count; ++i)
			{
				WireRow row = wireDisplayRows[i];
				ElectricWireManagementInfo info = row.WireManagementInfo;
				wireDataGridView.Rows.Add();
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.ElBoard, i, info.ParentBoardName);
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Floor, i, info.BaseFloorName);
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.CType, i, info.CircuitType);
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.CNumber, i, info.CircuitNumber);
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Layer, i, row.DraftLayer != null ? GetLayerName(row.DraftLayer) : GetLayerName(info.LayerID));
				// Shows the article mark name when ArticleMarkID is non-zero, otherwise the
				// material name.
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Material, i, info.ArticleMarkID != 0 ? GetArticleMarkName(info.ArticleMarkID) : GetMaterialName(info.MaterialID));
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.ConstructDivision, i, info.Routes.Count >= 1 ? GetConstructionDivisionName(info.Routes[0].ConstructionID) : "");
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.FromElBoard, i, info.StartEntityID != 0 ? GetEdgeEntityName(info.StartEntityKey) : GetPointText(info.StartPoint));
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.ToElBoard, i, info.EndEntityID != 0 ? GetEdgeEntityName(info.EndEntityKey) : GetPointText(info.EndPoint));
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Route, i, GetRoutesText(info));
				SetWireExtraLength(i, info.ExtraLengthExpression, false);
				UpdateWireLength(i);
				SetDataGridViewCellValue(wireDataGridView, (int)WireColumnIndex.Remark, i, info.Remark);
			}
		}

		/// <summary>
		/// Row commands work on the wire tab only (their handlers do nothing on the main line
		/// tab); moving needs one continuous block with room above or below it, and picking
		/// routes, end entities or a preview needs selected rows.
		/// </summary>
		private void UpdateButtonEnable()
		{
			bool wireMode = !MainLineMode;
			int[] indices = GetSelectedRowIndices();
			bool selected = indices.Length != 0;
			// continuous is false when nothing is selected, so through && short-circuiting the Up
			// and Down lines below never index into an empty array.
			bool continuous = selected && IsContinuous(indices);
			// Insert is allowed with no selection or with one continuous block, but not with
			// scattered rows.
			buttonInsert.Enabled = wireMode && (!selected || continuous);
			buttonDelete.Enabled = wireMode && selected;
			// Up needs the block to start below the first row, and Down needs it to end above the
			// last grid row; indices[0] is read as the top and the last entry as the bottom.
			// Example: rows 3 to 5 selected in a 10-row grid enable both; rows 7 to 9 disable
			// Down, since 9 equals RowCount - 1.
			buttonUp.Enabled = wireMode && continuous && indices[0] > 0;
			buttonDown.Enabled = wireMode && continuous && indices[indices.Length - 1] < wireDataGridView.RowCount - 1;
			buttonAddEntities.Enabled = wireMode && selected;
			// Route selection and preview are not limited to the wire tab; they need only a
			// selection.
			buttonSelectRoutes.Enabled = selected;
			buttonPreview.Enabled = selected;
		}
	}
}
