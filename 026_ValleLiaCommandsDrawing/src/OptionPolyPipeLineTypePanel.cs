/*
 * Edits the poly pipe line type settings: a grid of rows (code, style, width), a label choice for
 * drawings and another for joints, a joint width and a destination value. ImportSettings fills the
 * controls from indexed keys in LocalSettings, and ExportSettings writes them back under the same
 * keys. The user adds or edits rows through a modal OptionPolyPipeLineTypeDialog and deletes the
 * selected row. The up and down buttons are handed to the grid as its RowsUpButton and
 * RowsDownButton. The edit, delete and move buttons are enabled only while a row is selected, and
 * every selection change refreshes this.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Option panel for poly pipe line types.
	/// </summary>
	public class OptionPolyPipeLineTypePanel : System.Windows.Forms.UserControl, ValleLia.Forms.ILocalSettingsPanel
	{
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Button buttonDel;
		/// <summary>
		/// Holds one row per line type: cell 0 is the code string, cell 1 the style string and cell
		/// 2 the width as a boxed double. Both ExportSettings and buttonEdit_Click cast cell 2
		/// directly to double.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private ValleLia.Forms.Controls.FlatButton upButton;
		private System.Windows.Forms.GroupBox drawingGroupBox;
		private System.Windows.Forms.RadioButton radioButtonNote;
		private System.Windows.Forms.RadioButton radioButtonSize;
		private System.Windows.Forms.RadioButton radioButtonStockNumber;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineJointWidth;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineDestination;
		private System.Windows.Forms.GroupBox groupBoxJoint;
		private System.Windows.Forms.RadioButton radioButtonJointNote;
		private System.Windows.Forms.RadioButton radioButtonJointNumber;
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// minRow.
		/// </summary>
		private int minRow = 0;
		/// <summary>
		/// stringFormat.
		/// </summary>
		private string stringFormat;
		/// <summary>
		/// dataList.
		/// </summary>
		private List<string> dataList;
		/// <summary>
		/// sizeFormatSettings.
		/// </summary>
		private SettingsProvider sizeFormatSettings;

		/// <summary>
		/// Initializes a new instance of the <see cref="OptionPolyPipeLineTypePanel"/> class.
		/// </summary>
		public OptionPolyPipeLineTypePanel()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			this.InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);

			//
			// This
			//
			this.Text = "加工図";

			//
			// upButton / downButton
			//
			string svgName = "ArrowUp";
			// Looks up the arrow images by key in Application.SmallImages and assigns them after
			// InitializeComponent has run.
			this.upButton.Image = Application.SmallImages[svgName];
			svgName = "ArrowDown";
			this.downButton.Image = Application.SmallImages[svgName];
		}
		/// <summary>
		/// InitializeComponent.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPolyPipeLineTypePanel));
			System.Windows.Forms.DataGridViewCellStyle Column4Style = new System.Windows.Forms.DataGridViewCellStyle();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonDel = new System.Windows.Forms.Button();
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.drawingGroupBox = new System.Windows.Forms.GroupBox();
			this.radioButtonNote = new System.Windows.Forms.RadioButton();
			this.radioButtonSize = new System.Windows.Forms.RadioButton();
			this.radioButtonStockNumber = new System.Windows.Forms.RadioButton();
			this.textBoxWithHeadlineJointWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineDestination = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBoxJoint = new System.Windows.Forms.GroupBox();
			this.radioButtonJointNote = new System.Windows.Forms.RadioButton();
			this.radioButtonJointNumber = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.drawingGroupBox.SuspendLayout();
			this.groupBoxJoint.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// buttonDel
			// 
			resources.ApplyResources(this.buttonDel, "buttonDel");
			this.buttonDel.Name = "buttonDel";
			this.buttonDel.UseVisualStyleBackColor = true;
			this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
			// 
			// dataGridView1
			// 
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AllowDrop = true;
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.Column2,
				this.Column3,
				this.Column4});
			this.dataGridView1.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
			this.dataGridView1.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.NotSelectColumns = null;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowsDownButton = this.downButton;
			this.dataGridView1.RowsUpButton = this.upButton;
			this.dataGridView1.RowTemplate.Height = 21;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
			this.dataGridView1.CellStateChanged += new System.Windows.Forms.DataGridViewCellStateChangedEventHandler(this.dataGridView1_CellStateChanged);
			this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column2.FillWeight = 70F;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			Column4Style.Format = "##0.# pt";
			Column4Style.NullValue = null;
			this.Column4.DefaultCellStyle = Column4Style;
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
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
			// drawingGroupBox
			// 
			resources.ApplyResources(this.drawingGroupBox, "drawingGroupBox");
			this.drawingGroupBox.Controls.Add(this.radioButtonNote);
			this.drawingGroupBox.Controls.Add(this.radioButtonSize);
			this.drawingGroupBox.Controls.Add(this.radioButtonStockNumber);
			this.drawingGroupBox.Name = "drawingGroupBox";
			this.drawingGroupBox.TabStop = false;
			// 
			// radioButtonNote
			// 
			resources.ApplyResources(this.radioButtonNote, "radioButtonNote");
			this.radioButtonNote.Name = "radioButtonNote";
			this.radioButtonNote.UseVisualStyleBackColor = true;
			// 
			// radioButtonSize
			// 
			resources.ApplyResources(this.radioButtonSize, "radioButtonSize");
			this.radioButtonSize.Name = "radioButtonSize";
			this.radioButtonSize.UseVisualStyleBackColor = true;
			// 
			// radioButtonStockNumber
			// 
			resources.ApplyResources(this.radioButtonStockNumber, "radioButtonStockNumber");
			this.radioButtonStockNumber.Name = "radioButtonStockNumber";
			this.radioButtonStockNumber.UseVisualStyleBackColor = true;
			// 
			// textBoxWithHeadlineJointWidth
			// 
			resources.ApplyResources(this.textBoxWithHeadlineJointWidth, "textBoxWithHeadlineJointWidth");
			this.textBoxWithHeadlineJointWidth.Name = "textBoxWithHeadlineJointWidth";
			this.textBoxWithHeadlineJointWidth.ValueType = ValleLia.Forms.Controls.ValueType.All;
			// 
			// textBoxWithHeadlineDestination
			// 
			resources.ApplyResources(this.textBoxWithHeadlineDestination, "textBoxWithHeadlineDestination");
			this.textBoxWithHeadlineDestination.Name = "textBoxWithHeadlineDestination";
			this.textBoxWithHeadlineDestination.ValueType = ValleLia.Forms.Controls.ValueType.All;
			// 
			// groupBoxJoint
			// 
			resources.ApplyResources(this.groupBoxJoint, "groupBoxJoint");
			this.groupBoxJoint.Controls.Add(this.radioButtonJointNote);
			this.groupBoxJoint.Controls.Add(this.radioButtonJointNumber);
			this.groupBoxJoint.Name = "groupBoxJoint";
			this.groupBoxJoint.TabStop = false;
			// 
			// radioButtonJointNote
			// 
			resources.ApplyResources(this.radioButtonJointNote, "radioButtonJointNote");
			this.radioButtonJointNote.Name = "radioButtonJointNote";
			this.radioButtonJointNote.UseVisualStyleBackColor = true;
			// 
			// radioButtonJointNumber
			// 
			resources.ApplyResources(this.radioButtonJointNumber, "radioButtonJointNumber");
			this.radioButtonJointNumber.Name = "radioButtonJointNumber";
			this.radioButtonJointNumber.UseVisualStyleBackColor = true;
			// 
			// OptionPolyPipeLineTypePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBoxJoint);
			this.Controls.Add(this.textBoxWithHeadlineDestination);
			this.Controls.Add(this.textBoxWithHeadlineJointWidth);
			this.Controls.Add(this.drawingGroupBox);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.buttonDel);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonAdd);
			this.Name = "OptionPolyPipeLineTypePanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.drawingGroupBox.ResumeLayout(false);
			this.drawingGroupBox.PerformLayout();
			this.groupBoxJoint.ResumeLayout(false);
			this.groupBoxJoint.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// WriteTypes.
		/// </summary>
		public enum WriteTypes
		{
			/// <summary>
			/// Number.
			/// </summary>
			Number,
			/// <summary>
			/// Size.
			/// </summary>
			Size,
			/// <summary>
			/// Note.
			/// </summary>
			Note,
		}
		/// <summary>
		/// WriteType.
		/// </summary>
		public WriteTypes WriteType
		{
			// Checks the stock number button first, then size; any other state, including no
			// button checked, reports Note.
			get
			{
				if (this.radioButtonStockNumber.Checked)
				{
					return WriteTypes.Number;
				}
				else if (this.radioButtonSize.Checked)
				{
					return WriteTypes.Size;
				}
				return WriteTypes.Note;
			}
			// Checks only the matching button. The other buttons in drawingGroupBox clear through
			// normal RadioButton auto-check behaviour.
			set
			{
				if (value == WriteTypes.Number)
				{
					this.radioButtonStockNumber.Checked = true;
				}
				else if (value == WriteTypes.Size)
				{
					this.radioButtonSize.Checked = true;
				}
				else if (value == WriteTypes.Note)
				{
					this.radioButtonNote.Checked = true;
				}
			}
		}
		/// <summary>
		/// WriteTypeJoint.
		/// </summary>
		public WriteTypes WriteTypeJoint
		{
			// Size is never returned here. Any state other than the joint note button being
			// checked reads back as Number.
			get
			{
				if (this.radioButtonJointNumber.Checked)
				{
					return WriteTypes.Number;
				}
				else if (this.radioButtonJointNote.Checked)
				{
					return WriteTypes.Note;
				}
				return WriteTypes.Number;
			}
			// The joint group has no size button, so Size, like any value other than Note, selects
			// the number button.
			set
			{
				if (value == WriteTypes.Number)
				{
					this.radioButtonJointNumber.Checked = true;
				}
				else if (value == WriteTypes.Note)
				{
					this.radioButtonJointNote.Checked = true;
				}
				else
				{
					this.radioButtonJointNumber.Checked = true;
				}
			}
		}
		/// <summary>
		/// JointWidth.
		/// </summary>
		public double JointWidth
		{
			// Passes straight through to the text box. Negative values are kept here and clamped
			// to zero only by ExportSettings.
			get
			{
				return this.textBoxWithHeadlineJointWidth.ValueDouble;
			}
			set
			{
				this.textBoxWithHeadlineJointWidth.ValueDouble = value;
			}
		}
		/// <summary>
		/// Destination.
		/// </summary>
		public double Destination
		{
			get
			{
				return this.textBoxWithHeadlineDestination.ValueDouble;
			}
			set
			{
				this.textBoxWithHeadlineDestination.ValueDouble = value;
			}
		}

		/// <summary>
		/// GetSelectedIndex.
		/// </summary>
		/// <returns>int.</returns>
		protected int GetSelectedIndex()
		{
			// With FullRowSelect and MultiSelect off, all selected cells share one row, so the
			// first cell's RowIndex identifies it. Returns -1 when nothing is selected.
			if (this.dataGridView1.SelectedCells != null && this.dataGridView1.SelectedCells.Count > 0)
			{
				return this.dataGridView1.SelectedCells[0].RowIndex;
			}
			return -1;
		}
		#region [ILocalSettingsPanel インターフェース実装]
		/// <summary>
		/// Importing settings from global area to the panel.
		/// All settings data by OptionDialog is imported.
		/// </summary>
		/// <param name="data">An object with setting data for PanelForm.</param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			// Clearing first keeps repeated imports from appending duplicate rows.
			this.dataGridView1.Rows.Clear();

			// ダイアログを開いた際の表示処理.
			int iCount = data.LocalSettings.GetInt32("StaticSettings.Drawing.PolyPipeLineTypeCount", 0);
			// Each row is stored under keys suffixed with its index. For a count of 2 that is
			// code0, style0, width0, code1, style1 and width1. A missing key gives an empty string
			// or 0.
			for (int i = 0; i < iCount; i++)
			{
				string stockNumber = "";
				string code = data.LocalSettings.GetString("StaticSettings.Drawing.PolyPipeLineType.code" + i, stockNumber);

				string size = "";
				string style = data.LocalSettings.GetString("StaticSettings.Drawing.PolyPipeLineType.style" + i, size);

				double dWidth = 0;
				dWidth = data.LocalSettings.GetDouble("StaticSettings.Drawing.PolyPipeLineType.width" + i, dWidth);

				this.dataGridView1.Rows.Add(new object[] { code, style, dWidth });
			}
			// Without a stored value the drawing label defaults to Size and the joint label
			// defaults to Number.
			WriteTypes wt = WriteTypes.Size;
			data.LocalSettings.GetValue<WriteTypes>("StaticSettings.Drawing.PolyPipeLineType.WriteType", ref wt);
			this.WriteType = wt;
			WriteTypes wtJoint = WriteTypes.Number;
			data.LocalSettings.GetValue<WriteTypes>("StaticSettings.Drawing.PolyPipeLineType.WriteTypeJoint", ref wtJoint);
			this.WriteTypeJoint = wtJoint;
			// Joint width and destination both default to 20 when no value is stored.
			this.JointWidth = data.LocalSettings.GetDouble("StaticSettings.Drawing.PolyPipeLineType.JointWidth", 20); // デフォルト値.
			this.Destination = data.LocalSettings.GetDouble("StaticSettings.Drawing.PolyPipeLineType.Destination", 20); // デフォルト値.

			// The handler ignores its arguments, so passing nulls just refreshes button enablement
			// for the rows just loaded.
			this.dataGridView1_CellStateChanged(null, null);
		}
		/// <summary>
		/// Exporting the settings in the panel back to global area.
		/// All settings data by OptionDialog is exported.
		/// </summary>
		/// <param name="data">An object with setting values to be written into the global area.</param>
		/// <param name="status">Whether apply is clicked or not.</param>
		public virtual void ExportSettings(LocalSettingsData data, ValleLia.Forms.LocalSettingsStatus status)
		{
			int count = 0;
			// Rows are numbered from 0 in their current display order, so reordered or deleted
			// rows are saved contiguously in the new order. ImportSettings reads only indices
			// below the count written afterwards.
			foreach (DataGridViewRow dr in this.dataGridView1.Rows)
			{
				data.LocalSettings.SetString("StaticSettings.Drawing.PolyPipeLineType.code" + count, dr.Cells[0].Value.ToString());
				data.LocalSettings.SetString("StaticSettings.Drawing.PolyPipeLineType.style" + count, dr.Cells[1].Value.ToString());
				// Unboxes the width, so cell 2 must hold a double. ImportSettings puts one there
				// through GetDouble.
				double width = (double)dr.Cells[2].Value;
				data.LocalSettings.SetDouble("StaticSettings.Drawing.PolyPipeLineType.width" + count, width);
				count++;
			}
			data.LocalSettings.SetInt32("StaticSettings.Drawing.PolyPipeLineTypeCount", count);
			string key = "StaticSettings.Drawing.PolyPipeLineType.WriteType";
			data.LocalSettings.SetValue<WriteTypes>(key, this.WriteType);
			string key2 = "StaticSettings.Drawing.PolyPipeLineType.WriteTypeJoint";
			data.LocalSettings.SetValue<WriteTypes>(key2, this.WriteTypeJoint);
			// Negative values are stored as 0; for example, -5 is saved as 0 while the text box
			// still shows -5.
			double dw = this.JointWidth;
			if (this.JointWidth < 0)
			{
				dw = 0;
			}
			data.LocalSettings.SetDouble("StaticSettings.Drawing.PolyPipeLineType.JointWidth", dw);
			double dd = this.Destination;
			if (this.Destination < 0)
			{
				dd = 0;
			}
			data.LocalSettings.SetDouble("StaticSettings.Drawing.PolyPipeLineType.Destination", dd);
		}

		/// <summary>
		/// UpdatePanel.
		/// </summary>
		/// <param name="dialog">ILocalSettingsDialog.</param>
		public virtual void UpdatePanel(ValleLia.Forms.ILocalSettingsDialog dialog)
		{
		}

		/// <summary>
		/// OnActionMessage.
		/// </summary>
		/// <param name="args">LocalSettingsPanelActionMessageArgs.</param>
		public virtual void OnActionMessage(ValleLia.Forms.LocalSettingsPanelActionMessageArgs args)
		{
		}
		#endregion

		#region Events related to the user interface in the panel.
		/// <summary>
		/// Event handler called when deleting a line from a table.
		/// </summary>
		/// <param name="sender">Object that generated the event.</param>
		/// <param name="e">The event parameter.</param>
		private void buttonDel_Click(object sender, EventArgs e)
		{
			// When nothing is selected the index is -1, which is below minRow (0), so no row is
			// removed.
			int iIndex = this.GetSelectedIndex();
			if (iIndex >= this.minRow)
			{
				this.dataGridView1.Rows.RemoveAt(iIndex);
			}
		}
		/// <summary>
		/// Event handler called when add a setting to a table.
		/// </summary>
		/// <param name="sender">Object that generated the event.</param>
		/// <param name="e">The event parameter.</param>
		private void buttonAdd_Click(object sender, EventArgs e)
		{
			// A fresh dialog is created on each click, and a row is appended at the end only when
			// the dialog returns OK.
			OptionPolyPipeLineTypeDialog dlg = new OptionPolyPipeLineTypeDialog();
			if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK)
			{
				this.dataGridView1.Rows.Add(new object[] { dlg.Code, dlg.Style, dlg.Dwidth });
			}
		}
		/// <summary>
		/// Event handler called when editing settings.
		/// </summary>
		/// <param name="sender">Object that generated the event.</param>
		/// <param name="e">The event parameter.</param>
		private void buttonEdit_Click(object sender, EventArgs e)
		{
			OptionPolyPipeLineTypeDialog dlg = new OptionPolyPipeLineTypeDialog();
			// Prefills the dialog from the selected row. The cells are overwritten only on OK, so
			// Cancel leaves the row unchanged.
			int iIndex = this.GetSelectedIndex();
			if (iIndex >= this.minRow)
			{
				DataGridViewRow dr = this.dataGridView1.Rows[iIndex];
				dlg.Code = dr.Cells[0].Value.ToString();
				dlg.Style = dr.Cells[1].Value.ToString();
				dlg.Dwidth = (double)dr.Cells[2].Value;
				DialogResult result = Application.ModalDialog.Show(dlg, this);
				if (result == DialogResult.OK)
				{
					dr.Cells[0].Value = dlg.Code;
					dr.Cells[1].Value = dlg.Style;
					dr.Cells[2].Value = dlg.Dwidth;
				}
			}
		}

		/// <summary>
		/// Enables or disables the four row buttons together based only on whether a row is
		/// selected, not on its position in the grid.
		/// </summary>
		private void dataGridView1_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
		{
			if (this.GetSelectedIndex() >= 0)
			{
				this.buttonEdit.Enabled = true;
				this.buttonDel.Enabled = true;
				this.upButton.Enabled = true;
				this.downButton.Enabled = true;
			}
			else
			{
				this.buttonEdit.Enabled = false;
				this.buttonDel.Enabled = false;
				this.upButton.Enabled = false;
				this.downButton.Enabled = false;
			}
		}
		/// <summary>
		/// dataGridView1_CellDoubleClick.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">DataGridViewCellEventArgs.</param>
		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// Reuses the edit handler, which acts on the currently selected row rather than on
			// e.RowIndex.
			this.buttonEdit_Click(null, null);
		}
		/// <summary>
		/// dataGridView1_SelectionChanged.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">EventArgs.</param>
		private void dataGridView1_SelectionChanged(object sender, EventArgs e)
		{
			// Keeps button enablement in step with the selection, using the same logic as a cell
			// state change.
			this.dataGridView1_CellStateChanged(null, null);
		}

		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">Set to <c>true</c> if managed resources should be disposed; otherwise, <c>false</c>.</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Disposes designer components inside try so that base.Dispose still runs in finally
			// if that throws.
			if (disposing)
			{
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
		#endregion
	}
}
