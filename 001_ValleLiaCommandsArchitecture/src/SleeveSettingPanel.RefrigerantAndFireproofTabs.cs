/*
 * Edits the sleeve-size tables for two tabs: refrigerant pipe, where the user can keep several
 * named classifications, and two-wall (fireproof) pipe, which has a single list. Each grid shows
 * one row per size entry and ends with a marker row whose first cell reads "Over, more than" and
 * whose sleeve cell holds the offset as "+value". Loading handlers copy a SleeveSizeList into its
 * grid. After each cell edit, row insert or row delete, the ReSetData methods clear that list and
 * rebuild it from the grid. CellValidating rejects bad or duplicate input first, and
 * noCellValidating is raised while rows are written in code.
 */
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Architecture
{
	public partial class SleeveSettingPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Rebuilds the selected refrigerant classification from its grid, whose columns are Size,
		/// Size2 and sleeve size. It does nothing when no SleeveSizeList is selected.
		/// </summary>
		private void ReSetDataWithDataGridViewRefrigerantPipe()
		{
			int row = 0;
			SleeveSizeList sleeveSizeList = valueBoxRefrigerantPipeName.SelectedItem as SleeveSizeList;
			if (sleeveSizeList == null)
			{
				return;
			}
			// The list is cleared first, so the grid becomes the only source of its entries and
			// rows removed from the grid do not survive.
			sleeveSizeList.Clear();
			int rowCount = dataGridViewRefrigerantPipe.RowCount;
			row = 0;
			if (0 < rowCount)
			{
				int nextRow;
				do
				{
					// Rows that IsRowsNullOrEmpty reports as blank, such as rows just inserted by
					// the row-add button, are skipped rather than parsed.
					if (IsRowsNullOrEmpty(dataGridViewRefrigerantPipe.Rows[row]))
					{
						nextRow = row + 1;
						row = nextRow;
						continue;
					}
					SleeveSizeList.Item item = new SleeveSizeList.Item();
					item.Size = StringConvert.ToDouble(dataGridViewRefrigerantPipe[0, row].Value.ToString());
					item.Size2 = StringConvert.ToDouble(dataGridViewRefrigerantPipe[1, row].Value.ToString());
					item.SleevSize = StringConvert.ToDouble(dataGridViewRefrigerantPipe[2, row].Value.ToString());
					// A row is kept only if Items.Contains does not already report it, Size and
					// sleeve size are positive, and Size2 is zero or more; other rows stay in the
					// grid but are not stored.
					if (!sleeveSizeList.Items.Contains(item) && item.Size > 0.0 && item.SleevSize > 0.0 && item.Size2 >= 0.0)
					{
						sleeveSizeList.Items.Add(item);
					}
					nextRow = row + 1;
					row = nextRow;
				}
				while (row < rowCount);
			}
			// The last grid row is taken to be the marker row, and the offset is read only when
			// its first cell holds the marker text and its sleeve cell is filled.
			int lastRow = dataGridViewRefrigerantPipe.RowCount - 1;
			if (IsCellsNullOrEmpty(dataGridViewRefrigerantPipe[0, lastRow]) || IsCellsNullOrEmpty(dataGridViewRefrigerantPipe[2, lastRow]))
			{
				return;
			}
			string b = "Over, more than";
			if (dataGridViewRefrigerantPipe[0, lastRow].Value.ToString() == b)
			{
				string text = dataGridViewRefrigerantPipe[2, lastRow].Value.ToString();
				// The "+" shown in the cell is removed before parsing, so "+50" is stored as an
				// OffsetSize of 50.
				text = text.Replace("+", "");
				sleeveSizeList.OffsetSize = StringConvert.ToDouble(text);
			}
		}

		/// <summary>
		/// Loads the newly selected classification into the remarks box and the grid, then appends
		/// the marker row.
		/// </summary>
		private void valueBoxRefrigerantPipeName_SelectedIndexChanged(object sender, EventArgs e)
		{
			int row = 0;
			SleeveSizeList sleeveSizeList = valueBoxRefrigerantPipeName.SelectedItem as SleeveSizeList;
			if (sleeveSizeList == null)
			{
				return;
			}
			valueBoxRefrigerantPipeRemarks.Text = sleeveSizeList.Remarks;
			int count = sleeveSizeList.Items.Count;
			// The grid is filled from a second list built through SleeveSizeList.Add(Size, Size2,
			// SleevSize), not directly from the stored items.
			SleeveSizeList sleeveSizeList2 = new SleeveSizeList();
			row = 0;
			if (0 < count)
			{
				int nextRow;
				do
				{
					double sleevSize = sleeveSizeList.Items[row].SleevSize;
					double size = sleeveSizeList.Items[row].Size2;
					sleeveSizeList2.Add(sleeveSizeList.Items[row].Size, size, sleevSize);
					nextRow = row + 1;
					row = nextRow;
				}
				while (row < count);
			}
			// The flag stays raised from the clear until the marker row is written, covering every
			// cell set in code.
			noCellValidating = true;
			dataGridViewRefrigerantPipe.Rows.Clear();
			if (count > 0)
			{
				dataGridViewRefrigerantPipe.Rows.Add(count);
				row = 0;
				if (0 < count)
				{
					int nextRow;
					do
					{
						double size = sleeveSizeList2.Items[row].Size;
						dataGridViewRefrigerantPipe[0, row].Value = size;
						double size2 = sleeveSizeList2.Items[row].Size2;
						dataGridViewRefrigerantPipe[1, row].Value = size2;
						double sleevSize2 = sleeveSizeList2.Items[row].SleevSize;
						dataGridViewRefrigerantPipe[2, row].Value = sleevSize2;
						nextRow = row + 1;
						row = nextRow;
					}
					while (row < count);
				}
			}
			// The marker row is always appended, even when the list is empty, so the grid never
			// lacks the offset row; its Size2 cell is left blank.
			dataGridViewRefrigerantPipe.Rows.Add(1);
			int index = dataGridViewRefrigerantPipe.Rows.Count - 1;
			string b = "Over, more than";
			dataGridViewRefrigerantPipe[0, index].Value = b;
			double offsetSize = sleeveSizeList.OffsetSize;
			string text = "+";
			// The offset is shown with a leading "+", for example OffsetSize 50 becomes "+50",
			// which the rebuild and copy code strip again.
			dataGridViewRefrigerantPipe[2, index].Value = text + offsetSize.ToString();
			noCellValidating = false;
		}

		private void valueBoxRefrigerantPipeRemarks_ValueChanged(object sender, EventArgs e)
		{
			SleeveSizeList sleeveSizeList = valueBoxRefrigerantPipeName.SelectedItem as SleeveSizeList;
			if (sleeveSizeList == null)
			{
				return;
			}
			sleeveSizeList.Remarks = valueBoxRefrigerantPipeRemarks.Text;
		}

		/// <summary>
		/// Creates a new empty classification named through NameInputDialog, which is given the
		/// current names. The new list has no remarks and an offset of 50.
		/// </summary>
		private void splitFlatButtonAddRefrigerantPipe_ButtonClick(object sender, EventArgs e)
		{
			string text = null;
			StringCollection stringCollection = new StringCollection();
			int index = 0;
			if (0 < valueBoxRefrigerantPipeName.Items.Count)
			{
				int nextIndex;
				do
				{
					stringCollection.Add(valueBoxRefrigerantPipeName.Items[index].ToString());
					nextIndex = index + 1;
					index = nextIndex;
				}
				while (index < valueBoxRefrigerantPipeName.Items.Count);
			}
			text = null;
			string caption = "Classification name";
			if (NameInputDialog.Show("Add classification", caption, string.Empty, stringCollection, ref text, false) != DialogResult.Cancel)
			{
				SleeveSizeList item = new SleeveSizeList
				{
					Name = text,
					Remarks = string.Empty,
					OffsetSize = 50.0
				};
				// The list is added to both the settings collection and the combo box, in that
				// order, so combo positions line up with the settings list that allocation indexes
				// refer to.
				sleeveSizeListSettings.PipeRefrigerantSleeveSizeLists.Add(item);
				valueBoxRefrigerantPipeName.Items.Add(item);
				valueBoxRefrigerantPipeName.SelectedItem = item;
			}
		}

		private void splitFlatButtonAddRefrigerantPipe_DropDownButtonClick(object sender, EventArgs e)
		{
			ValueBox valueBox = valueBoxRefrigerantPipeName;
			// Delete is offered only when the purpose allocation does not report the selected
			// index through ContainsIndex, so an assigned classification cannot be removed from
			// this menu.
			menuItemDeleteRefrigerantPipe.Enabled = !sleeveSizeListSettings.PipeRefrigerantSleeveSizeListAllocation.ContainsIndex(valueBox.SelectedIndex);
			SplitFlatButton splitFlatButton = splitFlatButtonAddRefrigerantPipe;
			contextMenuStripRefrigerantPipe.Show(splitFlatButton, 0, splitFlatButtonAddRefrigerantPipe.Height);
		}

		/// <summary>
		/// Duplicates the selected classification under a new name, reading its entries and offset
		/// from what the grid currently shows.
		/// </summary>
		private void menuItemCopyRefrigerantPipe_Click(object sender, EventArgs e)
		{
			int row = 0;
			string text = null;
			string name = null;
			StringCollection stringCollection = new StringCollection();
			int index = 0;
			if (0 < valueBoxRefrigerantPipeName.Items.Count)
			{
				do
				{
					stringCollection.Add(valueBoxRefrigerantPipeName.Items[index].ToString());
					int next = index + 1;
					index = next;
				}
				while (index < valueBoxRefrigerantPipeName.Items.Count);
			}
			text = valueBoxRefrigerantPipeName.Text;
			// The suggested name gets the first free numeric suffix: if "A" and "A(2)" both exist,
			// the loop tries "A(2)" and then offers "A(3)".
			int copyNumber = 2;
			if (stringCollection.Contains(text))
			{
				do
				{
					text = valueBoxRefrigerantPipeName.Text + "(" + copyNumber + ")";
					int next = copyNumber + 1;
					copyNumber = next;
				}
				while (stringCollection.Contains(text));
			}
			name = null;
			if (NameInputDialog.Show("Copy of classification", "Classification name", text, stringCollection, ref name, false) == DialogResult.Cancel)
			{
				return;
			}
			SleeveSizeList sleeveSizeList = new SleeveSizeList();
			sleeveSizeList.Name = name;
			sleeveSizeList.Remarks = valueBoxRefrigerantPipeRemarks.Text;
			if (!(valueBoxRefrigerantPipeName.SelectedItem is SleeveSizeList))
			{
				return;
			}
			row = 0;
			if (0 < dataGridViewRefrigerantPipe.Rows.Count)
			{
				int next;
				do
				{
					if (!IsRowsNullOrEmpty(dataGridViewRefrigerantPipe.Rows[row]))
					{
						// The last non-empty row is treated as the marker row, and Substring(1)
						// drops its leading "+", so "+50" gives an offset of 50.
						if (row == dataGridViewRefrigerantPipe.Rows.Count - 1)
						{
							sleeveSizeList.OffsetSize = StringConvert.ToDouble(dataGridViewRefrigerantPipe[2, row].Value.ToString().Substring(1));
						}
						else
						{
							SleeveSizeList.Item item = new SleeveSizeList.Item();
							item.Size = StringConvert.ToDouble(dataGridViewRefrigerantPipe[0, row].Value.ToString());
							item.Size2 = StringConvert.ToDouble(dataGridViewRefrigerantPipe[1, row].Value.ToString());
							double sleeveSize = (item.SleevSize = StringConvert.ToDouble(dataGridViewRefrigerantPipe[2, row].Value.ToString()));
							// Only positive Size and sleeve size are required here; Size2 and
							// duplicates are not checked, unlike the rebuild method.
							if (item.Size > 0.0 && sleeveSize > 0.0)
							{
								sleeveSizeList.Items.Add(item);
							}
						}
					}
					next = row + 1;
					row = next;
				}
				while (row < dataGridViewRefrigerantPipe.Rows.Count);
			}
			sleeveSizeListSettings.PipeRefrigerantSleeveSizeLists.Add(sleeveSizeList);
			valueBoxRefrigerantPipeName.Items.Add(sleeveSizeList);
			valueBoxRefrigerantPipeName.SelectedItem = sleeveSizeList;
		}

		private void menuItemEditRefrigerantPipe_Click(object sender, EventArgs e)
		{
			EditName(valueBoxRefrigerantPipeName);
		}

		/// <summary>
		/// Deletes the selected classification after a Yes answer and keeps the purpose
		/// allocation's indices in step through DecrementIndex.
		/// </summary>
		private void menuItemDeleteRefrigerantPipe_Click(object sender, EventArgs e)
		{
			if (MessageBox.ShowInformationYesNo("Removes the current classification. Is it OK?", "Delete classification") != DialogResult.Yes)
			{
				return;
			}
			SleeveSizeList sleeveSizeList = valueBoxRefrigerantPipeName.SelectedItem as SleeveSizeList;
			if (sleeveSizeList != null)
			{
				sleeveSizeListSettings.PipeRefrigerantSleeveSizeLists.Remove(sleeveSizeList);
				// The index is read before the item leaves the combo box, because removal changes
				// the selection.
				int selectedIndex = valueBoxRefrigerantPipeName.SelectedIndex;
				sleeveSizeListSettings.PipeRefrigerantSleeveSizeListAllocation.DecrementIndex(selectedIndex);
				valueBoxRefrigerantPipeName.Items.Remove(sleeveSizeList);
				int previousIndex = selectedIndex - 1;
				// The previous entry is selected, or the first one when index 0 was deleted;
				// deleting index 3 selects 2, and deleting index 0 selects 0.
				int newIndex = ((previousIndex >= 0) ? previousIndex : 0);
				int selectedIndex2 = newIndex;
				valueBoxRefrigerantPipeName.SelectedIndex = selectedIndex2;
			}
		}

		private void menuItemSortRefrigerantPipe_Click(object sender, EventArgs e)
		{
			ValueBox valueBoxName = valueBoxRefrigerantPipeName;
			SortName(valueBoxName, sleeveSizeListSettings.PipeRefrigerantSleeveSizeLists, sleeveSizeListSettings.PipeRefrigerantSleeveSizeListAllocation);
		}

		/// <summary>
		/// Opens the purpose dialog with one label per classification, in settings-list order, and
		/// writes the allocation back only if the dialog is not cancelled.
		/// </summary>
		private void buttonPurposeAssignmentRefrigerantPipe_Click(object sender, EventArgs e)
		{
			SleevePurposeSettingDialog sleevePurposeSettingDialog = new SleevePurposeSettingDialog();
			List<string> stringCollection = new List<string>();
			foreach (SleeveSizeList pipeRefrigerantSleeveSizeList in sleeveSizeListSettings.PipeRefrigerantSleeveSizeLists)
			{
				if (string.IsNullOrEmpty(pipeRefrigerantSleeveSizeList.Remarks))
				{
					stringCollection.Add(pipeRefrigerantSleeveSizeList.Name);
					continue;
				}
				string arg = ")";
				string arg2 = pipeRefrigerantSleeveSizeList.Remarks;
				// Labels take the form "Name(Remarks)", or just the name when remarks are empty.
				stringCollection.Add(pipeRefrigerantSleeveSizeList.Name + "(" + arg2 + arg);
			}
			sleevePurposeSettingDialog.IniRefrigerantPipePage(stringCollection);
			sleevePurposeSettingDialog.SetRefrigerantPipeAllocation(sleeveSizeListSettings.PipeRefrigerantSleeveSizeListAllocation);
			if (ModalDialog.Show(sleevePurposeSettingDialog) != DialogResult.Cancel)
			{
				sleevePurposeSettingDialog.GetRefrigerantPipeAllocation(sleeveSizeListSettings.PipeRefrigerantSleeveSizeListAllocation);
			}
		}

		/// <summary>
		/// The DataGridView reuses its editing control, so the handler is cached once, removed and
		/// then added again; this keeps it attached a single time however often editing starts.
		/// </summary>
		private void dataGridViewRefrigerantPipe_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control != null)
			{
				if (previewKeyDownDelegateRefrigerantPipe == null)
				{
					previewKeyDownDelegateRefrigerantPipe = dataGridViewEditingRefrigerantPipe_PreviewKeyDown;
				}
				e.Control.PreviewKeyDown -= previewKeyDownDelegateRefrigerantPipe;
				e.Control.PreviewKeyDown += previewKeyDownDelegateRefrigerantPipe;
			}
		}

		/// <summary>
		/// When Home or End is pressed while the whole cell text is selected, the selection is
		/// cleared so the key moves the caret instead of acting on the full selection.
		/// </summary>
		private void dataGridViewEditingRefrigerantPipe_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
			{
				if (!(dataGridViewRefrigerantPipe.EditingControl is DataGridViewTextBoxEditingControl dataGridViewTextBoxEditingControl))
				{
					return;
				}
				if (dataGridViewTextBoxEditingControl.SelectionLength == dataGridViewTextBoxEditingControl.TextLength)
				{
					dataGridViewTextBoxEditingControl.DeselectAll();
				}
			}
		}

		private void dataGridViewRefrigerantPipe_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// The Delete key runs the same path as the row-delete button, with null sender and
				// arguments.
				buttonRowDeleteRefrigerantPipe_ButtonClick(null, null);
			}
		}

		/// <summary>
		/// After an edit in the selected classification's grid, an emptied cell in the marker row
		/// is set to 0, the list is rebuilt, and the offset cell is shown again with its "+".
		/// </summary>
		private void dataGridViewRefrigerantPipe_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (!(valueBoxRefrigerantPipeName.SelectedItem is SleeveSizeList sleeveSizeList))
			{
				return;
			}
			if (!IsCellsNullOrEmpty(dataGridViewRefrigerantPipe[0, e.RowIndex]) && dataGridViewRefrigerantPipe[0, e.RowIndex].Value.ToString() == "Over, more than" && IsCellsNullOrEmpty(dataGridViewRefrigerantPipe[e.ColumnIndex, e.RowIndex]))
			{
				dataGridViewRefrigerantPipe[e.ColumnIndex, e.RowIndex].Value = 0.0;
			}
			ReSetDataWithDataGridViewRefrigerantPipe();
			// Typing "30" into the offset cell is stored by the rebuild as 30 and then redisplayed
			// as "+30".
			if (e.ColumnIndex == 2 && e.RowIndex == dataGridViewRefrigerantPipe.Rows.Count - 1)
			{
				double offsetSize = sleeveSizeList.OffsetSize;
				string text = "+";
				dataGridViewRefrigerantPipe[e.ColumnIndex, e.RowIndex].Value = text + offsetSize.ToString();
			}
		}

		/// <summary>
		/// Checks the typed text before it is committed; setting e.Cancel keeps the user in the
		/// cell after the message. Empty text is always accepted.
		/// </summary>
		private void dataGridViewRefrigerantPipe_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			int otherColumn = 0;
			string text = e.FormattedValue.ToString();
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			_ = dataGridViewRefrigerantPipe.ColumnCount;
			int rowCount = dataGridViewRefrigerantPipe.RowCount;
			// In the marker row, the first cell is reset to the marker text and the Size2 cell to
			// empty, whatever was typed, and validation ends there.
			if (e.RowIndex == rowCount - 1)
			{
				if (e.ColumnIndex == 0)
				{
					dataGridViewRefrigerantPipe[0, rowCount - 1].Value = "Over, more than";
					return;
				}
				if (e.ColumnIndex == 1)
				{
					dataGridViewRefrigerantPipe[1, rowCount - 1].Value = string.Empty;
					return;
				}
			}
			// A leading "+" is stripped only when something follows it, so "+30" is checked as
			// "30" while "+" alone fails to parse.
			if (e.RowIndex == rowCount - 1 && e.ColumnIndex == 2 && text.Length >= 2 && text.StartsWith("+"))
			{
				text = text.Substring(1);
			}
			double result = 0.0;
			// Text that does not parse, or parses to a negative number, is rejected; zero passes
			// this check.
			if (!double.TryParse(text, out result) || result < 0.0)
			{
				MessageBox.Show(this, "Please input values more than 0", "List of size");
				e.Cancel = true;
				return;
			}
			// Sleeve sizes and marker-row cells need no duplicate check, so validation stops here
			// for them.
			if (e.ColumnIndex == 2 || e.RowIndex == rowCount - 1)
			{
				return;
			}
			// Size and Size2 together form the key. Both values are turned back into strings with
			// double.ToString, so "10.0" compares as "10" against the other rows' cell text.
			double enteredValue = result;
			string target = enteredValue.ToString();
			otherColumn = ((e.ColumnIndex == 0) ? 1 : 0);
			string target2 = null;
			if (!IsCellsNullOrEmpty(dataGridViewRefrigerantPipe[otherColumn, e.RowIndex]))
			{
				target2 = dataGridViewRefrigerantPipe[otherColumn, e.RowIndex].Value.ToString();
			}
			// While the partner cell is still blank, no duplicate check is possible and the value
			// is accepted.
			if (string.IsNullOrEmpty(target2))
			{
				return;
			}
			double result2 = 0.0;
			if (!double.TryParse(target2, out result2) || result2 < 0.0)
			{
				MessageBox.Show(this, "Please input values more than 0", "List of size");
				e.Cancel = true;
				return;
			}
			double otherValue = result2;
			string target3 = otherValue.ToString();
			int row = 0;
			if (0 < rowCount)
			{
				int nextRow;
				// Rows are skipped while they are the edited row, have a blank key cell or differ
				// in either value. Leaving the loop before the end means a row matches both, so
				// the edit is refused; for example, entering 10 beside a Size2 of 0 is refused
				// when another row already holds 10 and 0.
				while (row == e.RowIndex || IsCellsNullOrEmpty(dataGridViewRefrigerantPipe[e.ColumnIndex, row]) || IsCellsNullOrEmpty(dataGridViewRefrigerantPipe[otherColumn, row]) || !(dataGridViewRefrigerantPipe[e.ColumnIndex, row].Value.ToString() == target) || !(dataGridViewRefrigerantPipe[otherColumn, row].Value.ToString() == target3))
				{
					nextRow = row + 1;
					row = nextRow;
					if (row < rowCount)
					{
						continue;
					}
					return;
				}
				MessageBox.Show(this, "Size has been already defined.", "List of size");
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Inserts a blank row above the row of the first selected cell; the rebuild then skips it
		/// until it is filled.
		/// </summary>
		private void buttonRowAddRefrigerantPipe_ButtonClick(object sender, EventArgs e)
		{
			if (dataGridViewRefrigerantPipe.SelectedCells.Count > 0)
			{
				int rowIndex = dataGridViewRefrigerantPipe.SelectedCells[0].RowIndex;
				if (rowIndex >= 0 && rowIndex < dataGridViewRefrigerantPipe.Rows.Count)
				{
					object[] values = new object[0];
					dataGridViewRefrigerantPipe.Rows.Insert(rowIndex, values);
					ReSetDataWithDataGridViewRefrigerantPipe();
				}
			}
		}

		private void buttonRowDeleteRefrigerantPipe_ButtonClick(object sender, EventArgs e)
		{
			// RemoveRows changes the grid first, and the list is then rebuilt from what remains.
			RemoveRows(dataGridViewRefrigerantPipe);
			ReSetDataWithDataGridViewRefrigerantPipe();
		}

		/// <summary>
		/// Loads the fireproof list into the two-column grid, with Size and sleeve size, and
		/// appends the marker row with its offset in the second column. It returns without changes
		/// if the settings hold no list.
		/// </summary>
		private void SetTabPage_PipeFireproof()
		{
			SleeveSizeList pipeFireproofSleeveSizeList = sleeveSizeListSettings.PipeFireproofSleeveSizeList;
			if (pipeFireproofSleeveSizeList == null || pipeFireproofSleeveSizeList.Items.Count < 0)
			{
				return;
			}
			valueBoxTwoWallPipe.Text = pipeFireproofSleeveSizeList.Remarks;
			int count = pipeFireproofSleeveSizeList.Items.Count;
			noCellValidating = true;
			dataGridViewTwoWallPipe.Rows.Clear();
			if (count > 0)
			{
				dataGridViewTwoWallPipe.Rows.Add(count);
				for (int i = 0; i < count; i++)
				{
					double size = pipeFireproofSleeveSizeList.Items[i].Size;
					dataGridViewTwoWallPipe[0, i].Value = size;
					double sleevSize = pipeFireproofSleeveSizeList.Items[i].SleevSize;
					dataGridViewTwoWallPipe[1, i].Value = sleevSize;
				}
			}
			dataGridViewTwoWallPipe.Rows.Add(1);
			int index = dataGridViewTwoWallPipe.Rows.Count - 1;
			string b = "Over, more than";
			dataGridViewTwoWallPipe[0, index].Value = b;
			double offsetSize = pipeFireproofSleeveSizeList.OffsetSize;
			string text = "+";
			dataGridViewTwoWallPipe[1, index].Value = text + offsetSize.ToString();
			noCellValidating = false;
		}

		/// <summary>
		/// Rebuilds the fireproof list from its grid. Unlike the refrigerant version, the marker
		/// row is recognised by its first cell wherever it sits, and its second column supplies the
		/// offset.
		/// </summary>
		private void ReSetDataWithDataGridViewTwoWallPipe()
		{
			SleeveSizeList pipeFireproofSleeveSizeList = sleeveSizeListSettings.PipeFireproofSleeveSizeList;
			pipeFireproofSleeveSizeList.Clear();
			int rowCount = dataGridViewTwoWallPipe.RowCount;
			int row = 0;
			if (0 < rowCount)
			{
				int nextRow;
				do
				{
					if (!IsRowsNullOrEmpty(dataGridViewTwoWallPipe.Rows[row]))
					{
						string b = "Over, more than";
						if (dataGridViewTwoWallPipe[0, row].Value.ToString() == b)
						{
							string text = dataGridViewTwoWallPipe[1, row].Value.ToString();
							text = text.Replace("+", "");
							pipeFireproofSleeveSizeList.OffsetSize = StringConvert.ToDouble(text);
						}
						else
						{
							SleeveSizeList.Item item = new SleeveSizeList.Item();
							item.Size = StringConvert.ToDouble(dataGridViewTwoWallPipe[0, row].Value.ToString());
							item.SleevSize = StringConvert.ToDouble(dataGridViewTwoWallPipe[1, row].Value.ToString());
							// Entries need a positive Size and sleeve size and must not already be
							// reported by Items.Contains.
							if (!pipeFireproofSleeveSizeList.Items.Contains(item) && !(item.Size <= 0.0) && !(item.SleevSize <= 0.0))
							{
								pipeFireproofSleeveSizeList.Items.Add(item);
							}
						}
					}
					nextRow = row + 1;
					row = nextRow;
				}
				while (row < rowCount);
			}
		}

		/// <summary>
		/// Remarks are written straight into the fireproof list whenever the text changes, as long
		/// as a list exists.
		/// </summary>
		private void valueBoxTwoWallPipe_ValueChanged(object sender, EventArgs e)
		{
			if (sleeveSizeListSettings.PipeFireproofSleeveSizeList != null)
			{
				string remarks = valueBoxTwoWallPipe.Text;
				sleeveSizeListSettings.PipeFireproofSleeveSizeList.Remarks = remarks;
			}
		}

		/// <summary>
		/// Attaches the Home/End handler to the reused editing control, removing it before adding
		/// it so it runs once per key press.
		/// </summary>
		private void dataGridViewTwoWallPipe_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control != null)
			{
				if (previewKeyDownDelegateTwoWallPipe == null)
				{
					previewKeyDownDelegateTwoWallPipe = dataGridViewEditingTwoWallPipe_PreviewKeyDown;
				}
				e.Control.PreviewKeyDown -= previewKeyDownDelegateTwoWallPipe;
				e.Control.PreviewKeyDown += previewKeyDownDelegateTwoWallPipe;
			}
		}

		/// <summary>
		/// Clears a full selection on Home or End so the key moves the caret within the cell.
		/// </summary>
		private void dataGridViewEditingTwoWallPipe_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
			{
				if (!(dataGridViewTwoWallPipe.EditingControl is DataGridViewTextBoxEditingControl dataGridViewTextBoxEditingControl))
				{
					return;
				}
				if (dataGridViewTextBoxEditingControl.SelectionLength == dataGridViewTextBoxEditingControl.TextLength)
				{
					dataGridViewTextBoxEditingControl.DeselectAll();
				}
			}
		}

		private void dataGridViewTwoWallPipe_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// The Delete key deletes rows through the same handler as the button.
				buttonRowDeleteTwoWallPipe_ButtonClick(null, null);
			}
		}

		/// <summary>
		/// Works like the refrigerant grid's end-edit handler, with the offset in column 1 and no
		/// classification to check.
		/// </summary>
		private void dataGridViewTwoWallPipe_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (!IsCellsNullOrEmpty(dataGridViewTwoWallPipe[0, e.RowIndex]) && dataGridViewTwoWallPipe[0, e.RowIndex].Value.ToString() == "Over, more than" && IsCellsNullOrEmpty(dataGridViewTwoWallPipe[e.ColumnIndex, e.RowIndex]))
			{
				dataGridViewTwoWallPipe[e.ColumnIndex, e.RowIndex].Value = 0.0;
			}
			ReSetDataWithDataGridViewTwoWallPipe();
			if (e.ColumnIndex == 1 && e.RowIndex == dataGridViewTwoWallPipe.Rows.Count - 1)
			{
				double offsetSize = sleeveSizeListSettings.PipeFireproofSleeveSizeList.OffsetSize;
				string text = "+";
				dataGridViewTwoWallPipe[e.ColumnIndex, e.RowIndex].Value = text + offsetSize.ToString();
			}
		}
	}
}
