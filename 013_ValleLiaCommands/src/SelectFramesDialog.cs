/*
 * A modal Windows Forms dialog lists frame entries as checkable rows and hands back the checked
 * ones. The constructor fixes one of two modes: import, which shows overwrite/rename radio
 * buttons, or save, which hides them and shrinks the layout. The FrameInfos setter fills the grid,
 * and SelectedFrameInfos reads or presets the checks. Closing with OK is refused when nothing is
 * checked, and in save mode it also needs the SaveFileDialog field confirmed. In import mode only,
 * the overwrite choice is loaded from and saved to application settings under one key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms.Controls;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using DialogResult = System.Windows.Forms.DialogResult;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using RadioButton = ValleLia.Forms.Controls.RadioButton;
using SystemColors = System.Drawing.SystemColors;
using Label = ValleLia.Forms.Controls.Label;

namespace ValleLia.Commands
{
	public class SelectFramesDialog : Form
	{
		public SelectFramesDialog([MarshalAs(UnmanagedType.U1)] bool importDialog)
		{
			// Stays false if anything below throws, so the finally block disposes the half-built
			// form before the exception leaves the constructor.
			Boolean _disposing = false;
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				this.importDialog = importDialog;
				if (!importDialog)
				{
					groupBox1.Visible = false;

					// The hidden group box's space is given to the grid. For example, if the group
					// box ends at 300 and allOnButton at 240, delta is 60: the grid grows by 60,
					// both buttons move down by 60, and the form shrinks by 60.
					int n = allOnButton.Bottom;
					int delta = groupBox1.Bottom - n;
					int h = dataGridView.Height + delta;
					dataGridView.Height = h;
					int t = allOnButton.Top + delta;
					allOnButton.Top = t;
					int y = allOffButton.Top + delta;
					allOffButton.Top = y;
					Text = "図枠の保存";
					labelCaption.Text = "保存する図枠を選択してください";
					Height = Height - delta;
				}

				// Selection colors equal the normal cell colors, so the selected row shows no
				// highlight and only the check column shows state.
				Color _selectionBackColor = SystemColors.Window;
				dataGridView.DefaultCellStyle.SelectionBackColor = _selectionBackColor;
				Color _selectionForeColor = SystemColors.ControlText;
				dataGridView.DefaultCellStyle.SelectionForeColor = _selectionForeColor;

				_disposing = true;
			}
			finally
			{
				if (!_disposing) base.Dispose(true);
			}
			GC.KeepAlive(this);
		}

		private void Dispose1()
		{
			if (components != null) components.Dispose();
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectFramesDialog));
			this.labelCaption = new Label();
			this.dataGridView = new DataGridView();
			this.checkColumn = new DataGridViewCheckBoxColumn();
			this.dataColumn = new DataGridViewTextBoxColumn();
			this.nameColumn = new DataGridViewTextBoxColumn();
			this.allOnButton = new Button();
			this.allOffButton = new Button();
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.groupBox1 = new GroupBox();
			this.importOverwriteRadio = new RadioButton();
			this.importRenameRadio = new RadioButton();
			((ISupportInitialize)(this.dataGridView)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelCaption
			// 
			resources.ApplyResources(this.labelCaption, "labelCaption");
			this.labelCaption.Name = "labelCaption";
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = SystemColors.Window;
			this.dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			this.dataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.dataGridView.ColumnHeadersVisible = false;
			this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
				this.checkColumn,
				this.dataColumn,
				this.nameColumn});
			this.dataGridView.EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.Cell;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = null;
			this.dataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = null;
			this.dataGridView.RowsUpButton = null;
			this.dataGridView.RowTemplate.Height = 21;
			this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// 
			// checkColumn
			// 
			resources.ApplyResources(this.checkColumn, "checkColumn");
			this.checkColumn.Name = "checkColumn";
			this.checkColumn.Resizable = DataGridViewTriState.False;
			// 
			// dataColumn
			// 
			resources.ApplyResources(this.dataColumn, "dataColumn");
			this.dataColumn.Name = "dataColumn";
			this.dataColumn.Resizable = DataGridViewTriState.False;
			// 
			// nameColumn
			// 
			this.nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.ReadOnly = true;
			this.nameColumn.Resizable = DataGridViewTriState.False;
			// 
			// allOnButton
			// 
			resources.ApplyResources(this.allOnButton, "allOnButton");
			this.allOnButton.Name = "allOnButton";
			this.allOnButton.UseVisualStyleBackColor = true;
			this.allOnButton.Click += AllOnButton_Click;
			// 
			// allOffButton
			// 
			resources.ApplyResources(this.allOffButton, "allOffButton");
			this.allOffButton.Name = "allOffButton";
			this.allOffButton.UseVisualStyleBackColor = true;
			this.allOffButton.Click += AllOffButton_Click;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.importOverwriteRadio);
			this.groupBox1.Controls.Add(this.importRenameRadio);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// importOverwriteRadio
			// 
			resources.ApplyResources(this.importOverwriteRadio, "importOverwriteRadio");
			this.importOverwriteRadio.Name = "importOverwriteRadio";
			this.importOverwriteRadio.TabStop = true;
			this.importOverwriteRadio.UseVisualStyleBackColor = true;
			// 
			// importRenameRadio
			// 
			resources.ApplyResources(this.importRenameRadio, "importRenameRadio");
			this.importRenameRadio.Name = "importRenameRadio";
			this.importRenameRadio.TabStop = true;
			this.importRenameRadio.UseVisualStyleBackColor = true;
			// 
			// SelectFramesDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.allOnButton);
			this.Controls.Add(this.allOffButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.dataGridView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectFramesDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += SelectFramesDialog_FormClosing;
			this.FormClosed += SelectFramesDialog_FormClosed;
			this.Load += SelectFramesDialog_Load;
			((ISupportInitialize)(this.dataGridView)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public FrameInfos FrameInfos
		{
			set
			{
				Int32 _index;
				Int32 _row;
				String _name;
				String _paperName;
				// Any earlier rows are dropped, so each assignment replaces the list rather than
				// appending to it.
				this.dataGridView.Rows.Clear();
				for (_index = 0; _index < value.Count; _index++)
				{
					// Entries with this exact name get no row and can never be returned by
					// SelectedFrameInfos.
					if (value[_index].Name == "なし")
						continue;
					// Column 0 starts unchecked, column 1 holds the FrameInfo object itself, and
					// column 2 shows the text "Name - [PaperName]".
					_row = dataGridView.Rows.Add();
					this.dataGridView.Rows[_row].Cells[0].Value = false;
					this.dataGridView.Rows[_row].Cells[1].Value = value[_index];
					this.dataGridView.Rows[_row].Cells[1].ReadOnly = true;
					_name = value[_index].Name;
					_paperName = value[_index].PaperName;
					this.dataGridView.Rows[_row].Cells[2].Value = _name + " - [" + _paperName + "]";
					this.dataGridView.Rows[_row].Cells[2].ReadOnly = true;
				}
				GC.KeepAlive(this);
			}
		}

		public FrameInfos SelectedFrameInfos
		{
			get
			{
				Int32 _row;
				FrameInfos _infos = new FrameInfos();
				for (_row = 0; _row < dataGridView.RowCount; _row++)
				{
					// The unboxing cast relies on every check cell holding a Boolean, which the
					// FrameInfos setter and both buttons ensure.
					if ((Boolean)dataGridView.Rows[_row].Cells[0].Value)
						_infos.Add((FrameInfo)dataGridView.Rows[_row].Cells[1].Value);
				}
				GC.KeepAlive(this);
				return _infos;
			}
			set
			{
				Int32 _row;
				Int32 i;
				FrameInfo _info;
				Boolean _first = true;
				// Each row is unchecked first, then rechecked if any entry in value has the same
				// Name. The first matching row is also scrolled into view and selected.
				for (_row = 0; _row < dataGridView.RowCount; _row++)
				{
					dataGridView.Rows[_row].Cells[0].Value = false;
					for (i = 0; i < value.Count; i++)
					{
						_info = (FrameInfo)dataGridView.Rows[_row].Cells[1].Value;
						if (value[i].Name == _info.Name)
						{
							this.dataGridView.Rows[_row].Cells[0].Value = true;
							if (_first)
							{
								this.dataGridView.FirstDisplayedScrollingRowIndex = _row;
								this.dataGridView.Rows[_row].Selected = true;
								_first = false;
							}
							break;
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		public Boolean Overwrite
		{
			[return:MarshalAs(UnmanagedType.U1)]
			get
			{
				Boolean _boolean = importOverwriteRadio.Checked;
				GC.KeepAlive(this);
				return _boolean;
			}
			[param:MarshalAs(UnmanagedType.U1)]
			set
			{
				// Setting both radios keeps exactly one of them checked.
				importOverwriteRadio.Checked = value;
				importRenameRadio.Checked = !value;
				GC.KeepAlive(this);
			}
		}

		private void AllOnButton_Click(Object sender, EventArgs e)
		{
			Int32 _row;
			for (_row = 0; _row < this.dataGridView.RowCount; _row++)
				dataGridView.Rows[_row].Cells[0].Value = true;
			GC.KeepAlive(this);
		}

		private void AllOffButton_Click(Object sender, EventArgs e)
		{
			Int32 _row;
			for (_row = 0; _row < dataGridView.RowCount; _row++)
				dataGridView.Rows[_row].Cells[0].Value = false;
			GC.KeepAlive(this);
		}

		private void SelectFramesDialog_Load(Object sender, EventArgs e)
		{
			String section;
			if (importDialog)
			{
				section = "SelectFramesDialog.Overwrite";
				// Defaults to overwrite when the key has never been stored.
				Overwrite = Application.Settings.GetBoolean(section, true);
			}
			GC.KeepAlive(this);
		}

		private void SelectFramesDialog_FormClosed(Object sender, FormClosedEventArgs e)
		{
			String section;
			if (importDialog)
			{
				section = "SelectFramesDialog.Overwrite";
				Application.Settings.set_Boolean(section, Overwrite);
			}
			GC.KeepAlive(this);
		}

		private void SelectFramesDialog_FormClosing(Object sender, FormClosingEventArgs e)
		{
			// Only an OK close is validated, and setting e.Cancel keeps the dialog open. Cancel
			// always closes.
			if (DialogResult == DialogResult.OK)
			{
				if (SelectedFrameInfos.Count == 0)
				{
					if (importDialog)
						Application.MessageBox.ShowError("読み込む図枠がありません。", Text);
					else
						Application.MessageBox.ShowError("保存する図枠がありません。", Text);
					e.Cancel = true;
					GC.KeepAlive(this);
					return;
				}
				// In save mode, the file dialog runs after the selection check, and backing out of
				// it keeps this dialog open.
				if (!importDialog && Application.ModalDialog.Show(SaveFileDialog) != DialogResult.OK)
				{
					e.Cancel = true;
				}
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
			// Components are released first, and the finally block still disposes the base form if
			// that throws.
			if (disposing)
			{
				try
				{
					Dispose1();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}

		private Label labelCaption;
		private DataGridView dataGridView;
		private Button allOnButton;
		private Button allOffButton;
		private Button cancelButton;
		private Button okButton;
		private GroupBox groupBox1;
		private RadioButton importOverwriteRadio;
		private RadioButton importRenameRadio;
		private DataGridViewCheckBoxColumn checkColumn;
		private DataGridViewTextBoxColumn dataColumn;
		private DataGridViewTextBoxColumn nameColumn;
		private Container components;
		private Boolean importDialog;
		public SaveFileDialog SaveFileDialog;
	}
}
