/*
 * Edits the list of external property references as grid rows, while the rows list holds each
 * row's setting object at the same index, so every add and delete must touch both.
 * SetExternalPropertySettings fills both lists, and GetExternalPropertySettings reads names and
 * check marks back into those objects in grid order. ShowSettingDialog opens a child dialog for
 * one row. When that child closes with Abort, this form keeps the child and its row and closes
 * with Abort as well. SpuitedProperty then forwards picked IDs to that kept child, and OnShown
 * reopens it when the form is shown again. OnFormClosing refuses OK while any name is empty or
 * repeated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The list of external property references of the drawing (外部プロパティ): each row is one
	/// reference file, switched on or off, added, removed, or opened in ExternalPropertySettingDialog
	/// for its items and keys. Picking a property from an element closes it with Abort; the command
	/// hands the picked IDs back through SpuitedProperty and shows the same dialog again. Written from
	/// the ExternalProperty command that shows it.
	/// </summary>
	public class ExternalPropertyDialog : Form
	{
		/// <summary>
		/// These indexes must follow the order in which InitializeComponent adds the three columns.
		/// </summary>
		private const int CheckColumnIndex = 0;
		private const int NameColumnIndex = 1;
		private const int PathColumnIndex = 2;

		private DataGridView dataGridView;
		private Button addButton;
		private Button deleteButton;
		private Button settingButton;
		private Button okButton;
		private Button cancelButton;

		private ExternalPropertySettings settings = new ExternalPropertySettings();
		/// <summary>
		/// rows[i] is the setting behind grid row i; the two lists are filled, added to and removed
		/// from together so their indexes stay aligned.
		/// </summary>
		private readonly List<ExternalPropertySetting> rows = new List<ExternalPropertySetting>();

		/// <summary>
		/// The child dialog that returned Abort, reopened when this dialog is shown again.
		/// </summary>
		private Form abortForm;
		/// <summary>
		/// Holds -1 whenever abortForm is null; both fields are set and reset together.
		/// </summary>
		private int abortRowIndex = -1;

		public string BasePath;
		public string CloudStorageService;
		public ValleLia.Drawing.Document Document;
		public System.Collections.Specialized.StringCollection ZoneCategories;
		public CustomPropertySettings CustomPropertySettings;
		public List<string> EntityTreeSettingNames;

		public ExternalPropertyDialog()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.dataGridView = new DataGridView();
			this.addButton = new Button();
			this.deleteButton = new Button();
			this.settingButton = new Button();
			this.okButton = new Button();
			this.cancelButton = new Button();

			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dataGridView.Location = new Point(12, 12);
			this.dataGridView.Size = new Size(460, 220);
			this.dataGridView.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "参照", Width = 40 });
			this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "名前", Width = 120 });
			this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "ファイル", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
			this.dataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);

			this.addButton.Text = "追加...";
			this.addButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.addButton.SetBounds(12, 240, 80, 25);
			this.addButton.Click += new EventHandler(this.AddButton_Click);
			this.deleteButton.Text = "削除";
			this.deleteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.deleteButton.SetBounds(98, 240, 80, 25);
			this.deleteButton.Click += new EventHandler(this.DeleteButton_Click);
			this.settingButton.Text = "設定...";
			this.settingButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.settingButton.SetBounds(184, 240, 80, 25);
			this.settingButton.Click += new EventHandler(this.SettingButton_Click);
			this.okButton.Text = "OK";
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.SetBounds(306, 240, 80, 25);
			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.SetBounds(392, 240, 80, 25);
			this.cancelButton.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(484, 277);
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Controls.AddRange(new Control[] { this.dataGridView, this.addButton, this.deleteButton, this.settingButton, this.okButton, this.cancelButton });
		}

		/// <summary>
		/// Takes the settings to edit (the caller passes a clone).
		/// </summary>
		public void SetExternalPropertySettings(ExternalPropertySettings source)
		{
			// Keeps the passed object itself; GetExternalPropertySettings clones it rather than
			// changing it.
			this.settings = source;
			this.rows.Clear();
			// Both lists are emptied first so that a second call does not leave rows from the
			// earlier settings.
			this.dataGridView.Rows.Clear();
			foreach (ExternalPropertySetting setting in source.GetSettings(null))
				this.AddRow(setting);
		}

		/// <summary>
		/// The edited settings in row order; the common disabled entities are kept.
		/// </summary>
		public ExternalPropertySettings GetExternalPropertySettings()
		{
			// Commits a cell that is still being edited, so a name being typed or a box just
			// ticked is read.
			this.dataGridView.EndEdit();
			// Cloning and then clearing gives a result that keeps the settings' other state but
			// has no entries, so only the grid's rows come back, in grid order.
			var result = this.settings.Clone();
			result.Clear();
			for (int i = 0; i < this.rows.Count; i++)
			{
				ExternalPropertySetting setting = this.rows[i];
				setting.Name = Convert.ToString(this.dataGridView[NameColumnIndex, i].Value);
				// Convert.ToBoolean(null) is false, so a check cell with no value counts as
				// switched off.
				bool enabled = Convert.ToBoolean(this.dataGridView[CheckColumnIndex, i].Value);
				// Unticked always becomes Disabled, while ticking only turns Disabled back into
				// None, so any other status a ticked row already has is kept.
				if (!enabled)
					setting.Status = ExternalPropertySetting.ReferenceStatus.Disabled;
				else if (setting.Status == ExternalPropertySetting.ReferenceStatus.Disabled)
					setting.Status = ExternalPropertySetting.ReferenceStatus.None;
				result.Add(setting);
			}
			return result;
		}

		/// <summary>
		/// Hands the properties picked from an element to the child dialog that asked for them.
		/// </summary>
		public void SpuitedProperty(IEnumerable<string> propertyIDs)
		{
			// abortForm is set only after a child closed with Abort; otherwise the IDs are
			// dropped.
			var settingDialog = this.abortForm as ExternalPropertySettingDialog;
			if (settingDialog != null)
				settingDialog.SpuitedProperty(propertyIDs);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The range check keeps a stale row index, for example after
			// SetExternalPropertySettings loaded fewer rows, from indexing past the list.
			if (this.abortForm != null && this.abortRowIndex >= 0 && this.abortRowIndex < this.rows.Count)
				this.ShowSettingDialog(this.abortRowIndex);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// Only OK is checked, so Cancel and the Abort from ShowSettingDialog always close.
			if (this.DialogResult != DialogResult.OK)
				return;
			this.dataGridView.EndEdit();
			var names = new HashSet<string>();
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				string name = Convert.ToString(this.dataGridView[NameColumnIndex, i].Value);
				// HashSet.Add returns false on a repeat; the comparison is ordinal and
				// case-sensitive, so "A" and "a" both pass, while two "A" rows stop the close.
				if (string.IsNullOrEmpty(name) || !names.Add(name))
				{
					Application.MessageBox.ShowError("名前が空か重複しています。", this.Text);
					// Cancelling the close keeps the dialog open so the name can be corrected.
					e.Cancel = true;
					return;
				}
			}
		}

		private void AddRow(ExternalPropertySetting setting)
		{
			this.rows.Add(setting);
			// The value order must match CheckColumnIndex, NameColumnIndex and PathColumnIndex;
			// any status other than Disabled shows as ticked.
			this.dataGridView.Rows.Add(setting.Status != ExternalPropertySetting.ReferenceStatus.Disabled, setting.Name, setting.Path);
		}

		private void AddButton_Click(object sender, EventArgs e)
		{
			var dialog = new OpenFileDialog();
			dialog.Filter = "CSV（カンマ区切り）(*.csv)|*.csv|すべてのファイル (*.*)|*.*";
			dialog.CheckFileExists = true;
			if (!string.IsNullOrEmpty(this.BasePath) && Directory.Exists(this.BasePath))
				dialog.InitialDirectory = this.BasePath;
			if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
				return;

			// Names are read from the grid rather than from the settings, so names typed but not
			// yet read back are included.
			var names = new List<string>();
			for (int i = 0; i < this.dataGridView.Rows.Count; i++)
				names.Add(Convert.ToString(this.dataGridView[NameColumnIndex, i].Value));
			var setting = new ExternalPropertySetting();
			setting.Name = ValleLia.Math.StringConvert.GetUniqueName(Path.GetFileNameWithoutExtension(dialog.FileName), names);
			// A newly added file is stored with the absolute path the file dialog returned.
			setting.PathType = ExternalPropertySetting.PathTypes.Absolute;
			setting.Path = dialog.FileName;
			this.AddRow(setting);
			// Moves to the new row's name cell so it can be renamed right away.
			this.dataGridView.CurrentCell = this.dataGridView[NameColumnIndex, this.dataGridView.Rows.Count - 1];
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			// CurrentRow is null when the grid has no rows.
			if (this.dataGridView.CurrentRow == null)
				return;
			int index = this.dataGridView.CurrentRow.Index;
			// The same index is removed from both lists to keep them aligned.
			this.rows.RemoveAt(index);
			this.dataGridView.Rows.RemoveAt(index);
		}

		private void SettingButton_Click(object sender, EventArgs e)
		{
			if (this.dataGridView.CurrentRow != null)
				this.ShowSettingDialog(this.dataGridView.CurrentRow.Index);
		}

		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// RowIndex is -1 for the header; only the read-only file column opens the child, so
			// double-clicks on the check and name columns still edit them.
			if (e.RowIndex >= 0 && e.ColumnIndex == PathColumnIndex)
				this.ShowSettingDialog(e.RowIndex);
		}

		/// <summary>
		/// Opens the items and keys of one reference; on OK they go back into that row's setting.
		/// </summary>
		private void ShowSettingDialog(int rowIndex)
		{
			ExternalPropertySetting setting = this.rows[rowIndex];
			// A child kept from an Abort is reused as it is, so edits made before the pick
			// survive; a new child is filled from the row's setting with cloned Keys and
			// DisableEntities, which leaves the setting untouched unless OK is pressed.
			var dialog = this.abortForm as ExternalPropertySettingDialog;
			if (dialog == null)
			{
				dialog = new ExternalPropertySettingDialog();
				dialog.Text = Convert.ToString(this.dataGridView[NameColumnIndex, rowIndex].Value);
				dialog.Document = this.Document;
				dialog.ZoneCategories = this.ZoneCategories;
				dialog.CustomPropertySettings = this.CustomPropertySettings;
				dialog.EntityTreeSettingNames = this.EntityTreeSettingNames;
				dialog.Keys = setting.Keys.Clone();
				dialog.DisableEntities = setting.DisableEntities.Clone();
				dialog.CategoryType = setting.CategoryType;
				dialog.CanOutput = !setting.NotOutput;
				dialog.SetExternalPropertyItems(setting.Items);
			}
			DialogResult result = Application.ModalDialog.Show(dialog, this, "Cmd.Drawing.ExternalPropertySettingDialog.DialogSize");
			if (result == DialogResult.OK)
			{
				// On OK the results are written into the same setting object held in rows, which
				// GetExternalPropertySettings later returns.
				dialog.GetExternalPropertyItems(setting.Items);
				setting.Keys.Copy(dialog.Keys);
				setting.DisableEntities.Clear();
				setting.DisableEntities.AddRange(dialog.DisableEntities);
				setting.CategoryType = dialog.CategoryType;
				setting.NotOutput = !dialog.CanOutput;
			}
			else if (result == DialogResult.Abort)
			{
				// The return below skips the reset, so the child and its row stay stored until
				// OnShown reopens them.
				this.abortForm = dialog;
				this.abortRowIndex = rowIndex;
				this.DialogResult = DialogResult.Abort;
				this.Close();
				return;
			}
			// After OK or Cancel no child is kept, and the next open builds a fresh one.
			this.abortForm = null;
			this.abortRowIndex = -1;
		}
	}
}
