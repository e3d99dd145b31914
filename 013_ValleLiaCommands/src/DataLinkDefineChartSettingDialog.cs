/*
 * A resizable Windows Forms dialog that edits one length in millimetres per row or per column of a
 * data-link frame, plus a single length held in the value box. The constructor only stores the
 * frame data and the existing lengths. OnShown then calls Initialize, which builds one grid row
 * per frame row or column, labels it with a number or letters, and loads the stored values.
 * Editing is possible only when the manual checkbox is ticked: by typing in a cell, through a text
 * editor dialog, or through a calculator opened by right-clicking a cell. GetData builds a new
 * DataLinkCellLength from the grid and the value box.
 */
#pragma warning disable IDE0028
#pragma warning disable IDE0078
#pragma warning disable IDE0084
#pragma warning disable IDE0090
#pragma warning disable IDE1006
#pragma warning disable CA1416

using System;
using System.Collections.Generic;
using Windows = System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Math;

namespace ValleLia.Commands
{
	/// <summary>
	/// Implements IMoveFocusByEnterKey so that the Enter key moves focus between the grid and the
	/// value box.
	/// </summary>
	public class DataLinkDefineChartSettingDialog : Windows.Form, IMoveFocusByEnterKey
	{
		private Windows.Button buttonOK;
		private Windows.Button buttonCancel;
		private ValleLia.Forms.Controls.DataGridView dataGridViewColumnRow;
		private ValleLia.Forms.Controls.FlatButton flatButtonEdit;
		private ValleLia.Forms.Controls.ValueBox valueBoxValue;
		private Windows.DataGridViewTextBoxColumn ColumnName;
		private Windows.DataGridViewTextBoxColumn ColumnValue;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private Windows.CheckBox checkBoxManual;
		private System.ComponentModel.Container components = null;

		private DataLinkFrameData frameData;
		private DataLinkCellLength cellLength;
		/// <summary>
		/// The value cell a right-click calculator was opened for; CalculateDialog_Selected writes
		/// its result here, so it is set before that dialog is shown.
		/// </summary>
		private Windows.DataGridViewCell calculateCell;

		#region 生成オーダー

