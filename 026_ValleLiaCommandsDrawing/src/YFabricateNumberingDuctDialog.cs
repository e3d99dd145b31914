/*
 * A dialog for editing a collection of duct systematics. A dropdown lists every systematic not
 * flagged Delete, and the grid lists the non-deleted fabricated items of the selected one: number,
 * unit name, length and count. Changing the dropdown selection rebuilds the grid through SetList,
 * and each grid row's Tag holds its YFabricateDuct. Buttons shift the selected numbers up or down,
 * mark items deleted, or rename or delete the systematic. Grid selection drives which buttons are
 * enabled, and all edits go straight onto the collection passed in, which EditedSystematics hands
 * back.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ValleLia.Math;

#endregion

namespace ValleLia.Commands.Drawing

{	/// <summary>
	/// YFabricateNumberingDuctDialog の概要の説明です。
	/// </summary>
	public class YFabricateNumberingDuctDialog : Form
	{
		private Button cancelButton;
		private Button okButton;
		private Label nameLabel;
		private Button buttonInc;
		private Button buttonDec;
		private Button buttonChangeName;
		private Button buttonDel;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineNames;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private Button buttonDelS;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column3;
		private DataGridViewTextBoxColumn Column4;

		#region メンバー変数
		private System.ComponentModel.Container components;
		/// <summary>
		/// The collection being edited in place. When it is null, SetNames leaves both lists empty
		/// and disables every control.
		/// </summary>
		private YSystematicsDuct systematics = null;
		#endregion

		#region コンストラクタ
		public YFabricateNumberingDuctDialog(YSystematicsDuct systematics)
		{
			//
			// Windows フォーム デザイナでは、この呼び出しが必要です。
			//
			InitializeComponent();

			// A separate style instance for the count column, so the "#,###mm" format the designer
			// set on Column3 stays untouched.
			System.Windows.Forms.DataGridViewCellStyle gridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			gridViewCellStyle.Format = "#個";
			Column4.DefaultCellStyle = gridViewCellStyle;

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// This must be set before SetNames, which reads it. Selecting index 0 there raises
			// SelectedIndexChanged, which fills the grid.
			this.systematics = systematics;
			SetNames();
		}
		#endregion

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateNumberingDuctDialog));
			System.Windows.Forms.DataGridViewCellStyle gridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.comboBoxWithHeadlineNames = new ValleLia.Forms.Controls.ValueBox();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonInc = new System.Windows.Forms.Button();
			this.buttonDec = new System.Windows.Forms.Button();
			this.buttonChangeName = new System.Windows.Forms.Button();
			this.buttonDel = new System.Windows.Forms.Button();
			this.buttonDelS = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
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
			// comboBoxWithHeadlineNames
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineNames, "comboBoxWithHeadlineNames");
			this.comboBoxWithHeadlineNames.Name = "comboBoxWithHeadlineNames";
			this.comboBoxWithHeadlineNames.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineNames.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineNames_SelectedIndexChanged);
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column1.FillWeight = 15F;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column2.FillWeight = 58.19462F;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			gridViewCellStyle.Format = "#,###mm";
			this.Column3.DefaultCellStyle = gridViewCellStyle;
			this.Column3.FillWeight = 15.87126F;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column4.FillWeight = 15F;
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// buttonInc
			// 
			resources.ApplyResources(this.buttonInc, "buttonInc");
			this.buttonInc.Name = "buttonInc";
			this.buttonInc.UseVisualStyleBackColor = true;
			this.buttonInc.Click += new System.EventHandler(this.buttonInc_Click);
			// 
			// buttonDec
			// 
			resources.ApplyResources(this.buttonDec, "buttonDec");
			this.buttonDec.Name = "buttonDec";
			this.buttonDec.UseVisualStyleBackColor = true;
			this.buttonDec.Click += new System.EventHandler(this.buttonDec_Click);
			// 
			// buttonChangeName
			// 
			resources.ApplyResources(this.buttonChangeName, "buttonChangeName");
			this.buttonChangeName.Name = "buttonChangeName";
			this.buttonChangeName.UseVisualStyleBackColor = true;
			this.buttonChangeName.Click += new System.EventHandler(this.buttonChangeName_Click);
			// 
			// buttonDel
			// 
			resources.ApplyResources(this.buttonDel, "buttonDel");
			this.buttonDel.Name = "buttonDel";
			this.buttonDel.UseVisualStyleBackColor = true;
			this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
			// 
			// buttonDelS
			// 
			resources.ApplyResources(this.buttonDelS, "buttonDelS");
			this.buttonDelS.Name = "buttonDelS";
			this.buttonDelS.UseVisualStyleBackColor = true;
			this.buttonDelS.Click += new System.EventHandler(this.buttonDelS_Click);
			// 
			// YFabricateNumberingDuctDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.buttonDelS);
			this.Controls.Add(this.buttonDel);
			this.Controls.Add(this.buttonChangeName);
			this.Controls.Add(this.buttonDec);
			this.Controls.Add(this.buttonInc);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.comboBoxWithHeadlineNames);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "YFabricateNumberingDuctDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region プロパティ
		public YSystematicsDuct EditedSystematics { get { return systematics; } }

		/// <summary>
		/// Null when nothing is selected or when the selected item is not a YSystematicDuct.
		/// </summary>
		public YSystematicDuct CurrentSystematic
		{
			get
			{
				if (0 <= comboBoxWithHeadlineNames.SelectedIndex)
				{
					return comboBoxWithHeadlineNames.Items[comboBoxWithHeadlineNames.SelectedIndex] as YSystematicDuct;
				}
				return null;
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Selects the first entry whose ToString equals the name. If nothing matches, the current
		/// selection stays.
		/// </summary>
		public void SetName(string name)
		{
			for (int i = 0; i < comboBoxWithHeadlineNames.Items.Count; i++)
			{
				if (comboBoxWithHeadlineNames.Items[i].ToString() == name)
				{
					comboBoxWithHeadlineNames.SelectedIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// The combo box, all buttons except OK and Cancel, and the grid are enabled only while at
		/// least one systematic is listed.
		/// </summary>
		public void UpdateEnableFromComboBox()
		{
			bool enable = comboBoxWithHeadlineNames.Items.Count > 0;
			comboBoxWithHeadlineNames.Enabled = enable;
			buttonChangeName.Enabled = enable;
			buttonDelS.Enabled = enable;
			buttonDec.Enabled = enable;
			buttonInc.Enabled = enable;
			buttonDel.Enabled = enable;
			dataGridView.Enabled = enable;
		}

		public void UpdateEnableFromDataGridView()
		{
			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
			{
				buttonDel.Enabled = true;
				YSystematicDuct systematic = this.CurrentSystematic;
				if (systematic == null)
				{
					buttonDel.Enabled = false;
					buttonInc.Enabled = false;
					buttonDec.Enabled = false;
					return;
				}

				// With FullRowSelect, each row contributes several selected cells, so numbers are
				// collected once per row. Rows with an empty number cell are skipped.
				List<Int16> numbers = new List<short>();
				foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells)
				{
					if (!string.IsNullOrEmpty(dataGridView[0, cell.RowIndex].Value.ToString()))
					{
						// This unboxing cast works only because column 0 was filled with
						// fabricate.Number, stored as a short.
						Int16 number = (Int16)dataGridView[0, cell.RowIndex].Value;
						if (!numbers.Contains(number))
						{
							numbers.Add(number);
						}
					}
				}

				// The systematic decides whether a +1 or -1 shift of these numbers is allowed, and
				// each button is enabled from that result.
				buttonInc.Enabled = systematic.CheckChangeNumber(numbers, 1);
				buttonDec.Enabled = systematic.CheckChangeNumber(numbers, -1);
			}
			else
			{
				buttonDel.Enabled = false;
				buttonInc.Enabled = false;
				buttonDec.Enabled = false;
			}
		}

		/// <summary>
		/// Rebuilds the dropdown from scratch and selects the first entry, which triggers SetList.
		/// With no entries, the text is cleared instead.
		/// </summary>
		private void SetNames()
		{
			comboBoxWithHeadlineNames.Items.Clear();
			dataGridView.Rows.Clear();
			if (systematics == null)
			{
				UpdateEnableFromComboBox();
				return;
			}

			foreach (YSystematicDuct systematic in systematics.SystematicsDic.Values)
			{
				if (systematic.Delete == false)
				{
					comboBoxWithHeadlineNames.Items.Add(systematic);
				}
			}

			if (0 < comboBoxWithHeadlineNames.Items.Count)
			{
				comboBoxWithHeadlineNames.SelectedIndex = 0;
			}
			else
			{
				comboBoxWithHeadlineNames.Text = "";
			}

			UpdateEnableFromComboBox();
		}

		/// <summary>
		/// Clears the grid and refills it from the selected systematic's list, skipping items whose
		/// Delete is set.
		/// </summary>
		private void SetList()
		{
			dataGridView.Rows.Clear();
			if (0 <= comboBoxWithHeadlineNames.SelectedIndex)
			{
				YSystematicDuct systematic = comboBoxWithHeadlineNames.Items[comboBoxWithHeadlineNames.SelectedIndex] as YSystematicDuct;
				if (systematic == null)
				{
					return;
				}

				foreach (YFabricateDuct fabricate in systematic.GetList())
				{
					if (fabricate.Delete == false)
					{
						double roundup = ValleLia.Math.Calc.RoundUp(fabricate.Length, 0);
						int index = 0;
						// With the "#,###mm" format, a zero length would show as a bare "mm", so
						// an empty string is stored instead. Other lengths go in as the value from
						// Calc.RoundUp.
						if (ValleLia.Math.Calc.IsNearZero(roundup))
						{
							index = dataGridView.Rows.Add(fabricate.Number, fabricate.UnitName, "", fabricate.Count);
						}
						else
						{
							index = dataGridView.Rows.Add(fabricate.Number, fabricate.UnitName, roundup, fabricate.Count);
						}
						// Keeping the item on the row lets buttonDel reach it without looking up
						// the number.
						dataGridView.Rows[index].Tag = fabricate;
					}
				}
			}
		}
		#endregion

		#region イベント処理
		private void comboBoxWithHeadlineNames_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SetList();
		}

		private void buttonDel_Click(object sender, EventArgs e)
		{
			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
			{
				// SetList clears the rows, so the scroll position is saved here and restored
				// afterwards if that row still exists.
				int oldRow = dataGridView.FirstDisplayedScrollingRowIndex;
				for (int i = 0; i < dataGridView.SelectedCells.Count; i++)
				{
					YFabricateDuct fabricate = dataGridView.Rows[dataGridView.SelectedCells[i].RowIndex].Tag as YFabricateDuct;
					if (fabricate == null)
					{
						continue;
					}
					YSystematicDuct systematic = this.CurrentSystematic;
					if (systematic == null)
					{
						return;
					}
					// Because every selected cell is visited, this can run more than once for the
					// same row's number.
					systematic.AddDeletes(fabricate.Number);
				}
				this.SetList();
				if (oldRow >= 0 && dataGridView.RowCount > oldRow)
				{
					dataGridView.FirstDisplayedScrollingRowIndex = oldRow;
				}			
			}
		}

		private void buttonChangeName_Click(object sender, EventArgs e)
		{
			YSystematicDuct systematic = this.CurrentSystematic;
			if (systematic == null)
			{
				return;
			}

			// The dialog receives the existing systematic names along with the current name.
			YFabricateNumberingSetNameDialog dialog = new YFabricateNumberingSetNameDialog(systematics.GetSystematicNames(), systematic.Name, "", false);
            if (ValleLia.Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				int index = comboBoxWithHeadlineNames.SelectedIndex;
				systematics.Rename(systematic.Name, dialog.SystematicName);
				// SetNames resets the selection to 0, so the old index is put back afterwards.
				this.SetNames();
				comboBoxWithHeadlineNames.SelectedIndex = index;
			}
		}

		private void buttonInc_Click(object sender, EventArgs e)
		{
			if (dataGridView.SelectedCells == null || dataGridView.SelectedCells.Count == 0)
			{
				return;
			}

			YSystematicDuct systematic = this.CurrentSystematic;
			if (systematic == null)
			{
				return;
			}

			List<Int16> numbers = new List<short>();
			foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells)
			{
				if (!string.IsNullOrEmpty(dataGridView[0, cell.RowIndex].Value.ToString()))
				{
					Int16 number = (Int16)dataGridView[0, cell.RowIndex].Value;
					if (!numbers.Contains(number))
					{
						numbers.Add(number);
					}
				}
			}

			// On failure the error says the target numbers are already in use or are 0 or below,
			// and nothing is redrawn.
			if (!systematic.ChangeNumber(numbers, 1))
			{
				ValleLia.Application.MessageBox.ShowError("既に使用されている番号や、0以下の番号には変更できません。");
				return;
			}

			this.SetList();
			dataGridView.ClearSelection();
			// Reselects the moved rows. For example, if 3 and 5 were selected, they are now 4 and
			// 6, and a row is selected when its number minus 1 was in the list.
			foreach (DataGridViewRow row in dataGridView.Rows)
			{
				if (row.Cells.Count != 0 && row.Cells[0] != null && row.Cells[0].Value != null && !string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
				{
					Int16 number = (Int16)row.Cells[0].Value;
					if (numbers.Contains((Int16)(number - 1)))
					{
						row.Selected = true;
					}
				}
			}

			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
			{
				// Starts above any valid index, so the loop finds the topmost selected row, which
				// is then scrolled into view.
				int getRow = dataGridView.Rows.Count;
				foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells)
				{
					if (cell.RowIndex < getRow)
					{
						getRow = cell.RowIndex;
					}
				}
				if (getRow >= 0 && dataGridView.RowCount > getRow)
				{
					dataGridView.FirstDisplayedScrollingRowIndex = getRow;
				}
			}
		}

		private void buttonDec_Click(object sender, EventArgs e)
		{
			if (dataGridView.SelectedCells == null || dataGridView.SelectedCells.Count == 0)
			{
				return;
			}

			YSystematicDuct systematic = this.CurrentSystematic;
			if (systematic == null)
			{
				return;
			}

			List<Int16> numbers = new List<short>();
			foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells)
			{
				if (!string.IsNullOrEmpty(dataGridView[0, cell.RowIndex].Value.ToString()))
				{
					Int16 number = (Int16)dataGridView[0, cell.RowIndex].Value;
					if (!numbers.Contains(number))
					{
						numbers.Add(number);
					}
				}
			}

			// The same flow as buttonInc, shifting by -1.
			if (!systematic.ChangeNumber(numbers, -1))
			{
				ValleLia.Application.MessageBox.ShowError("既に使用されている番号や、0以下の番号には変更できません。");
				return;
			}

			this.SetList();
			dataGridView.ClearSelection();
			// Reselects the moved rows. For example, 4 becomes 3, so a row is selected when its
			// number plus 1 was in the list.
			foreach (DataGridViewRow row in dataGridView.Rows)
			{
				if (row.Cells.Count != 0 && row.Cells[0] != null && row.Cells[0].Value != null && !string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
				{
					Int16 number = (Int16)row.Cells[0].Value;
					if (numbers.Contains((Int16)(number + 1)))
					{
						row.Selected = true;
					}
				}
			}

			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
			{
				// Starts above any valid index, so the loop finds the topmost selected row to
				// scroll to.
				int getRow = dataGridView.Rows.Count;
				foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells)
				{
					if (cell.RowIndex < getRow)
					{
						getRow = cell.RowIndex;
					}
				}
				if (getRow >= 0 && dataGridView.RowCount > getRow)
				{
					dataGridView.FirstDisplayedScrollingRowIndex = getRow;
				}
			}
		}

		private void buttonDelS_Click(object sender, EventArgs e)
		{
			YSystematicDuct systematic = this.CurrentSystematic;
			if (systematic == null)
			{
				return;
			}

			string messageTitle = "削除";
			if (ValleLia.Application.MessageBox.ShowInformationYesNo("[" + systematic.Name + "]系統を完全に削除しますか？", messageTitle)
				== System.Windows.Forms.DialogResult.Yes)
			{
				// After Yes is confirmed, the systematic is only flagged Delete and Update, not
				// removed. SetNames then hides it and selects the first remaining entry.
				systematic.Delete = true;
				systematic.Update = true;
				SetNames();
			}
		}

		/// <summary>
		/// Button states are recomputed whenever the row selection changes.
		/// </summary>
		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			UpdateEnableFromDataGridView();
		}
		#endregion

	}
}
