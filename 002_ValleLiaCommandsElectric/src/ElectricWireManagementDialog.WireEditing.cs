/*
 * Edits rows of the wire grid in the electric wire management dialog. Each setter writes one field
 * of a row's ElectricWireManagementInfo and mirrors it into a fixed grid column. When its update
 * flag is true, the setter calls UpdatedWireRow, which recomputes the length column and appends a
 * blank row once the last row gains content. Bulk operations such as AddEntities and ClearCell
 * call the setters with update false and then run UpdatedWireRow once per row. Rows are held in
 * wireRows, wireDisplayRows and the grid's own row collection, and add, insert and delete change
 * all three together; those three do nothing in main-line mode, while ClearCell and CopyCell
 * switch to the main-line grid there.
 */
#region Imports

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Layer = ValleLia.Drawing.Layer;
using Point = ValleLia.Math.Point;

#endregion

namespace ValleLia.Commands.Electric
{
	public partial class ElectricWireManagementDialog : Form
	{
		/// <summary>
		/// Resolves a board name typed into the start column. An empty name clears the start, and a
		/// name FindElBoard resolves becomes the start entity. An unresolved name is kept as cell
		/// text with an error mark while the start IDs and StartPoint are zeroed, so the row holds
		/// no start at all.
		/// </summary>
		private void SetWireStartEntity(int rowIndex, string elBoardName, bool update)
		{
			if (string.IsNullOrEmpty(elBoardName) == true)
			{
				SetWireStartEntity(rowIndex, EntityKey.Empty, update);
			}
			else
			{
				FacilityEntity elBoard;

				elBoard = FindElBoard(elBoardName);
				if (elBoard != null)
				{
					SetWireStartEntity(rowIndex, elBoard, update);
				}
				else
				{
					wireDisplayRows[rowIndex].WireManagementInfo.StartExternalID = 0;
					wireDisplayRows[rowIndex].WireManagementInfo.StartEntityID = 0;
					wireDisplayRows[rowIndex].WireManagementInfo.StartPoint = null;
					SetDataGridViewCellValue(wireDataGridView, 7, rowIndex, elBoardName);
					SetDataGridViewCellError(wireDataGridView, 7, rowIndex, true);
					if (update == true)
					{
						UpdatedWireRow(rowIndex);
					}
				}
			}
		}

