/*
 * Edits the duct-related sleeve size settings held in sleeveSizeListSettings, across a two-wall
 * pipe size grid, a duct tab and a spiral duct tab. Both classification combos hold the
 * SleeveSizeList objects themselves, so the change handlers write remarks and offsets into the
 * settings through the selected item. SetTabPage_Duct and SetTabPage_SpiralDuct fill the combos
 * and select the first entry. Selecting an entry fills the boxes, and on the spiral tab it also
 * fills a grid whose last row, "Over, more than", carries the offset. Add, copy and delete update
 * the settings list and the combo together, and delete also shifts the purpose allocation by the
 * removed index.
 */
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Architecture
{
	public partial class SleeveSettingPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Validates a cell edit in the two-wall pipe grid, whose last row is a fixed "Over, more
		/// than" row; setting e.Cancel keeps the user in the cell. Empty input is accepted, and a
		/// non-number or negative value is rejected with a message. An entry in column 0 of an
		/// ordinary row is also rejected when another row already holds the same pair of values.
		/// </summary>
		private void dataGridViewTwoWallPipe_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			int rowCount = dataGridViewTwoWallPipe.RowCount;
			// Column 0 of the last row is rewritten with its label whatever was typed, so that
			// label can't be edited away.
			if (e.RowIndex == rowCount - 1 && e.ColumnIndex == 0)
			{
				string text = "Over, more than";
				dataGridViewTwoWallPipe[0, rowCount - 1].Value = text;
				return;
			}
			string input = e.FormattedValue.ToString();
			if (string.IsNullOrEmpty(input))
			{
				return;
			}
			// The last row shows its value with a leading plus, such as "+50", and stripping it
			// lets "+50" parse as 50. A lone "+" is kept and so fails to parse.
			if (e.RowIndex == rowCount - 1)
			{
				int length = input.Length;
				if (length >= 2 && input.StartsWith("+"))
				{
					input = input.Substring(1);
				}
			}
			double result = 0.0;
			if (double.TryParse(input, out result))
			{
				if (result >= 0.0)
				{
					// Column 1 and the last row only need a non-negative number, so they pass here
					// without the duplicate check.
					if (e.ColumnIndex == 1 || e.RowIndex == rowCount - 1)
					{
						return;
					}
					// Both sides of the comparison are made from parsed numbers, so typing "100.0"
					// is compared as "100" against the other rows' cell text.
					string enteredText = result.ToString();
					int otherColumn = 0;
					// otherColumn is the index of the paired column. It is always 1 here, because column 1
					// returned above.
					otherColumn = ((e.ColumnIndex != 0) ? 0 : 1);
					string otherText = null;
					if (!IsCellsNullOrEmpty(dataGridViewTwoWallPipe[otherColumn, e.RowIndex]))
					{
						otherText = dataGridViewTwoWallPipe[otherColumn, e.RowIndex].Value.ToString();
					}
					// With the paired cell still empty there is no full pair yet, so the entry is
					// accepted.
					if (string.IsNullOrEmpty(otherText))
					{
						return;
					}
					double result2 = 0.0;
					if (double.TryParse(otherText, out result2))
					{
						if (!(result2 < 0.0))
						{
							string otherValueText = result2.ToString();
							// Example: editing row 2 to 100 while its column 1 holds 150 fails if
							// row 0 already reads 100 and 150; the message shows and the edit is
							// cancelled.
							for (int i = 0; i < rowCount; i++)
							{
								// A row is skipped when it is the row being edited or when either
								// of its cells is empty. It is also skipped when either value
								// differs.
								if (i == e.RowIndex || (IsCellsNullOrEmpty(dataGridViewTwoWallPipe[e.ColumnIndex, i]) || IsCellsNullOrEmpty(dataGridViewTwoWallPipe[otherColumn, i])) || !(dataGridViewTwoWallPipe[e.ColumnIndex, i].Value.ToString() == enteredText) || !(dataGridViewTwoWallPipe[otherColumn, i].Value.ToString() == otherValueText))
								{
									continue;
								}
								MessageBox.Show(this, "Size has been already defined.");
								e.Cancel = true;
								return;
							}
							return;
						}
						// A negative value already in the paired cell also rejects this edit, with
						// the same message, as does paired text that doesn't parse.
						MessageBox.Show(this, "Please input values more than 0", "List of size");
						e.Cancel = true;
					}
					else
					{
						MessageBox.Show(this, "Please input values more than 0", "List of size");
						e.Cancel = true;
					}
				}
				else
				{
					MessageBox.Show(this, "Please input values more than 0", "List of size");
					e.Cancel = true;
				}
			}
			else
			{
				MessageBox.Show(this, "Please input values more than 0", "List of size");
				e.Cancel = true;
			}
		}


		/// <summary>
		/// Inserts an empty row at the row of the first selected cell, pushing that row and the
		/// rows below it down. Nothing happens when no cell is selected.
		/// </summary>
		private void buttonRowAddTwoWallPipe_ButtonClick(object sender, EventArgs e)
		{
			if (dataGridViewTwoWallPipe.SelectedCells.Count <= 0)
			{
				return;
			}
			int rowIndex = dataGridViewTwoWallPipe.SelectedCells[0].RowIndex;
			if (rowIndex >= 0 && rowIndex < dataGridViewTwoWallPipe.Rows.Count)
			{
				object[] values = new object[0];
				dataGridViewTwoWallPipe.Rows.Insert(rowIndex, values);
				ReSetDataWithDataGridViewTwoWallPipe();
			}
		}

		/// <summary>
		/// Removes rows through RemoveRows and then makes the same
		/// ReSetDataWithDataGridViewTwoWallPipe call that the insert button makes.
		/// </summary>
		private void buttonRowDeleteTwoWallPipe_ButtonClick(object sender, EventArgs e)
		{
			RemoveRows(dataGridViewTwoWallPipe);
			ReSetDataWithDataGridViewTwoWallPipe();
		}

		/// <summary>
		/// Fills the duct tab from sleeveSizeListSettings, and the classification combo receives
		/// the SleeveSizeList objects themselves, skipping null entries. The rectangular and
		/// polygon boxes show the offsets of the two cardboard lists when those lists exist.
		/// </summary>
		private void SetTabPage_Duct()
		{
			List<SleeveSizeList> ductSleeveSizeLists = sleeveSizeListSettings.DuctSleeveSizeLists;
			int index;
			if (ductSleeveSizeLists != null && ductSleeveSizeLists.Count >= 0)
			{
				valueBoxDuctName.Items.Clear();
				index = 0;
				if (0 < ductSleeveSizeLists.Count)
				{
					do
					{
						if (ductSleeveSizeLists[index] != null)
						{
							valueBoxDuctName.Items.Add(ductSleeveSizeLists[index]);
						}
						index++;
					}
					while (index < ductSleeveSizeLists.Count);
				}
				// With an empty list, nothing is selected: ValueBox ignores an index out of range.
				valueBoxDuctName.SelectedIndex = 0;
			}
			SleeveSizeList ductRectCardboardSleeveSizeList = sleeveSizeListSettings.DuctRectCardboardSleeveSizeList;
			double offsetSize3;
			if (ductRectCardboardSleeveSizeList != null && ductRectCardboardSleeveSizeList.Items.Count >= 0)
			{
				double offsetSize = ductRectCardboardSleeveSizeList.OffsetSize;
				valueBoxRectangular.Text = offsetSize.ToString();
			}
			SleeveSizeList ductPolygonCardboardSleeveSizeList = sleeveSizeListSettings.DuctPolygonCardboardSleeveSizeList;
			if (ductPolygonCardboardSleeveSizeList != null && ductPolygonCardboardSleeveSizeList.Items.Count >= 0)
			{
				offsetSize3 = ductPolygonCardboardSleeveSizeList.OffsetSize;
				valueBoxPolygon.Text = offsetSize3.ToString();
			}
		}


		/// <summary>
		/// Copies the selected classification's remarks and offset into their boxes; the offset
		/// goes through double's ToString, so 50.0 appears as "50".
		/// </summary>
		private void valueBoxDuctName_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!(valueBoxDuctName.SelectedItem is SleeveSizeList sleeveSizeList))
			{
				return;
			}
			valueBoxDuctRemarks.Text = sleeveSizeList.Remarks;
			double offsetSize = sleeveSizeList.OffsetSize;
			valueBoxDuctSize.Text = offsetSize.ToString();
		}

		/// <summary>
		/// Remarks land in sleeveSizeListSettings at once, because the combo holds the same object
		/// as the settings list.
		/// </summary>
		private void valueBoxDuctRemarks_ValueChanged(object sender, EventArgs e)
		{
			if (!(valueBoxDuctName.SelectedItem is SleeveSizeList sleeveSizeList))
			{
				return;
			}
			sleeveSizeList.Remarks = valueBoxDuctRemarks.Text;
		}

		private void valueBoxDuctSize_ValueChanged(object sender, EventArgs e)
		{
			if (!(valueBoxDuctName.SelectedItem is SleeveSizeList ductRectCardboardSleeveSizeList))
			{
				return;
			}
			ductRectCardboardSleeveSizeList.OffsetSize = StringConvert.ToDouble(valueBoxDuctSize.Text);
		}

		/// <summary>
		/// Collects the names shown in the combo and passes them to NameInputDialog with an empty
		/// starting name. Unless the dialog is cancelled, a new classification with empty remarks
		/// and an offset of 50 is appended to both the settings list and the combo, then selected.
		/// </summary>
		private void splitFlatButtonAddDuct_ButtonClick(object sender, EventArgs e)
		{
			string name = null;
			StringCollection stringCollection;
			stringCollection = new StringCollection();
			int index = 0;
			if (0 < ((ArrayList)valueBoxDuctName.Items).Count)
			{
				do
				{
					stringCollection.Add(((ArrayList)valueBoxDuctName.Items)[index].ToString());
					index++;
				}
				while (index < ((ArrayList)valueBoxDuctName.Items).Count);
			}
			name = null;
			string label = "Classification name";
			if (NameInputDialog.Show("Add classification", label, string.Empty, stringCollection, ref name, false) != DialogResult.Cancel)
			{
				SleeveSizeList sleeveSizeList = new SleeveSizeList();
				sleeveSizeList.Name = name;
				sleeveSizeList.Remarks = string.Empty;
				sleeveSizeList.OffsetSize = 50.0;
				sleeveSizeListSettings.DuctSleeveSizeLists.Add(sleeveSizeList);
				valueBoxDuctName.Items.Add(sleeveSizeList);
				valueBoxDuctName.SelectedItem = sleeveSizeList;
			}
		}



		/// <summary>
		/// Gathers the names of every purpose in categories whose Kind equals the compared literal.
		/// Delete is enabled only when ContainsIndex returns false for those names and the selected
		/// index.
		/// </summary>
		private void splitFlatButtonAddDuct_DropDownButtonClick(object sender, EventArgs e)
		{
			int index;

			List<string> allocatedSleevePurpose = new List<string>();

			PurposeCategory purposeCategory;

			IEnumerator enumerator = Application.PurposeList.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					purposeCategory = (PurposeCategory)enumerator.Current;
					if (purposeCategory.Kind != "ダクト")
					{
						continue;
					}
					for (index = 0; index < purposeCategory.Count; index++)
					{
						allocatedSleevePurpose.Add(purposeCategory[index].Name);
					}
				}
			}
			finally
			{
				// The enumerator is disposed in finally when it implements IDisposable, as a
				// foreach loop would do.
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			menuItemDeleteDuct.Enabled = !sleeveSizeListSettings.DuctSleeveSizeListAllocation.ContainsIndex(allocatedSleevePurpose, valueBoxDuctName.SelectedIndex);
			SplitFlatButton obj = splitFlatButtonAddDuct;
			// The menu opens at the button's left edge, just below it, since the y offset equals
			// the button height.
			contextMenuStripDuct.Show(obj, 0, splitFlatButtonAddDuct.Height);
		}

		/// <summary>
		/// Proposes a name for the copy: the current name with the first free number in brackets,
		/// counting from 2. Example: with "A" and "A(2)" taken, the proposal is "A(3)". The copy
		/// takes the entered name and the current remarks, and is appended and selected like a new
		/// classification.
		/// </summary>
		private void menuItemCopyDuct_Click(object sender, EventArgs e)
		{
			string name = string.Empty;
			StringCollection stringCollection;
			stringCollection = new StringCollection();
			int index = 0;
			if (0 < ((ArrayList)valueBoxDuctName.Items).Count)
			{
				do
				{
					stringCollection.Add(((ArrayList)valueBoxDuctName.Items)[index].ToString());
					index++;
				}
				while (index < ((ArrayList)valueBoxDuctName.Items).Count);
			}
			name = valueBoxDuctName.Text;
			int copyNumber = 2;
			if (stringCollection.Contains(name))
			{
				do
				{
					name = valueBoxDuctName.Text + "(" + copyNumber + ")";
					copyNumber++;
				}
				while (stringCollection.Contains(name));
			}
			string newName = null;
			if (NameInputDialog.Show("Copy of classification", "Classification name", name, stringCollection, ref newName, false) != DialogResult.Cancel && valueBoxDuctName.SelectedItem is SleeveSizeList)
			{
				SleeveSizeList sleeveSizeList = new SleeveSizeList();
				sleeveSizeList.Name = newName;
				sleeveSizeList.Remarks = valueBoxDuctRemarks.Text;
				sleeveSizeListSettings.DuctSleeveSizeLists.Add(sleeveSizeList);
				valueBoxDuctName.Items.Add(sleeveSizeList);
				valueBoxDuctName.SelectedItem = sleeveSizeList;
			}
		}

		private void menuItemEditDuct_Click(object sender, EventArgs e)
		{
			EditName(valueBoxDuctName);
		}

		/// <summary>
		/// After confirmation, the selected classification is removed from the settings list and
		/// the combo, and DecrementIndex is given the index that went away.
		/// </summary>
		private void menuItemDeleteDuct_Click(object sender, EventArgs e)
		{
			if (MessageBox.ShowInformationYesNo("Removes the current classification. Is it OK?", "Delete classification") != DialogResult.Yes)
			{
				return;
			}
			if (valueBoxDuctName.SelectedItem is SleeveSizeList item)
			{
				sleeveSizeListSettings.DuctSleeveSizeLists.Remove(item);
				// The index is captured before the item leaves the combo. That way, both
				// DecrementIndex and the reselection use the removed entry's position.
				int selectedIndex = valueBoxDuctName.SelectedIndex;
				sleeveSizeListSettings.DuctSleeveSizeListAllocation.DecrementIndex(selectedIndex);
				valueBoxDuctName.Items.Remove(item);
				int previousIndex = selectedIndex - 1;
				// After deleting, the previous entry is selected, or the first one when index 0
				// was deleted. If the list is now empty, nothing is selected.
				int selectedIndex2 = ((previousIndex >= 0) ? previousIndex : 0);
				valueBoxDuctName.SelectedIndex = selectedIndex2;
			}
		}

		/// <summary>
		/// Sorting gets the combo, the settings list and the allocation, the same three pieces the
		/// delete path keeps in step.
		/// </summary>
		private void menuItemSortDuct_Click(object sender, EventArgs e)
		{
			SortName(valueBoxDuctName, sleeveSizeListSettings.DuctSleeveSizeLists, sleeveSizeListSettings.DuctSleeveSizeListAllocation);
		}

		/// <summary>
		/// Builds one label per classification in list order, "Name", or "Name(Remarks)" when there
		/// are remarks; "A" with remarks "low" becomes "A(low)". The dialog starts from the current
		/// allocation, and only a result other than Cancel copies its choices back into that same
		/// allocation object.
		/// </summary>
		private void buttonPurposeAssignmentDuct_Click(object sender, EventArgs e)
		{
			List<string> list = new List<string>();
			foreach (SleeveSizeList ductSleeveSizeList in sleeveSizeListSettings.DuctSleeveSizeLists)
			{
				if (string.IsNullOrEmpty(ductSleeveSizeList.Remarks))
				{
					list.Add(ductSleeveSizeList.Name);
					continue;
				}
				string text = ")";
				string remarks = ductSleeveSizeList.Remarks;
				list.Add(ductSleeveSizeList.Name + "(" + remarks + text);
			}
			SleevePurposeSettingDialog sleevePurposeSettingDialog = new SleevePurposeSettingDialog();
			sleevePurposeSettingDialog.InitDuctPage(list);
			sleevePurposeSettingDialog.SetDuctAllocation(sleeveSizeListSettings.DuctSleeveSizeListAllocation);
			if (ModalDialog.Show(sleevePurposeSettingDialog) != DialogResult.Cancel)
			{
				sleevePurposeSettingDialog.GetDuctAllocation(sleeveSizeListSettings.DuctSleeveSizeListAllocation);
			}
		}

		/// <summary>
		/// Writes the rectangular cardboard offset when that list exists; with no list, the typed
		/// value is not stored.
		/// </summary>
		private void valueBoxRectangular_ValueChanged(object sender, EventArgs e)
		{
			if (sleeveSizeListSettings.DuctRectCardboardSleeveSizeList != null)
			{
				sleeveSizeListSettings.DuctRectCardboardSleeveSizeList.OffsetSize = StringConvert.ToDouble(valueBoxRectangular.Text);
			}
		}

		/// <summary>
		/// The polygon cardboard offset follows the same rule as the rectangular one.
		/// </summary>
		private void valueBoxPolygon_ValueChanged(object sender, EventArgs e)
		{
			if (sleeveSizeListSettings.DuctPolygonCardboardSleeveSizeList != null)
			{
				sleeveSizeListSettings.DuctPolygonCardboardSleeveSizeList.OffsetSize = StringConvert.ToDouble(valueBoxPolygon.Text);
			}
		}

		/// <summary>
		/// Fills the spiral duct combo the same way as the duct combo, skipping null entries and
		/// selecting the first; this tab has no cardboard boxes.
		/// </summary>
		private void SetTabPage_SpiralDuct()
		{
			List<SleeveSizeList> ductSpiralSleeveSizeLists = sleeveSizeListSettings.DuctSpiralSleeveSizeLists;
			if (ductSpiralSleeveSizeLists != null && ductSpiralSleeveSizeLists.Count >= 0)
			{
				valueBoxSpiralDuctName.Items.Clear();
				int index = 0;
				if (0 < ductSpiralSleeveSizeLists.Count)
				{
					do
					{
						if (ductSpiralSleeveSizeLists[index] != null)
						{
							valueBoxSpiralDuctName.Items.Add(ductSpiralSleeveSizeLists[index]);
						}
						index++;
					}
					while (index < ductSpiralSleeveSizeLists.Count);
				}
				valueBoxSpiralDuctName.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Rebuilds the selected spiral classification from its grid and clears the list first. The
		/// "Over, more than" row sets OffsetSize once its plus is removed. Every other non-empty
		/// row becomes an Item, with Size from column 0 and SleevSize from column 1. Example: rows
		/// "100|150" and "Over, more than|+50" give one item 100/150 and an offset of 50.
		/// </summary>
		private void ReSetDataWithDataGridViewSpiralDuct()
		{
			SleeveSizeList item = valueBoxSpiralDuctName.SelectedItem as SleeveSizeList;
			if (item == null)
			{
				return;
			}
			item.Clear();
			int rowCount = dataGridViewSpiralDuct.RowCount;
			int row = 0;
			if (0 < rowCount)
			{
				do
				{
					if (!IsRowsNullOrEmpty(dataGridViewSpiralDuct.Rows[row]))
					{
						string text = "Over, more than";
						string value;
						if (dataGridViewSpiralDuct[0, row].Value.ToString() == text)
						{
							value = dataGridViewSpiralDuct[1, row].Value.ToString();
							value = value.Replace("+", "");
							item.OffsetSize = StringConvert.ToDouble(value);
						}
						else
						{
							SleeveSizeList.Item item2 = new SleeveSizeList.Item();
							item2.Size = StringConvert.ToDouble(dataGridViewSpiralDuct[0, row].Value.ToString());
							item2.SleevSize = StringConvert.ToDouble(dataGridViewSpiralDuct[1, row].Value.ToString());
							// A row is kept only if both values are above zero and the list's
							// Contains does not already report it, so zero, negative or repeated
							// rows drop out without a message.
							if (!item.Items.Contains(item2) && !(item2.Size <= 0.0) && !(item2.SleevSize <= 0.0))
							{
								item.Items.Add(item2);
							}
						}
					}
					row++;
				}
				while (row < rowCount);
			}
		}


		/// <summary>
		/// Shows the selected spiral classification: remarks go to their box, and the grid gets one
		/// row per item. Then comes the "Over, more than" row, whose second cell is the offset with
		/// a plus, such as "+50".
		/// </summary>
		private void valueBoxSpiralDuctName_SelectedIndexChanged(object sender, EventArgs e)
		{
			SleeveSizeList sleeveSizeList = valueBoxSpiralDuctName.SelectedItem as SleeveSizeList;
			if (sleeveSizeList == null)
			{
				return;
			}
			valueBoxSpiralDuctRemarks.Text = sleeveSizeList.Remarks;
			int count = sleeveSizeList.Items.Count;
			// The grid is filled from a second list built through Add with Size, Size2 and
			// SleevSize, not from the selected list's items directly.
			SleeveSizeList sleeveSizeList2 = new SleeveSizeList();
			for (int i = 0; i < count; i++)
			{
				double sleevSize = sleeveSizeList.Items[i].SleevSize;
				double size = sleeveSizeList.Items[i].Size2;
				sleeveSizeList2.Add(sleeveSizeList.Items[i].Size, size, sleevSize);
			}
			// noCellValidating is raised for the whole clear-and-fill and lowered only after the
			// last row is written, so any code that reads it sees true exactly while rows are set
			// by code.
			noCellValidating = true;
			dataGridViewSpiralDuct.Rows.Clear();
			if (count > 0)
			{
				dataGridViewSpiralDuct.Rows.Add(count);
				for (int row = 0; row < count; row++)
				{
					double value = sleeveSizeList2.Items[row].Size;
					dataGridViewSpiralDuct[0, row].Value = value;
					value = sleeveSizeList2.Items[row].SleevSize;
					dataGridViewSpiralDuct[1, row].Value = value;
				}
			}
			dataGridViewSpiralDuct.Rows.Add(1);
			int lastRow = dataGridViewSpiralDuct.Rows.Count - 1;
			string value2 = "Over, more than";
			dataGridViewSpiralDuct[0, lastRow].Value = value2;
			double offsetSize = sleeveSizeList.OffsetSize;
			string text = "+";
			dataGridViewSpiralDuct[1, lastRow].Value = text + offsetSize.ToString();
			noCellValidating = false;
		}

		private void valueBoxSpiralDuctRemarks_ValueChanged(object sender, EventArgs e)
		{
			if (!(valueBoxSpiralDuctName.SelectedItem is SleeveSizeList sleeveSizeList))
			{
				return;
			}
			sleeveSizeList.Remarks = valueBoxSpiralDuctRemarks.Text;
		}

		/// <summary>
		/// Adds a spiral classification as the duct Add button does: empty remarks, offset 50,
		/// appended to the settings list and the combo, then selected.
		/// </summary>
		private void splitFlatButtonAddSpiralDuct_ButtonClick(object sender, EventArgs e)
		{
			string name = null;
			StringCollection stringCollection;
			stringCollection = new StringCollection();
			int index = 0;
			if (0 < ((ArrayList)valueBoxSpiralDuctName.Items).Count)
			{
				do
				{
					stringCollection.Add(((ArrayList)valueBoxSpiralDuctName.Items)[index].ToString());
					index++;
				}
				while (index < ((ArrayList)valueBoxSpiralDuctName.Items).Count);
			}
			name = null;
			string label = "Classification name";
			if (NameInputDialog.Show("Add classification", label, string.Empty, stringCollection, ref name, false) != DialogResult.Cancel)
			{
				SleeveSizeList sleeveSizeList = new SleeveSizeList();
				sleeveSizeList.Name = name;
				sleeveSizeList.Remarks = string.Empty;
				sleeveSizeList.OffsetSize = 50.0;
				sleeveSizeListSettings.DuctSpiralSleeveSizeLists.Add(sleeveSizeList);
				valueBoxSpiralDuctName.Items.Add(sleeveSizeList);
				valueBoxSpiralDuctName.SelectedItem = sleeveSizeList;
			}
		}

		/// <summary>
		/// Uses the same menu rule as the duct tab and the same purpose category kind, checked
		/// against the spiral allocation.
		/// </summary>
		private void splitFlatButtonAddSpiralDuct_DropDownButtonClick(object sender, EventArgs e)
		{
			int index;
			List<string> allocatedSleevePurpose = new List<string>();
			PurposeCategory purposeCategory;
			IEnumerator enumerator = Application.PurposeList.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					purposeCategory = (PurposeCategory)enumerator.Current;
					if (purposeCategory.Kind != "ダクト")
					{
						continue;
					}
					for (index = 0; index < purposeCategory.Count; index++)
					{
						allocatedSleevePurpose.Add(purposeCategory[index].Name);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			menuItemDeleteSpiralDuct.Enabled = !sleeveSizeListSettings.DuctSpiralSleeveSizeListAllocation.ContainsIndex(allocatedSleevePurpose, valueBoxSpiralDuctName.SelectedIndex);
			SplitFlatButton obj = splitFlatButtonAddSpiralDuct;
			contextMenuStripSpiralDuct.Show(obj, 0, splitFlatButtonAddSpiralDuct.Height);
		}

		/// <summary>
		/// Copies the selected spiral classification under a name proposed as in the duct copy,
		/// such as "B(2)" when "B" exists. Besides the remarks, the rows now in the grid are read
		/// back. The last row gives the offset, and every other row with both values above zero
		/// becomes an item.
		/// </summary>
		private void menuItemCopySpiralDuct_Click(object sender, EventArgs e)
		{
			int copyNumber = 0;
			string name = null;
			StringCollection stringCollection;
			stringCollection = new StringCollection();
			int index = 0;
			if (0 < ((ArrayList)valueBoxSpiralDuctName.Items).Count)
			{
				do
				{
					stringCollection.Add(((ArrayList)valueBoxSpiralDuctName.Items)[index].ToString());
					index++;
				}
				while (index < ((ArrayList)valueBoxSpiralDuctName.Items).Count);
			}
			name = valueBoxSpiralDuctName.Text;
			copyNumber = 2;
			if (stringCollection.Contains(name))
			{
				do
				{
					name = valueBoxSpiralDuctName.Text + "(" + copyNumber + ")";
					copyNumber++;
				}
				while (stringCollection.Contains(name));
			}
			string newName = null;
			if (NameInputDialog.Show("Copy of classification", "Classification name", name, stringCollection, ref newName, false) != DialogResult.Cancel && valueBoxSpiralDuctName.SelectedItem is SleeveSizeList)
			{
				SleeveSizeList sleeveSizeList = new SleeveSizeList();
				sleeveSizeList.Name = newName;
				sleeveSizeList.Remarks = valueBoxSpiralDuctRemarks.Text;
				int row = 0;
				if (0 < dataGridViewSpiralDuct.Rows.Count)
				{
					do
					{
						if (!IsRowsNullOrEmpty(dataGridViewSpiralDuct.Rows[row]))
						{
							if (row == dataGridViewSpiralDuct.Rows.Count - 1)
							{
								// The offset is taken from the last row with the "+" written on
								// load removed.
								sleeveSizeList.OffsetSize = StringConvert.ToDouble(dataGridViewSpiralDuct[1, row].Value.ToString().Replace("+", ""));
							}
							else
							{
								SleeveSizeList.Item item = new SleeveSizeList.Item();
								item.Size = StringConvert.ToDouble(dataGridViewSpiralDuct[0, row].Value.ToString());
								double sleeveSize = (item.SleevSize = StringConvert.ToDouble(dataGridViewSpiralDuct[1, row].Value.ToString()));
								if (!(item.Size <= 0.0) && !(sleeveSize <= 0.0))
								{
									sleeveSizeList.Items.Add(item);
								}
							}
						}
						row++;
					}
					while (row < dataGridViewSpiralDuct.Rows.Count);
				}
				sleeveSizeListSettings.DuctSpiralSleeveSizeLists.Add(sleeveSizeList);
				valueBoxSpiralDuctName.Items.Add(sleeveSizeList);
				valueBoxSpiralDuctName.SelectedItem = sleeveSizeList;
			}
		}

		private void menuItemEditSpiralDuct_Click(object sender, EventArgs e)
		{
			EditName(valueBoxSpiralDuctName);
		}

		/// <summary>
		/// Deletion follows the duct tab: confirm, and remove from the list. Then shift the
		/// allocation with DecrementIndex using the index read before removal. Finally drop the
		/// entry from the combo and select the previous one.
		/// </summary>
		private void menuItemDeleteSpiralDuct_Click(object sender, EventArgs e)
		{
			if (MessageBox.ShowInformationYesNo("Removes the current classification. Is it OK?", "Delete classification") != DialogResult.Yes)
			{
				return;
			}
			if (valueBoxSpiralDuctName.SelectedItem is SleeveSizeList item)
			{
				sleeveSizeListSettings.DuctSpiralSleeveSizeLists.Remove(item);
				int selectedIndex = valueBoxSpiralDuctName.SelectedIndex;
				sleeveSizeListSettings.DuctSpiralSleeveSizeListAllocation.DecrementIndex(selectedIndex);
				valueBoxSpiralDuctName.Items.Remove(item);
				int previousIndex = selectedIndex - 1;
				int selectedIndex2 = ((previousIndex >= 0) ? previousIndex : 0);
				valueBoxSpiralDuctName.SelectedIndex = selectedIndex2;
			}
		}

		private void menuItemSortSpiralDuct_Click(object sender, EventArgs e)
		{
			SortName(valueBoxSpiralDuctName, sleeveSizeListSettings.DuctSpiralSleeveSizeLists, sleeveSizeListSettings.DuctSpiralSleeveSizeListAllocation);
		}

		/// <summary>
		/// Assigns purposes to spiral classifications, with labels built as for ducts and the
		/// dialog's spiral page in use. The allocation is written back unless the dialog is
		/// cancelled.
		/// </summary>
		private void buttonPurposeAssignmentSpiralDuct_Click(object sender, EventArgs e)
		{
			List<string> list = new List<string>();
			foreach (SleeveSizeList ductSpiralSleeveSizeList in sleeveSizeListSettings.DuctSpiralSleeveSizeLists)
			{
				if (string.IsNullOrEmpty(ductSpiralSleeveSizeList.Remarks))
				{
					list.Add(ductSpiralSleeveSizeList.Name);
					continue;
				}
				string text = ")";
				string remarks = ductSpiralSleeveSizeList.Remarks;
				list.Add(ductSpiralSleeveSizeList.Name + "(" + remarks + text);
			}
			SleevePurposeSettingDialog sleevePurposeSettingDialog = new SleevePurposeSettingDialog();
			sleevePurposeSettingDialog.InitSpiralDuctPage(list);
			sleevePurposeSettingDialog.SetSpiralDuctAllocation(sleeveSizeListSettings.DuctSpiralSleeveSizeListAllocation);
			if (ModalDialog.Show(sleevePurposeSettingDialog) != DialogResult.Cancel)
			{
				sleevePurposeSettingDialog.GetSpiralDuctAllocation(sleeveSizeListSettings.DuctSpiralSleeveSizeListAllocation);
			}
		}
	}
}
