/*
 * Shows a modal WinForms editor for duct fabrication numbering, grouped by named systematic. The
 * combo box lists the systematics that are not flagged deleted, and the grid lists the selected
 * systematic's items that are not flagged deleted. The buttons raise or lower item numbers, delete
 * items, rename a systematic or flag a whole systematic as deleted, all by calling into the
 * SystematicDuct objects. After each change the dialog rebuilds the affected lists with SetNames
 * or SetList and re-derives which buttons are enabled. Callers read the edited state back through
 * EditedSystematics, which is the same object the constructor received.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System.ComponentModel;
using System.Drawing;
using static ValleLia.Application;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing
{
    #pragma warning disable SX001 // Missing localization of source text

	/// <summary>
	/// Edits are made directly on the SystematicsDuct passed in, so they persist on that object
	/// even when the dialog is cancelled.
	/// </summary>
	public class FabricateNumberingDuctDialog : Form
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label nameLabel;
		private Button buttonInc;
		private Button buttonDec;
		private Button buttonChangeName;
		private Button buttonDel;
		private ValueBox comboBoxWithHeadlineNames;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private Button buttonDelS;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column3;
		private DataGridViewTextBoxColumn Column4;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Holds the collection being edited; it may be null, in which case SetNames leaves the
        /// dialog empty and disabled.
        /// </summary>
        SystematicsDuct systematics;

		public FabricateNumberingDuctDialog(SystematicsDuct systematics)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Set after InitializeComponent because Column4 only exists once the designer code has
			// created it.
			this.Column4.DefaultCellStyle = new DataGridViewCellStyle() { Format = "#个" };

            DpiHelper.SetupDefaultFont(this);
            this.systematics = systematics;
            // Must run after the field assignment, because SetNames reads systematics to fill the
            // combo box.
            SetNames();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
                components?.Dispose();
            }
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            var resources = new ComponentResourceManager(typeof(FabricateNumberingDuctDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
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
            this.comboBoxWithHeadlineNames.Style = ValleLia.Forms.Controls.ValueBoxStyle.ListDown;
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
            dataGridViewCellStyle1.Format = "#,###mm";
            this.Column3.DefaultCellStyle = dataGridViewCellStyle1;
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
            // dialog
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
            this.Name = "FabricateNumberingDuctDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		public SystematicsDuct EditedSystematics { get { return systematics; } }

        /// <summary>
        /// Gives null when nothing is selected or when the selected item is not a SystematicDuct,
        /// and every handler returns early on null.
        /// </summary>
        public SystematicDuct CurrentSystematic
        {
            get
            {
                if (comboBoxWithHeadlineNames.SelectedIndex >= 0)
                {
                    return comboBoxWithHeadlineNames.Items[comboBoxWithHeadlineNames.SelectedIndex] as SystematicDuct;
                }
                else
                {
                    return null;
                }
            }
        }
        public void SetName(string name)
        {
            // Selects the first entry whose ToString equals name; if none matches, the current
            // selection is left as it is.
            for (int i = 0; i < comboBoxWithHeadlineNames.Items.Count; i++)
            {
                if (comboBoxWithHeadlineNames.Items[i].ToString() == name)
                {
                    comboBoxWithHeadlineNames.SelectedIndex = i;
                    break;
                }
            }
        }
        public void UpdateEnableFromComboBox()
        {
            // With an empty combo box, every editing control, including the combo box and grid, is
            // disabled.
            bool enable = comboBoxWithHeadlineNames.Items.Count == 0 ? false : true;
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
            // Delete, increment and decrement need at least one selected cell and a current
            // systematic.
            if (dataGridView.SelectedCells == null || dataGridView.SelectedCells.Count == 0) {
                buttonDel.Enabled = false;
                buttonInc.Enabled = false;
                buttonDec.Enabled = false;
            }
            else {
                buttonDel.Enabled = true;
                SystematicDuct systematic = CurrentSystematic;
                if (systematic == null) {
                    buttonDel.Enabled = false;
                    buttonInc.Enabled = false;
                    buttonDec.Enabled = false;
                }
                else {
                    // With FullRowSelect one row yields several selected cells, so the list
                    // de-duplicates numbers. Cells whose first column is an empty string are
                    // skipped.
                    var list = new List<short>();
                    foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells) {
                        if (!string.IsNullOrEmpty (dataGridView[0, cell.RowIndex].Value.ToString())) {
                            short no = (short)dataGridView[0, cell.RowIndex].Value;

                            if (!list.Contains(no)) list.Add(no);
                        }
                    }
                    // Each button's enabled state comes from CheckChangeNumber for the same number
                    // list, with a step of +1 or -1.
                    this.buttonInc.Enabled = systematic.CheckChangeNumber(list, 1);
                    this.buttonDec.Enabled = systematic.CheckChangeNumber(list, -1);
                }
            }
        }
        private void SetNames()
        {
            // Clearing the grid here keeps it from showing rows of a systematic that is no longer
            // listed. Selecting index 0 below raises SelectedIndexChanged, which refills the grid
            // through SetList.
            comboBoxWithHeadlineNames.Items.Clear();
            dataGridView.Rows.Clear();
            if (systematics == null) {
                UpdateEnableFromComboBox();
                return;
            }
            foreach (SystematicDuct systematic in systematics.SystematicsDic.Values) {
                if (!systematic.Delete)
                    comboBoxWithHeadlineNames.Items.Add(systematic);
            }
            if (comboBoxWithHeadlineNames.Items.Count > 0) comboBoxWithHeadlineNames.SelectedIndex = 0;
            else comboBoxWithHeadlineNames.Text = "";

            UpdateEnableFromComboBox();
        }
        /// <summary>
        /// Rebuilds the grid from scratch for the current systematic and stores each FabricateDuct
        /// in its row's Tag, which buttonDel_Click reads.
        /// </summary>
        private void SetList()
        {
            dataGridView.Rows.Clear();
            if (comboBoxWithHeadlineNames.SelectedIndex < 0) return;
            SystematicDuct systematic = comboBoxWithHeadlineNames.Items[comboBoxWithHeadlineNames.SelectedIndex] as SystematicDuct;
            if (systematic == null) return;
            foreach (FabricateDuct f in systematic.GetList()) {
                if (!f.Delete) {
                    int row;
                    // The length is rounded with Calc.RoundUp to 0 decimals. When the result is
                    // near zero the cell gets an empty string instead of a number, so the
                    // "#,###mm" format does not apply to it.
                    double length = Calc.RoundUp(f.Length, 0);
                    if (Calc.IsNearZero(length))
                        row = dataGridView.Rows.Add(f.Number, f.UnitName, "", f.Count);
                    else
                        row = dataGridView.Rows.Add(f.Number, f.UnitName, length, f.Count);
                    dataGridView.Rows[row].Tag = f;
                }
            }
        }

        private void comboBoxWithHeadlineNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetList();
        }
		private void buttonDel_Click(object sender, EventArgs e) {
			if (dataGridView.SelectedCells == null || dataGridView.SelectedCells.Count <= 0) return;
            // The scroll position is saved first because SetList clears and refills the rows. It
            // is restored only if that row index still exists in the shorter list.
            int top = dataGridView.FirstDisplayedScrollingRowIndex;
            for (int i = 0; i < dataGridView.SelectedCells.Count; i++) {
				// With full-row selection one row contributes several cells, so AddDeletes can
				// receive the same number more than once.
				if (dataGridView.Rows[dataGridView.SelectedCells[i].RowIndex].Tag is FabricateDuct f) {
                    SystematicDuct systematic = CurrentSystematic;
                    if (systematic == null) return;
                    systematic.AddDeletes(f.Number);
                }
            }
            SetList();
            if(top>= 0 && top < dataGridView.RowCount)
                dataGridView.FirstDisplayedScrollingRowIndex = top;
        }

        private void buttonChangeName_Click(object sender, EventArgs e) {
            SystematicDuct systematic = CurrentSystematic;
            if (systematic == null) return;
            var form = new FabricateNumberingSetNameDialog(systematics.GetSystematicNames(), systematic.Name);
			if(ModalDialog.Show(form, this) != DialogResult.OK) return;
            // SetNames resets the selection to index 0, so the old index is kept and restored
            // afterwards to stay on the renamed systematic.
            int i = comboBoxWithHeadlineNames.SelectedIndex;
            systematics.Rename(systematic.Name, form.SystematicName);
            SetNames();
            comboBoxWithHeadlineNames.SelectedIndex = i;
        }

        private void buttonInc_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells == null || dataGridView.SelectedCells.Count == 0) return;
            SystematicDuct systematic = CurrentSystematic;
            if(systematic == null) return;
            var list = new List<short>();
            foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells) {
                if (!string.IsNullOrEmpty(dataGridView[0, cell.RowIndex].Value.ToString())) {
                    short no = (short)dataGridView[0, cell.RowIndex].Value;
                    if (!list.Contains(no)) list.Add(no);
                }
            }
			// If ChangeNumber refuses the change, an error is shown and the grid is left
			// untouched.
			if(!systematic.ChangeNumber(list, 1)) {
                MessageBox.ShowError("已被使用或0及以下的编号,无法修改");
				return;
			}
			SetList();
			dataGridView.ClearSelection();
			// Re-selects the moved rows after the rebuild. A row whose number minus 1 was in the
			// list is one that moved; for example, selecting 3 and 5 gives the list {3, 5}, so
			// rows numbered 4 and 6 become selected.
			foreach (DataGridViewRow row in dataGridView.Rows) {
                if (row.Cells.Count == 0 ||row.Cells[0] == null || row.Cells[0].Value == null || 
                    string.IsNullOrEmpty (row.Cells[0].Value.ToString())) continue;
                short no = (short)row.Cells[0].Value;
				if (list.Contains((short)(no - 1))) row.Selected = true;
			}
			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
			{
				// Rows.Count is the starting value for minY because no row index can reach it; the
				// loop lowers it to the topmost selected row, which is then scrolled into view.
				int minY = dataGridView.Rows.Count;
				foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells)
					if (cell.RowIndex < minY)
						minY = cell.RowIndex;
				if(minY >= 0 && minY < dataGridView.RowCount)
					dataGridView.FirstDisplayedScrollingRowIndex = minY;
			}
        }

        private void buttonDec_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells == null || dataGridView.SelectedCells.Count == 0) return;

            SystematicDuct systematic = CurrentSystematic;
            if (systematic == null) return;
            var list = new List<short>();
            foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells) {
                if (!string.IsNullOrEmpty(dataGridView[0, cell.RowIndex].Value.ToString())) {
                    short no = (short)dataGridView[0, cell.RowIndex].Value;
                    if (!list.Contains(no)) list.Add(no);
                }
            }

            // Mirrors buttonInc_Click with a step of -1, showing the same error when ChangeNumber
            // refuses.
            if(!systematic.ChangeNumber(list, -1)) {
                MessageBox.ShowError("已被使用或0及以下的编号,无法修改");
				return;
			}

            SetList();
            dataGridView.ClearSelection();
			foreach (DataGridViewRow row in dataGridView.Rows) {
                if (row.Cells.Count == 0 || row.Cells[0] == null || row.Cells[0].Value == null ||
                    string.IsNullOrEmpty(row.Cells[0].Value.ToString())) continue;
                short no = (short)row.Cells[0].Value;
				// A row whose number plus 1 was in the list is one that moved down; for example,
				// the list {4, 7} re-selects rows 3 and 6.
				if (list.Contains((short)(no + 1)))			
					row.Selected = true;
			}
			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
			{
				int minY = dataGridView.Rows.Count;
				foreach (DataGridViewTextBoxCell cell in dataGridView.SelectedCells)
					if (cell.RowIndex < minY)
						minY = cell.RowIndex;
				if(minY >= 0 && minY < dataGridView.RowCount)
					dataGridView.FirstDisplayedScrollingRowIndex = minY;
			}
        }

		private void buttonDelS_Click(object sender, EventArgs e)
		{
			SystematicDuct systematic = CurrentSystematic;
			if(systematic == null) return;
            // Proceeds only if the user answers Yes in the confirmation box.
            if (MessageBox.ShowInformationYesNo(string.Format("是否要完全删除[{0}]系统？", systematic.Name), "删除") != DialogResult.Yes) return;

			// The systematic is flagged rather than removed from SystematicsDict, and SetNames
			// then leaves it out of the combo box.
			systematic.Delete = true;
			systematic.Update = true;
			SetNames();
        }

        /// <summary>
        /// Raised on every selection change, including the changes made by ClearSelection and
        /// re-selection in the increment and decrement handlers.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            UpdateEnableFromDataGridView();
        }
    }
}