		/// <summary>
		/// A null entity maps to EntityKey.Empty, which clears the start the same way an empty name
		/// does.
		/// </summary>
		private void SetWireStartEntity(int rowIndex, FacilityEntity entity, bool update)
		{
			SetWireStartEntity(rowIndex, entity != null ? entity.EntityKey : EntityKey.Empty, update);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Start entity and start point exclude each other: storing the key's external and entity
		/// IDs also sets StartPoint to null. Column 7 then shows the name from GetEdgeEntityName,
		/// and its error mark is removed.
		/// </summary>
		private void SetWireStartEntity(int rowIndex, EntityKey entity, bool update)
		{
			wireDisplayRows[rowIndex].WireManagementInfo.StartExternalID = entity.ExternalID;
			wireDisplayRows[rowIndex].WireManagementInfo.StartEntityID = entity.EntityID;
			wireDisplayRows[rowIndex].WireManagementInfo.StartPoint = null;
			SetDataGridViewCellValue(wireDataGridView, 7, rowIndex, GetEdgeEntityName(entity));
			SetDataGridViewCellError(wireDataGridView, 7, rowIndex, false);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetWireStartPoint(int rowIndex, Point point, bool update)
		{
			SetWireStartPoint(rowIndex, new Point?(point), update);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Point form of the start: both start IDs are zeroed so only the point remains, and column
		/// 7 shows the text from GetPointText. A null point leaves the row with neither a start
		/// entity nor a start point.
		/// </summary>
		private void SetWireStartPoint(int rowIndex, Point? point, bool update)
		{
			string s;

			wireDisplayRows[rowIndex].WireManagementInfo.StartExternalID = 0;
			wireDisplayRows[rowIndex].WireManagementInfo.StartEntityID = 0;
			wireDisplayRows[rowIndex].WireManagementInfo.StartPoint = point;
			s = GetPointText(point);
			SetDataGridViewCellValue(wireDataGridView, 7, rowIndex, s);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		/// <summary>
		/// Mirror of the start-name resolver for the end, using the End fields and column 8.
		/// Example: a name FindElBoard cannot find leaves EndExternalID and EndEntityID at 0 and
		/// EndPoint null, and column 8 is marked as an error.
		/// </summary>
		private void SetWireEndEntity(int rowIndex, string elBoardName, bool update)
		{
			if (string.IsNullOrEmpty(elBoardName) == true)
			{
				SetWireEndEntity(rowIndex, EntityKey.Empty, update);
			}
			else
			{
				FacilityEntity elBoard;

				elBoard = FindElBoard(elBoardName);
				if (elBoard != null)
				{
					SetWireEndEntity(rowIndex, elBoard, update);
				}
				else
				{
					wireDisplayRows[rowIndex].WireManagementInfo.EndExternalID = 0;
					wireDisplayRows[rowIndex].WireManagementInfo.EndEntityID = 0;
					wireDisplayRows[rowIndex].WireManagementInfo.EndPoint = null;
					SetDataGridViewCellValue(wireDataGridView, 8, rowIndex, elBoardName);
					SetDataGridViewCellError(wireDataGridView, 8, rowIndex, true);
					if (update == true)
					{
						UpdatedWireRow(rowIndex);
					}
				}
			}
		}

		private void SetWireEndEntity(int rowIndex, FacilityEntity entity, bool update)
		{
			SetWireEndEntity(rowIndex, entity != null ? entity.EntityKey : EntityKey.Empty, update);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Storing an end entity clears EndPoint, so this setter never leaves both an end entity
		/// and an end point on the row.
		/// </summary>
		private void SetWireEndEntity(int rowIndex, EntityKey entity, bool update)
		{
			wireDisplayRows[rowIndex].WireManagementInfo.EndExternalID = entity.ExternalID;
			wireDisplayRows[rowIndex].WireManagementInfo.EndEntityID = entity.EntityID;
			wireDisplayRows[rowIndex].WireManagementInfo.EndPoint = null;
			SetDataGridViewCellValue(wireDataGridView, 8, rowIndex, GetEdgeEntityName(entity));
			SetDataGridViewCellError(wireDataGridView, 8, rowIndex, false);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetWireEndPoint(int rowIndex, Point point, bool update)
		{
			SetWireEndPoint(rowIndex, new Point?(point), update);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The end IDs are zeroed before the point goes into EndPoint, and column 8 shows
		/// GetPointText of that point.
		/// </summary>
		private void SetWireEndPoint(int rowIndex, Point? point, bool update)
		{
			string s;

			wireDisplayRows[rowIndex].WireManagementInfo.EndExternalID = 0;
			wireDisplayRows[rowIndex].WireManagementInfo.EndEntityID = 0;
			wireDisplayRows[rowIndex].WireManagementInfo.EndPoint = point;
			s = GetPointText(point);
			SetDataGridViewCellValue(wireDataGridView, 8, rowIndex, s);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		/// <summary>
		/// The expression is only validated here: the result of StringConvert.Calculate is
		/// discarded and only its error flag is used. A null or empty expression skips the check
		/// and counts as valid.
		/// </summary>
		private void SetWireExtraLength(int rowIndex, string extraLength, bool update)
		{
			bool error = false;

			if (string.IsNullOrEmpty(extraLength) == false)
			{
				StringConvert.Calculate(extraLength, out error);
			}
			if (error == true)
			{
				// An invalid expression is not stored; the info gets an empty string while column
				// 10 still shows the typed text, marked as an error.
				wireDisplayRows[rowIndex].WireManagementInfo.ExtraLengthExpression = "";
			}
			else
			{
				wireDisplayRows[rowIndex].WireManagementInfo.ExtraLengthExpression = extraLength;
			}
			SetDataGridViewCellValue(wireDataGridView, 10, rowIndex, extraLength);
			SetDataGridViewCellError(wireDataGridView, 10, rowIndex, error);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void SetWireRemark(int rowIndex, string remark, bool update)
		{
			// The remark goes into the info and into column 12 unchanged, and null clears it.
			wireDisplayRows[rowIndex].WireManagementInfo.Remark = remark;
			SetDataGridViewCellValue(wireDataGridView, 12, rowIndex, remark);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		private void ClearWireRoute(int rowIndex, bool update)
		{
			// ClearRoutes empties the stored route, and column 9 is set to null.
			wireDisplayRows[rowIndex].WireManagementInfo.ClearRoutes();
			SetDataGridViewCellValue(wireDataGridView, 9, rowIndex, null);
			if (update == true)
			{
				UpdatedWireRow(rowIndex);
			}
		}

		/// <summary>
		/// Recomputes column 11. The layer name comes from the row's DraftLayer when one is set,
		/// otherwise from the layer ID in its info, and IsRightAngleRouting on that name decides
		/// the mode passed to GetLengthText.
		/// </summary>
		private void UpdateWireLength(int rowIndex)
		{
			bool isRight;
			string layerName;
			Layer layer;

			layer = wireDisplayRows[rowIndex].DraftLayer;
			if (layer != null)
			{
				layerName = GetLayerName(layer);
			}
			else
			{
				layerName = GetLayerName(wireDisplayRows[rowIndex].WireManagementInfo.LayerID);
			}
			isRight = IsRightAngleRouting(layerName);
			SetDataGridViewCellValue(wireDataGridView, 11, rowIndex, GetLengthText(wireDisplayRows[rowIndex].WireManagementInfo, isRight));
			GC.KeepAlive(this);
		}

		private void UpdatedWireRow(int rowIndex)
		{
			UpdateWireLength(rowIndex);

			// A row whose info is empty and which has no DraftLayer counts as blank. When a
			// non-blank row is the last one, AddRow appends a new blank row, so filling the final
			// row leaves a fresh empty row beneath it outside main-line mode.
			if (wireDisplayRows[rowIndex].WireManagementInfo.IsEmpty() == true &&
				wireDisplayRows[rowIndex].DraftLayer == null)
			{
				/* NOP */
				GC.KeepAlive(this);
			}
			else if (rowIndex == wireDisplayRows.Count - 1)
			{
				AddRow();
			}
		}

		/// <summary>
		/// Fills one row per facility entity, starting at the first of the trailing blank rows,
		/// with board, floor, circuit number and type, the entity's parent board as start and the
		/// entity itself as end.
		/// </summary>
		private void AddEntities(List<FacilityEntity> entities)
		{
			int index;
			FacilityEntity entity;

			if (MainLineMode == false)
			{
				int newRowIndex;
				int delRowIndex;
				// Counts down from the end past the trailing blank rows. Afterwards delRowIndex is
				// the index of the first trailing blank row, or Count when the last row is not
				// blank.
				delRowIndex = wireDisplayRows.Count;
				for (index = wireDisplayRows.Count - 1; 0 <= index; index--)
				{
					if (wireDisplayRows[index].WireManagementInfo.IsEmpty() == false ||
						wireDisplayRows[index].DraftLayer != null)
					{
						break;
					}
					delRowIndex--;
				}
				// newRowIndex is minus the number of trailing blank rows, so the test below holds
				// when entities.Count is at least that number. Example: 5 rows with the last 2
				// blank give delRowIndex 3 and newRowIndex -2, and 3 entities give 3 - 2 + 1 = 2,
				// so one row is added. With 1 entity the sum is 0 and no row is added.
				newRowIndex = delRowIndex - wireDisplayRows.Count;
				if (1 <= entities.Count + newRowIndex + 1)
				{
					WireRow row;
					row = new WireRow();
					row.WireManagementInfo = new ElectricWireManagementInfo();
					row.DraftLayer = null;
					wireRows.Add(row);
					wireDisplayRows.Add(row);
					wireDataGridView.Rows.Add();
				}
				if (0 < entities.Count)
				{
					int rowIndex;
					// Each setter runs with update false, then UpdatedWireRow runs once for the
					// row. When the filled row is non-blank and last, that call appends the next
					// row, which is how rows beyond the one added above come about. Continuing the
					// example, rows 3, 4 and 5 are filled, and filling row 5 appends row 6.
					for (rowIndex = delRowIndex; rowIndex - delRowIndex < entities.Count; rowIndex++)
					{
						entity = entities[rowIndex - delRowIndex];
						SetWireElBoard(rowIndex, entity.ElParentBoardName, false);
						SetWireFloor(rowIndex, entity.BaseFloorName, false);
						SetWireCNumber(rowIndex, entity.ElCircuitNumberName, false);
						SetWireCType(rowIndex, entity.ElCircuitType, false);
						SetWireStartEntity(rowIndex, FindElBoard(entity.ElParentBoardName), false);
						SetWireEndEntity(rowIndex, entity, false);
						UpdatedWireRow(rowIndex);
					}
				}
				// The board and floor combo boxes are rebuilt once, after every row has been
				// filled.
				UpdateElBoardComboBox();
				UpdateFloorComboBox();
			}
		}

		/// <summary>
		/// Appends one blank row to both lists and to the grid, and does nothing in main-line mode.
		/// </summary>
		private void AddRow()
		{
			if (MainLineMode == false)
			{
				WireRow row;
				row = new WireRow();
				row.WireManagementInfo = new ElectricWireManagementInfo();
				row.DraftLayer = null;
				wireRows.Add(row);
				wireDisplayRows.Add(row);
				wireDataGridView.Rows.Add();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Inserts as many blank rows as are selected, before the first selected row, when
		/// IsContinuous accepts the selection. With no selection one row is appended instead. Any
		/// other selection returns before ClearCopy and UpdateButtonEnable run.
		/// </summary>
		private void InsertRow()
		{
			if (MainLineMode == false)
			{
				int[] indices;

				indices = GetSelectedRowIndices();
				if (indices.Length == 0)
				{
					AddRow();
				}
				else if (IsContinuous(indices) == true)
				{
					WireRow row;
					int rowIndex;
					int index;

					// The display index and the wireRows index can differ, so the position in
					// wireRows is found by the reference of the displayed row.
					index = wireRows.IndexOf(wireDisplayRows[indices[0]]);
					for (rowIndex = 0; rowIndex < indices.Length; rowIndex++)
					{
						row = new WireRow();
						row.WireManagementInfo = new ElectricWireManagementInfo();
						row.DraftLayer = null;
						// Every insert uses the same positions, which pushes the rows inserted
						// earlier down. Example: selecting display rows 4 to 6 yields new rows at
						// 4, 5 and 6, and the old rows move to 7 to 9.
						wireRows.Insert(index, row);
						wireDisplayRows.Insert(indices[0], row);
						wireDataGridView.Rows.Insert(indices[0], new object[] { });
					}
				}
				else
				{
					return;
				}
				ClearCopy();
				UpdateButtonEnable();
			}
		}

		/// <summary>
		/// Removes each selected row from wireRows by reference, and from wireDisplayRows and the
		/// grid by index.
		/// </summary>
		private void DeleteRow()
		{
			if (MainLineMode == false)
			{
				int index;
				int[] indices;

				indices = GetSelectedRowIndices();
				if (indices.Length != 0)
				{
					wireDataGridView.ClearSelection();
					// Walking the index array backwards removes higher positions first when the
					// indices are ascending, so the lower positions stay valid.
					for (index = indices.Length - 1; 0 <= index; index--)
					{
						wireRows.Remove(wireDisplayRows[indices[index]]);
						wireDisplayRows.RemoveAt(indices[index]);
						wireDataGridView.Rows.RemoveAt(indices[index]);
					}
					ClearCopy();
					UpdateButtonEnable();
				}
			}
		}

		/// <summary>
		/// Resets each selected cell of the active grid through the matching setter with update
		/// false, then refreshes every touched row once.
		/// </summary>
		private void ClearCell()
		{
			DataGridViewSelectedCellCollection cells;
			int[] indices;

			cells = MainLineMode ? mainLineDataGridView.SelectedCells : wireDataGridView.SelectedCells;
			if (cells.Count <= 0)
			{
				GC.KeepAlive(this);
			}
			else
			{
				bool elBoard = false;
				bool floor = false;
				bool remarkChanged = false;

				if (MainLineMode == true)
				{
					DataGridViewCell cell;
					foreach (DataGridViewCell selectedCell in cells)
					{
						cell = selectedCell;

						if (cell.RowIndex >= 0 && cell.ColumnIndex >= 0)
						{
							// Main-line grid columns are offset by 2 from MainLineColumnIndex
							// values, while the wire grid below uses its column index directly.
							// Example: grid column 2 maps to the enum member with value 0.
							switch (cell.ColumnIndex - 2)
							{
								case (int)MainLineColumnIndex.DiagramColor:
									SetMainLineDiagramColor(cell.RowIndex, 0, false);
									break;
								// Group name, circuit type and number, length, voltage drop and
								// impedance cells are left unchanged.
								case (int)MainLineColumnIndex.GroupName:
									break;
								case (int)MainLineColumnIndex.BranchNumber:
									SetMainLineBranchNumber(cell.RowIndex, null, false);
									break;
								case (int)MainLineColumnIndex.CType:
									break;
								case (int)MainLineColumnIndex.CNumber:
									break;
								case (int)MainLineColumnIndex.Layer:
									SetMainLineLayer(cell.RowIndex, (Layer)null, false);
									break;
								case (int)MainLineColumnIndex.Material:
									SetMainLineMaterial(cell.RowIndex, null, false);
									break;
								case (int)MainLineColumnIndex.Size:
									SetMainLineSize(cell.RowIndex, null, false);
									break;
								case (int)MainLineColumnIndex.Pipe:
									SetMainLinePipe(cell.RowIndex, null, false);
									break;
								case (int)MainLineColumnIndex.ConstructDivision:
									SetMainLineConstructDivision(cell.RowIndex, 0, false);
									break;
								case (int)MainLineColumnIndex.FromFEntity:
									SetMainLineStartEntity(cell.RowIndex, EntityKey.Empty, false);
									break;
								case (int)MainLineColumnIndex.ToFEntity:
									SetMainLineEndEntity(cell.RowIndex, EntityKey.Empty, false);
									break;
								case (int)MainLineColumnIndex.Route:
									ClearMainLineRoute(cell.RowIndex, false);
									break;
								case (int)MainLineColumnIndex.ExtraLength:
									SetMainLineExtraLength(cell.RowIndex, null, false);
									break;
								case (int)MainLineColumnIndex.Length:
									break;
								case (int)MainLineColumnIndex.VoltageDrop:
									break;
								case (int)MainLineColumnIndex.Impedance:
									break;
								case (int)MainLineColumnIndex.Remark:
									SetMainLineRemark(cell.RowIndex, null, false);
									remarkChanged = true;
									break;
							}
						}
					}
					// Because the setters ran with update false, each affected row is refreshed
					// once here through UpdatedMainLine rather than once per cell.
					indices = GetRowIndices(cells);
					for (int index = 0; index < indices.Length; index++)
					{
						UpdatedMainLine(indices[index]);
					}
				}
				else
				{
					DataGridViewCell cell;
					foreach (DataGridViewCell selectedCell in cells)
					{
						cell = selectedCell;
						if (cell.RowIndex >= 0 && cell.ColumnIndex >= 0)
						{
							switch (cell.ColumnIndex)
							{
								case (int)WireColumnIndex.ElBoard:
									SetWireElBoard(cell.RowIndex, null, false);
									elBoard = true;
									break;
								case (int)WireColumnIndex.Floor:
									SetWireFloor(cell.RowIndex, null, false);
									floor = true;
									break;
								case (int)WireColumnIndex.CType:
									SetWireCType(cell.RowIndex, default(ElectricCircuitType), false);
									break;
								case (int)WireColumnIndex.CNumber:
									SetWireCNumber(cell.RowIndex, null, false);
									break;
								case (int)WireColumnIndex.Layer:
									SetWireLayer(cell.RowIndex, (Layer)null, false);
									break;
								case (int)WireColumnIndex.Material:
									SetWireMaterial(cell.RowIndex, (WiringMaterialInfo)null, false);
									break;
								case (int)WireColumnIndex.ConstructDivision:
									SetWireConstructDivision(cell.RowIndex, (ConstructDivisionInfo)null, false);
									break;
								case (int)WireColumnIndex.FromElBoard:
									SetWireStartEntity(cell.RowIndex, (FacilityEntity)null, false);
									break;
								case (int)WireColumnIndex.ToElBoard:
									SetWireEndEntity(cell.RowIndex, (FacilityEntity)null, false);
									break;
								case (int)WireColumnIndex.Route:
									ClearWireRoute(cell.RowIndex, false);
									break;
								case (int)WireColumnIndex.ExtraLength:
									SetWireExtraLength(cell.RowIndex, null, false);
									break;
								// The length column is computed, so clearing it does nothing.
								case (int)WireColumnIndex.Length:
									break;
								case (int)WireColumnIndex.Remark:
									SetWireRemark(cell.RowIndex, null, false);
									remarkChanged = true;
									break;
							}
						}
					}
					// Each touched wire row is refreshed once, which also recomputes its length
					// and may append a trailing blank row.
					indices = GetRowIndices(cells);
					for (int index = 0; index < indices.Length; index++)
					{
						UpdatedWireRow(indices[index]);
					}
				}
				// The board and floor flags are set only in wire mode. Each combo box is rebuilt
				// once after all cells are cleared, not once per cell.
				if (elBoard == true)
				{
					UpdateElBoardComboBox();
				}
				if (floor == true)
				{
					UpdateFloorComboBox();
				}
				if (remarkChanged == true)
				{
					UpdateRemarkComboBox();
				}
			}

		}

		/// <summary>
		/// Records only the selected rectangle of the active grid: its first row, row count, first
		/// column and column count. No cell values are read here.
		/// </summary>
		private void CopyCell()
		{
			DataGridViewSelectedArea area;
			area = MainLineMode == true ? mainLineDataGridView.SelectedArea : wireDataGridView.SelectedArea;
			copyAreaRowIndex = area.RowIndex;
			copyAreaRowCount = area.RowCount;
			copyAreaColumnIndex = area.ColumnIndex;
			copyAreaColumnCount = area.ColumnCount;
			GC.KeepAlive(this);
		}
	}
}