		public DataLinkDefineChartSettingDialog(DataLinkFrameData frameData, DataLinkCellLength cellLength)
		{
			// If anything below throws, completed stays false and the finally block disposes the
			// partly built form before the exception propagates.
			bool completed = false;
			try
			{
				this.InitializeComponent();

				// フォームのフォントを既定のフォントに設定する
				Application.DpiHelper.SetupDefaultFont(this);
				// InitializeComponent sets the border to None, so it is switched to Sizable here
				// afterwards; the minimum height adds the caption height to 200 DPI-scaled pixels
				// so the title bar does not use up the content height.
				this.FormBorderStyle = Windows.FormBorderStyle.Sizable;

				System.Drawing.Size minimumSize = new System.Drawing.Size(Application.DpiHelper.ToDevice(254), Application.DpiHelper.ToDevice(200) + Windows.SystemInformation.CaptionHeight);
				this.MinimumSize = minimumSize;
					
				this.frameData = frameData;
				this.cellLength = cellLength;

				// Makes the value column hold doubles, which the "0.## mm" cell format needs; for
				// example, 12.5 is displayed as "12.5 mm".
				this.ColumnValue.ValueType = typeof(double);
				completed = true;
			}
			finally
			{
				if (!completed)
				{
					base.Dispose(true);
				}
			}
		}

		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineChartSettingDialog));
		    this.buttonOK = new Windows.Button();
		    this.buttonCancel = new Windows.Button();
		    this.dataGridViewColumnRow = new ValleLia.Forms.Controls.DataGridView();
		    this.ColumnName = new Windows.DataGridViewTextBoxColumn();
		    this.ColumnValue = new Windows.DataGridViewTextBoxColumn();
		    this.flatButtonEdit = new ValleLia.Forms.Controls.FlatButton();
		    this.valueBoxValue = new ValleLia.Forms.Controls.ValueBox();
		    this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
		    this.checkBoxManual = new Windows.CheckBox();
		    ((System.ComponentModel.ISupportInitialize)(this.dataGridViewColumnRow)).BeginInit();
		    this.SuspendLayout();
		    // 
		    // buttonOK
		    // 
		    resources.ApplyResources(this.buttonOK, "buttonOK");
		    this.buttonOK.DialogResult = Windows.DialogResult.OK;
		    this.buttonOK.Name = "buttonOK";
		    this.buttonOK.UseVisualStyleBackColor = true;
		    // 
		    // buttonCancel
		    // 
		    resources.ApplyResources(this.buttonCancel, "buttonCancel");
		    this.buttonCancel.DialogResult = Windows.DialogResult.Cancel;
		    this.buttonCancel.Name = "buttonCancel";
		    this.buttonCancel.UseVisualStyleBackColor = true;
		    // 
		    // dataGridViewColumnRow
		    // 
		    this.dataGridViewColumnRow.AllowUserToAddRows = false;
		    this.dataGridViewColumnRow.AllowUserToDeleteRows = false;
		    this.dataGridViewColumnRow.AllowUserToResizeRows = false;
		    resources.ApplyResources(this.dataGridViewColumnRow, "dataGridViewColumnRow");
		    this.dataGridViewColumnRow.BackgroundColor = System.Drawing.SystemColors.Window;
		    this.dataGridViewColumnRow.Columns.AddRange(new Windows.DataGridViewColumn[] {
		            this.ColumnName,
		            this.ColumnValue});
		    this.dataGridViewColumnRow.DisplayDisabled = true;
		    this.dataGridViewColumnRow.MultiSelect = false;
		    this.dataGridViewColumnRow.Name = "dataGridViewColumnRow";
		    this.dataGridViewColumnRow.RowHeadersVisible = false;
		    this.dataGridViewColumnRow.SelectionMode = Windows.DataGridViewSelectionMode.FullRowSelect;
		    this.dataGridViewColumnRow.ShowCellErrors = false;
		    this.dataGridViewColumnRow.ShowRowErrors = false;
		    this.dataGridViewColumnRow.CellBeginEdit += new Windows.DataGridViewCellCancelEventHandler(this.DataGridViewColumnRow_CellBeginEdit);
		    this.dataGridViewColumnRow.CellDoubleClick += new Windows.DataGridViewCellEventHandler(this.DataGridViewColumnRow_CellDoubleClick);
		    this.dataGridViewColumnRow.CellFormatting += new Windows.DataGridViewCellFormattingEventHandler(this.DataGridViewColumnRow_CellFormatting);
		    this.dataGridViewColumnRow.CellMouseClick += new Windows.DataGridViewCellMouseEventHandler(this.DataGridViewColumnRow_CellMouseClick);
		    this.dataGridViewColumnRow.CellParsing += new Windows.DataGridViewCellParsingEventHandler(this.DataGridViewColumnRow_CellParsing);
		    this.dataGridViewColumnRow.DataError += new Windows.DataGridViewDataErrorEventHandler(this.DataGridViewColumnRow_DataError);
		    // 
		    // ColumnName
		    // 
		    resources.ApplyResources(this.ColumnName, "ColumnName");
		    this.ColumnName.Name = "ColumnName";
		    this.ColumnName.ReadOnly = true;
		    this.ColumnName.SortMode = Windows.DataGridViewColumnSortMode.NotSortable;
		    // 
		    // ColumnValue
		    // 
		    this.ColumnValue.AutoSizeMode = Windows.DataGridViewAutoSizeColumnMode.Fill;
		    Windows.DataGridViewCellStyle cellStyle2 = new Windows.DataGridViewCellStyle();
		    cellStyle2.Format = "0.## mm";
		    cellStyle2.NullValue = "0.0 mm";
		    this.ColumnValue.DefaultCellStyle = cellStyle2;
		    resources.ApplyResources(this.ColumnValue, "ColumnValue");
		    this.ColumnValue.Name = "ColumnValue";
		    this.ColumnValue.SortMode = Windows.DataGridViewColumnSortMode.NotSortable;
		    // 
		    // flatButtonEdit
		    // 
		    resources.ApplyResources(this.flatButtonEdit, "flatButtonEdit");
		    this.flatButtonEdit.FlatStyle = false;
		    this.flatButtonEdit.Name = "flatButtonEdit";
		    this.flatButtonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
		    this.flatButtonEdit.ButtonClick += new EventHandler(this.FlatButtonEdit_ButtonClick);
		    // 
		    // valueBoxValue
		    // 
		    resources.ApplyResources(this.valueBoxValue, "valueBoxValue");
		    this.valueBoxValue.Name = "valueBoxValue";
		    this.valueBoxValue.ValueType = ValleLia.Forms.Controls.ValueType.Dist;
		    this.valueBoxValue.CalculateSelected += new EventHandler(this.ValueBoxValue_CalculateSelected);
		    this.valueBoxValue.ValueEditEnd += new EventHandler(this.ValueBoxValue_ValueEditEnd);
		    // 
		    // helpIcon1
		    // 
		    resources.ApplyResources(this.helpIcon1, "helpIcon1");
		    this.helpIcon1.Name = "helpIcon1";
		    this.helpIcon1.PageName = "DataLinkCellsSize";
		    // 
		    // checkBoxManual
		    // 
		    resources.ApplyResources(this.checkBoxManual, "checkBoxManual");
		    this.checkBoxManual.Name = "checkBoxManual";
		    this.checkBoxManual.UseVisualStyleBackColor = true;
		    this.checkBoxManual.CheckedChanged += new EventHandler(this.CheckBoxManual_CheckedChanged);
		    // 
		    // DataLinkDefineChartSettingDialog
		    // 
		    resources.ApplyResources(this, "$this");
		    this.AutoScaleMode = Windows.AutoScaleMode.Dpi;
		    this.CancelButton = this.buttonCancel;
		    this.Controls.Add(this.checkBoxManual);
		    this.Controls.Add(this.helpIcon1);
		    this.Controls.Add(this.valueBoxValue);
		    this.Controls.Add(this.flatButtonEdit);
		    this.Controls.Add(this.dataGridViewColumnRow);
		    this.Controls.Add(this.buttonCancel);
		    this.Controls.Add(this.buttonOK);
		    this.FormBorderStyle = Windows.FormBorderStyle.None;
		    this.MaximizeBox = false;
		    this.MinimizeBox = false;
		    this.Name = "DataLinkDefineChartSettingDialog";
		    this.ShowIcon = false;
		    this.ShowInTaskbar = false;
		    this.SizeGripStyle = Windows.SizeGripStyle.Show;
		    ((System.ComponentModel.ISupportInitialize)(this.dataGridViewColumnRow)).EndInit();
		    this.ResumeLayout(false);
		    this.PerformLayout();
		}

		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// Components are disposed first, and base.Dispose runs in the finally block so the
			// form is still released if component disposal throws.
			if (disposing) 
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		
		private void DisposeComponents()
		{
			System.ComponentModel.Container container1 = this.components;
			if (container1 != null) 
			{
				((IDisposable)container1).Dispose();
			}
		}
		#endregion

		#region プロパティ

		/// <summary>
		/// The getter infers the direction from the value box title. True labels grid rows with
		/// numbers, and false labels them with letters through GetName. Initialize reads this, so
		/// set it before the dialog is shown.
		/// </summary>
		public Boolean IsDirLeftRight
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				String title = "列幅";
				
				return this.valueBoxValue.Title == title;
			}

			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				if (value)
				{
					this.valueBoxValue.Title = "列幅";
					this.ColumnName.HeaderText = "行";
					this.ColumnValue.HeaderText = "高さ";
				}
				else
				{
					this.valueBoxValue.Title = "行高さ";
					this.ColumnName.HeaderText = "列";
					this.ColumnValue.HeaderText = "幅";
				}
			}
		}

		/// <summary>
		/// The inverse of the manual checkbox. Assigning it can raise CheckedChanged, which enables
		/// or disables the editing controls.
		/// </summary>
		private Boolean AutoMode
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				Boolean result = !this.checkBoxManual.Checked;

				
				
				return result;
			}

			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				Boolean check = (!value);
				this.checkBoxManual.Checked = check;

				
			}
		}
		#endregion

		/// <summary>
		/// Adds one normalized value per grid row in row order, then the normalized value box value
		/// as Length.
		/// </summary>
		public DataLinkCellLength GetData()
		{
			DataLinkCellLength cellLength = new DataLinkCellLength();

			cellLength.AutoMode = this.AutoMode;

			int length = this.dataGridViewColumnRow.Rows.Count;
			for (int rowIndex = 0; rowIndex < length; ++rowIndex)
			{
				Double value = DataLinkCellLength.Normalize(this.dataGridViewColumnRow["ColumnValue", rowIndex].Value);
				cellLength.Add(value);
			}

			cellLength.Length = DataLinkCellLength.Normalize(this.valueBoxValue.ValueDouble);

			
			
			return cellLength;
		}

		private void EnableControls([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean enable)
		{
			this.flatButtonEdit.Enabled = enable;
			this.valueBoxValue.Enabled = enable;
			this.dataGridViewColumnRow.Enabled = enable;

			
		}

		/// <summary>
		/// Numbers are 1-based. Letters use spreadsheet-style base 26 with no zero digit: index 27
		/// gives remaining 28, digit 27 gives 'B' with remaining 1, and digit 0 then gives 'A', so
		/// the result is "AB". Index 0 gives "A" and index 25 gives "Z".
		/// </summary>
		private String GetName(Int32 index)
		{
			String result;
			if (this.IsDirLeftRight)
			{
				result = (index + 1).ToString();
			}
			else
			{
				Int32 remaining = index + 1;
				String str = "";
				do
				{
					Int32 digitValue = remaining - 1;
					Char c = (Char)(digitValue % 26 + 65);
					str = c.ToString() + str;
					remaining = digitValue / 26;
				}
				while (remaining > 0);
				result = str;
			}

			
			return result;
		}

		private void Initialize()
		{
			// With no stored lengths, auto mode is on and all values start at zero. EnableControls
			// is called explicitly because the assignment raises no CheckedChanged when the
			// checkbox state does not change.
			this.AutoMode = ((cellLength != null) ? cellLength.AutoMode : true);
			this.EnableControls(!this.AutoMode);

			this.dataGridViewColumnRow.Rows.Clear();

			Int32 count;
			Int32 offset;
			if (this.IsDirLeftRight)
			{
				DataLinkFrameData data = this.frameData;
				count = data.Height;
				// The offset makes the labels match the frame's position. For example, with Column
				// 2 the first row is labelled GetName(2), which is "C".
				offset = data.Row;
			}
			else
			{
				DataLinkFrameData data2 = this.frameData;
				count = data2.Width;
				offset = data2.Column;
			}
			// Adds count empty rows in one call; the loop below fills their cells.
			this.dataGridViewColumnRow.Rows.Add(count);

			int length = count;
			for (int i = 0; i < length; ++i)
			{
				Windows.DataGridViewRow baseData = this.dataGridViewColumnRow.Rows[i];
				baseData.Cells["ColumnName"].Value = GetName(i + offset);
				DataLinkCellLength data2 = cellLength;
				Double value = (data2 != null) ? data2[i] : 0.0;
				baseData.Cells["ColumnValue"].Value = value;
			}

			DataLinkCellLength data3 = cellLength;
			Double result = (data3 != null) ? data3.Length : 0.0;
			this.valueBoxValue.ValueDouble = result;
		}

		/// <summary>
		/// Reads the current grid values, normalized, to seed the text editor dialog.
		/// </summary>
		private IEnumerable<Double> GetValues()
		{
			List<Double> val = new List<Double>();

			foreach (Windows.DataGridViewRow baseItem in this.dataGridViewColumnRow.Rows)
			{
				Double item = DataLinkCellLength.Normalize(baseItem.Cells["ColumnValue"].Value);
				val.Add(item);
			}

			return val;
		}

		/// <summary>
		/// Writes values to rows in order. Surplus values are ignored and rows without a value get
		/// 0.0. For example, two values on three rows leave the third at 0.0, and null sets every
		/// row to 0.0.
		/// </summary>
		private void SetValues(IEnumerable<Double> values)
		{
			int rowIndex = 0;
			int length = this.dataGridViewColumnRow.Rows.Count;
			if (values != null)
			{
				foreach (Double item in values)
				{
					if (rowIndex >= length) break;

					this.dataGridViewColumnRow["ColumnValue", rowIndex].Value = item;
					++rowIndex;
				}
			}

			if (rowIndex < length)
			{
				do
				{
					this.dataGridViewColumnRow["ColumnValue", rowIndex].Value = 0.0;
					++rowIndex;
				}
				while (rowIndex < length);
			}
		}

		/// <summary>
		/// Returns false for negative indices such as header cells, for anything out of range, and
		/// for the name column, so only value cells pass.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		private Boolean IsValidValueCell(Int32 col, Int32 row)
		{
			if (0 <= col && (col < this.dataGridViewColumnRow.Columns.Count) &&
				0 <= row && (row < this.dataGridViewColumnRow.Rows.Count))
			{
				String value = "ColumnValue";
				Boolean result = this.dataGridViewColumnRow.Columns[col].Name == value;

				
				
				return result;
			}

			
			return false;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		private Boolean IsCurrentCell(Int32 col, Int32 row)
		{
			Windows.DataGridViewCell cell = this.dataGridViewColumnRow.CurrentCell;

			Int32 isCurrent;
			if (cell != null && cell.ColumnIndex == col && cell.RowIndex == row)
			{
				isCurrent = 1;
			}
			else
			{
				isCurrent = 0;
			}
			
			
			
			return isCurrent != 0;
		}

		/// <summary>
		/// Stores the calculator result, normalized, in the cell remembered at the right-click.
		/// </summary>
		private void CalculateDialog_Selected(Object sender, SelectedValueEventArgs e)
		{
			this.calculateCell.Value = DataLinkCellLength.Normalize(e.Value);

			
		}

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.dataGridViewColumnRow, 0);
			list.Add(this.valueBoxValue, 0);

			
		}

		/// <summary>
		/// Initialization runs at first display rather than in the constructor, so properties set
		/// after construction, such as IsDirLeftRight, are already in place.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			this.Initialize();
		}

		private void CheckBoxManual_CheckedChanged(Object sender, EventArgs e)
		{
			Boolean enable = (!AutoMode);
			EnableControls(enable);
		}

		/// <summary>
		/// The editor starts from the current grid values, and the grid is changed only when it
		/// closes with OK.
		/// </summary>
		private void FlatButtonEdit_ButtonClick(Object sender, EventArgs e)
		{
			DataLinkDefineTextEditorDialog dialog = new DataLinkDefineTextEditorDialog();
			dialog.IsDirLeftRight = this.IsDirLeftRight;
			dialog.Values = this.GetValues();

			if (Application.ModalDialog.Show(dialog, "CmdPanel.DataLinkDefineExcelDialog.DataLinkDefineTextEditorDialog.Size") == Windows.DialogResult.OK)
			{
				this.SetValues(dialog.Values);
			}

			
		}

		private void DataGridViewColumnRow_CellDoubleClick(Object sender, Windows.DataGridViewCellEventArgs e)
		{
			if (this.IsValidValueCell(e.ColumnIndex, e.RowIndex))
			{
				// Makes the double-clicked cell current first so that BeginEdit(true) opens that
				// cell with its text selected. CellBeginEdit can still cancel the edit in auto
				// mode.
				if (!IsCurrentCell(e.ColumnIndex, e.RowIndex))
				{
					var dataBase = dataGridViewColumnRow;
					
					this.dataGridViewColumnRow.CurrentCell = dataBase[e.ColumnIndex, e.RowIndex];
				}
				this.dataGridViewColumnRow.BeginEdit(true);
			}

			
		}

		/// <summary>
		/// While the current value cell is in edit mode, the raw number is given to the editor in
		/// place of the "0.## mm" display text, so the unit suffix does not appear in the edited
		/// text.
		/// </summary>
		private void DataGridViewColumnRow_CellFormatting(Object sender, Windows.DataGridViewCellFormattingEventArgs e)
		{
			if (this.IsValidValueCell(e.ColumnIndex, e.RowIndex) && IsCurrentCell(e.ColumnIndex, e.RowIndex))
			{
				Boolean editing = this.dataGridViewColumnRow.IsCurrentCellInEditMode;
				if (editing && e.Value != null)
				{
					if (e.DesiredType == typeof(String))
					{
						e.Value = e.Value.ToString();
						e.FormattingApplied = true;
					}
					else if (e.DesiredType == typeof(Double))
					{
						if (e.Value != null)
						{
							e.Value = StringConvert.ToDouble(e.Value.ToString());
						}
						else
						{
							e.Value = 0.0;
						}
						e.FormattingApplied = true;
					}
				}
			}

			
		}

		/// <summary>
		/// Blocks editing of the name column always, and of value cells while in auto mode.
		/// </summary>
		private void DataGridViewColumnRow_CellBeginEdit(Object sender, Windows.DataGridViewCellCancelEventArgs e)
		{
			if (this.IsValidValueCell(e.ColumnIndex, e.RowIndex))
			{
				e.Cancel = AutoMode;
			}
			else
			{
				e.Cancel = true;
			}

			
		}

		/// <summary>
		/// Turns the typed text into a normalized double and sets ParsingApplied so the grid does
		/// not apply its own parsing.
		/// </summary>
		private void DataGridViewColumnRow_CellParsing(Object sender, Windows.DataGridViewCellParsingEventArgs e)
		{
			if (this.IsValidValueCell(e.ColumnIndex, e.RowIndex))
			{
				Double value = DataLinkCellLength.Normalize(e.Value);
				e.Value = value;
				e.ParsingApplied = true;
			}

			
		}

		/// <summary>
		/// Handling DataError stops the grid from showing its default error dialog; Cancel is left
		/// false.
		/// </summary>
		private void DataGridViewColumnRow_DataError(Object sender, Windows.DataGridViewDataErrorEventArgs e)
		{
			e.Cancel = false;

			
		}

		private void DataGridViewColumnRow_CellMouseClick(Object sender, Windows.DataGridViewCellMouseEventArgs e)
		{
			// The calculator opens only on right-click of a value cell in manual mode. It is
			// placed as a drop-down under the cell using screen coordinates and seeded with the
			// cell's current text, or with an empty string when the cell has no value.
			if (this.IsValidValueCell(e.ColumnIndex, e.RowIndex) && !AutoMode)
			{
				if (e.Button == Windows.MouseButtons.Right)
				{
					this.dataGridViewColumnRow.Rows[e.RowIndex].Selected = true;

					System.Drawing.Rectangle bounds = this.dataGridViewColumnRow.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
					bounds = this.dataGridViewColumnRow.RectangleToScreen(bounds);

					var database = this.dataGridViewColumnRow;
					this.calculateCell = database[e.ColumnIndex, e.RowIndex];
					CalculateDialog dialog = new CalculateDialog();
					if (calculateCell.Value != null)
					{
						dialog.Value = calculateCell.Value.ToString();
					}
					else
					{
						dialog.Value = "";
					}
					var size = dialog.Size;
					System.Drawing.Rectangle rectangle = ControlPaint.GetDropDownBounds(bounds, size);
					dialog.Bounds = rectangle;
					dialog.Selected += new SelectedValueEventHandler(this.CalculateDialog_Selected);
					dialog.Show(this.dataGridViewColumnRow);
				}
			}

			
		}

		/// <summary>
		/// Writes the value box contents back in normalized form once editing ends, so GetData and
		/// the display agree.
		/// </summary>
		private void ValueBoxValue_ValueEditEnd(Object sender, EventArgs e)
		{
			this.valueBoxValue.ValueDouble = DataLinkCellLength.Normalize(this.valueBoxValue.Value);

			
		}

		/// <summary>
		/// Applies the same normalization after a value is picked through the value box's
		/// calculator.
		/// </summary>
		private void ValueBoxValue_CalculateSelected(Object sender, EventArgs e)
		{
			this.valueBoxValue.ValueDouble = DataLinkCellLength.Normalize(this.valueBoxValue.Value);

			
		}

	}
}
