/*
 * Shows a resizable dialog listing named access-code entries, each with a check flag, kept in a
 * settings provider under a fixed key prefix. When shown, it loads the entries into a virtual-mode
 * grid. Each cell's Tag holds the real data: a bool flag in the first cell and the name and code
 * strings in the others. Custom painting draws a checkbox and the text from those Tags. Buttons
 * add, edit, delete, check all or clear all, and clicking the flag column toggles one row. Closing
 * with OK writes every row back to settings, and GetAccessCodeList returns the checked entries.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Collections.Generic;
using System.Drawing;

using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	public class CaltaNoBimReferenceColorDialog : System.Windows.Forms.Form
	{
		#region メンバー変数

		private ValleLia.Forms.Controls.DataGridView entriesDataGridView;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.FlatButton allClearButton;
		private ValleLia.Forms.Controls.FlatButton allSelectButton;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private ValleLia.Forms.Controls.FlatButton upButton;
		private ValleLia.Forms.Controls.FlatButton addButton;
		private ValleLia.Forms.Controls.FlatButton editButton;
		private ValleLia.Forms.Controls.FlatButton deleteButton;
		private System.Windows.Forms.DataGridViewImageColumn referenceColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn accessCodeColumn;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Source of the entries when the form is shown and destination when it closes with OK.
		/// </summary>
		private SettingsProvider settings;

		/// <summary>
		/// Cell positions within a row, taken from the designer columns so cells can be addressed
		/// by index.
		/// </summary>
		private int referenceColumnIndex;
		private int nameColumnIndex;
		private int accesscodeColumnIndex;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// フォーム コンストラクタ
		/// </summary>
		public CaltaNoBimReferenceColorDialog(SettingsProvider settings)
		{
			// Stays true if any constructor step throws, so the finally block disposes the partly
			// built form.
			bool needCallDispose = true;
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

        // HighDPI対応
        DpiHelper.SetupDefaultFont(this);

        // InitializeComponent sets the border to None; this overrides it, and the minimum size is
        // 600x160 passed through DpiHelper.ToDevice.
        this.FormBorderStyle = FormBorderStyle.Sizable;
        this.MinimumSize = new System.Drawing.Size(DpiHelper.ToDevice(600), DpiHelper.ToDevice(160));

				this.settings = settings;

				// Read only after InitializeComponent has added the columns to the grid; a column
				// not yet in a grid reports Index -1.
				this.referenceColumnIndex = referenceColumn.Index;
				this.nameColumnIndex = nameColumn.Index;
				this.accesscodeColumnIndex = accessCodeColumn.Index;

				GC.KeepAlive(this);
				needCallDispose = false;
			}
			finally
			{
				if (needCallDispose)
				{
					this.Dispose(true);
				}
			}
		}

		#endregion

		#region 後始末

		/// <summary>
		/// 使用されているリソースに後始末をします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// On the finalizer path only the base is called, and designer components are not
			// touched.
			if (disposing)
			{
				try
				{
					if( components != null )
						components.Dispose();

					GC.KeepAlive(this);
				}
				finally
				{
					// In a finally block so base cleanup still runs if disposing the components
					// throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#endregion

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaltaNoBimReferenceColorDialog));
			this.entriesDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.referenceColumn = new System.Windows.Forms.DataGridViewImageColumn();
			this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.accessCodeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.allClearButton = new ValleLia.Forms.Controls.FlatButton();
			this.allSelectButton = new ValleLia.Forms.Controls.FlatButton();
			this.addButton = new ValleLia.Forms.Controls.FlatButton();
			this.editButton = new ValleLia.Forms.Controls.FlatButton();
			this.deleteButton = new ValleLia.Forms.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.entriesDataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// entriesDataGridView
			// 
			this.entriesDataGridView.AllowUserToAddRows = false;
			this.entriesDataGridView.AllowUserToDeleteRows = false;
			this.entriesDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.entriesDataGridView, "entriesDataGridView");
			this.entriesDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.entriesDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.entriesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.referenceColumn,
            this.nameColumn,
            this.accessCodeColumn});
			this.entriesDataGridView.DisplayDisabled = false;
			this.entriesDataGridView.MultiSelect = false;
			this.entriesDataGridView.Name = "entriesDataGridView";
			this.entriesDataGridView.NotSelectColumns = new int[] {
        0};
			this.entriesDataGridView.ReadOnly = true;
			this.entriesDataGridView.RowHeadersVisible = false;
			this.entriesDataGridView.RowsDownButton = this.downButton;
			this.entriesDataGridView.RowsUpButton = this.upButton;
			this.entriesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.entriesDataGridView.VirtualMode = true;
			this.entriesDataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.EntriesDataGridView_NotSelectColumnCellClick);
			this.entriesDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.EntriesDataGridView_CellDoubleClick);
			this.entriesDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.EntriesDataGridView_CellPainting);
			// 
			// referenceColumn
			// 
			this.referenceColumn.Frozen = true;
			resources.ApplyResources(this.referenceColumn, "referenceColumn");
			this.referenceColumn.Name = "referenceColumn";
			this.referenceColumn.ReadOnly = true;
			this.referenceColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// nameColumn
			// 
			resources.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.ReadOnly = true;
			this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// accessCodeColumn
			// 
			this.accessCodeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.accessCodeColumn, "accessCodeColumn");
			this.accessCodeColumn.Name = "accessCodeColumn";
			this.accessCodeColumn.ReadOnly = true;
			this.accessCodeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// allClearButton
			// 
			resources.ApplyResources(this.allClearButton, "allClearButton");
			this.allClearButton.FlatStyle = false;
			this.allClearButton.Name = "allClearButton";
			this.allClearButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allClearButton.ButtonClick += new System.EventHandler(this.AllClearButton_ButtonClick);
			// 
			// allSelectButton
			// 
			resources.ApplyResources(this.allSelectButton, "allSelectButton");
			this.allSelectButton.FlatStyle = false;
			this.allSelectButton.Name = "allSelectButton";
			this.allSelectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allSelectButton.ButtonClick += new System.EventHandler(this.AllSelectButton_ButtonClick);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.FlatStyle = false;
			this.addButton.Name = "addButton";
			this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
			// 
			// editButton
			// 
			resources.ApplyResources(this.editButton, "editButton");
			this.editButton.FlatStyle = false;
			this.editButton.Name = "editButton";
			this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.editButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.FlatStyle = false;
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.deleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
			// 
			// CaltaNoBimReferenceColorDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.allClearButton);
			this.Controls.Add(this.allSelectButton);
			this.Controls.Add(this.entriesDataGridView);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CaltaNoBimReferenceColorDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.entriesDataGridView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rows are loaded only once the form is shown, and the first row is then selected.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			this.LoadSettings();
			entriesDataGridView.SelectedRowIndex = 0;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The OK button sets DialogResult to OK, so only that path saves; Cancel or the close box
		/// leaves settings unchanged.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (this.DialogResult == DialogResult.OK)
			{
				this.SaveSettings();
			}
		}

		/// <summary>
		/// Returns (name, code) pairs for checked rows in grid order, top to bottom, read from Tags
		/// rather than Values; an empty grid gives an empty list.
		/// </summary>
		public List<Tuple<string, string>>GetAccessCodeList()
		{
			var accessCodeList = new List<Tuple<string, string>>();
			foreach (DataGridViewRow row in this.entriesDataGridView.Rows)
			{
				if ((bool)row.Cells[this.referenceColumnIndex].Tag)
				{
					var accessCode = new Tuple<string, string>((row.Cells[this.nameColumnIndex].Tag).ToString(), (row.Cells[this.accesscodeColumnIndex].Tag).ToString());
					accessCodeList.Add(accessCode);
				}
			}
			GC.KeepAlive(this);
			return accessCodeList;
		}

		private void LoadSettings()
		{
			var prefix = "CaltaNoBimReferenceColorDialog.";
			// Holds the last index rather than the count; a missing key gives -1, so nothing
			// loads.
			var count = this.settings.GetInt32(prefix + "Count", 0) -1;
			if (count >= 0)
			{
				// Walks from the highest index down because each add inserts at the top, e.g. with
				// Count 3, index 2 goes in first and then 1 and 0, leaving rows 0,1,2 top to
				// bottom as saved. Missing keys default to checked with empty strings.
				while (count >= 0)
				{
					this.AddEntriesDataGridViewRow(this.settings.GetBoolean(prefix + count + ".Reference", true), this.settings.GetString(prefix + count + ".Name", ""), this.settings.GetString(prefix + count + ".Accesscode", ""));
					--count;
				}
			}
		}

		private void SaveSettings()
		{
			var prefix = "CaltaNoBimReferenceColorDialog.";
			// Clears every prefixed key first, so entries past the new count from an earlier,
			// longer list do not linger.
			this.settings.RemoveStartsWith(prefix);
			var count = this.entriesDataGridView.Rows.Count;
			this.settings.set_Int32(prefix + "Count", count);
			// Row i on screen is stored under index i, the same order LoadSettings rebuilds.
			for (int i = 0; i < count; ++i)
			{
				var row = this.entriesDataGridView.Rows[i];
				var referenceFlag = (bool)row.Cells[this.referenceColumnIndex].Tag;
				this.settings.set_Boolean(prefix + i + ".Reference", referenceFlag);
				this.settings.set_String(prefix + i + ".Name", (row.Cells[this.nameColumnIndex].Tag).ToString());
				this.settings.set_String(prefix + i + ".Accesscode", (row.Cells[this.accesscodeColumnIndex].Tag).ToString());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds the three cells in column order; Tags carry the data because the painting and the
		/// save code read Tags, and Value is kept equal for the text cells.
		/// </summary>
		private void AddEntriesDataGridViewRow(bool reference, string name, string accesscode)
		{
			var dataGridViewRow = new DataGridViewRow();

			var imageCell = new DataGridViewImageCell();
			imageCell.Tag = reference;
			dataGridViewRow.Cells.Add(imageCell);

			var textNameCell = new DataGridViewTextBoxCell();
			textNameCell.Value = name;
			textNameCell.Tag = name;
			dataGridViewRow.Cells.Add(textNameCell);

			var textAccesscodeCell = new DataGridViewTextBoxCell();
			textAccesscodeCell.Value = accesscode;
			textAccesscodeCell.Tag = accesscode;
			dataGridViewRow.Cells.Add(textAccesscodeCell);

			// New rows go to the top and become selected.
			this.entriesDataGridView.Rows.Insert(0, dataGridViewRow);
			entriesDataGridView.SelectedRowIndex = 0;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Paints every data cell itself from the row Tags; header cells, which have negative
		/// indexes, keep default painting.
		/// </summary>
		private void EntriesDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0))
			{
				bool selected = (e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.None;
				var cellBounds = e.CellBounds;
				e.PaintBackground(cellBounds, false);

				// Column 0 is the reference column, the first one added in InitializeComponent.
				if (e.ColumnIndex == 0)
				{
					var referenceFlag = (bool)this.entriesDataGridView.Rows[e.RowIndex].Cells[0].Tag;
					var checkBoxState = referenceFlag ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
					var checkBoxSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, checkBoxState);
					// Centers the glyph with integer halves, e.g. a 40x20 cell and a 13x13 glyph
					// give an offset of (20-6, 10-6) = (14, 4) from the cell corner.
					var cellHalfWidth = e.CellBounds.Width / 2;
					var cellHalfHeight = e.CellBounds.Height / 2;
					System.Drawing.Point checkBoxLocation = new System.Drawing.Point(e.CellBounds.X + cellHalfWidth, e.CellBounds.Y + cellHalfHeight);
					checkBoxLocation.X -= checkBoxSize.Width / 2;
					checkBoxLocation.Y -= checkBoxSize.Height / 2;
					if (selected)
					{
						Color backColor = e.CellStyle.SelectionBackColor;
						ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, backColor);
					}
					else
					{
						Color backColor = e.CellStyle.BackColor;
						ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, backColor);
					}
					CheckBoxRenderer.DrawCheckBox(e.Graphics, checkBoxLocation, checkBoxState);
				}
				else
				{
					var text = ((DataGridViewTextBoxCell)this.entriesDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex]).Tag.ToString();
					if (selected)
					{
						Color backColor = e.CellStyle.SelectionBackColor;
						ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, backColor);
						Color foreColor = e.CellStyle.SelectionForeColor;
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, cellBounds, foreColor);
					}
					else
					{
						Color backColor = e.CellStyle.BackColor;
						ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, backColor);
						Color foreColor = e.CellStyle.ForeColor;
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, cellBounds, foreColor);
					}

				}

				// The border is drawn after the custom content, and Handled stops the grid's
				// default painting over it.
				e.Paint(e.CellBounds, DataGridViewPaintParts.Border);
				e.Handled = true;

				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}

		}

		/// <summary>
		/// Raised by the grid for clicks in its NotSelectColumns, set to column 0, so the flag can
		/// toggle without moving the selection; only left clicks on existing rows count.
		/// </summary>
		private void EntriesDataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				var entryDataGridView = this.entriesDataGridView;
				if ((e.RowIndex < entryDataGridView.Rows.Count) && (e.Button == MouseButtons.Left))
				{
					var referenceFlag = !(bool)this.entriesDataGridView.Rows[e.RowIndex].Cells[this.referenceColumnIndex].Tag;
					this.entriesDataGridView.Rows[e.RowIndex].Cells[this.referenceColumnIndex].Tag = referenceFlag;

					// Changing a Tag does not repaint on its own, so the grid is invalidated to
					// redraw the checkbox.
					this.entriesDataGridView.Invalidate();
					GC.KeepAlive(this);
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Sets every row's flag, then redraws; the clear-all handler below does the same with
		/// false.
		/// </summary>
		private void AllSelectButton_ButtonClick(object sender, EventArgs e)
		{
			for (int i = 0; i < this.entriesDataGridView.Rows.Count; ++i)
			{
				this.entriesDataGridView.Rows[i].Cells[this.referenceColumnIndex].Tag = true;
			}
			this.entriesDataGridView.Invalidate();
			GC.KeepAlive(this);
		}

		private void AllClearButton_ButtonClick(object sender, EventArgs e)
		{
			for (int i = 0; i < this.entriesDataGridView.Rows.Count; ++i)
			{
				this.entriesDataGridView.Rows[i].Cells[this.referenceColumnIndex].Tag = false;
			}
			this.entriesDataGridView.Invalidate();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Gathers every existing name and code for the setting dialog; the default name is made
		/// unique against existing names. Cancel leaves the grid unchanged, and an accepted entry
		/// is added checked at the top.
		/// </summary>
		private void AddButton_ButtonClick(object sender, EventArgs e)
		{
			string defaultName = "新規";
			var entryNameList = new List<string>();
			var accessCodeList = new List<string>();
			foreach (DataGridViewRow row in this.entriesDataGridView.Rows)
			{
				entryNameList.Add((row.Cells[this.nameColumnIndex].Tag).ToString());
				accessCodeList.Add((row.Cells[this.accesscodeColumnIndex].Tag).ToString());
			}

			var dialog = new CaltaNoBimAccesscodeSettingDialog(entryNameList, accessCodeList);
			dialog.NameValue = StringConvert.GetUniqueName(defaultName, entryNameList);
			if (ModalDialog.Show(dialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			this.AddEntriesDataGridViewRow(true, dialog.NameValue, dialog.Accesscode);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// MultiSelect is off, so at most one row is selected and it is the one edited; the lists
		/// passed on include that row's own current name and code.
		/// </summary>
		private void EditButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.entriesDataGridView.SelectedRows.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			var dataGridViewRow = this.entriesDataGridView.SelectedRows[0];

			var entryNameList = new List<string>();
			var accessCodeList = new List<string>();
			foreach (DataGridViewRow row in this.entriesDataGridView.Rows)
			{
				entryNameList.Add((row.Cells[this.nameColumnIndex].Tag).ToString());
				accessCodeList.Add((row.Cells[this.accesscodeColumnIndex].Tag).ToString());
			}

			var dialog = new CaltaNoBimAccesscodeSettingDialog(entryNameList, accessCodeList);
			dialog.Text = "編集";
			dialog.NameValue = dataGridViewRow.Cells[this.nameColumnIndex].Tag.ToString();
			dialog.Accesscode = dataGridViewRow.Cells[this.accesscodeColumnIndex].Tag.ToString();
			if (ModalDialog.Show(dialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			// Value and Tag are both updated because painting and saving read the Tag.
			dataGridViewRow.Cells[this.nameColumnIndex].Value = dialog.NameValue;
			dataGridViewRow.Cells[this.nameColumnIndex].Tag = dialog.NameValue;

			dataGridViewRow.Cells[this.accesscodeColumnIndex].Value = dialog.Accesscode;
			dataGridViewRow.Cells[this.accesscodeColumnIndex].Tag = dialog.Accesscode;
			GC.KeepAlive(this);
		}

		private void DeleteButton_ButtonClick(object sender, EventArgs e)
		{
			// A negative selected index means no row is selected, so nothing is removed.
			if (this.entriesDataGridView.SelectedRowIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			var dataGridView = this.entriesDataGridView;
			dataGridView.Rows.RemoveAt(dataGridView.SelectedRowIndex);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Double-clicking a data row opens the same edit dialog; header clicks (row -1) are
		/// ignored.
		/// </summary>
		private void EntriesDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				this.EditButton_ButtonClick(this, EventArgs.Empty);
			}
		}
	}
}
