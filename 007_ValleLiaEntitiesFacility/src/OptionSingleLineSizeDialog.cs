/*
 * Shows a grid of symbol size values, one row per dictionary key that the chosen mode admits, and
 * lets the user edit a private copy of them. The constructor deep-copies the input and fills the
 * grid through SetDataGridView, which turns each key into a display name; on OK, UpdateData
 * reverses that mapping and writes the cells back into the copy, which callers read through
 * SymbolSizeDic. Exec multiplies the selected cells by the scale from the combo box, and Reset
 * reloads defaults for the shown keys. The scale is restored from Settings on open and saved again
 * on OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Entities.Facility
{
	public class OptionSingleLineSizeDialog : Form
	{
		public enum Modes
		{
			Joint,
			Valve,
			Vertical
		}

		private Button buttonOK;

		private Button buttonCancel;

		private ValleLia.Forms.Controls.DataGridView dataGridView;

		private DataGridViewTextBoxColumn Column0;

		private DataGridViewTextBoxColumn Column1;

		private DataGridViewTextBoxColumn Column2;

		private DataGridViewTextBoxColumn Column3;

		private DataGridViewTextBoxColumn Column4;

		private DataGridViewTextBoxColumn Column12;

		private DataGridViewTextBoxColumn Column5;

		private DataGridViewTextBoxColumn Column6;

		private DataGridViewTextBoxColumn Column8;

		private DataGridViewTextBoxColumn Column9;

		private DataGridViewTextBoxColumn Column10;

		private DataGridViewTextBoxColumn Column11;

		private DataGridViewTextBoxColumn Column7;

		private ComboBoxWithHeadline comboBoxWithHeadline1;

		private Label label1;

		private Button buttonExec;

		private Button buttonReset;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Working copy of the sizes. Each array needs at least 12 entries, because grid cell j
		/// holds array index j-1 for j from 1 to 12.
		/// </summary>
		private Dictionary<string, double[]> symbolSizeDic;

		/// <summary>
		/// Kept in a field so that removing and re-adding the same delegate instance leaves one
		/// subscription per editing control.
		/// </summary>
		private PreviewKeyDownEventHandler previewKeyDownDelegate;

		private Modes mode;

		public Dictionary<string, double[]> SymbolSizeDic => symbolSizeDic;

		public OptionSingleLineSizeDialog(Dictionary<string, double[]> symbolSizeDic, Modes mode)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.symbolSizeDic = new Dictionary<string, double[]>();
			// Each array is cloned so that edits never reach the caller's arrays, and Cancel
			// leaves them as they were.
			foreach (string key in symbolSizeDic.Keys)
			{
				this.symbolSizeDic[key] = (double[])symbolSizeDic[key].Clone();
			}
			this.mode = mode;
			comboBoxWithHeadline1.Items.Add(0.5);
			comboBoxWithHeadline1.Items.Add(0.8);
			comboBoxWithHeadline1.Items.Add(1.25);
			comboBoxWithHeadline1.Items.Add(1.5);
			comboBoxWithHeadline1.Items.Add(2.0);
			string name = "OptionSingleLineSizeDialog.Scale";
			// Uses 1.5 when nothing has been saved. The value is written back only by
			// buttonOK_Click.
			comboBoxWithHeadline1.ValueDouble = Settings.GetDouble(name, 1.5);
			SetDataGridView();
			// Vertical narrows the name column and the form by 100 units and Joint by 80, both
			// converted to device units first. Valve keeps the designer width.
			int widthChange = 0;
			switch (this.mode)
			{
			case Modes.Vertical:
				widthChange = DpiHelper.ToDevice(-100);
				break;
			case Modes.Joint:
				widthChange = DpiHelper.ToDevice(-80);
				break;
			}
			int width = Column0.Width + widthChange;
			Column0.Width = width;
			base.Width += widthChange;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(OptionSingleLineSizeDialog));
			buttonOK = new System.Windows.Forms.Button();
			buttonCancel = new System.Windows.Forms.Button();
			dataGridView = new ValleLia.Forms.Controls.DataGridView();
			Column0 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			label1 = new System.Windows.Forms.Label();
			buttonExec = new System.Windows.Forms.Button();
			buttonReset = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)dataGridView).BeginInit();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(buttonOK, "buttonOK");
			buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonOK.Name = "buttonOK";
			buttonOK.UseVisualStyleBackColor = true;
			buttonOK.Click += new System.EventHandler(buttonOK_Click);
			componentResourceManager.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(dataGridView, "dataGridView");
			dataGridView.AllowUserToAddRows = false;
			dataGridView.AllowUserToDeleteRows = false;
			dataGridView.AllowUserToResizeColumns = false;
			dataGridView.AllowUserToResizeRows = false;
			dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[13]
			{
				Column0,
				Column1,
				Column2,
				Column3,
				Column4,
				Column12,
				Column5,
				Column6,
				Column8,
				Column9,
				Column10,
				Column11,
				Column7
			});
			dataGridView.DisplayDisabled = false;
			dataGridView.Name = "dataGridView";
			dataGridView.RowHeadersVisible = false;
			dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(dataGridView_CellPainting);
			dataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(dataGridView_EditingControlShowing);
			Column0.DefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle
			{
				SelectionBackColor = System.Drawing.Color.White,
				SelectionForeColor = System.Drawing.Color.Black
			};
			componentResourceManager.ApplyResources(Column0, "Column0");
			Column0.Name = "Column0";
			Column0.ReadOnly = true;
			Column0.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			Column0.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column1, "Column1");
			Column1.Name = "Column1";
			Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column2, "Column2");
			Column2.Name = "Column2";
			Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column3, "Column3");
			Column3.Name = "Column3";
			Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column4, "Column4");
			Column4.Name = "Column4";
			Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column12.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column12, "Column12");
			Column12.Name = "Column12";
			Column12.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column5, "Column5");
			Column5.Name = "Column5";
			Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column6, "Column6");
			Column6.Name = "Column6";
			Column6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column8.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column8, "Column8");
			Column8.Name = "Column8";
			Column8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column9, "Column9");
			Column9.Name = "Column9";
			Column9.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column10, "Column10");
			Column10.Name = "Column10";
			Column10.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column11, "Column11");
			Column11.Name = "Column11";
			Column11.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			Column7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(Column7, "Column7");
			Column7.Name = "Column7";
			Column7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			componentResourceManager.ApplyResources(comboBoxWithHeadline1, "comboBoxWithHeadline1");
			comboBoxWithHeadline1.MaxLength = 23;
			comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
			comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			comboBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			componentResourceManager.ApplyResources(label1, "label1");
			label1.Name = "label1";
			componentResourceManager.ApplyResources(buttonExec, "buttonExec");
			buttonExec.Name = "buttonExec";
			buttonExec.UseVisualStyleBackColor = true;
			buttonExec.Click += new System.EventHandler(buttonExec_Click);
			componentResourceManager.ApplyResources(buttonReset, "buttonReset");
			buttonReset.Name = "buttonReset";
			buttonReset.UseVisualStyleBackColor = true;
			buttonReset.Click += new System.EventHandler(buttonReset_Click);
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.CancelButton = buttonCancel;
			base.Controls.Add(buttonReset);
			base.Controls.Add(buttonExec);
			base.Controls.Add(label1);
			base.Controls.Add(comboBoxWithHeadline1);
			base.Controls.Add(dataGridView);
			base.Controls.Add(buttonCancel);
			base.Controls.Add(buttonOK);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "OptionSingleLineSizeDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)dataGridView).EndInit();
			base.ResumeLayout(false);
		}

		private void SetDataGridView()
		{
			dataGridView.Rows.Clear();
			// Rows follow the dictionary's key order, skipping keys that IsUse rejects.
			foreach (string item2 in symbolSizeDic.Keys)
			{
				if (!IsUse(item2))
				{
					continue;
				}
				string text = item2;
				if (mode == Modes.Vertical)
				{
					// The marker is removed only for display. UpdateData appends it again, so the
					// two must stay in step.
					text = item2.Replace("(竪)", "");
				}
				// UpdateData applies the inverse conversions in reverse order. The round trip must
				// give back the original key, because symbolSizeDic[text] needs the key to exist.
				text = ValleLia.Tools.PurposeList.SymbolSubSetNameToListName(text);
				text = ValleLia.Tools.PurposeList.SymbolKeyNameToLanguageName(text);
				// The name first, then array entries 0 to 11, in the order the 13 columns were
				// added.
				object[] values = new object[13]
				{
					text,
					symbolSizeDic[item2][0],
					symbolSizeDic[item2][1],
					symbolSizeDic[item2][2],
					symbolSizeDic[item2][3],
					symbolSizeDic[item2][4],
					symbolSizeDic[item2][5],
					symbolSizeDic[item2][6],
					symbolSizeDic[item2][7],
					symbolSizeDic[item2][8],
					symbolSizeDic[item2][9],
					symbolSizeDic[item2][10],
					symbolSizeDic[item2][11]
				};
				dataGridView.Rows.Add(values);
			}
		}

		private void UpdateData()
		{
			for (int i = 0; i < dataGridView.Rows.Count; i++)
			{
				string text = dataGridView.Rows[i].Cells[0].Value.ToString();
				text = ValleLia.Tools.PurposeList.LanguageNameToSymbolKeyName(text);
				text = ValleLia.Tools.PurposeList.ListNameToSymbolSubSetName(text);
				if (mode == Modes.Vertical)
				{
					text += "(竪)";
				}
				if (!IsUse(text))
				{
					continue;
				}
				for (int j = 1; j < 13; j++)
				{
					if (dataGridView.Rows[i].Cells[j].Value != null)
					{
						symbolSizeDic[text][j - 1] = StringConvert.ToDouble(dataGridView.Rows[i].Cells[j].Value.ToString());
					}
					else
					{
						symbolSizeDic[text][j - 1] = 0.0;
					}
				}
			}
		}

		/// <summary>
		/// Keys containing "ダクト" are hidden in every mode. The seven listed names appear only in
		/// Valve mode, and Valve mode shows nothing else. The other modes split on the "(竪)"
		/// marker: for example, "弁類" under Joint returns false.
		/// </summary>
		private bool IsUse(string key)
		{
			if (key.Contains("ダクト"))
			{
				return false;
			}
			if (key == "弁類" || key == "ダンパー類" || key == "キャンバス" || key == "VAV・CAV" || key == "フランジ止め・金網 (間隔)" || key == "フランジ止め・金網 (サイズ)" || key == "消音エルボ")
			{
				return mode == Modes.Valve;
			}
			if (mode == Modes.Valve)
			{
				return false;
			}
			bool isVertical = key.Contains("(竪)");
			if (mode == Modes.Vertical)
			{
				return isVertical;
			}
			return !isVertical;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// buttonOK already has DialogResult.OK, so the form closes after this handler. The
			// grid must be written back here, before the caller reads SymbolSizeDic.
			UpdateData();
			string name = "OptionSingleLineSizeDialog.Scale";
			Settings.set_Double(name, comboBoxWithHeadline1.ValueDouble);
		}

		private void buttonReset_Click(object sender, EventArgs e)
		{
			// The keys are collected first, so the dictionary is not changed while its Keys are
			// being enumerated.
			List<string> list = new List<string>();
			foreach (string item2 in symbolSizeDic.Keys)
			{
				if (IsUse(item2))
				{
					list.Add(item2);
				}
			}
			foreach (string item3 in list)
			{
				// Only the keys this mode shows are replaced. Grid edits not yet confirmed with OK
				// are discarded by the refill.
				symbolSizeDic[item3] = ValleLia.Tools.SingleLineSetting.GetSymbolSizeDefault(item3);
			}
			SetDataGridView();
		}

		private void buttonExec_Click(object sender, EventArgs e)
		{
			double valueDouble = comboBoxWithHeadline1.ValueDouble;
			// A scale of zero or less, or an empty selection, does nothing.
			if (valueDouble <= 0.0 || dataGridView.SelectedCells.Count == 0)
			{
				return;
			}
			foreach (DataGridViewCell selectedCell in dataGridView.SelectedCells)
			{
				// The name column is skipped. For example, 3.0 × 1.5 = 4.5, rounded to 2 places.
				// Only the grid changes; the dictionary is updated on OK.
				if (selectedCell.ColumnIndex >= 1)
				{
					double scaledValue = StringConvert.ToDouble(selectedCell.Value.ToString()) * valueDouble;
					selectedCell.Value = Calc.Round(scaledValue, 2);
				}
			}
		}

		private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// The name column is painted by hand except in Vertical mode. The text goes inside a
			// 1-pixel inset, with the icon drawn on top.
			if (e.RowIndex >= 0 && e.ColumnIndex == 0 && mode != Modes.Vertical)
			{
				bool paintSelected = false;
				Color color;
				Color color2;
				if ((e.State & DataGridViewElementStates.Selected) != 0)
				{
					color = e.CellStyle.SelectionForeColor;
					color2 = e.CellStyle.SelectionBackColor;
					paintSelected = true;
				}
				else
				{
					color = e.CellStyle.ForeColor;
					color2 = e.CellStyle.BackColor;
				}
				e.PaintBackground(e.CellBounds, paintSelected);
				Rectangle cellBounds = e.CellBounds;
				cellBounds.Width -= 2;
				cellBounds.Height -= 2;
				int num = cellBounds.X + 1;
				cellBounds.X = num;
				num = cellBounds.Y + 1;
				cellBounds.Y = num;
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, e.Value.ToString(), e.CellStyle.Font, cellBounds, color, color2);
				string text = e.Value.ToString();
				// The display name is mapped to an image name when the value list exists;
				// otherwise the display name is used as it stands.
				ValueList valueList = Application.ValueLists["PurposeSymbol2Image"];
				if (valueList != null)
				{
					text = valueList.get_ValueOfName(text);
				}
				Image image = Application.OtherImages["Facility.PurposeSymbol2." + text];
				if (image != null)
				{
					// Cell Y 40 and height 22 give y = 40 + 11 - 8 = 43. Cell X 0, width 120 and a
					// 16-pixel image give x = 120 - 1 - 16 = 103, which sets the icon against the
					// right edge.
					int y = e.CellBounds.Y + e.CellBounds.Height / 2 - 8;
					int iconOffset = -1 - image.Width;
					int x = e.CellBounds.Width + iconOffset;
					int x2 = e.CellBounds.X + x;
					e.Graphics.DrawImage(image, x2, y, image.Width, image.Height);
				}
				// This suppresses the grid's default painting of this cell.
				e.Handled = true;
			}
		}

		private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control != null)
			{
				if (previewKeyDownDelegate == null)
				{
					previewKeyDownDelegate = dataGridViewEditing_PreviewKeyDown;
				}
				// Removing before adding keeps a reused editing control from receiving the handler
				// twice.
				e.Control.PreviewKeyDown -= previewKeyDownDelegate;
				e.Control.PreviewKeyDown += previewKeyDownDelegate;
			}
		}

		private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// When the whole text is selected, Home or End first clears the selection.
			if ((e.KeyCode == Keys.Home || e.KeyCode == Keys.End) && sender is DataGridViewTextBoxEditingControl dataGridViewTextBoxEditingControl && dataGridViewTextBoxEditingControl.SelectionLength == dataGridViewTextBoxEditingControl.TextLength)
			{
				dataGridViewTextBoxEditingControl.DeselectAll();
			}
		}
	}
}
