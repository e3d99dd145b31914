/*
 * Edits a clone of the drawing's external reference setting in a grid, while the items list holds
 * the item behind each row at the same index. Pressing OK runs ReadGrid first, which copies the
 * cells into the items before the dialog closes. The caller then calls
 * GetExternalReferenceSetting. That method compares the items with the target by ID, records which
 * references must be dropped, loaded again or added, and rebuilds the target in grid order. Window
 * bounds live in a static field that SaveDialogState and RestoreDialogState share across every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The external reference setting of the drawing: the referenced files with their names, base
	/// points, scales, rotations and views; references are added, removed and switched on or off.
	/// The dialog edits a copy, which GetExternalReferenceSetting writes back with what the
	/// command must do about it.
	/// </summary>
	public class ExternalReferenceDialog : Form
	{
		/// <summary>What the edit asks of the drawing.</summary>
		public enum GetExternalReferenceSettingResult
		{
			/// <summary>Nothing changed.</summary>
			None,
			/// <summary>Files, their switching or placing changed: the references are loaded again.</summary>
			Update,
			/// <summary>Only how the references are shown changed.</summary>
			Redraw,
			/// <summary>Only names changed: the drawing is marked changed.</summary>
			SaveOnly
		}

		/// <summary>
		/// Shared by all instances; it is empty until SaveDialogState first runs, so the first
		/// dialog is centred on its parent.
		/// </summary>
		private static Rectangle savedBounds;

		private readonly Command command;
		private ExternalReferenceSetting setting = new ExternalReferenceSetting();
		/// <summary>
		/// items[i] is the item behind grid row i; add and remove keep the two lists in the same
		/// order.
		/// </summary>
		private readonly List<ExternalReferenceSetting.Item> items = new List<ExternalReferenceSetting.Item>();
		private DataGridView grid = new DataGridView();
		private Button addButton = new Button();
		private Button removeButton = new Button();
		private Button okButton = new Button();
		private Button cancelButton = new Button();
		private DataGridViewComboBoxColumn viewColumn = new DataGridViewComboBoxColumn();

		public string BasePath { get; set; }
		public string CloudStorageService { get; set; }
		public string CurrentViewName { get; set; }

		public List<string> ViewNames
		{
			// The names include the leading empty entry and any view names that AddRow added for
			// loaded items.
			get {
				var names = new List<string>();
				foreach (object name in viewColumn.Items) {
					names.Add((string)name);
				}
				return names;
			}
			// Rebuilds the list as the empty entry followed by the given names in order, without
			// repeats; a null value leaves only the empty entry.
			set {
				viewColumn.Items.Clear();
				// The empty string stands for no view; it must be listed so that rows without a
				// view hold a valid combo value.
				viewColumn.Items.Add(string.Empty);
				if (value != null) {
					foreach (string name in value) {
						if (!viewColumn.Items.Contains(name)) {
							viewColumn.Items.Add(name);
						}
					}
				}
			}
		}

		public ExternalReferenceDialog(Command command)
		{
			this.command = command;
			Text = "外部参照";
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			ClientSize = new Size(760, 360);
			MinimumSize = new Size(480, 240);

			grid.SetBounds(12, 12, 736, 300);
			grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.RowHeadersVisible = false;
			grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Enabled", HeaderText = "参照", Width = 40 });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Name", HeaderText = "名前", Width = 120 });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "FileName", HeaderText = "ファイル", Width = 220, ReadOnly = true });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "X", HeaderText = "基点 X", Width = 60 });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Y", HeaderText = "基点 Y", Width = 60 });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Z", HeaderText = "基点 Z", Width = 60 });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Scale", HeaderText = "倍率", Width = 50 });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Rotate", HeaderText = "回転", Width = 50 });
			viewColumn.Name = "View";
			viewColumn.HeaderText = "ビュー";
			viewColumn.Width = 90;
			grid.Columns.Add(viewColumn);
			Controls.Add(grid);

			addButton.Text = "追加...";
			removeButton.Text = "解除";
			okButton.Text = "OK";
			cancelButton.Text = "キャンセル";
			addButton.SetBounds(12, 322, 90, 26);
			removeButton.SetBounds(108, 322, 90, 26);
			okButton.SetBounds(562, 322, 90, 26);
			cancelButton.SetBounds(658, 322, 90, 26);
			addButton.Anchor = removeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			okButton.Anchor = cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.DialogResult = DialogResult.OK;
			cancelButton.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { addButton, removeButton, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			addButton.Click += AddButton_Click;
			removeButton.Click += RemoveButton_Click;
			// The click handler runs before the dialog closes, so the items match the grid by the
			// time the caller reads them.
			okButton.Click += (s, e) => ReadGrid();
			// Puts only the empty entry into the view column, so new rows have a valid value.
			ViewNames = null;
		}

		public void RestoreDialogState()
		{
			// Rectangle.IsEmpty is true only for all-zero bounds, which is the state before any
			// save.
			if (!savedBounds.IsEmpty) {
				StartPosition = FormStartPosition.Manual;
				Bounds = savedBounds;
			}
		}

		public void SaveDialogState()
		{
			savedBounds = Bounds;
		}

		/// <summary>Takes a copy of the drawing's setting to edit.</summary>
		public void SetExternalReferenceSetting(ExternalReferenceSetting source)
		{
			// Editing a clone leaves the source unchanged when the dialog is cancelled.
			setting = source.Clone();
			items.Clear();
			grid.Rows.Clear();
			foreach (ExternalReferenceSetting.Item item in setting) {
				AddRow(item);
			}
		}

		private void AddRow(ExternalReferenceSetting.Item item)
		{
			items.Add(item);
			string view = item.ViewName ?? string.Empty;
			// A view name missing from the list is added so that the combo cell accepts it.
			if (!viewColumn.Items.Contains(view)) {
				viewColumn.Items.Add(view);
			}
			grid.Rows.Add(item.Enabled, item.Name, item.FileName, Format(item.BasePoint.X), Format(item.BasePoint.Y), Format(item.BasePoint.Z), Format(item.Scale), Format(item.Rotate), view);
		}

		private static string Format(double value)
		{
			// Uses at most three decimals and a period in every locale: 1.23456 shows as "1.235"
			// and 2.0 as "2".
			return value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
		}

		private static double Parse(object value, double fallback)
		{
			double result;
			// Falls back when the cell is null or does not parse; the invariant culture without
			// thousands separators means "1,5" fails and keeps the old value.
			return value != null && double.TryParse(value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result) ? result : fallback;
		}

		private void AddButton_Click(object sender, EventArgs e)
		{
			using (var dialog = new OpenFileDialog()) {
				dialog.Filter = "図面ファイル (*.reb;*.areb;*.ifc)|*.reb;*.areb;*.ifc|すべてのファイル (*.*)|*.*";
				// Each chosen file becomes its own row, named after the file without its
				// extension; names are not checked for repeats.
				dialog.Multiselect = true;
				if (!string.IsNullOrEmpty(BasePath) && Directory.Exists(BasePath)) {
					dialog.InitialDirectory = BasePath;
				}
				if (Application.ModalDialog.Show(dialog, this) != DialogResult.OK) {
					return;
				}
				foreach (string fileName in dialog.FileNames) {
					var item = new ExternalReferenceSetting.Item();
					item.Enabled = true;
					item.Name = Path.GetFileNameWithoutExtension(fileName);
					item.FileName = fileName;
					// New items start at scale 1 and take the current view.
					item.Scale = 1.0;
					item.Color = Color.Empty;
					item.ViewName = CurrentViewName;
					item.Newly = true;
					item.Loading = true;
					AddRow(item);
				}
			}
		}

		private void RemoveButton_Click(object sender, EventArgs e)
		{
			// Row indexes are sorted and removed from the highest down, so earlier removals do not
			// shift those still to go: for rows 1 and 3, row 3 goes first and then row 1.
			var rows = new List<int>();
			foreach (DataGridViewRow row in grid.SelectedRows) {
				rows.Add(row.Index);
			}
			rows.Sort();
			for (int i = rows.Count - 1; i >= 0; i--) {
				items.RemoveAt(rows[i]);
				grid.Rows.RemoveAt(rows[i]);
			}
		}

		/// <summary>The grid's values into the edited items.</summary>
		private void ReadGrid()
		{
			grid.EndEdit();
			for (int i = 0; i < items.Count; i++) {
				var cells = grid.Rows[i].Cells;
				var item = items[i];
				// Anything other than a true bool, including null, switches the reference off.
				item.Enabled = cells["Enabled"].Value is bool && (bool)cells["Enabled"].Value;
				item.Name = Convert.ToString(cells["Name"].Value);
				// Each axis falls back on its own, so a bad Y keeps the old Y while new X and Z
				// values are used.
				item.BasePoint = new ValleLia.Math.Point(Parse(cells["X"].Value, item.BasePoint.X), Parse(cells["Y"].Value, item.BasePoint.Y), Parse(cells["Z"].Value, item.BasePoint.Z));
				double scale = Parse(cells["Scale"].Value, item.Scale);
				// Zero, a negative value or unparsable text keeps the old scale: with a scale of
				// 1, entering "0" leaves it at 1.
				item.Scale = scale > 0 ? scale : item.Scale;
				item.Rotate = Parse(cells["Rotate"].Value, item.Rotate);
				// Convert.ToString(null) gives an empty string, which is the no-view entry.
				item.ViewName = Convert.ToString(cells["View"].Value);
			}
		}

		/// <summary>
		/// Writes the edit into the drawing's setting. removedOrChanged gets the IDs of references
		/// dropped or loaded again, added those of new ones. The masks stay as given: the display
		/// of the references is not edited here.
		/// </summary>
		public GetExternalReferenceSettingResult GetExternalReferenceSetting(ExternalReferenceSetting target, ExternalMask externalMask, Mask mask, ref List<uint> removedOrChanged, ref List<uint> added)
		{
			var result = GetExternalReferenceSettingResult.None;
			// The target's items are indexed by ID to be compared with the edited ones.
			var old = new Dictionary<uint, ExternalReferenceSetting.Item>();
			foreach (ExternalReferenceSetting.Item item in target) {
				old[item.ID] = item;
			}
			var kept = new HashSet<uint>();
			var edited = new List<ExternalReferenceSetting.Item>();
			foreach (ExternalReferenceSetting.Item item in items) {
				ExternalReferenceSetting.Item before;
				// An ID of 0 or one the target lacks marks a new reference; it is registered by
				// AddNewItem below.
				if (item.ID == 0 || !old.TryGetValue(item.ID, out before)) {
					edited.Add(item);
					result = GetExternalReferenceSettingResult.Update;
					continue;
				}
				kept.Add(item.ID);
				edited.Add(item);
				// Changing the switch, file or view sets Loading to match the new switch state and
				// lists the ID as one to drop or load again.
				if (item.Enabled != before.Enabled || item.FileName != before.FileName || item.ViewName != before.ViewName) {
					item.Loading = item.Enabled;
					removedOrChanged.Add(item.ID);
					result = GetExternalReferenceSettingResult.Update;
				}
				else if (!item.BasePoint.Equals(before.BasePoint) || item.Scale != before.Scale || item.Rotate != before.Rotate) {
					removedOrChanged.Add(item.ID);
					result = GetExternalReferenceSettingResult.Update;
				}
				else if (item.Name != before.Name && result == GetExternalReferenceSettingResult.None) {
					result = GetExternalReferenceSettingResult.SaveOnly;
				}
			}
			// A target ID that none of the edited items carries was removed in the dialog.
			foreach (uint id in old.Keys) {
				if (!kept.Contains(id)) {
					removedOrChanged.Add(id);
					result = GetExternalReferenceSettingResult.Update;
				}
			}
			var ids = new List<uint>(kept);
			// The target is cleared and refilled in grid order.
			target.Clear();
			foreach (ExternalReferenceSetting.Item item in edited) {
				// Existing IDs go back through AddItem; new ones go through AddNewItem, whose
				// return value is added to the added list.
				if (item.ID == 0 || !ids.Contains(item.ID)) {
					added.Add(target.AddNewItem(item));
				}
				else {
					target.AddItem(item);
				}
			}
			return result;
		}
	}
}
