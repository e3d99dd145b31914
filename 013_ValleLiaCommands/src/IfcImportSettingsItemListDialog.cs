/*
 * Shows a list of property-set mapping rows in a read-only grid and lets a derived dialog edit
 * each row through EditRow and format its mapping through GetMappingText. The rows list holds the
 * data, and RefreshGrid rebuilds the grid from it after every change, which also keeps Edit and
 * Delete enabled only while rows exist. A derived class fills the dialog with SetRows before it is
 * shown and reads the result with GetRows afterwards. CSV load and save work on the same rows
 * list, with ParseMappingText turning text back into a mapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ValleLia.Commands
{
	/// <summary>
	/// IFC読込の設定の区分け一覧: the rows of an import setting (property set name, item, value and
	/// what they map to) in a grid. Add and Edit open the row's edit dialog (the derived dialog's
	/// EditRow), Delete removes the selected rows; OK keeps the rows, Cancel drops the changes. With
	/// CSV buttons the rows are read from / saved to a CSV file (name,item,value,mapping per line).
	/// </summary>
	public abstract class IfcImportSettingsItemListDialog : Form
	{
		/// <summary>One row: the property set entry and the value it maps to.</summary>
		protected class Row
		{
			public string PsetName;
			public string PsetItem;
			public string PsetValue;
			/// <summary>
			/// Held as object so one dialog class serves every mapping type; GetRows casts it back
			/// to T.
			/// </summary>
			public object MappingValue;
		}

		/// <summary>
		/// The only store of the rows. Grid rows are display copies in the same order, so a grid
		/// row index is also a rows index.
		/// </summary>
		private readonly List<Row> rows = new List<Row>();
		private DataGridView grid;
		private Button addButton;
		private Button editButton;
		private Button deleteButton;
		private Button csvLoadButton;
		private Button csvSaveButton;
		private Button okButton;
		private Button cancelButton;

		protected IfcImportSettingsItemListDialog(string title, string mappingHeader, bool useCsv)
		{
			InitializeComponent(mappingHeader, useCsv);
			Application.DpiHelper.SetupDefaultFont(this);
			Text = title;
		}

		/// <summary>Opens the edit dialog on the row (empty for a new one); true when it was closed with OK.</summary>
		protected abstract bool EditRow(Row row, bool isNew);

		/// <summary>The mapping value as the grid shows it (and a CSV line holds it).</summary>
		protected abstract string GetMappingText(object mappingValue);

		/// <summary>The mapping value a CSV line names, or null when the name is not one the dialog offers.</summary>
		protected virtual object ParseMappingText(string text)
		{
			// The base returns null, so every CSV line is rejected unless a derived class
			// overrides this.
			return null;
		}

		/// <summary>
		/// Replaces all rows, and a null list leaves the dialog empty. The first row is selected
		/// when there is one.
		/// </summary>
		protected void SetRows<T>(IfcItemList<T> list)
		{
			rows.Clear();
			if (list != null)
			{
				foreach (IfcItem<T> item in list)
				{
					rows.Add(new Row { PsetName = item.PsetName, PsetItem = item.PsetItem, PsetValue = item.PsetValue, MappingValue = item.MappingValue });
				}
			}
			RefreshGrid(0);
		}

		/// <summary>
		/// Builds a new list on each call. The cast requires every MappingValue to be a T, so rows
		/// filled for one mapping type must be read back as that type.
		/// </summary>
		protected IfcItemList<T> GetRows<T>()
		{
			var list = new IfcItemList<T>();
			foreach (Row row in rows)
			{
				list.Add(new IfcItem<T> { PsetName = row.PsetName, PsetItem = row.PsetItem, PsetValue = row.PsetValue, MappingValue = (T)row.MappingValue });
			}
			return list;
		}

		private void RefreshGrid(int selectIndex)
		{
			grid.Rows.Clear();
			foreach (Row row in rows)
			{
				grid.Rows.Add(row.PsetName, row.PsetItem, row.PsetValue, GetMappingText(row.MappingValue));
			}
			// An index outside the grid, such as -1 after the last row is deleted, leaves no row
			// selected.
			if (selectIndex >= 0 && selectIndex < grid.Rows.Count)
			{
				grid.ClearSelection();
				grid.Rows[selectIndex].Selected = true;
				grid.CurrentCell = grid.Rows[selectIndex].Cells[0];
			}
			editButton.Enabled = deleteButton.Enabled = rows.Count > 0;
		}

		private void AddButton_Click(object sender, EventArgs e)
		{
			var row = new Row();
			// The new row is added only on OK, so a cancelled add leaves rows unchanged.
			if (EditRow(row, true))
			{
				rows.Add(row);
				RefreshGrid(rows.Count - 1);
			}
		}

		private void EditButton_Click(object sender, EventArgs e)
		{
			// Without a current row that lies inside rows there is nothing to edit.
			if (grid.CurrentRow == null || grid.CurrentRow.Index < 0 || grid.CurrentRow.Index >= rows.Count)
			{
				return;
			}
			int index = grid.CurrentRow.Index;
			Row source = rows[index];
			// The edit works on a copy, so Cancel leaves the row as it was.
			var row = new Row { PsetName = source.PsetName, PsetItem = source.PsetItem, PsetValue = source.PsetValue, MappingValue = source.MappingValue };
			if (EditRow(row, false))
			{
				rows[index] = row;
				RefreshGrid(index);
			}
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			var indexes = new List<int>();
			foreach (DataGridViewRow gridRow in grid.SelectedRows)
			{
				indexes.Add(gridRow.Index);
			}
			if (indexes.Count == 0 && grid.CurrentRow != null)
			{
				indexes.Add(grid.CurrentRow.Index);
			}
			// Removing from the highest index down keeps the lower indexes valid. For example,
			// with rows 0 to 4 and rows 1 and 3 selected, row 3 goes first and then row 1; three
			// rows remain and Min(1, 2) selects index 1.
			indexes.Sort();
			for (int i = indexes.Count - 1; i >= 0; i--)
			{
				if (indexes[i] >= 0 && indexes[i] < rows.Count)
				{
					rows.RemoveAt(indexes[i]);
				}
			}
			// When every row is deleted, Min gives -1 and RefreshGrid selects nothing.
			RefreshGrid(indexes.Count > 0 ? System.Math.Min(indexes[0], rows.Count - 1) : 0);
		}

		/// <summary>
		/// Adds the CSV file's rows whose four fields are filled and whose mapping is one the dialog
		/// offers, and tells how many of the lines were read.
		/// </summary>
		private void CsvLoadButton_Click(object sender, EventArgs e)
		{
			using (var dialog = new OpenFileDialog())
			{
				dialog.Title = LanguageText.IfcImportSettingsInfoDialog.Text01;
				dialog.Filter = LanguageText.IfcImportSettingsInfoDialog.Text02;
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				string[] lines;
				try
				{
					// Any exception while reading shows an error and adds no rows.
					lines = File.ReadAllLines(dialog.FileName, Encoding.UTF8);
				}
				catch (Exception)
				{
					Application.MessageBox.ShowError(LanguageText.IfcImportSettingsInfoDialog.Text03, Text);
					return;
				}
				int total = 0;
				int read = 0;
				foreach (string line in lines)
				{
					if (string.IsNullOrWhiteSpace(line))
					{
						continue;
					}
					// total counts the non-blank lines and read counts the rows added, so their
					// difference in the message is the number of lines skipped.
					total++;
					// A plain comma split with no quoting, and fields after the fourth are
					// ignored. For example, " A , B ,C, x ,y" gives A, B, C and x after trimming,
					// and x must then be accepted by ParseMappingText.
					string[] fields = line.Split(',');
					if (fields.Length < 4)
					{
						continue;
					}
					string psetName = fields[0].Trim();
					string psetItem = fields[1].Trim();
					string psetValue = fields[2].Trim();
					object mapping = ParseMappingText(fields[3].Trim());
					if (psetName.Length == 0 || psetItem.Length == 0 || psetValue.Length == 0 || mapping == null)
					{
						continue;
					}
					// Loaded rows are appended after the existing ones with no duplicate check.
					rows.Add(new Row { PsetName = psetName, PsetItem = psetItem, PsetValue = psetValue, MappingValue = mapping });
					read++;
				}
				// Selects the last row, which is the last one loaded when any were read.
				RefreshGrid(rows.Count - 1);
				Application.MessageBox.ShowInformation(string.Format(LanguageText.IfcImportSettingsInfoDialog.Message01, total, read), Text);
			}
		}

		private void CsvSaveButton_Click(object sender, EventArgs e)
		{
			using (var dialog = new SaveFileDialog())
			{
				dialog.Title = LanguageText.IfcImportSettingsInfoDialog.Text06;
				dialog.Filter = LanguageText.IfcImportSettingsInfoDialog.Text02;
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				var csv = new StringBuilder();
				foreach (Row row in rows)
				{
					// Each row becomes one line in the field order the loader reads, with the
					// mapping written as the grid shows it. Reading the file back depends on
					// ParseMappingText accepting that text.
					csv.AppendLine(string.Join(",", new string[] { row.PsetName, row.PsetItem, row.PsetValue, GetMappingText(row.MappingValue) }));
				}
				File.WriteAllText(dialog.FileName, csv.ToString(), Encoding.UTF8);
			}
		}

		/// <summary>
		/// The CSV buttons exist only with useCsv. Without it the last two texts and handlers go
		/// unused, because the loop runs over sideButtons only. Side buttons stack 30 pixels apart
		/// from the top right, so when the CSV pair is present it follows Delete.
		/// </summary>
		private void InitializeComponent(string mappingHeader, bool useCsv)
		{
			this.grid = new DataGridView();
			this.addButton = new Button();
			this.editButton = new Button();
			this.deleteButton = new Button();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();

			this.grid.Location = new System.Drawing.Point(10, 10);
			this.grid.Size = new System.Drawing.Size(470, 260);
			this.grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.grid.Name = "grid";
			this.grid.ReadOnly = true;
			this.grid.AllowUserToAddRows = false;
			this.grid.AllowUserToDeleteRows = false;
			this.grid.AllowUserToResizeRows = false;
			this.grid.RowHeadersVisible = false;
			this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.grid.Columns.Add("PsetName", LanguageText.IfcImportSettingsInfoDialog.Text07);
			this.grid.Columns.Add("PsetItem", LanguageText.IfcImportSettingsInfoDialog.Text08);
			this.grid.Columns.Add("PsetValue", LanguageText.IfcImportSettingsInfoDialog.Text09);
			this.grid.Columns.Add("MappingValue", mappingHeader);
			this.grid.CellDoubleClick += delegate(object sender, DataGridViewCellEventArgs e)
			{
				if (e.RowIndex >= 0)
				{
					EditButton_Click(sender, e);
				}
			};

			Button[] sideButtons = useCsv
				? new Button[] { this.addButton, this.editButton, this.deleteButton, this.csvLoadButton = new Button(), this.csvSaveButton = new Button() }
				: new Button[] { this.addButton, this.editButton, this.deleteButton };
			string[] sideTexts = { "追加", "編集", "削除", LanguageText.IfcImportSettingsInfoDialog.Text01, LanguageText.IfcImportSettingsInfoDialog.Text06 };
			EventHandler[] sideHandlers = { AddButton_Click, EditButton_Click, DeleteButton_Click, CsvLoadButton_Click, CsvSaveButton_Click };
			for (int i = 0; i < sideButtons.Length; i++)
			{
				sideButtons[i].Text = sideTexts[i];
				sideButtons[i].Location = new System.Drawing.Point(490, 10 + i * 30);
				sideButtons[i].Size = new System.Drawing.Size(90, 25);
				sideButtons[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
				sideButtons[i].Click += sideHandlers[i];
				this.Controls.Add(sideButtons[i]);
			}

			this.okButton.Text = "OK";
			this.okButton.Name = "okButton";
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(424, 281);
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(505, 281);
			this.okButton.Anchor = this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(590, 315);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = GetType().Name;
			this.ResumeLayout(false);
		}
	}
}
