/*
 * Edits a two-column table of wall-thickness limits and U-bolt parts held in a SupportCommandArg.
 * LoadRows fills the choices from UBoltPartsList and the rows from UboltDataList. OnOKClick writes
 * the shown rows back as "limit|parts" and resets UboltListCount to match.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DataGridView = System.Windows.Forms.DataGridView;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 吊りボルトの設定（支持部材ダイアログの U ボルト設定ボタンが開く）。配管の肉厚の上限ごとに
	/// 使う吊りボルトの表を編集します。行は SupportCommandArg.UboltDataList の "上限|部材" で、
	/// 上から順に、肉厚が上限以下の最初の行の部材が使われます（GetUBoltParts）。
	/// </summary>
	public class SupportCreateUBoltDialog : Form
	{
		private readonly SupportCommandArg arg;
		private readonly DataGridView grid = new DataGridView();
		private readonly DataGridViewComboBoxColumn partsColumn = new DataGridViewComboBoxColumn();

		public SupportCreateUBoltDialog(SupportCommandArg arg)
		{
			this.arg = arg;
			this.SuspendLayout();
			this.Text = "吊りボルトの設定";
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.ClientSize = new Size(360, 260);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			grid.Location = new System.Drawing.Point(4, 4);
			grid.Size = new Size(352, 218);
			grid.RowHeadersVisible = false;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "肉厚（以下）" });
			partsColumn.HeaderText = "吊りボルト";
			grid.Columns.Add(partsColumn);
			this.Controls.Add(grid);

			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.Size = new Size(80, 26);
			buttonOK.Location = new System.Drawing.Point(186, 228);
			buttonOK.Click += new EventHandler(OnOKClick);
			Button buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			buttonCancel.Size = new Size(80, 26);
			buttonCancel.Location = new System.Drawing.Point(274, 228);
			buttonCancel.DialogResult = DialogResult.Cancel;
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
			this.ResumeLayout(false);
			LoadRows();
		}

		private void LoadRows()
		{
			arg.DefUBoltParameters();
			if (arg.UBoltPartsList != null)
			{
				foreach (string parts in arg.UBoltPartsList.GetValueArray())
					partsColumn.Items.Add(parts);
			}
			// Reads at most UboltListCount rows, and never past the end of the list.
			for (int i = 0; i < arg.UboltListCount && i < arg.UboltDataList.Count; i++)
			{
				string[] values = arg.UboltDataList[i].Split('|');
				// A row that does not split into exactly two parts is skipped; for example
				// "3.5|A|B" gives three values.
				if (values.Length != 2)
					continue;
				// A stored part missing from the choices is added, since a combo cell whose value
				// is not among its items raises a DataError in DataGridView.
				if (!partsColumn.Items.Contains(values[1]))
					partsColumn.Items.Add(values[1]);
				grid.Rows.Add(values[0], values[1]);
			}
		}

		// The table goes back into the command argument in the order shown.
		private void OnOKClick(object sender, EventArgs e)
		{
			// Commits the cell still being edited so its value is read below.
			grid.EndEdit();
			arg.UboltDataList.Clear();
			foreach (DataGridViewRow row in grid.Rows)
			{
				// The empty placeholder row at the bottom of the grid is not a data row.
				if (row.IsNewRow)
					continue;
				string limit = Convert.ToString(row.Cells[0].Value);
				string parts = Convert.ToString(row.Cells[1].Value);
				// Only rows with both cells empty are dropped; a row with one empty cell is kept,
				// e.g. "|A".
				if (limit.Length == 0 && parts.Length == 0)
					continue;
				arg.UboltDataList.Add(limit + "|" + parts);
			}
			// Keeps the count equal to the rows just written, so LoadRows reads them all next
			// time.
			arg.UboltListCount = arg.UboltDataList.Count;
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
