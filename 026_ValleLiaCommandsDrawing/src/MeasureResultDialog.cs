using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The measure result list in a window of its own (MeasureResultPanel's expand button): a copy
	/// of the panel's grid, shown by the panel's rules. Columns 0-1 are the 2D distance and angle,
	/// 2-3 the 3D ones (one pair shown, by the 2D/3D mode); distance mode shows the x/y/z
	/// components (7-9) and hides the first-point rows, coordinate mode shows the coordinates (4-6)
	/// and every row. The distance/coordinate choice made here is read back by the panel.
	/// </summary>
	public class MeasureResultDialog : Form
	{
		private System.Windows.Forms.DataGridView dataGridView;
		private RadioButton radioButtonDistance;
		private RadioButton radioButtonCoordinate;
		private bool is2DMode = true;

		public MeasureResultDialog()
		{
			this.dataGridView = new System.Windows.Forms.DataGridView();
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.Location = new Point(8, 36);
			this.dataGridView.Size = new Size(464, 300);
			this.dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			this.radioButtonDistance = new RadioButton();
			this.radioButtonDistance.Text = "距離";
			this.radioButtonDistance.AutoSize = true;
			this.radioButtonDistance.Location = new Point(8, 8);
			this.radioButtonDistance.Checked = true;
			this.radioButtonDistance.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			this.radioButtonCoordinate = new RadioButton();
			this.radioButtonCoordinate.Text = "座標";
			this.radioButtonCoordinate.AutoSize = true;
			this.radioButtonCoordinate.Location = new Point(80, 8);

			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(397, 344);
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			this.Text = "計測結果";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(480, 376);
			this.AcceptButton = okButton;
			this.CancelButton = okButton;
			this.Controls.AddRange(new Control[] { this.radioButtonDistance, this.radioButtonCoordinate, this.dataGridView, okButton });
		}

		/// <summary>Distance mode (else coordinate mode).</summary>
		public bool IsDistanceMode
		{
			get { return this.radioButtonDistance.Checked; }
			set
			{
				this.radioButtonDistance.Checked = value;
				this.radioButtonCoordinate.Checked = !value;
				this.ShowByMode();
			}
		}

		/// <summary>
		/// Copies the panel's grid (columns with their headers, rows with their values and tags).
		/// </summary>
		public void SetData(bool is2DMode, System.Windows.Forms.DataGridView source)
		{
			this.is2DMode = is2DMode;
			this.dataGridView.Rows.Clear();
			this.dataGridView.Columns.Clear();
			foreach (DataGridViewColumn column in source.Columns) {
				int index = this.dataGridView.Columns.Add(column.Name, column.HeaderText);
				this.dataGridView.Columns[index].Width = column.Width;
				this.dataGridView.Columns[index].DefaultCellStyle = column.DefaultCellStyle;
			}
			foreach (DataGridViewRow row in source.Rows) {
				int r = this.dataGridView.Rows.Add();
				for (int c = 0; c < source.Columns.Count; c++) {
					this.dataGridView[c, r].Value = row.Cells[c].Value;
				}
				this.dataGridView.Rows[r].Tag = row.Tag;
			}
			this.ShowByMode();
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.ShowByMode();
		}

		private void ShowByMode()
		{
			int count = this.dataGridView.Columns.Count;
			bool distance = this.IsDistanceMode;
			for (int c = 0; c < count && c < 10; c++) {
				bool visible;
				if (c < 2) visible = this.is2DMode;
				else if (c < 4) visible = !this.is2DMode;
				else if (c < 7) visible = !distance;
				else visible = distance;
				this.dataGridView.Columns[c].Visible = visible;
			}
			this.dataGridView.CurrentCell = null;
			foreach (DataGridViewRow row in this.dataGridView.Rows) {
				// A first-point row has no distance of its own (the panel tags it "FirstPoint").
				row.Visible = !(distance && "FirstPoint".Equals(row.Tag));
			}
		}
	}
}
