/*
 * Shows numbering results for pipes, rectangular ducts and spiral ducts as a dropdown of named
 * groups above a read-only grid, with rename and delete actions for the selected group. The kind
 * and classification radio buttons pick one NumberingList implementation. That list supplies the
 * column headers and the groups, each group supplies its rows, and each row supplies cell values
 * in header order. UpdateNumberingPanel rebuilds the columns and the sorted name list, and
 * selecting a name fills the grid from that group's rows. The skipEvent flag is shared by the
 * rebuild and the grid and dropdown handlers, so programmatic changes neither raise
 * SelectionChanged nor store column widths. CellFormatting turns raw cell values into display text
 * according to each column header's format type.
 */
namespace ValleLia.Commands.Fabricate
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using static ValleLia.Application;
	using ValleLia.Databases;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Tools;

	public partial class NumberingListPanel : UserControl
	{
		/// <summary>
		/// True while the panel rebuilds or refills itself. The handlers check it so that
		/// programmatic changes to columns, rows and selection neither raise SelectionChanged nor
		/// store column widths.
		/// </summary>
		private bool skipEvent;

		/// <summary>
		/// Fixed at construction. It selects the parameter key prefix, shows the debug button, and
		/// is required for the per-block debug view.
		/// </summary>
		private bool isDockingPanelMode;

		/// <summary>
		/// Passed to every NumberingList that UpdateNumberingPanel builds, and to NumberingUtility
		/// on rename and delete.
		/// </summary>
		private Database commandDatabase;

		/// <summary>
		/// The list the grid currently shows. It is null during a rebuild and when the kind and
		/// classification pick no list, and CellFormatting reads its column formats from it.
		/// </summary>
		private NumberingList activeNumberingList;

		/// <summary>
		/// Parameter key prefix captured at the end of each rebuild that found a list.
		/// </summary>
		private string backupPreviousParameterKey;

		/// <summary>
		/// In docking mode both radio panels stay and the debug button is shown. Otherwise the kind
		/// radio panel is hidden and the list panel moves up into the freed space. numberingKind is
		/// used only for this layout and does not set Kind.
		/// </summary>
		public NumberingListPanel(Database commandDatabase, [MarshalAs(UnmanagedType.U1)] bool isDockingPanelMode, NumberingKind numberingKind)
		{
			// If any step throws, the finally block disposes the partly built control before the
			// exception leaves the constructor.
			bool success = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.commandDatabase = commandDatabase;
				this.isDockingPanelMode = isDockingPanelMode;
				if (isDockingPanelMode)
				{
					this.debugBlockButton.Visible = true;
				}
				else
				{
					// A rectangular duct panel offers no classification choice, so both radio
					// panels are hidden and the list takes the whole client height.
					if (numberingKind == NumberingKind.RectDuct)
					{
						this.kindRadioPanel.Visible = false;
						this.classificationRadioPanel.Visible = false;
						this.listPanel.Top = 0;
						this.listPanel.Height = base.ClientSize.Height - this.listPanel.Top;
					}
					else
					{
						// Other kinds keep the classification buttons at the top with the list
						// directly beneath them. Example: a classification panel 30 pixels tall
						// puts the list at Top 30 with height ClientSize.Height - 30.
						this.kindRadioPanel.Visible = false;
						this.classificationRadioPanel.Top = 0;
						this.listPanel.Top = this.classificationRadioPanel.Bottom;
						this.listPanel.Height = base.ClientSize.Height - this.listPanel.Top;
					}
				}
				GC.KeepAlive(this);
				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Prefix for stored settings, built from the mode, Kind and Classification. Example:
		/// outside docking mode with Pipe and Unit it yields
		/// "Cmd.Fabricate.NumberingListPanel.Pipe.Unit.", so each kind and classification pair
		/// keeps its own column widths.
		/// </summary>
		private string PreviousParameterKey
		{
			get
			{
				string text;
				if (this.isDockingPanelMode)
				{
					text = "DockingPanel.Fabricate.NumberingListPanel.";
				}
				else
				{
					text = "Cmd.Fabricate.NumberingListPanel.";
				}
				text = text + this.Kind + "." + this.Classification + ".";
				GC.KeepAlive(this);
				return text;
			}
		}

		/// <summary>
		/// True only in docking mode while the debug button is checked. In that case
		/// UpdateNumberingPanel shows the numbering blocks item by item instead of the chart lists.
		/// </summary>
		private bool IsDebugShowEachBlock
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result;
				if (this.isDockingPanelMode)
				{
					if (this.debugBlockButton.Checked)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Read from the kind radio buttons in the order pipe, rectangular duct, spiral duct. It is
		/// Unknown when none is checked.
		/// </summary>
		public NumberingKind Kind
		{
			get
			{
				NumberingKind result;
				if (this.pipeRadioButton.Checked)
				{
					GC.KeepAlive(this);
					result = NumberingKind.Pipe;
				}
				else if (this.rectDuctRadioButton.Checked)
				{
					GC.KeepAlive(this);
					result = NumberingKind.RectDuct;
				}
				else if (this.spiralDuctRadioButton.Checked)
				{
					GC.KeepAlive(this);
					result = NumberingKind.SpiralDuct;
				}
				else
				{
					result = NumberingKind.Unknown;
				}
				return result;
			}
			set
			{
				// All three buttons are cleared first, so an unmatched value leaves Kind reading
				// Unknown. Each change of Checked runs KindRadioButton_CheckedChanged, which
				// rebuilds the panel, so one assignment can rebuild more than once. The rebuild at
				// the end covers the case where no button changed.
				this.pipeRadioButton.Checked = false;
				this.rectDuctRadioButton.Checked = false;
				this.spiralDuctRadioButton.Checked = false;
				switch (value)
				{
				case NumberingKind.Pipe:
					this.pipeRadioButton.Checked = true;
					this.unitRadioButton.Visible = true;
					this.individualRadioButton.Visible = true;
					this.fabricateRadioButton.Visible = true;
					// Pipe and spiral duct share the unit radio button and give it different
					// captions.
					this.unitRadioButton.Text = "ユニット";
					break;
				case NumberingKind.RectDuct:
					// Fabricate is checked before the kind button, so Classification already reads
					// Fabricate when the rectangular duct rebuild runs. The classification buttons
					// are then hidden because this kind offers no other choice.
					this.fabricateRadioButton.Checked = true;
					this.rectDuctRadioButton.Checked = true;
					this.unitRadioButton.Visible = false;
					this.individualRadioButton.Visible = false;
					this.fabricateRadioButton.Visible = false;
					break;
				case NumberingKind.SpiralDuct:
					this.spiralDuctRadioButton.Checked = true;
					this.unitRadioButton.Visible = true;
					this.individualRadioButton.Visible = true;
					this.fabricateRadioButton.Visible = true;
					this.unitRadioButton.Text = "プレハブ";
					break;
				}
				this.UpdateNumberingPanel(false);
			}
		}

		/// <summary>
		/// Same pattern as Kind: it is Unknown when none of the three classification buttons is
		/// checked.
		/// </summary>
		public NumberingClassification Classification
		{
			get
			{
				NumberingClassification result;
				if (this.unitRadioButton.Checked)
				{
					GC.KeepAlive(this);
					result = NumberingClassification.Unit;
				}
				else if (this.fabricateRadioButton.Checked)
				{
					GC.KeepAlive(this);
					result = NumberingClassification.Fabricate;
				}
				else if (this.individualRadioButton.Checked)
				{
					GC.KeepAlive(this);
					result = NumberingClassification.Individual;
				}
				else
				{
					result = NumberingClassification.Unknown;
				}
				return result;
			}
			set
			{
				// As with Kind, an unmatched value leaves all buttons cleared, and the rebuild
				// then finds no list for pipe or spiral duct.
				this.unitRadioButton.Checked = false;
				this.fabricateRadioButton.Checked = false;
				this.individualRadioButton.Checked = false;
				switch (value)
				{
				case NumberingClassification.Unit:
					this.unitRadioButton.Checked = true;
					break;
				case NumberingClassification.Fabricate:
					this.fabricateRadioButton.Checked = true;
					break;
				case NumberingClassification.Individual:
					this.individualRadioButton.Checked = true;
					break;
				}
				this.UpdateNumberingPanel(false);
			}
		}

		/// <summary>
		/// Returns the data objects behind the selected grid rows. The grid fill sets each row's
		/// Tag to its NumberingListRow, so the cast holds for every row the panel adds. A new list
		/// is built on each call.
		/// </summary>
		public IList<NumberingListRow> SelectedItems
		{
			get
			{
				List<NumberingListRow> list = new List<NumberingListRow>();
				foreach (DataGridViewRow dataGridViewRow in this.dataGridView.SelectedRows)
				{
					NumberingListRow item = (NumberingListRow)dataGridViewRow.Tag;
					list.Add(item);
				}
				GC.KeepAlive(this);
				return list;
			}
		}

		/// <summary>
		/// Rebuilds columns, names and rows for the current Kind and Classification. It then
		/// selects the dropdown entry whose text equals selectedName, or the first entry when none
		/// matches.
		/// </summary>
		public void UpdateNumberingPanel(string selectedName)
		{
			this.UpdateParameters();
			// Set for the whole rebuild, so the column adds, the width changes and the selection
			// below neither store widths nor raise SelectionChanged.
			this.skipEvent = true;
			this.nameValueBox.Items.Clear();
			this.dataGridView.Rows.Clear();
			this.dataGridView.Columns.Clear();
			this.activeNumberingList = null;
			this.nameValueBox.SelectedIndex = -1;
			// The debug view takes precedence over the chart lists and receives the kind and
			// classification to choose its blocks.
			if (this.IsDebugShowEachBlock)
			{
				this.activeNumberingList = new DebugNumberingList(this.commandDatabase, this.Kind, this.Classification);
			}
			else
			{
				switch (this.Kind)
				{
				case NumberingKind.Pipe:
					switch (this.Classification)
					{
					case NumberingClassification.Unit:
						this.activeNumberingList = new NumberingListPipeUnit(this.commandDatabase);
						break;
					case NumberingClassification.Fabricate:
						this.activeNumberingList = new NumberingListPipeFabricate(this.commandDatabase);
						break;
					case NumberingClassification.Individual:
						this.activeNumberingList = new NumberingListPipeIndividual(this.commandDatabase);
						break;
					}
					break;
				case NumberingKind.RectDuct:
					// Rectangular duct always uses the fabricate list, which is given the current
					// classification.
					this.activeNumberingList = new NumberingListRectDuctFabricate(this.commandDatabase, this.Classification);
					break;
				case NumberingKind.SpiralDuct:
					switch (this.Classification)
					{
					case NumberingClassification.Unit:
						this.activeNumberingList = new NumberingListSpiralDuctUnit(this.commandDatabase);
						break;
					case NumberingClassification.Fabricate:
						this.activeNumberingList = new NumberingListSpiralDuctFabricate(this.commandDatabase);
						break;
					case NumberingClassification.Individual:
						this.activeNumberingList = new NumberingListSpiralDuctIndividual(this.commandDatabase);
						break;
					}
					break;
				}
			}
			// No list is built for an Unknown kind, or for pipe or spiral duct with no checked
			// classification. The grid and dropdown then stay empty, and skipEvent is cleared
			// before returning.
			if (this.activeNumberingList == null)
			{
				this.skipEvent = false;
				return;
			}
			NumberingListColumnHeader[] numberingListColumnHeaders = this.activeNumberingList.GetNumberingListColumnHeaders();
			// Headers become grid columns in order, and each column keeps its header in Tag. A
			// DefaultWidth of -1 keeps the grid's default width, and any non-negative value is
			// applied.
			for (int i = 0; i < numberingListColumnHeaders.Length; i++)
			{
				NumberingListPanel.NumberingListColumnHeader numberingListColumnHeader = numberingListColumnHeaders[i];
				int index = this.dataGridView.Columns.Add(numberingListColumnHeader.Name, numberingListColumnHeader.Title);
				if (numberingListColumnHeader.DefaultWidth >= 0)
				{
					this.dataGridView.Columns[index].Width = numberingListColumnHeader.DefaultWidth;
				}
				this.dataGridView.Columns[index].Tag = numberingListColumnHeader;
			}
			// The list must supply at least one header. The last column fills the remaining width,
			// and every shown list gives its last header a width of -1 for this reason.
			int index2 = this.dataGridView.Columns.Count - 1;
			this.dataGridView.Columns[index2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			NumberingListGroup[] numberingListGroups = this.activeNumberingList.GetNumberingListGroups();
			// Names are sorted with StringNameComparer, and each sorted name is mapped back to the
			// first group whose ToString matches it. Example: if two groups both read "A", both
			// "A" entries map to the first of them, so that group is added twice and the second
			// group never appears.
			List<string> list = new List<string>();
			for (int j = 0; j < numberingListGroups.Length; j++)
			{
				NumberingListPanel.NumberingListGroup numberingListGroup = numberingListGroups[j];
				list.Add(numberingListGroup.ToString());
			}
			list.Sort(new StringNameComparer());
			foreach (string text in list)
			{
				for (int k = 0; k < numberingListGroups.Length; k++)
				{
					NumberingListPanel.NumberingListGroup numberingListGroup2 = numberingListGroups[k];
					if (numberingListGroup2.ToString() == text)
					{
						this.nameValueBox.Items.Add(numberingListGroup2);
						break;
					}
				}
			}
			// With no names, the dropdown and both name buttons are disabled and the grid stays
			// empty.
			bool hasNames = this.nameValueBox.Items.Count > 0;
			this.nameValueBox.Enabled = hasNames;
			this.editNameButton.Enabled = hasNames;
			this.deleteNameButton.Enabled = hasNames;
			if (hasNames)
			{
				// Example: selectedName "B" with entries "A", "B", "C" selects index 1. An empty
				// or unmatched name selects index 0.
				int selectedIndex = 0;
				if (!string.IsNullOrEmpty(selectedName))
				{
					for (int l = 0; l < this.nameValueBox.Items.Count; l++)
					{
						if (selectedName == this.nameValueBox.Items[l].ToString())
						{
							selectedIndex = l;
							break;
						}
					}
				}
				// Setting the index runs NameValueBox_SelectedIndexChanged, which fills the grid
				// while skipEvent is still true and so raises no SelectionChanged.
				this.nameValueBox.SelectedIndex = selectedIndex;
			}
			// Cleared only after the selection, so later user actions raise events and store
			// widths again.
			this.skipEvent = false;
			this.AcquireParameters();
			this.backupPreviousParameterKey = this.PreviousParameterKey;
		}

		/// <summary>
		/// With false, the first name after sorting is selected. With true, the dropdown's
		/// SelectedText is passed as the name to keep.
		/// </summary>
		public void UpdateNumberingPanel([MarshalAs(UnmanagedType.U1)] bool isKeepSelectedName)
		{
			if (isKeepSelectedName)
			{
				this.UpdateNumberingPanel(this.nameValueBox.SelectedText);
			}
			else
			{
				this.UpdateNumberingPanel(string.Empty);
			}
		}

		public void AcquireParameters()
		{
		}

		public void UpdateParameters()
		{
		}

		/// <summary>
		/// Any change of a classification button rebuilds the panel with the first name selected.
		/// Moving the check from one button to another can run this twice.
		/// </summary>
		private void ClassificationRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateNumberingPanel(false);
		}

		/// <summary>
		/// A kind change rebuilds the panel the same way as a classification change.
		/// </summary>
		private void KindRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateNumberingPanel(false);
		}

		/// <summary>
		/// Refills the grid from the selected group. The previous skipEvent value is saved and
		/// restored, so when this runs inside a rebuild the flag stays set until the rebuild clears
		/// it.
		/// </summary>
		private void NameValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool oldSkipEvent = this.skipEvent;
			this.skipEvent = true;
			this.dataGridView.Rows.Clear();
			// With no selected group, for example after the items were cleared, the grid is left
			// empty.
			NumberingListGroup numberingListGroup = this.nameValueBox.SelectedItem as NumberingListGroup;
			if (numberingListGroup == null)
			{
				this.skipEvent = oldSkipEvent;
				return;
			}
			NumberingListRow[] rowDatas = numberingListGroup.GetRowDatas();
			for (int i = 0; i < rowDatas.Length; i++)
			{
				NumberingListRow numberingListRow = rowDatas[i];
				// Each row keeps its data object in Tag for SelectedItems. Cells are filled up to
				// the grid's column count, so GetCellDatas must return at least one value per
				// column, in header order; extra values are ignored.
				int index = this.dataGridView.Rows.Add();
				DataGridViewRow dataGridViewRow = this.dataGridView.Rows[index];
				dataGridViewRow.Tag = numberingListRow;
				object[] cellDatas = numberingListRow.GetCellDatas();
				for (int j = 0; j < dataGridViewRow.Cells.Count; j++)
				{
					object value = cellDatas[j];
					dataGridViewRow.Cells[j].Value = value;
				}
			}
			this.skipEvent = oldSkipEvent;
			// SelectionChanged is raised only for a user selection, with this panel as sender and
			// null event data.
			if (!oldSkipEvent)
			{
				this.raise_SelectionChanged(this, null);
			}
		}

		/// <summary>
		/// Renames the selected group. The other names are collected as keys: unit groups give
		/// their own key, and other groups become a key with number 0. These keys, and a flag for
		/// the Unit classification, are passed to the dialog.
		/// </summary>
		private void EditNameButton_ButtonClick(object sender, EventArgs e)
		{
			List<NumberingKey> list = new List<NumberingKey>();
			for (int i = 0; i < this.nameValueBox.Items.Count; i++)
			{
				// The selected entry is excluded by comparing text, so every entry whose text
				// equals the selection's is excluded as well.
				if (this.nameValueBox.Text != this.nameValueBox.Items[i].ToString())
				{
					if (this.nameValueBox.Items[i] is NumberingListPipeUnitGroup || this.nameValueBox.Items[i] is NumberingListSpiralDuctUnitGroup)
					{
						NumberingListUnitPrefabGroup numberingListUnitPrefabGroup = (NumberingListUnitPrefabGroup)this.nameValueBox.Items[i];
						list.Add(numberingListUnitPrefabGroup.NumberingGroupKey);
					}
					else
					{
						list.Add(new NumberingKey(this.nameValueBox.Items[i].ToString(), 0));
					}
				}
			}
			NumberingListEditNameDialog numberingListEditNameDialog = new NumberingListEditNameDialog(list, this.Classification == NumberingClassification.Unit);
			NumberingListUnitPrefabGroup numberingListUnitPrefabGroup2 = null;
			// Unit groups are edited by the name and number taken from their key. Other groups are
			// edited by the dropdown text alone.
			if (this.nameValueBox.SelectedItem is NumberingListPipeUnitGroup || this.nameValueBox.SelectedItem is NumberingListSpiralDuctUnitGroup)
			{
				numberingListUnitPrefabGroup2 = (NumberingListUnitPrefabGroup)this.nameValueBox.SelectedItem;
				numberingListEditNameDialog.EditName = numberingListUnitPrefabGroup2.NumberingGroupKey.Name;
				numberingListEditNameDialog.EditNumber = numberingListUnitPrefabGroup2.NumberingGroupKey.Number.ToString();
			}
			else
			{
				numberingListEditNameDialog.EditName = this.nameValueBox.Text;
			}
			if (numberingListEditNameDialog.ShowDialog(this) == DialogResult.OK)
			{
				bool edited;
				// For unit groups NumberingUtility receives the old and new keys, and for other
				// groups the old and new names. Nothing changes unless the dialog returns OK and
				// the utility reports an edit.
				if (numberingListUnitPrefabGroup2 != null)
				{
					NumberingKey newNumberingKey = new NumberingKey(numberingListEditNameDialog.EditName, StringConvert.ToInt32(numberingListEditNameDialog.EditNumber));
					edited = NumberingUtility.EditNumberingName(this.commandDatabase, this.Kind, this.Classification, numberingListUnitPrefabGroup2.NumberingGroupKey, newNumberingKey);
				}
				else
				{
					edited = NumberingUtility.EditNumberingName(this.commandDatabase, this.Kind, this.Classification, this.nameValueBox.Text, numberingListEditNameDialog.EditName);
				}
				if (edited)
				{
					// The rebuild tries to reselect by the new name alone. The search below then
					// looks for the full entry text, which for unit groups is the name, a hyphen
					// and the number. Example: name "P" with number "3" looks for "P-3"; with no
					// match the first entry is chosen.
					this.UpdateNumberingPanel(numberingListEditNameDialog.EditName);
					string b = numberingListEditNameDialog.EditName;
					if (numberingListUnitPrefabGroup2 != null)
					{
						b = numberingListEditNameDialog.EditName + "-" + numberingListEditNameDialog.EditNumber;
					}
					int selectedIndex = 0;
					for (int j = 0; j < this.nameValueBox.Items.Count; j++)
					{
						if (this.nameValueBox.Items[j].ToString() == b)
						{
							selectedIndex = j;
							break;
						}
					}
					this.nameValueBox.SelectedIndex = selectedIndex;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Deletes the selected group after a yes/no confirmation that shows its text. Any answer
		/// other than Yes leaves everything unchanged.
		/// </summary>
		private void DeleteNameButton_ButtonClick(object sender, EventArgs e)
		{
			string caption = "名前の削除";
			if (ValleLia.Application.MessageBox.ShowInformationYesNo(string.Format("[ {0} ]を完全に削除しますか？", this.nameValueBox.Text), caption) != DialogResult.Yes)
			{
				GC.KeepAlive(this);
				return;
			}
			bool deleted;
			// Unit groups are deleted by their key and others by the dropdown text. After a
			// reported delete the panel rebuilds and selects the first remaining name.
			if (this.nameValueBox.SelectedItem is NumberingListPipeUnitGroup || this.nameValueBox.SelectedItem is NumberingListSpiralDuctUnitGroup)
			{
				NumberingListUnitPrefabGroup numberingListUnitPrefabGroup = (NumberingListUnitPrefabGroup)this.nameValueBox.SelectedItem;
				deleted = NumberingUtility.DeleteNumberingName(this.commandDatabase, this.Kind, this.Classification, numberingListUnitPrefabGroup.NumberingGroupKey);
			}
			else
			{
				deleted = NumberingUtility.DeleteNumberingName(this.commandDatabase, this.Kind, this.Classification, this.nameValueBox.Text);
			}
			if (deleted)
			{
				this.UpdateNumberingPanel(false);
			}
		}

		/// <summary>
		/// A user's row selection is reported on mouse up, and only outside a rebuild.
		/// DataGridView_SelectionChanged raises nothing.
		/// </summary>
		private void DataGridView_CellMouseUpped(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (!this.skipEvent)
			{
				this.raise_SelectionChanged(this, null);
			}
		}

		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Stores a width the user changed under the prefix for the current kind and classification
		/// plus the column name. Example:
		/// "Cmd.Fabricate.NumberingListPanel.Pipe.Unit.numberColumn.ColumnWidth". Widths set during
		/// a rebuild are skipped through skipEvent.
		/// </summary>
		private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			if (!this.skipEvent)
			{
				Parameters.SetDots(this.PreviousParameterKey + e.Column.Name + ".ColumnWidth", e.Column.Width);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Formats each cell by the format type of the header at the same column index in the
		/// active list. The headers are fetched again for every formatted cell. Default leaves the
		/// value to the grid's own formatting.
		/// </summary>
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			NumberingList numberingList = this.activeNumberingList;
			if (numberingList != null)
			{
				switch (numberingList.GetNumberingListColumnHeaders()[e.ColumnIndex].CellFormatType)
				{
				case NumberingListCellFormatType.Default:
					break;
				case NumberingListCellFormatType.EntityKeys:
				{
					// The value must be an EntityKeySet. Each key is written as "#" plus its ID,
					// with " , " between keys. Example: IDs 5 and 12 give "#5 , #12", and an empty
					// set gives an empty string.
					EntityKeySet entityKeySet = (EntityKeySet)e.Value;
					string text = "";
					int keyIndex = 0;
					foreach (EntityKey entityKey in entityKeySet)
					{
						if (keyIndex != 0)
						{
							text += " , ";
						}
						text = text + "#" + entityKey.EntityID;
						keyIndex++;
					}
					e.Value = text;
					e.FormattingApplied = true;
					break;
				}
				case NumberingListCellFormatType.PartNumber:
					// The value must be a boxed int for this unbox. Zero shows as blank, and any
					// other number is left to the grid's own formatting.
					if ((int)e.Value == 0)
					{
						e.Value = "";
						e.FormattingApplied = true;
					}
					break;
				case NumberingListCellFormatType.RealLength:
				{
					// The value must be a boxed double. Zero, which the individual rows use for
					// items without a length, shows as blank. Other lengths go through Calc.Round
					// with 2 and are shown with " mm" appended.
					double length = (double)e.Value;
					if (length == 0.0)
					{
						e.Value = "";
					}
					else
					{
						double roundedLength = Calc.Round(length, 2);
						e.Value = roundedLength.ToString() + " mm";
					}
					e.FormattingApplied = true;
					break;
				}
				}
				GC.KeepAlive(this);
			}
		}

		private void DebugBlockButton_CheckedChange(object sender, EventArgs e)
		{
			this.UpdateNumberingPanel(false);
		}

		/// <summary>
		/// Describes one grid column: a name, which is also part of the width parameter key, a
		/// header title, a default width, and how CellFormatting treats the column's cells.
		/// </summary>
		public class NumberingListColumnHeader
		{
			/// <summary>
			/// This form uses the Default format type.
			/// </summary>
			public NumberingListColumnHeader(string name, string title, int defaultWidth)
			{
				this.name = name;
				this.title = title;
				this.defaultWidth = defaultWidth;
				this.cellFormatType = NumberingListPanel.NumberingListCellFormatType.Default;
			}

			/// <summary>
			/// This form gives width 0, which UpdateNumberingPanel applies because it is not
			/// negative.
			/// </summary>
			public NumberingListColumnHeader(string name, string title)
			{
				this.name = name;
				this.title = title;
				this.defaultWidth = 0;
				this.cellFormatType = NumberingListPanel.NumberingListCellFormatType.Default;
			}

			public NumberingListColumnHeader(string name, string title, int defaultWidth, NumberingListPanel.NumberingListCellFormatType cellFormatType)
			{
				this.name = name;
				this.title = title;
				this.defaultWidth = defaultWidth;
				this.cellFormatType = cellFormatType;
			}

			public string Name
			{
				get
				{
					return this.name;
				}
			}

			public string Title
			{
				get
				{
					return this.title;
				}
			}

			public int DefaultWidth
			{
				get
				{
					return this.defaultWidth;
				}
			}

			public NumberingListPanel.NumberingListCellFormatType CellFormatType
			{
				get
				{
					return this.cellFormatType;
				}
			}

			private string name;

			private string title;

			private int defaultWidth;

			private NumberingListPanel.NumberingListCellFormatType cellFormatType;
		}

		/// <summary>
		/// One grid row. GetCellDatas must return values in the same order as the owning list's
		/// headers and at least as many.
		/// </summary>
		public abstract class NumberingListRow
		{
			public NumberingListRow()
			{
			}

			public abstract object[] GetCellDatas();
		}

		/// <summary>
		/// One named entry in the dropdown. ToString supplies the text that is shown, sorted and
		/// matched on, and GetRowDatas supplies the rows shown when the entry is selected.
		/// </summary>
		public abstract class NumberingListGroup
		{
			public NumberingListGroup()
			{
			}

			public abstract NumberingListPanel.NumberingListRow[] GetRowDatas();
		}

		/// <summary>
		/// One view for a kind and classification, supplying the grid's column headers and the
		/// groups for the dropdown.
		/// </summary>
		public abstract class NumberingList
		{
			public NumberingList()
			{
			}

			public abstract NumberingListPanel.NumberingListGroup[] GetNumberingListGroups();

			public abstract NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders();
		}

		public partial class DebugNumberingListRow : NumberingListPanel.NumberingListRow
		{
			/// <summary>
			/// Cells are the sub-number, the item's type name after the last dot, and the item's
			/// entity key set. Example: a type named "A.B.Item" shows as "Item".
			/// </summary>
			public override object[] GetCellDatas()
			{
				List<object> list = new List<object>();
				list.Add(this.subNumber);
				string text = this.numberingItem.GetType().ToString();
				list.Add(text.Substring(text.LastIndexOf('.') + 1));
				list.Add(this.numberingItem.EntityKeySet);
				object[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public EntityKeySet EntityKeySet
			{
				get
				{
					EntityKeySet entityKeySet = this.numberingItem.EntityKeySet;
					GC.KeepAlive(this);
					return entityKeySet;
				}
			}

			private int subNumber;

			private NumberingItem numberingItem;
		}

		public partial class DebugNumberingListGroup : NumberingListPanel.NumberingListGroup
		{
			/// <summary>
			/// Numbers the block's sorted items from 1. Because a sub-number is never 0, the
			/// part-number format never blanks this column.
			/// </summary>
			public override NumberingListPanel.NumberingListRow[] GetRowDatas()
			{
				List<NumberingListPanel.NumberingListRow> list = new List<NumberingListPanel.NumberingListRow>();
				int rowNumber = 1;
				foreach (NumberingItem numberingItem in this.numberingBlock.GetSortedNumberingItems())
				{
					list.Add(new NumberingListPanel.DebugNumberingListRow(rowNumber, numberingItem));
					rowNumber++;
				}
				NumberingListPanel.NumberingListRow[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override string ToString()
			{
				string result = this.numberingKey.ToString();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKey numberingKey;

			private NumberingBlock numberingBlock;
		}

		public partial class DebugNumberingList : NumberingListPanel.NumberingList
		{
			public override NumberingListPanel.NumberingListGroup[] GetNumberingListGroups()
			{
				NumberingListPanel.DebugNumberingListGroup[] result = this.groupList.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders()
			{
				List<NumberingListPanel.NumberingListColumnHeader> list = new List<NumberingListPanel.NumberingListColumnHeader>();
				// The entity column's width of -1 lets it take the grid default and then fill the
				// remaining width as the last column.
				list.Add(new NumberingListPanel.NumberingListColumnHeader("numberColumn", "Sub-Number", 40, NumberingListPanel.NumberingListCellFormatType.PartNumber));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("itemClassColumn", "Item-Class", 100));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("entityKeysColumn", "Entity-IDs", -1, NumberingListPanel.NumberingListCellFormatType.EntityKeys));
				NumberingListPanel.NumberingListColumnHeader[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKind numberingKind;

			private NumberingClassification numberingClassification;

			private List<NumberingListPanel.DebugNumberingListGroup> groupList;
		}

		public partial class NumberingListPipeUnitRow : NumberingListPanel.NumberingListRow
		{
			/// <summary>
			/// Five cells matching NumberingListPipeUnit's five headers: part number, name, total
			/// length, total weight and part count.
			/// </summary>
			public override object[] GetCellDatas()
			{
				List<object> list = new List<object>();
				list.Add(this.chartCreateItem.PartNumber);
				list.Add(this.chartCreateItem.Name);
				list.Add(this.chartCreateItem.TotalLength);
				list.Add(this.chartCreateItem.TotalWeight);
				list.Add(this.chartCreateItem.PartCount);
				object[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private PipeUnitChartCreateItem chartCreateItem;
		}

		public partial class NumberingListPipeUnitGroup : NumberingListPanel.NumberingListUnitPrefabGroup
		{
			public override NumberingKey NumberingGroupKey
			{
				get
				{
					return this.numberingKey;
				}
			}

			/// <summary>
			/// One row per item in the block, in the block's enumeration order.
			/// </summary>
			public override NumberingListPanel.NumberingListRow[] GetRowDatas()
			{
				List<NumberingListPanel.NumberingListRow> list = new List<NumberingListPanel.NumberingListRow>();
				foreach (PipeUnitChartCreateItem item in this.chartCreateBlock)
				{
					list.Add(new NumberingListPanel.NumberingListPipeUnitRow(item));
				}
				NumberingListPanel.NumberingListRow[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override string ToString()
			{
				string result = this.numberingKey.ToString();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKey numberingKey;

			private PipeUnitChartCreateBlock chartCreateBlock;
		}

		public partial class NumberingListPipeUnit : NumberingListPanel.NumberingList
		{
			public override NumberingListPanel.NumberingListGroup[] GetNumberingListGroups()
			{
				NumberingListPanel.NumberingListPipeUnitGroup[] result = this.groupList.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders()
			{
				List<NumberingListPanel.NumberingListColumnHeader> list = new List<NumberingListPanel.NumberingListColumnHeader>();
				// Part numbers of 0 show blank, and the length column is shown in mm.
				list.Add(new NumberingListPanel.NumberingListColumnHeader("numberColumn", "番号", 50, NumberingListPanel.NumberingListCellFormatType.PartNumber));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("nameColumn", "部材", 130));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("lengthColumn", "長さ(実長)", 100, NumberingListPanel.NumberingListCellFormatType.RealLength));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("weightColumn", "重量(kg)", 100));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("countColumn", "個数", -1));
				NumberingListPanel.NumberingListColumnHeader[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private List<NumberingListPanel.NumberingListPipeUnitGroup> groupList;
		}

		public partial class NumberingListPipeFabricateRow : NumberingListPanel.NumberingListRow
		{
			/// <summary>
			/// The number comes from the key of the block this row belongs to, so all rows from one
			/// block show the same number.
			/// </summary>
			public override object[] GetCellDatas()
			{
				List<object> list = new List<object>();
				list.Add(this.numberingKey.Number);
				list.Add(this.chartCreateItem.PipeLengthRealLines);
				list.Add(this.chartCreateItem.PreviousJointName);
				list.Add(this.chartCreateItem.NextJointName);
				list.Add(this.chartCreateItem.Count);
				object[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKey numberingKey;

			private PipeFabricateChartCreateItem chartCreateItem;
		}

		public partial class NumberingListPipeFabricateGroup : NumberingListPanel.NumberingListGroup
		{
			/// <summary>
			/// Flattens all blocks of the group into one row list, block by block, pairing each row
			/// with its block's key.
			/// </summary>
			public override NumberingListPanel.NumberingListRow[] GetRowDatas()
			{
				List<NumberingListPanel.NumberingListRow> list = new List<NumberingListPanel.NumberingListRow>();
				using (List<Tuple<NumberingKey, PipeFabricateChartCreateBlock>>.Enumerator enumerator = this.chartCreateBlocks.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Tuple<NumberingKey, PipeFabricateChartCreateBlock> tuple = enumerator.Current;
						foreach (PipeFabricateChartCreateItem item in tuple.Item2)
						{
							list.Add(new NumberingListPanel.NumberingListPipeFabricateRow(tuple.Item1, item));
						}
					}
				}
				NumberingListPanel.NumberingListRow[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			/// <summary>
			/// The group's name is its dropdown text and the name passed to NumberingUtility on
			/// rename and delete.
			/// </summary>
			public override string ToString()
			{
				return this.numberingName;
			}

			private string numberingName;

			private List<Tuple<NumberingKey, PipeFabricateChartCreateBlock>> chartCreateBlocks;
		}

		public partial class NumberingListPipeFabricate : NumberingListPanel.NumberingList
		{
			public override NumberingListPanel.NumberingListGroup[] GetNumberingListGroups()
			{
				NumberingListPanel.NumberingListPipeFabricateGroup[] result = this.groupList.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders()
			{
				List<NumberingListPanel.NumberingListColumnHeader> list = new List<NumberingListPanel.NumberingListColumnHeader>();
				list.Add(new NumberingListPanel.NumberingListColumnHeader("numberColumn", "番号", 40, NumberingListPanel.NumberingListCellFormatType.PartNumber));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("lengthColumn", "長さ(実長)", 130, NumberingListPanel.NumberingListCellFormatType.RealLength));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("previousJointColumn", "前部材", 130));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("nextJointColumn", "後部材", 130));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("countColumn", "個数", -1));
				NumberingListPanel.NumberingListColumnHeader[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private List<NumberingListPanel.NumberingListPipeFabricateGroup> groupList;
		}

		public partial class NumberingListPipeIndividualRow : NumberingListPanel.NumberingListRow
		{
			/// <summary>
			/// The length is filled only for route items and the name only for joint items.
			/// Otherwise the row gets 0.0, shown blank under RealLength, and an empty string.
			/// </summary>
			public override object[] GetCellDatas()
			{
				List<object> list = new List<object>();
				list.Add(this.numberingKey.Number);
				NumberingItem numberingItem = this.numberingItem;
				if (numberingItem is NumberingPipeRouteBaseItem)
				{
					list.Add(((NumberingPipeRouteBaseItem) this.numberingItem).LengthRealLines);
				}
				else
				{
					list.Add(0.0);
				}
				NumberingItem numberingItem2 = this.numberingItem;
				if (numberingItem2 is NumberingPipeJointBaseItem)
				{
					list.Add(((NumberingPipeJointBaseItem)this.numberingItem).Name);
				}
				else
				{
					list.Add("");
				}
				object[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKey numberingKey;

			private NumberingItem numberingItem;
		}

		public partial class NumberingListPipeIndividualGroup : NumberingListPanel.NumberingListGroup
		{
			/// <summary>
			/// Same flattening as the fabricate groups, but with each block's items taken in sorted
			/// order.
			/// </summary>
			public override NumberingListPanel.NumberingListRow[] GetRowDatas()
			{
				List<NumberingListPanel.NumberingListRow> list = new List<NumberingListPanel.NumberingListRow>();
				using (List<Tuple<NumberingKey, NumberingBlock>>.Enumerator enumerator = this.numberingBlocks.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Tuple<NumberingKey, NumberingBlock> tuple = enumerator.Current;
						foreach (NumberingItem numberingItem in tuple.Item2.GetSortedNumberingItems())
						{
							list.Add(new NumberingListPanel.NumberingListPipeIndividualRow(tuple.Item1, numberingItem));
						}
					}
				}
				NumberingListPanel.NumberingListRow[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override string ToString()
			{
				return this.numberingName;
			}

			private string numberingName;

			private List<Tuple<NumberingKey, NumberingBlock>> numberingBlocks;
		}

		public partial class NumberingListPipeIndividual : NumberingListPanel.NumberingList
		{
			public override NumberingListPanel.NumberingListGroup[] GetNumberingListGroups()
			{
				NumberingListPanel.NumberingListPipeIndividualGroup[] result = this.groupList.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders()
			{
				List<NumberingListPanel.NumberingListColumnHeader> list = new List<NumberingListPanel.NumberingListColumnHeader>();
				list.Add(new NumberingListPanel.NumberingListColumnHeader("numberColumn", "番号", 40, NumberingListPanel.NumberingListCellFormatType.PartNumber));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("lengthColumn", "長さ(実長)", 100, NumberingListPanel.NumberingListCellFormatType.RealLength));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("partColumn", "部材", -1));
				NumberingListPanel.NumberingListColumnHeader[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private List<NumberingListPanel.NumberingListPipeIndividualGroup> groupList;
		}

		public partial class NumberingListRectDuctIndividualRow : NumberingListPanel.NumberingListRow
		{
			/// <summary>
			/// The order is number, name, length, matching NumberingListRectDuctIndividual's
			/// headers. The pipe and spiral individual rows put the length before the name.
			/// </summary>
			public override object[] GetCellDatas()
			{
				List<object> list = new List<object>();
				list.Add(this.numberingKey.Number);
				NumberingItem numberingItem = this.numberingItem;
				if (numberingItem is NumberingRectDuctItem)
				{
					list.Add(((NumberingRectDuctItem) this.numberingItem).Name);
				}
				else
				{
					list.Add("");
				}
				NumberingItem numberingItem2 = this.numberingItem;
				if (numberingItem2 is NumberingRectDuctRouteBaseItem)
				{
					list.Add(((NumberingRectDuctRouteBaseItem)this.numberingItem).LengthRealLines);
				}
				else
				{
					list.Add(0.0);
				}
				object[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKey numberingKey;

			private NumberingItem numberingItem;
		}

		public partial class NumberingListRectDuctIndividualGroup : NumberingListPanel.NumberingListGroup
		{
			/// <summary>
			/// Flattens the blocks, taking each block's items in sorted order and pairing them with
			/// that block's key.
			/// </summary>
			public override NumberingListPanel.NumberingListRow[] GetRowDatas()
			{
				List<NumberingListPanel.NumberingListRow> list = new List<NumberingListPanel.NumberingListRow>();
				using (List<Tuple<NumberingKey, NumberingBlock>>.Enumerator enumerator = this.numberingBlocks.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Tuple<NumberingKey, NumberingBlock> tuple = enumerator.Current;
						foreach (NumberingItem numberingItem in tuple.Item2.GetSortedNumberingItems())
						{
							list.Add(new NumberingListPanel.NumberingListRectDuctIndividualRow(tuple.Item1, numberingItem));
						}
					}
				}
				NumberingListPanel.NumberingListRow[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override string ToString()
			{
				return this.numberingName;
			}

			private string numberingName;

			private List<Tuple<NumberingKey, NumberingBlock>> numberingBlocks;
		}

		public partial class NumberingListRectDuctIndividual : NumberingListPanel.NumberingList
		{
			public override NumberingListPanel.NumberingListGroup[] GetNumberingListGroups()
			{
				NumberingListPanel.NumberingListRectDuctIndividualGroup[] result = this.groupList.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders()
			{
				List<NumberingListPanel.NumberingListColumnHeader> list = new List<NumberingListPanel.NumberingListColumnHeader>();
				list.Add(new NumberingListPanel.NumberingListColumnHeader("numberColumn", "番号", 40, NumberingListPanel.NumberingListCellFormatType.PartNumber));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("partColumn", "部材", 150));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("lengthColumn", "長さ(実長)", -1, NumberingListPanel.NumberingListCellFormatType.RealLength));
				NumberingListPanel.NumberingListColumnHeader[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private List<NumberingListPanel.NumberingListRectDuctIndividualGroup> groupList;
		}

		public partial class NumberingListRectDuctFabricateRow : NumberingListPanel.NumberingListRow
		{
			/// <summary>
			/// Four cells matching NumberingListRectDuctFabricate's headers: number, part name,
			/// length and count.
			/// </summary>
			public override object[] GetCellDatas()
			{
				List<object> list = new List<object>();
				list.Add(this.numberingKey.Number);
				list.Add(this.chartCreateItem.Name);
				list.Add(this.chartCreateItem.LengthRealLines);
				list.Add(this.chartCreateItem.Count);
				object[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKey numberingKey;

			private RectDuctPartChartCreateItem chartCreateItem;
		}

		public partial class NumberingListRectDuctFabricateGroup : NumberingListPanel.NumberingListGroup
		{
			/// <summary>
			/// Every row of a block carries that block's key, which supplies the number column.
			/// </summary>
			public override NumberingListPanel.NumberingListRow[] GetRowDatas()
			{
				List<NumberingListPanel.NumberingListRow> list = new List<NumberingListPanel.NumberingListRow>();
				using (List<Tuple<NumberingKey, RectDuctPartChartCreateBlock>>.Enumerator enumerator = this.chartCreateBlocks.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Tuple<NumberingKey, RectDuctPartChartCreateBlock> tuple = enumerator.Current;
						foreach (RectDuctPartChartCreateItem item in tuple.Item2)
						{
							list.Add(new NumberingListPanel.NumberingListRectDuctFabricateRow(tuple.Item1, item));
						}
					}
				}
				NumberingListPanel.NumberingListRow[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override string ToString()
			{
				return this.numberingName;
			}

			private string numberingName;

			private List<Tuple<NumberingKey, RectDuctPartChartCreateBlock>> chartCreateBlocks;
		}

		public partial class NumberingListRectDuctFabricate : NumberingListPanel.NumberingList
		{
			public override NumberingListPanel.NumberingListGroup[] GetNumberingListGroups()
			{
				NumberingListPanel.NumberingListRectDuctFabricateGroup[] result = this.groupList.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders()
			{
				List<NumberingListPanel.NumberingListColumnHeader> list = new List<NumberingListPanel.NumberingListColumnHeader>();
				list.Add(new NumberingListPanel.NumberingListColumnHeader("numberColumn", "番号", 40, NumberingListPanel.NumberingListCellFormatType.PartNumber));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("partColumn", "部材", 200));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("lengthColumn", "長さ(実長)", 100, NumberingListPanel.NumberingListCellFormatType.RealLength));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("countColumn", "個数", -1));
				NumberingListPanel.NumberingListColumnHeader[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private List<NumberingListPanel.NumberingListRectDuctFabricateGroup> groupList;
		}

		public partial class NumberingListSpiralDuctUnitRow : NumberingListPanel.NumberingListRow
		{
			/// <summary>
			/// Four cells matching NumberingListSpiralDuctUnit's headers. Unlike the pipe unit
			/// rows, no weight is included.
			/// </summary>
			public override object[] GetCellDatas()
			{
				List<object> list = new List<object>();
				list.Add(this.chartCreateItem.PartNumber);
				list.Add(this.chartCreateItem.Name);
				list.Add(this.chartCreateItem.TotalLength);
				list.Add(this.chartCreateItem.PartCount);
				object[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private SpiralDuctUnitChartCreateItem chartCreateItem;
		}

		public partial class NumberingListSpiralDuctUnitGroup : NumberingListPanel.NumberingListUnitPrefabGroup
		{
			/// <summary>
			/// This key is what rename and delete act on for spiral duct unit groups, and its
			/// ToString is the dropdown text.
			/// </summary>
			public override NumberingKey NumberingGroupKey
			{
				get
				{
					return this.numberingKey;
				}
			}

			public override NumberingListPanel.NumberingListRow[] GetRowDatas()
			{
				List<NumberingListPanel.NumberingListRow> list = new List<NumberingListPanel.NumberingListRow>();
				foreach (SpiralDuctUnitChartCreateItem item in this.chartCreateBlock)
				{
					list.Add(new NumberingListPanel.NumberingListSpiralDuctUnitRow(item));
				}
				NumberingListPanel.NumberingListRow[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override string ToString()
			{
				string result = this.numberingKey.ToString();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKey numberingKey;

			private SpiralDuctUnitChartCreateBlock chartCreateBlock;
		}

		public partial class NumberingListSpiralDuctUnit : NumberingListPanel.NumberingList
		{
			public override NumberingListPanel.NumberingListGroup[] GetNumberingListGroups()
			{
				NumberingListPanel.NumberingListSpiralDuctUnitGroup[] result = this.groupList.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders()
			{
				List<NumberingListPanel.NumberingListColumnHeader> list = new List<NumberingListPanel.NumberingListColumnHeader>();
				list.Add(new NumberingListPanel.NumberingListColumnHeader("numberColumn", "番号", 50, NumberingListPanel.NumberingListCellFormatType.PartNumber));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("nameColumn", "部材", 200));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("lengthColumn", "長さ(実長)", 100, NumberingListPanel.NumberingListCellFormatType.RealLength));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("countColumn", "個数", -1));
				NumberingListPanel.NumberingListColumnHeader[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private List<NumberingListPanel.NumberingListSpiralDuctUnitGroup> groupList;
		}

		public partial class NumberingListSpiralDuctFabricateRow : NumberingListPanel.NumberingListRow
		{
			/// <summary>
			/// Same layout as the pipe fabricate rows, with the spiral duct length in the length
			/// column.
			/// </summary>
			public override object[] GetCellDatas()
			{
				List<object> list = new List<object>();
				list.Add(this.numberingKey.Number);
				list.Add(this.chartCreateItem.SpiralDuctLengthRealLines);
				list.Add(this.chartCreateItem.PreviousJointName);
				list.Add(this.chartCreateItem.NextJointName);
				list.Add(this.chartCreateItem.Count);
				object[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKey numberingKey;

			private SpiralDuctFabricateChartCreateItem chartCreateItem;
		}

		public partial class NumberingListSpiralDuctFabricateGroup : NumberingListPanel.NumberingListGroup
		{
			/// <summary>
			/// Flattens the blocks in list order, with each row keeping its block's key for the
			/// number column.
			/// </summary>
			public override NumberingListPanel.NumberingListRow[] GetRowDatas()
			{
				List<NumberingListPanel.NumberingListRow> list = new List<NumberingListPanel.NumberingListRow>();
				using (List<Tuple<NumberingKey, SpiralDuctFabricateChartCreateBlock>>.Enumerator enumerator = this.chartCreateBlocks.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Tuple<NumberingKey, SpiralDuctFabricateChartCreateBlock> tuple = enumerator.Current;
						foreach (SpiralDuctFabricateChartCreateItem item in tuple.Item2)
						{
							list.Add(new NumberingListPanel.NumberingListSpiralDuctFabricateRow(tuple.Item1, item));
						}
					}
				}
				NumberingListPanel.NumberingListRow[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override string ToString()
			{
				return this.numberingName;
			}

			private string numberingName;

			private List<Tuple<NumberingKey, SpiralDuctFabricateChartCreateBlock>> chartCreateBlocks;
		}

		public partial class NumberingListSpiralDuctFabricate : NumberingListPanel.NumberingList
		{
			public override NumberingListPanel.NumberingListGroup[] GetNumberingListGroups()
			{
				NumberingListPanel.NumberingListSpiralDuctFabricateGroup[] result = this.groupList.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders()
			{
				List<NumberingListPanel.NumberingListColumnHeader> list = new List<NumberingListPanel.NumberingListColumnHeader>();
				list.Add(new NumberingListPanel.NumberingListColumnHeader("numberColumn", "番号", 40, NumberingListPanel.NumberingListCellFormatType.PartNumber));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("lengthColumn", "長さ(実長)", 130, NumberingListPanel.NumberingListCellFormatType.RealLength));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("previousJointColumn", "前部材", 130));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("nextJointColumn", "後部材", 130));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("countColumn", "個数", -1));
				NumberingListPanel.NumberingListColumnHeader[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private List<NumberingListPanel.NumberingListSpiralDuctFabricateGroup> groupList;
		}

		public partial class NumberingListSpiralDuctIndividualRow : NumberingListPanel.NumberingListRow
		{
			/// <summary>
			/// The length is filled only for spiral duct route items and the name only for joint
			/// items. Otherwise the row gets 0.0 and an empty string.
			/// </summary>
			public override object[] GetCellDatas()
			{
				List<object> list = new List<object>();
				list.Add(this.numberingKey.Number);
				NumberingItem numberingItem = this.numberingItem;
				if (numberingItem is NumberingSpiralDuctRouteBaseItem)
				{
					list.Add(((NumberingSpiralDuctRouteBaseItem)this.numberingItem).LengthRealLines);
				}
				else
				{
					list.Add(0.0);
				}
				NumberingItem numberingItem2 = this.numberingItem;
				if (numberingItem2 is NumberingSpiralDuctJointBaseItem)
				{
					list.Add(((NumberingSpiralDuctJointBaseItem)this.numberingItem).Name);
				}
				else
				{
					list.Add("");
				}
				object[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private NumberingKey numberingKey;

			private NumberingItem numberingItem;
		}

		public partial class NumberingListSpiralDuctIndividualGroup : NumberingListPanel.NumberingListGroup
		{
			/// <summary>
			/// Each block's items are taken in sorted order and paired with that block's key.
			/// </summary>
			public override NumberingListPanel.NumberingListRow[] GetRowDatas()
			{
				List<NumberingListPanel.NumberingListRow> list = new List<NumberingListPanel.NumberingListRow>();
				using (List<Tuple<NumberingKey, NumberingBlock>>.Enumerator enumerator = this.numberingBlocks.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Tuple<NumberingKey, NumberingBlock> tuple = enumerator.Current;
						foreach (NumberingItem numberingItem in tuple.Item2.GetSortedNumberingItems())
						{
							list.Add(new NumberingListPanel.NumberingListSpiralDuctIndividualRow(tuple.Item1, numberingItem));
						}
					}
				}
				NumberingListPanel.NumberingListRow[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override string ToString()
			{
				return this.numberingName;
			}

			private string numberingName;

			private List<Tuple<NumberingKey, NumberingBlock>> numberingBlocks;
		}

		public partial class NumberingListSpiralDuctIndividual : NumberingListPanel.NumberingList
		{
			public override NumberingListPanel.NumberingListGroup[] GetNumberingListGroups()
			{
				NumberingListPanel.NumberingListSpiralDuctIndividualGroup[] result = this.groupList.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			public override NumberingListPanel.NumberingListColumnHeader[] GetNumberingListColumnHeaders()
			{
				List<NumberingListPanel.NumberingListColumnHeader> list = new List<NumberingListPanel.NumberingListColumnHeader>();
				list.Add(new NumberingListPanel.NumberingListColumnHeader("numberColumn", "番号", 40, NumberingListPanel.NumberingListCellFormatType.PartNumber));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("lengthColumn", "長さ(実長)", 100, NumberingListPanel.NumberingListCellFormatType.RealLength));
				list.Add(new NumberingListPanel.NumberingListColumnHeader("partColumn", "部材", -1));
				NumberingListPanel.NumberingListColumnHeader[] result = list.ToArray();
				GC.KeepAlive(this);
				return result;
			}

			private List<NumberingListPanel.NumberingListSpiralDuctIndividualGroup> groupList;
		}

		/// <summary>
		/// Chosen per column header to tell CellFormatting how to present that column's cells.
		/// </summary>
		public enum NumberingListCellFormatType
		{
			Default,
			/// <summary>
			/// Cells hold an EntityKeySet and are shown as a list of IDs.
			/// </summary>
			EntityKeys,
			/// <summary>
			/// Cells hold an int, and 0 is shown blank.
			/// </summary>
			PartNumber,
			/// <summary>
			/// Cells hold a double length, where 0 is shown blank and other values are rounded and
			/// suffixed with " mm".
			/// </summary>
			RealLength
		}

		public abstract partial class NumberingListUnitPrefabGroup : NumberingListPanel.NumberingListGroup
		{
			/// <summary>
			/// The edit and delete handlers act on pipe and spiral duct unit groups through this
			/// key rather than through their text.
			/// </summary>
			public abstract NumberingKey NumberingGroupKey { get; }
		}
	}
}
