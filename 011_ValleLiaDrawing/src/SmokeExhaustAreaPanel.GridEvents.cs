/*
 * Handles the events of the smoke exhaust area grid: it formats each cell's display text, paints
 * the outlet aperture area cell, opens the diffuser selection dialog, collapses groups, reorders
 * rows and commits edited values. Dialog results and edits are written into the row's cells,
 * turned into command text by AddUpdateCommandLine, and passed to OnCommand, while a row reorder
 * sends one area-order command instead. A row's Tag holds a SmokeExhaustArea for an area row or a
 * RowGroupTag for a group header row, and the handlers branch on it. Values are read through the
 * *_GetCellDisplayValue helpers, so formatting, painting and the dialog all work from the same
 * figures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
	public partial class SmokeExhaustAreaPanel : UserControl
	{
		/// <summary>
		/// Fills the diffuser selection dialog from the row's current display values and, on OK,
		/// writes each non-auto result back into its cell. It then builds one command string from
		/// the cells that changed.
		/// </summary>
		private void DiffuserSizeCell_TextButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			DataGridViewCell dataGridViewCell = sender as DataGridViewCell;
			if (dataGridViewCell == null)
			{
				return;
			}
			// The row Tag is cast directly, so this handler expects to be raised only from area
			// rows and not from group header rows.
			SmokeExhaustArea smokeExhaustArea = (SmokeExhaustArea)dataGridViewCell.OwningRow.Tag;
			SmokeExhaustAreaDiffuserSelectionDialog smokeExhaustAreaDiffuserSelectionDialog = new SmokeExhaustAreaDiffuserSelectionDialog(false, smokeExhaustArea);
			smokeExhaustAreaDiffuserSelectionDialog.AutoSelectionRange = Application.Parameters.GetInt32("Cmd.Facility.AutoSelectionRange", 0);
			// Column 9 holds the passing air speed as a boxed double; the cast fails if the cell
			// holds another type.
			double airSpeed = (double)dataGridViewCell.OwningRow.Cells[9].Value;
			smokeExhaustAreaDiffuserSelectionDialog.PassingAirSpeed = airSpeed;
			bool isAuto = false;
			int diffuserCount = DiffuserCountCell_GetCellDisplayValue(dataGridViewCell.OwningRow.Cells[colIndexDiffuserCount], out isAuto);
			smokeExhaustAreaDiffuserSelectionDialog.IsAutoDiffuserCount = isAuto;
			smokeExhaustAreaDiffuserSelectionDialog.DiffuserCount = diffuserCount;
			bool value = false;
			List<Tuple<double, double>> list = DiffuserSizeCell_GetCellDisplayValue(dataGridViewCell.OwningRow.Cells[colIndexDiffuserSize], out value);
			smokeExhaustAreaDiffuserSelectionDialog.IsAutoDiffuserWidth = value;
			smokeExhaustAreaDiffuserSelectionDialog.IsAutoDiffuserHeight = value;
			// Width is passed as a single value only when every listed size has nearly the same
			// width; otherwise -1.0 marks it as mixed. Example: sizes (600,300),(600,300) give
			// 600, while (600,300),(450,300) give -1.0 for width but 300 for height.
			double diffuserWidth = -1.0;
			foreach (Tuple<double, double> item in list)
			{
				if (diffuserWidth >= 0.0 && !Calc.IsNearValue(item.Item1, diffuserWidth))
				{
					diffuserWidth = -1.0;
					break;
				}
				diffuserWidth = item.Item1;
			}
			// Same uniformity check as for width, applied to Item2. An empty list leaves both
			// values at -1.0.
			double diffuserHeight = -1.0;
			foreach (Tuple<double, double> item2 in list)
			{
				if (diffuserHeight >= 0.0 && !Calc.IsNearValue(item2.Item2, diffuserHeight))
				{
					diffuserHeight = -1.0;
					break;
				}
				diffuserHeight = item2.Item2;
			}
			smokeExhaustAreaDiffuserSelectionDialog.DiffuserWidth = diffuserWidth;
			smokeExhaustAreaDiffuserSelectionDialog.DiffuserHeight = diffuserHeight;
			bool isAuto2 = false;
			List<double> apertureRatios = ApertureRatioCell_GetCellDisplayValue(dataGridViewCell.OwningRow.Cells[colIndexApertureRatio], out isAuto2);
			smokeExhaustAreaDiffuserSelectionDialog.IsAutoApertureRatio = isAuto2;
			// A single aperture ratio is passed on as is; zero or several ratios are passed as
			// -1.0.
			if (apertureRatios.Count == 1)
			{
				smokeExhaustAreaDiffuserSelectionDialog.ApertureRatio = apertureRatios[0];
			}
			else
			{
				smokeExhaustAreaDiffuserSelectionDialog.ApertureRatio = -1.0;
			}
			if (Application.ModalDialog.Show(smokeExhaustAreaDiffuserSelectionDialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}
			bool sizeChanged = false;
			// The size is stored only when both width and height are fixed, as a (width, height)
			// tuple.
			if (!smokeExhaustAreaDiffuserSelectionDialog.IsAutoDiffuserWidth && !smokeExhaustAreaDiffuserSelectionDialog.IsAutoDiffuserHeight)
			{
				dataGridViewCell.OwningRow.Cells[colIndexDiffuserSize].Value = new Tuple<double, double>(smokeExhaustAreaDiffuserSelectionDialog.DiffuserWidth, smokeExhaustAreaDiffuserSelectionDialog.DiffuserHeight);
				sizeChanged = true;
			}
			bool ratioChanged = false;
			if (!smokeExhaustAreaDiffuserSelectionDialog.IsAutoApertureRatio)
			{
				dataGridViewCell.OwningRow.Cells[colIndexApertureRatio].Value = smokeExhaustAreaDiffuserSelectionDialog.ApertureRatio;
				ratioChanged = true;
			}
			bool countChanged = false;
			if (!smokeExhaustAreaDiffuserSelectionDialog.IsAutoDiffuserCount)
			{
				dataGridViewCell.OwningRow.Cells[colIndexDiffuserCount].Value = smokeExhaustAreaDiffuserSelectionDialog.DiffuserCount;
				countChanged = true;
			}
			bool speedChanged = false;
			// Speed counts as changed only when it differs from the old value by more than the
			// 1e-05 tolerance, so a dialog that returns the same speed adds no command.
			double oldAirSpeed = (double)dataGridViewCell.OwningRow.Cells[9].Value;
			if (!Calc.IsNearValue(oldAirSpeed, smokeExhaustAreaDiffuserSelectionDialog.PassingAirSpeed, 1e-05))
			{
				dataGridViewCell.OwningRow.Cells[9].Value = smokeExhaustAreaDiffuserSelectionDialog.PassingAirSpeed;
				speedChanged = true;
			}
			// Repaints the whole row so that dependent cells such as the outlet area and its red
			// warning colour pick up the new values.
			areaDataGridView.InvalidateRow(dataGridViewCell.RowIndex);
			string value2 = "";
			string commandText = value2;
			// When the count changed, only the count line is used, and any size or ratio change is
			// left out of the command. Otherwise the size and ratio lines are concatenated.
			if (countChanged)
			{
				string value3 = value2;
				if (AddUpdateCommandLine(dataGridViewCell.OwningRow.Cells[colIndexDiffuserCount], ref value3))
				{
					commandText = value3;
				}
			}
			else
			{
				if (sizeChanged)
				{
					value2 = "";
					if (AddUpdateCommandLine(dataGridViewCell.OwningRow.Cells[colIndexDiffuserSize], ref value2))
					{
						commandText = value2;
					}
				}
				if (ratioChanged)
				{
					string value4 = "";
					if (AddUpdateCommandLine(dataGridViewCell.OwningRow.Cells[colIndexApertureRatio], ref value4))
					{
						commandText = commandText + value4;
					}
				}
			}
			// The speed line is appended in every branch, after whichever count, size or ratio
			// lines were built.
			if (speedChanged)
			{
				string value5 = "";
				if (AddUpdateCommandLine(dataGridViewCell.OwningRow.Cells[9], ref value5))
				{
					commandText = commandText + value5;
				}
			}
			if (!string.IsNullOrEmpty(commandText))
			{
				OnCommand(commandText);
			}
		}

		/// <summary>
		/// Runs automatic diffuser selection for the row, then sends the size and aperture ratio
		/// command lines together. If neither line is produced, no command is sent.
		/// </summary>
		private void DiffuserSizeCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			DataGridViewCell dataGridViewCell = sender as DataGridViewCell;
			if (dataGridViewCell == null)
			{
				return;
			}
			AutoSelectionDiffuserRow(dataGridViewCell.OwningRow);
			string value = "";
			string value2 = value;
			string value3 = value;
			if (AddUpdateCommandLine(dataGridViewCell.OwningRow.Cells[colIndexDiffuserSize], ref value3))
			{
				value2 = value3;
			}
			if (AddUpdateCommandLine(dataGridViewCell.OwningRow.Cells[colIndexApertureRatio], ref value3))
			{
				value2 += value3;
			}
			if (!string.IsNullOrEmpty(value2))
			{
				OnCommand(value2);
			}
		}

		/// <summary>
		/// Computes the outlet aperture area from size, aperture ratio and count. It returns 0.0
		/// when sizes or ratios are empty, or when several values exist and the size is not
		/// automatic.
		/// </summary>
		private double OutletApertureAreaCell_GetCellDisplayValue(DataGridViewCell cell)
		{
			bool isAutoSize = false;
			List<Tuple<double, double>> list = DiffuserSizeCell_GetCellDisplayValue(cell.OwningRow.Cells[colIndexDiffuserSize], out isAutoSize);
			bool isAutoRatio = false;
			List<double> ratioValues = ApertureRatioCell_GetCellDisplayValue(cell.OwningRow.Cells[colIndexApertureRatio], out isAutoRatio);
			if (list.Count == 0 || ratioValues.Count == 0)
			{
				GC.KeepAlive(this);
				return 0.0;
			}
			if (list.Count == 1 && ratioValues.Count == 1)
			{
				bool isAutoCount = false;
				int count = DiffuserCountCell_GetCellDisplayValue(cell.OwningRow.Cells[colIndexDiffuserCount], out isAutoCount);
				double item = list[0].Item1;
				double item2 = list[0].Item2;
				// The width and height product is divided by 1,000,000. Example: 600 by 300 gives
				// 0.18; with ratio 0.5 and a count of 4, the result is 0.5 * 0.18 * 4 = 0.36.
				double diffuserArea = item * item2 / 1000000.0;
				double apertureArea = ratioValues[0] * diffuserArea * (double)count;
				GC.KeepAlive(this);
				return apertureArea;
			}
			// With several automatic sizes, the area is summed per cached diffuser as ratio times
			// size/1,000,000. The diffuser count is not multiplied in on this path, and each key
			// in the size dictionary must also exist in the ratio dictionary.
			if (isAutoSize)
			{
				SmokeExhaustArea smokeExhaustArea = (SmokeExhaustArea)cell.OwningRow.Tag;
				Dictionary<EntityKey, double> areaSizes = cacheDiffusersByAreas.GetDiffuserAreaSizeDic(smokeExhaustArea.ID);
				Dictionary<EntityKey, double> apertureRatios = cacheDiffusersByAreas.GetDiffuserApertureRatioDic(smokeExhaustArea.ID);
				double total = 0.0;
				foreach (EntityKey key in areaSizes.Keys)
				{
					double size = areaSizes[key] / 1000000.0;
					total = apertureRatios[key] * size + total;
				}
				GC.KeepAlive(this);
				return total;
			}
			return 0.0;
		}

		/// <summary>
		/// Paints the outlet aperture area text itself so that a too-small area can be shown in
		/// red, then marks the event handled so the grid skips its default content painting.
		/// </summary>
		private void OutletApertureAreaCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
		{
			DataGridViewCell dataGridViewCell = sender as DataGridViewCell;
			if (dataGridViewCell == null)
			{
				return;
			}
			// Bit 5 of DataGridViewElementStates is Selected (value 32). Selected cells keep the
			// selection colours, so the warning colour shows only on unselected cells.
			int selectedBit = ((int)e.State >> 5) & 1;
			Color foreColor = default(Color);
			Color backColor = default(Color);
			if ((byte)selectedBit == 0)
			{
				// The provided area is rounded down and the required area rounded up to 3 decimals
				// before comparing, so red appears whenever the shown outlet value is below the
				// shown required value. Example: 0.3599 becomes 0.359 and is red against 0.3591,
				// which becomes 0.360.
				double value = Calc.RoundDown(OutletApertureAreaCell_GetCellDisplayValue(dataGridViewCell), 3);
				if (value < Calc.RoundUp(RequiredApertureAreaCell_GetCellDisplayValue(dataGridViewCell.OwningRow.Cells[colIndexRequiredApertureArea]), 3))
				{
					foreColor = Color.FromKnownColor(KnownColor.Red);
				}
				else
				{
					foreColor = e.Style.ForeColor;
				}
				backColor = e.Style.BackColor;
			}
			else
			{
				foreColor = e.Style.SelectionForeColor;
				backColor = e.Style.SelectionBackColor;
			}
			string s = dataGridViewCell.FormattedValue.ToString();
			Rectangle bounds = e.Bounds;
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, s, e.Style.Font, bounds, foreColor, backColor, true);
			((HandledEventArgs)e).Handled = true;
			GC.KeepAlive(this);
		}

		private void AreaDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex != 0 || e.RowIndex < 0 || e.RowIndex >= areaDataGridView.Rows.Count)
			{
				GC.KeepAlive(this);
			}
		}

		private void AreaDataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex < 0 || e.ColumnIndex >= areaDataGridView.Columns.Count || e.RowIndex < 0 || e.RowIndex >= areaDataGridView.Rows.Count)
			{
				GC.KeepAlive(this);
				return;
			}
			if (areaDataGridView.Rows[e.RowIndex] == null)
			{
				GC.KeepAlive(this);
				return;
			}
			// A left click in column 0 of a group header toggles the visibility of the rows below
			// it, up to the next group header.
			if ((e.Button & MouseButtons.Left) != 0 && e.ColumnIndex == 0 && areaDataGridView.Rows[e.RowIndex].Tag is RowGroupTag)
			{
				RowGroupTag rowGroupTag = (RowGroupTag)areaDataGridView.Rows[e.RowIndex].Tag;
				for (int i = e.RowIndex + 1; i < areaDataGridView.Rows.Count && !(areaDataGridView.Rows[i].Tag is RowGroupTag); i++)
				{
					// Rows are set visible when the group was collapsed and hidden when it was
					// expanded, and the flag is then flipped to match.
					areaDataGridView.Rows[i].Visible = rowGroupTag.IsCollapsed;
				}
				byte b = (byte)((!rowGroupTag.IsCollapsed) ? 1u : 0u);
				rowGroupTag.IsCollapsed = b != 0;
				// Only the collapsed state is stored in the document settings, keyed by group ID.
				// Expanding removes the key, so an absent key means expanded.
				if (b != 0)
				{
					document.Settings.set_Boolean("Drawing.SmokeExhaustAreaPanel.GroupCollapsed." + rowGroupTag.GroupID, b != 0);
				}
				else
				{
					document.Settings.Remove("Drawing.SmokeExhaustAreaPanel.GroupCollapsed." + rowGroupTag.GroupID);
				}
			}
			GC.KeepAlive(this);
		}

		private void AreaDataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
		}

		private void AreaDataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex >= 0)
			{
				int columnCount = areaDataGridView.ColumnCount;
				if (e.ColumnIndex < columnCount && e.RowIndex >= 0)
				{
					int rowCount = areaDataGridView.RowCount;
					if (e.RowIndex < rowCount)
					{
						if (e.Button == MouseButtons.Right)
						{
							GC.KeepAlive(this);
						}
						else
						{
							GC.KeepAlive(this);
						}
						return;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Replaces the display text of area-row cells with values from the display helpers. Group
		/// header rows show empty text in every column.
		/// </summary>
		private void AreaDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= areaDataGridView.RowCount)
			{
				GC.KeepAlive(this);
				return;
			}
			if (IsGroupRow(e.RowIndex))
			{
				e.Value = "";
				e.FormattingApplied = true;
				return;
			}
			if (!(areaDataGridView.Rows[e.RowIndex].Tag is SmokeExhaustArea))
			{
				GC.KeepAlive(this);
				return;
			}
			bool isAutoCount = false;
			int diffuserCount = DiffuserCountCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[colIndexDiffuserCount], out isAutoCount);
			if (e.ColumnIndex == 0)
			{
				e.Value = "";
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == 1)
			{
				// Column 1 is left blank when its value equals the row above's, so a run of equal
				// values shows only on its first row. Example: A, A, B is shown as A, blank, B.
				if (e.RowIndex > 0)
				{
					int previousRow = e.RowIndex - 1;
					object value = areaDataGridView.Rows[previousRow].Cells[1].Value;
					string text = ((value == null) ? "" : value.ToString());
					string currentText = ((e.Value == null) ? "" : e.Value.ToString());
					if (text == currentText)
					{
						e.Value = "";
						e.FormattingApplied = true;
					}
				}
			}
			else if (e.ColumnIndex == 2)
			{
				bool isAutoName = false;
				string value2 = AreaNameCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[2], out isAutoName);
				e.Value = value2;
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == 3)
			{
				string value3 = AdjacentAreasCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex]);
				e.Value = value3;
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == 4)
			{
				string value4 = SynchronousAreasCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex]);
				e.Value = value4;
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == 6)
			{
				bool isAutoSize = false;
				double areaSize = AreaSizeCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[6], out isAutoSize);
				e.Value = areaSize.ToString("F2");
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == 7)
			{
				// The required air volume is passed through Calc.RoundUp with -2 digits and then
				// shown with no decimals.
				double airVolume = Calc.RoundUp(RequiredAirVolumeCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex]), -2);
				string value5 = airVolume.ToString("F0");
				e.Value = value5;
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == colIndexRequiredApertureArea)
			{
				// With a diffuser count of zero, the required area, ratio, count, size and outlet
				// area cells show empty text.
				if (diffuserCount != 0)
				{
					double requiredArea = RequiredApertureAreaCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex]);
					requiredArea = Calc.RoundUp(requiredArea, 3);
					string value7 = requiredArea.ToString("F3");
					e.Value = value7;
				}
				else
				{
					e.Value = "";
				}
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == colIndexApertureRatio)
			{
				bool isAuto = false;
				if (DiffuserCountCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[colIndexDiffuserCount], out isAuto) != 0)
				{
					bool isAuto2 = false;
					List<double> list = ApertureRatioCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex], out isAuto2);
					string ratiosText = "";
					foreach (double item in list)
					{
						if (!string.IsNullOrEmpty(ratiosText))
						{
							ratiosText += " , ";
						}
						double ratio = item;
						ratiosText = ratiosText + ratio.ToString("F2");
					}
					e.Value = ratiosText;
				}
				else
				{
					e.Value = "";
				}
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == colIndexDiffuserCount)
			{
				if (diffuserCount != 0)
				{
					string value8 = diffuserCount + " 個";
					e.Value = value8;
				}
				else
				{
					e.Value = "";
				}
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == 8)
			{
				// Column 8 shows one fixed label when the diffuser count is nonzero and the other
				// label when it is zero.
				if (diffuserCount != 0)
				{
					e.Value = "する";
				}
				else
				{
					e.Value = "しない";
				}
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == colIndexDiffuserSize)
			{
				if (diffuserCount != 0)
				{
					bool isAuto3 = false;
					List<Tuple<double, double>> diffuserSizes = DiffuserSizeCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex], out isAuto3);
					string sizesText = "";
					foreach (Tuple<double, double> item2 in diffuserSizes)
					{
						if (!string.IsNullOrEmpty(sizesText))
						{
							sizesText += " , ";
						}
						double item3 = item2.Item2;
						double item4 = item2.Item1;
						// Each size is shown as width×height (Item1, then Item2), and several
						// sizes are joined with " , ".
						sizesText = sizesText + item4 + "×" + item3;
					}
					e.Value = sizesText;
				}
				else
				{
					e.Value = "";
				}
				e.FormattingApplied = true;
			}
			else if (e.ColumnIndex == colIndexOutletApertureArea)
			{
				if (diffuserCount != 0)
				{
					double outletArea = OutletApertureAreaCell_GetCellDisplayValue(areaDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex]);
					outletArea = Calc.RoundDown(outletArea, 3);
					string value9 = outletArea.ToString("F3");
					e.Value = value9;
				}
				else
				{
					e.Value = "";
				}
				e.FormattingApplied = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A drag move may start only from column 0 of an area row. It is cancelled when the
		/// current cell is in another column or on a group header; with no current cell it is
		/// allowed.
		/// </summary>
		private void AreaDataGridView_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e)
		{
			if (areaDataGridView.CurrentCell != null && (areaDataGridView.CurrentCell.ColumnIndex != 0 || IsGroupRow(areaDataGridView.CurrentCell.OwningRow.Index)))
			{
				e.Cancel = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Allows only single-row moves within the same group. A move is refused when the target
		/// row's values in columns 0 and 1 differ from the moved row's, wherever both are non-null.
		/// </summary>
		private void AreaDataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
		{
			if (e.RowIndexes.Length != 1)
			{
				e.RowsMove = false;
				GC.KeepAlive(this);
				return;
			}
			int targetRow = e.TargetRowIndex;
			int sourceRow = e.RowIndexes[0];
			// Moving downward shifts the target index back by one, because taking the source row
			// out moves later rows up. Example: moving row 2 to index 5 compares against row 4.
			if (e.TargetRowIndex > sourceRow)
			{
				targetRow--;
			}
			// A target past the end is clamped to the last row, so the comparison always reads an
			// existing row.
			if (targetRow >= areaDataGridView.Rows.Count)
			{
				targetRow = areaDataGridView.Rows.Count - 1;
			}
			for (int i = 0; i < 2; i++)
			{
				int movedRow = e.RowIndexes[0];
				DataGridViewCell dataGridViewCell = areaDataGridView.Rows[movedRow].Cells[i];
				if (dataGridViewCell.Value == null)
				{
					continue;
				}
				DataGridViewCell dataGridViewCell2 = areaDataGridView.Rows[targetRow].Cells[i];
				if (dataGridViewCell2.Value != null)
				{
					string text = dataGridViewCell.Value.ToString();
					string targetText = dataGridViewCell2.Value.ToString();
					if (text != targetText)
					{
						e.RowsMove = false;
						GC.KeepAlive(this);
						return;
					}
				}
			}
		}

		private void AreaDataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			// isSkipEvent stays true from the insert event until the inserted event clears it.
			isSkipEvent = true;
		}

		/// <summary>
		/// After a move, sends the full new order as one command: the IDs of all area rows in grid
		/// order, joined by commas. Example: areas 3, 1 and 2 in that order give
		/// "|SetAreaOrder:0:3,1,2".
		/// </summary>
		private void AreaDataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			isSkipEvent = false;
			string text = "";
			foreach (DataGridViewRow item in areaDataGridView.Rows)
			{
				if (!IsGroupRow(item.Index))
				{
					if (!string.IsNullOrEmpty(text))
					{
						text += ",";
					}
					text = text + ((SmokeExhaustArea)item.Tag).ID;
				}
			}
			OnCommand("|SetAreaOrder:0:" + text);
			GC.KeepAlive(this);
		}

		private void AreaDataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			UpdateDataGridViewInvalidate();
			if (!isInitialized)
			{
				return;
			}
			// A width is saved to the parameters only after initialization and only for columns
			// whose AutoSizeMode is neither None nor Fill. This keeps width changes made during
			// setup or by fill sizing from being stored.
			if (e.Column.AutoSizeMode != DataGridViewAutoSizeColumnMode.None && e.Column.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
			{
				string path = "Drawing.SmokeExhaustAreaPanel.ColumnWidth." + e.Column.Name;
				Application.Parameters.SetDots(path, e.Column.Width);
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void AreaDataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
		}

		private void AreaDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// BeginInvoke queues CellEndEdit to run on the UI thread after this event handler
			// returns, so the edit has finished before the cell value is rewritten.
			BeginInvoke(new InvokeCellEndEdit(CellEndEdit), e);
		}

		private void CellEndEdit(DataGridViewCellEventArgs e)
		{
			DataGridViewCell dataGridViewCell = areaDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			// Columns 6, 9 and the aperture ratio column are stored as doubles. Empty or
			// unparsable text becomes -1.0, or 0.1 for the speed column.
			if (e.ColumnIndex == 6 || e.ColumnIndex == colIndexApertureRatio || e.ColumnIndex == 9)
			{
				string text = "";
				if (dataGridViewCell.Value != null && !string.IsNullOrEmpty(dataGridViewCell.Value.ToString()))
				{
					text = dataGridViewCell.Value.ToString();
				}
				if (!double.TryParse(text, out var result))
				{
					result = ((e.ColumnIndex == 9) ? 0.1 : (-1.0));
				}
				// Speed is kept at 0.1 or more. Example: an entered 0.05 is stored as 0.1, and an
				// entered 2 stays 2.
				if (e.ColumnIndex == 9 && result < 0.1)
				{
					result = 0.1;
				}
				dataGridViewCell.Value = result;
				string value = "";
				if (AddUpdateCommandLine(dataGridViewCell, ref value))
				{
					OnCommand(value);
				}
			}
			else if (e.ColumnIndex == 2)
			{
				string value2 = "";
				if (AddUpdateCommandLine(dataGridViewCell, ref value2))
				{
					OnCommand(value2);
				}
			}
		}
	}
}
