/*
 * Shows a dialog whose grid lists external property items in four columns: a check, the ID, the
 * name and the key. Callers fill it with SetExternalPropertyItems and, after OK, read the checks
 * and names back with GetExternalPropertyItems; rows are matched to items by ID, and check states
 * are held as the strings "True" and "False". A key dialog and a settings dialog read the public
 * fields and, on OK, write their results back into those fields and the grid. If either child
 * closes with Abort, this form keeps it in abortForm, closes itself with Abort, and reopens the
 * same child the next time it is shown; SpuitedProperty forwards property IDs to that child
 * meanwhile. OK is refused while checked rows share a name or no key is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	public class ExternalPropertySettingDialog : global::System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.FlatButton settingButton;

		private global::System.Windows.Forms.Button cancelButton;

		private ValleLia.Forms.Controls.FlatButton allClearButton;

		private ValleLia.Forms.Controls.FlatButton allSelectButton;

		private ValleLia.Forms.Controls.DataGridView dataGridView;

		private global::System.Windows.Forms.Button okButton;

		private global::System.Windows.Forms.Label label1;

		private global::System.Windows.Forms.Label label2;

		private ValleLia.Forms.Controls.FlatButton keySettingButton;

		private global::System.Windows.Forms.DataGridViewCheckBoxColumn checkColumn;

		private global::System.Windows.Forms.DataGridViewTextBoxColumn idColumn;

		private global::System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;

		private global::System.Windows.Forms.DataGridViewTextBoxColumn keyColumn;

		private ValleLia.Forms.Controls.FlatButton flatButtonEntities;

		private ValleLia.Forms.Controls.FlatButton flatButtonFilter;

		private global::System.Windows.Forms.RadioButton customRadioButton;

		private global::System.Windows.Forms.RadioButton partsRadioButton;

		private global::System.Windows.Forms.CheckBox checkBoxOutput;

		private ValleLia.Forms.Controls.HelpIcon helpIconOutput;

		private global::System.ComponentModel.IContainer components;

		/// <summary>
		/// Name cell text saved when editing of the name column starts, so that CellEndEdit can put
		/// it back if the edit leaves the cell empty.
		/// </summary>
		private string backupName;

		private const int CheckColumnIndex = 0;

		private const int IdColumnIndex = 1;

		private const int NameColumnIndex = 2;

		/// <summary>
		/// Child dialog that closed with Abort; while it is set, OnShown reopens this same instance
		/// and keeps its state instead of building a new one. It is reset to null whenever a child
		/// dialog closes with any result other than Abort.
		/// </summary>
		private global::System.Windows.Forms.Form abortForm;

		public global::ValleLia.Drawing.Document Document;

		public global::System.Collections.Specialized.StringCollection ZoneCategories;

		public global::ValleLia.Tools.CustomPropertySettings CustomPropertySettings;

		public global::System.Collections.Generic.List<global::System.String> EntityTreeSettingNames;

		/// <summary>
		/// Keys must hold at least one entry before OK is accepted; OnFormClosing otherwise opens
		/// the key dialog.
		/// </summary>
		public global::ValleLia.Tools.ExternalPropertyKeys Keys;

		/// <summary>
		/// Replaced as a whole when the settings dialog returns OK, and extended in OnFormClosed
		/// for the Parts category.
		/// </summary>
		public global::ValleLia.Tools.StringCollection DisableEntities;

		public ExternalPropertySettingDialog()
		{
			// InitializeComponent ends by setting the border style to None, so the border is set
			// to Sizable afterwards here, and the designed size becomes the minimum. If any step
			// throws, the finally block disposes the partly built form before the exception leaves
			// the constructor.
			global::System.Boolean initialized = false;
			try
			{
				this.InitializeComponent();
				this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.Sizable;
				this.MinimumSize = this.Size;
				global::ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			// Read into a local so the null check and the Dispose call act on the same container.
			global::System.ComponentModel.IContainer components = this.components;
			if (components != null)
			{
				components.Dispose();
			}
			global::System.GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Commands.Drawing.ExternalPropertySettingDialog));
			this.settingButton = new global::ValleLia.Forms.Controls.FlatButton();
			this.cancelButton = new global::System.Windows.Forms.Button();
			this.allClearButton = new global::ValleLia.Forms.Controls.FlatButton();
			this.allSelectButton = new global::ValleLia.Forms.Controls.FlatButton();
			this.dataGridView = new global::ValleLia.Forms.Controls.DataGridView();
			this.checkColumn = new global::System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.idColumn = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
			this.nameColumn = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
			this.keyColumn = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
			this.okButton = new global::System.Windows.Forms.Button();
			this.label1 = new global::System.Windows.Forms.Label();
			this.label2 = new global::System.Windows.Forms.Label();
			this.keySettingButton = new global::ValleLia.Forms.Controls.FlatButton();
			this.flatButtonEntities = new global::ValleLia.Forms.Controls.FlatButton();
			this.customRadioButton = new global::System.Windows.Forms.RadioButton();
			this.partsRadioButton = new global::System.Windows.Forms.RadioButton();
			this.checkBoxOutput = new global::System.Windows.Forms.CheckBox();
			this.helpIconOutput = new global::ValleLia.Forms.Controls.HelpIcon();
			((global::System.ComponentModel.ISupportInitialize)this.dataGridView).BeginInit();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.settingButton, "settingButton");
			this.settingButton.FlatStyle = false;
			this.settingButton.Name = "settingButton";
			this.settingButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.settingButton.ButtonClick += new global::System.EventHandler(this.SettingButton_ButtonClick);
			componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.allClearButton, "allClearButton");
			this.allClearButton.FlatStyle = false;
			this.allClearButton.Name = "allClearButton";
			this.allClearButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allClearButton.ButtonClick += new global::System.EventHandler(this.AllClearButton_ButtonClick);
			componentResourceManager.ApplyResources(this.allSelectButton, "allSelectButton");
			this.allSelectButton.FlatStyle = false;
			this.allSelectButton.Name = "allSelectButton";
			this.allSelectButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allSelectButton.ButtonClick += new global::System.EventHandler(this.AllSelectButton_ButtonClick);
			componentResourceManager.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = global::System.Drawing.SystemColors.Window;
			this.dataGridView.BorderStyle = global::System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridView.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[]
			{
				this.checkColumn,
				this.idColumn,
				this.nameColumn,
				this.keyColumn
			});
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new global::System.Int32[1];
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = global::System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridView.ShowCellToolTips = false;
			this.dataGridView.NotSelectColumnCellClick += new global::System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellBeginEdit += new global::System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
			this.dataGridView.CellEndEdit += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
			this.checkColumn.FalseValue = "False";
			componentResourceManager.ApplyResources(this.checkColumn, "checkColumn");
			this.checkColumn.Name = "checkColumn";
			this.checkColumn.Resizable = global::System.Windows.Forms.DataGridViewTriState.False;
			this.checkColumn.TrueValue = "True";
			this.idColumn.FillWeight = 50.76142f;
			componentResourceManager.ApplyResources(this.idColumn, "idColumn");
			this.idColumn.Name = "idColumn";
			this.idColumn.ReadOnly = true;
			this.idColumn.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.nameColumn.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			componentResourceManager.ApplyResources(this.keyColumn, "keyColumn");
			this.keyColumn.Name = "keyColumn";
			this.keyColumn.ReadOnly = true;
			this.keyColumn.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			componentResourceManager.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = global::System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			componentResourceManager.ApplyResources(this.keySettingButton, "keySettingButton");
			this.keySettingButton.FlatStyle = false;
			this.keySettingButton.Name = "keySettingButton";
			this.keySettingButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.keySettingButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.keySettingButton.ButtonClick += new global::System.EventHandler(this.KeySettingButton_ButtonClick);
			componentResourceManager.ApplyResources(this.flatButtonEntities, "flatButtonEntities");
			this.flatButtonEntities.DropDownButton = true;
			this.flatButtonEntities.FlatStyle = false;
			this.flatButtonEntities.Name = "flatButtonEntities";
			this.flatButtonEntities.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonEntities.ButtonClick += new global::System.EventHandler(this.FlatButtonEntities_ButtonClick);
			componentResourceManager.ApplyResources(this.customRadioButton, "customRadioButton");
			this.customRadioButton.Checked = true;
			this.customRadioButton.Name = "customRadioButton";
			this.customRadioButton.TabStop = true;
			this.customRadioButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.partsRadioButton, "partsRadioButton");
			this.partsRadioButton.Name = "partsRadioButton";
			this.partsRadioButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.checkBoxOutput, "checkBoxOutput");
			this.checkBoxOutput.Checked = true;
			this.checkBoxOutput.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.checkBoxOutput.Name = "checkBoxOutput";
			this.checkBoxOutput.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.helpIconOutput, "helpIconOutput");
			this.helpIconOutput.Name = "helpIconOutput";
			this.helpIconOutput.PageName = "ExternalPropertyOutput";
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			base.Controls.Add(this.helpIconOutput);
			base.Controls.Add(this.checkBoxOutput);
			base.Controls.Add(this.partsRadioButton);
			base.Controls.Add(this.customRadioButton);
			base.Controls.Add(this.flatButtonEntities);
			base.Controls.Add(this.keySettingButton);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.settingButton);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.allClearButton);
			base.Controls.Add(this.allSelectButton);
			base.Controls.Add(this.dataGridView);
			base.Controls.Add(this.okButton);
			this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "ExternalPropertySettingDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			((global::System.ComponentModel.ISupportInitialize)this.dataGridView).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public global::ValleLia.Tools.ExternalPropertyCategoryType CategoryType
		{
			// Reads only the parts radio button: when it is not checked the result is Custom,
			// whatever the custom button shows.
			get
			{
				if (this.partsRadioButton.Checked)
				{
					global::System.GC.KeepAlive(this);
					return global::ValleLia.Tools.ExternalPropertyCategoryType.Parts;
				}
				return global::ValleLia.Tools.ExternalPropertyCategoryType.Custom;
			}
			set
			{
				// Both buttons are set explicitly, so any value other than Parts selects Custom.
				this.partsRadioButton.Checked = value == global::ValleLia.Tools.ExternalPropertyCategoryType.Parts;
				this.customRadioButton.Checked = !this.partsRadioButton.Checked;
				global::System.GC.KeepAlive(this);
			}
		}

		public global::System.Boolean CanOutput
		{
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				global::System.Boolean @checked = this.checkBoxOutput.Checked;
				global::System.GC.KeepAlive(this);
				return @checked;
			}
			[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.checkBoxOutput.Checked = value;
				global::System.GC.KeepAlive(this);
			}
		}

		public void SetExternalPropertyItems(global::ValleLia.Tools.ExternalPropertyItems items)
		{
			// Refills the grid from scratch; items not marked Loaded get no row, so
			// GetExternalPropertyItems and the child dialogs never see them. Each row gets the
			// Enabled flag as text, the ID and the name; the key column stays empty.
			this.dataGridView.Rows.Clear();
			foreach (global::ValleLia.Tools.ExternalPropertyItem externalPropertyItem in ((global::System.Collections.Generic.List<global::ValleLia.Tools.ExternalPropertyItem>)items))
			{
				if (externalPropertyItem.Loaded)
				{
					global::System.Object[] values = new global::System.Object[]
					{
						externalPropertyItem.Enabled.ToString(),
						externalPropertyItem.ID,
						externalPropertyItem.Name
					};
					this.dataGridView.Rows.Add(values);
				}
			}
			// If the current cell ended up in the check column, it moves to the name cell of the
			// same row. Example: current cell (0, 3) becomes (2, 3).
			if (this.dataGridView.CurrentCell != null && this.dataGridView.CurrentCell.ColumnIndex == 0)
			{
				global::ValleLia.Forms.Controls.DataGridView dataGridView = this.dataGridView;
				this.dataGridView.CurrentCell = dataGridView[2, this.dataGridView.CurrentCell.RowIndex];
			}
			global::System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes grid values back into the given items, found by the ID in column 1. Rows whose ID
		/// has no matching item are skipped, and items without a row are left unchanged.
		/// </summary>
		public void GetExternalPropertyItems(global::ValleLia.Tools.ExternalPropertyItems items)
		{
			global::System.Int32 rowIndex = 0;
			// The do-while is guarded by this count check so that an empty grid reads no cells.
			if (0 < this.dataGridView.Rows.Count)
			{
				do
				{
					global::ValleLia.Tools.ExternalPropertyItem externalPropertyItem = items.Find(this.dataGridView[1, rowIndex].Value.ToString());
					if (externalPropertyItem != null)
					{
						global::System.String text = "True";
						// Enabled is true only when the cell text is exactly "True"; any other
						// text, such as "False", gives false.
						externalPropertyItem.Enabled = (this.dataGridView[0, rowIndex].Value.ToString() == text);
						externalPropertyItem.Name = this.dataGridView[2, rowIndex].Value.ToString();
					}
					rowIndex++;
				}
				while (rowIndex < this.dataGridView.Rows.Count);
			}
			global::System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Does nothing unless abortForm holds one of the two child dialog types; the IDs go to
		/// whichever child is stored.
		/// </summary>
		public void SpuitedProperty(global::System.Collections.Generic.IEnumerable<global::System.String> propertyIDs)
		{
			ExternalPropertyKeySettingDialog externalPropertyKeySettingDialog = this.abortForm as ExternalPropertyKeySettingDialog;
			if (externalPropertyKeySettingDialog != null)
			{
				externalPropertyKeySettingDialog.SpuitedProperty(propertyIDs);
			}
			ExternalPropertySettingsDialog externalPropertySettingsDialog = this.abortForm as ExternalPropertySettingsDialog;
			if (externalPropertySettingsDialog != null)
			{
				externalPropertySettingsDialog.SpuitedProperty(propertyIDs);
			}
			global::System.GC.KeepAlive(this);
		}

		protected override void OnShown(global::System.EventArgs e)
		{
			base.OnShown(e);
			// Reopening the stored child here resumes the flow that was left with Abort before
			// this form was shown again.
			if (this.abortForm is ExternalPropertyKeySettingDialog)
			{
				this.ShowKeySettingDialog();
			}
			if (this.abortForm is ExternalPropertySettingsDialog)
			{
				this.ShowSettingsDialog();
			}
		}

		protected override void OnFormClosing(global::System.Windows.Forms.FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// Validation applies only to OK; Cancel and Abort close without checks.
			if (base.DialogResult == global::System.Windows.Forms.DialogResult.OK)
			{
				global::ValleLia.Tools.StringCollection stringCollection = new global::ValleLia.Tools.StringCollection();
				for (global::System.Int32 i = 0; i < this.dataGridView.Rows.Count; i++)
				{
					// Only checked rows take part in the duplicate check, so unchecked rows may
					// repeat a name. Example: checked rows named "A", "B", "A" stop the close at
					// the third row.
					global::System.String text = "True";
					if (this.dataGridView[0, i].Value.ToString() == text)
					{
						if (stringCollection.Contains(this.dataGridView[2, i].Value.ToString()))
						{
							ValleLia.Application.MessageBox.ShowError("プロパティ項目が重複しています。", base.Text);
							e.Cancel = true;
							return;
						}
						((global::System.Collections.ObjectModel.Collection<global::System.String>)stringCollection).Add(this.dataGridView[2, i].Value.ToString());
					}
				}
				// With no key, closing is cancelled and the key dialog is opened at once, so the
				// user can add one and press OK again.
				if (((global::System.Collections.Generic.List<global::ValleLia.Tools.ExternalPropertyKey>)this.Keys).Count == 0)
				{
					ValleLia.Application.MessageBox.ShowError("プロパティを参照するキーを設定してください。", base.Text);
					e.Cancel = true;
					this.KeySettingButton_ButtonClick(this, global::System.EventArgs.Empty);
				}
			}
		}

		protected override void OnFormClosed(global::System.Windows.Forms.FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Runs after the close has passed validation. With the Parts category, the entity tree
			// items returned by PartsSearchTergetDialog for the document are appended to
			// DisableEntities.
			if (base.DialogResult == global::System.Windows.Forms.DialogResult.OK && this.CategoryType == global::ValleLia.Tools.ExternalPropertyCategoryType.Parts)
			{
				global::ValleLia.Tools.StringCollection outOfPartsCodeEntityTreeForProperty = PartsSearchTergetDialog.GetOutOfPartsCodeEntityTreeForProperty(this.Document);
				this.DisableEntities.AddRange(outOfPartsCodeEntityTreeForProperty);
			}
			global::System.GC.KeepAlive(this);
		}

		private void ShowKeySettingDialog()
		{
			// Reuses the child stored by an earlier Abort; only a new child is given the shared
			// settings, the current keys and the grid rows.
			ExternalPropertyKeySettingDialog externalPropertyKeySettingDialog = this.abortForm as ExternalPropertyKeySettingDialog;
			if (externalPropertyKeySettingDialog == null)
			{
				externalPropertyKeySettingDialog = new ExternalPropertyKeySettingDialog();
				externalPropertyKeySettingDialog.ZoneCategories = this.ZoneCategories;
				externalPropertyKeySettingDialog.CustomPropertySettings = this.CustomPropertySettings;
				externalPropertyKeySettingDialog.EntityTreeSettingNames = this.EntityTreeSettingNames;
				ValleLia.Tools.ExternalPropertyKeys keys = this.Keys;
				// The rows are passed together with 1, the index of the ID column.
				externalPropertyKeySettingDialog.SetKeys(keys, this.dataGridView.Rows, 1);
			}
			DialogResult dialogResult = ModalDialog.Show(externalPropertyKeySettingDialog, this, "Cmd.Drawing.ExternalPropertyKeySettingDialog.DialogSize");
			if (dialogResult == System.Windows.Forms.DialogResult.OK)
			{
				// The keys are copied into the existing Keys object, so every holder of that
				// reference sees the result.
				externalPropertyKeySettingDialog.GetKeys(this.Keys);
			}
			else if (dialogResult == System.Windows.Forms.DialogResult.Abort)
			{
				// Stores the child, then closes this form with Abort so the caller sees Abort; the
				// return skips the reset of abortForm below.
				this.abortForm = externalPropertyKeySettingDialog;
				base.DialogResult = System.Windows.Forms.DialogResult.Abort;
				base.Close();
				return;
			}
			this.abortForm = null;
		}

		private void ShowSettingsDialog()
		{
			// As in ShowKeySettingDialog, a child stored by Abort is reused; otherwise a new one
			// is built from the current grid rows and fields.
			ExternalPropertySettingsDialog externalPropertySettingsDialog = this.abortForm as ExternalPropertySettingsDialog;
			if (externalPropertySettingsDialog == null)
			{
				ValleLia.Tools.ExternalPropertyItems externalPropertyItems = new ValleLia.Tools.ExternalPropertyItems();
				// Builds one item per grid row from its check, ID and name, using the same "True"
				// test as GetExternalPropertyItems.
				for (global::System.Int32 i = 0; i < this.dataGridView.Rows.Count; i++)
				{
					ExternalPropertyItem externalPropertyItem = new ExternalPropertyItem();
					global::System.String text = "True";
					externalPropertyItem.Enabled = (this.dataGridView[0, i].Value.ToString() == text);
					externalPropertyItem.ID = this.dataGridView[1, i].Value.ToString();
					externalPropertyItem.Name = this.dataGridView[2, i].Value.ToString();
					((global::System.Collections.Generic.List<ExternalPropertyItem>)externalPropertyItems).Add(externalPropertyItem);
				}
				ValleLia.Tools.StringCollection disableEntities = this.DisableEntities;
				ValleLia.Tools.ExternalPropertyKeys keys = this.Keys;
				// The child receives Clone() results of Keys and DisableEntities together with the
				// current category and output flag.
				externalPropertySettingsDialog = new ExternalPropertySettingsDialog(externalPropertyItems, keys.Clone(), disableEntities.Clone(), this.CategoryType, this.CanOutput);
				externalPropertySettingsDialog.Text = this.settingButton.ButtonText;
				externalPropertySettingsDialog.Document = this.Document;
				externalPropertySettingsDialog.ZoneCategories = this.ZoneCategories;
				externalPropertySettingsDialog.CustomPropertySettings = this.CustomPropertySettings;
				externalPropertySettingsDialog.EntityTreeSettingNames = this.EntityTreeSettingNames;
			}
			DialogResult dialogResult = ModalDialog.Show(externalPropertySettingsDialog, this, "Cmd.Drawing.ExternalPropertySettingsDialog.DialogSize");
			if (dialogResult == System.Windows.Forms.DialogResult.OK)
			{
				// On OK, keys, disabled entities, category and output flag all come from the
				// child. Grid rows are updated by ID, and rows whose ID the child no longer
				// returns keep their values.
				this.Keys.Copy(externalPropertySettingsDialog.GetExternalPropertyKeys());
				this.DisableEntities = externalPropertySettingsDialog.GetExternalPropertyDisableEntities();
				this.CategoryType = externalPropertySettingsDialog.GetExternalPropertyCategoryType();
				this.CanOutput = externalPropertySettingsDialog.GetCanOutput();
				ValleLia.Tools.ExternalPropertyItems externalPropertyItems2 = externalPropertySettingsDialog.GetExternalPropertyItems();
				for (global::System.Int32 i = 0; i < this.dataGridView.Rows.Count; i++)
				{
					ExternalPropertyItem externalPropertyItem2 = externalPropertyItems2.Find(this.dataGridView[1, i].Value.ToString());
					if (externalPropertyItem2 != null)
					{
						global::System.Boolean enabled = externalPropertyItem2.Enabled;
						// Enabled is written back as its string form, "True" or "False", matching
						// how the grid holds check states.
						this.dataGridView[0, i].Value = enabled.ToString();
						global::System.String name = externalPropertyItem2.Name;
						this.dataGridView[2, i].Value = name;
					}
				}
			}
			else if (dialogResult == System.Windows.Forms.DialogResult.Abort)
			{
				this.abortForm = externalPropertySettingsDialog;
				base.DialogResult = System.Windows.Forms.DialogResult.Abort;
				base.Close();
				return;
			}
			this.abortForm = null;
		}

		private void DataGridView_NotSelectColumnCellClick(global::System.Object sender, global::System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			// Header clicks (negative index) and right clicks change nothing. Any other click on a
			// row toggles the check cell of that row, whichever column was clicked, unless that
			// cell is read-only.
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.Button != global::System.Windows.Forms.MouseButtons.Right)
			{
				global::System.Windows.Forms.DataGridViewCheckBoxCell dataGridViewCheckBoxCell = this.dataGridView[0, e.RowIndex] as global::System.Windows.Forms.DataGridViewCheckBoxCell;
				if (dataGridViewCheckBoxCell != null && !dataGridViewCheckBoxCell.ReadOnly)
				{
					global::System.String value;
					// The text flips between "True" and "False"; any text other than "True"
					// becomes "True".
					if (dataGridViewCheckBoxCell.Value.ToString() == "True")
					{
						value = "False";
					}
					else
					{
						value = "True";
					}
					dataGridViewCheckBoxCell.Value = value;
					global::System.GC.KeepAlive(this);
					return;
				}
				global::System.GC.KeepAlive(this);
				return;
			}
			else
			{
				global::System.GC.KeepAlive(this);
			}
		}

		private void DataGridView_CellBeginEdit(global::System.Object sender, global::System.Windows.Forms.DataGridViewCellCancelEventArgs e)
		{
			// Edits of the check column are cancelled, so checks change only through the click
			// handler and the select-all and clear-all buttons.
			if (e.ColumnIndex == 0)
			{
				e.Cancel = true;
			}
			else if (e.ColumnIndex == 2)
			{
				global::ValleLia.Forms.Controls.DataGridView dataGridView = this.dataGridView;
				this.backupName = dataGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
			}
			global::System.GC.KeepAlive(this);
		}

		private void DataGridView_CellEndEdit(global::System.Object sender, global::System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// A name left null or empty gets the name saved at edit start back. Example: clearing
			// "Width" restores "Width".
			if (e.ColumnIndex == 2 && (this.dataGridView[e.ColumnIndex, e.RowIndex].Value == null || global::System.String.IsNullOrEmpty(this.dataGridView[e.ColumnIndex, e.RowIndex].Value.ToString())))
			{
				global::System.String value = this.backupName;
				this.dataGridView[e.ColumnIndex, e.RowIndex].Value = value;
			}
			global::System.GC.KeepAlive(this);
		}

		private void AllSelectButton_ButtonClick(global::System.Object sender, global::System.EventArgs e)
		{
			global::System.Int32 rowIndex = 0;
			if (0 < this.dataGridView.Rows.Count)
			{
				do
				{
					// Read-only rows keep their check state; AllClearButton_ButtonClick below
					// follows the same rule.
					if (!this.dataGridView.Rows[rowIndex].ReadOnly)
					{
						global::System.String value = "True";
						this.dataGridView[0, rowIndex].Value = value;
					}
					rowIndex++;
				}
				while (rowIndex < this.dataGridView.Rows.Count);
			}
			global::System.GC.KeepAlive(this);
		}

		private void AllClearButton_ButtonClick(global::System.Object sender, global::System.EventArgs e)
		{
			global::System.Int32 rowIndex = 0;
			if (0 < this.dataGridView.Rows.Count)
			{
				do
				{
					if (!this.dataGridView.Rows[rowIndex].ReadOnly)
					{
						global::System.String value = "False";
						this.dataGridView[0, rowIndex].Value = value;
					}
					rowIndex++;
				}
				while (rowIndex < this.dataGridView.Rows.Count);
			}
			global::System.GC.KeepAlive(this);
		}

		private void SettingButton_ButtonClick(global::System.Object sender, global::System.EventArgs e)
		{
			this.ShowSettingsDialog();
		}

		private void KeySettingButton_ButtonClick(global::System.Object sender, global::System.EventArgs e)
		{
			this.ShowKeySettingDialog();
		}

		private void FlatButtonEntities_ButtonClick(global::System.Object sender, global::System.EventArgs e)
		{
			// Opens PartsSearchTergetDialog modeless on the same DisableEntities object; its
			// fourth argument is true only for the Parts category.
			PartsSearchTergetDialog partsSearchTergetDialog = new PartsSearchTergetDialog(this.Document, this.DisableEntities, false, this.CategoryType == ExternalPropertyCategoryType.Parts);
			System.Drawing.Size size = partsSearchTergetDialog.Size;
			System.Drawing.Rectangle bounds = this.flatButtonEntities.Bounds;
			// The popup size and the button bounds, converted to screen coordinates, give the
			// drop-down position for the popup.
			System.Drawing.Rectangle bounds2 = global::ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size, true);
			partsSearchTergetDialog.Bounds = bounds2;
			partsSearchTergetDialog.Show(this);
		}

		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] global::System.Boolean disposing)
		{
			// On the disposing path the components are disposed first; the finally block still
			// runs base.Dispose(true) after the return, even if DisposeComponents throws.
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
	}
}
