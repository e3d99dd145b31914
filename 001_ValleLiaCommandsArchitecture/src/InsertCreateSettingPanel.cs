/*
 * Shows a set of insert creation settings in a grid, one row per setting plus two check boxes, and
 * writes the edits back into the same objects. The constructor fills the rows and tags each one
 * with its setting. ControlToSetting reads each row back through that tag, so the settings are
 * changed in place. PanelClosed drops an open edit instead.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 差し込み作成設定のパネルです: one row per insert target (pitch, edge and joint distance, side by side, offset,
	/// count) and the flexible duct and base reverse switches of an InsertCreateSettings. The grid shows the settings it
	/// is made with; ControlToSetting writes the edits back into them.
	/// </summary>
	public class InsertCreateSettingPanel : UserControl
	{
		/// <summary>
		/// The order sets the cell indexes ControlToSetting reads, 1 to 6, and Target at 0 is never
		/// read back.
		/// </summary>
		private static readonly string[] Columns = { "Target", "Pitch", "EdgeDistance", "JointDistance", "IsSide", "Offset", "Count" };

		private readonly InsertCreateSettings settings;
		private DataGridView dataGridView;
		private System.Windows.Forms.CheckBox checkBoxUseFlexibleDuct;
		private System.Windows.Forms.CheckBox checkBoxBaseReverse;

		/// <param name="settings">編集する設定</param>
		/// <param name="readOnly">true shows the settings without letting them be edited</param>
		public InsertCreateSettingPanel(InsertCreateSettings settings, bool readOnly)
		{
			this.settings = settings;
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			foreach (InsertCreateSetting setting in settings.Values)
			{
				dataGridView.Rows.Add(setting.Target.ToString(), setting.Pitch, setting.EdgeDistance, setting.JointDistance,
					setting.IsSide, setting.Offset, setting.Count);
				// This tag is the only link ControlToSetting uses to find the object a row edits.
				dataGridView.Rows[dataGridView.Rows.Count - 1].Tag = setting;
			}
			checkBoxUseFlexibleDuct.Checked = settings.IsUseFlexibleDuct;
			checkBoxBaseReverse.Checked = settings.IsBaseReverse;
			// Only the grid and check boxes are locked, and ControlToSetting still writes their
			// unchanged values.
			dataGridView.ReadOnly = readOnly;
			checkBoxUseFlexibleDuct.Enabled = !readOnly;
			checkBoxBaseReverse.Enabled = !readOnly;
		}

		/// <summary>画面の値を設定に書き込みます (a cell that holds no number keeps the old value).</summary>
		public void ControlToSetting()
		{
			// Commits the cell still being edited, which would otherwise be missed.
			dataGridView.EndEdit();
			foreach (DataGridViewRow row in dataGridView.Rows)
			{
				InsertCreateSetting setting = row.Tag as InsertCreateSetting;
				if (setting == null)
					continue;
				setting.Pitch = ToDouble(row.Cells[1].Value, setting.Pitch);
				setting.EdgeDistance = ToDouble(row.Cells[2].Value, setting.EdgeDistance);
				setting.JointDistance = ToDouble(row.Cells[3].Value, setting.JointDistance);
				setting.IsSide = row.Cells[4].Value is bool ? (bool)row.Cells[4].Value : setting.IsSide;
				setting.Offset = ToDouble(row.Cells[5].Value, setting.Offset);
				// The cast truncates, so "3.7" gives 3.
				setting.Count = (int)ToDouble(row.Cells[6].Value, setting.Count);
			}
			settings.IsUseFlexibleDuct = checkBoxUseFlexibleDuct.Checked;
			settings.IsBaseReverse = checkBoxBaseReverse.Checked;
		}

		/// <summary>パネルを閉じる時に呼ばれます: an edit still open is dropped.</summary>
		public void PanelClosed()
		{
			dataGridView.CancelEdit();
		}

		private static double ToDouble(object value, double old)
		{
			double result;
			// A null or unparsable cell, such as "abc", keeps the old value.
			return value != null && double.TryParse(value.ToString(), out result) ? result : old;
		}

		private void InitializeComponent()
		{
			this.dataGridView = new DataGridView();
			this.checkBoxUseFlexibleDuct = new System.Windows.Forms.CheckBox();
			this.checkBoxBaseReverse = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			foreach (string name in Columns)
			{
				DataGridViewColumn column = name == "IsSide" ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
				column.Name = name;
				column.HeaderText = name;
				column.ReadOnly = name == "Target";
				this.dataGridView.Columns.Add(column);
			}
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.Location = new System.Drawing.Point(3, 3);
			this.dataGridView.Size = new System.Drawing.Size(560, 300);
			this.dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			this.dataGridView.Name = "dataGridView";
			this.checkBoxUseFlexibleDuct.AutoSize = true;
			this.checkBoxUseFlexibleDuct.Location = new System.Drawing.Point(3, 310);
			this.checkBoxUseFlexibleDuct.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			this.checkBoxUseFlexibleDuct.Name = "checkBoxUseFlexibleDuct";
			this.checkBoxUseFlexibleDuct.Text = "Use flexible ducts";
			this.checkBoxBaseReverse.AutoSize = true;
			this.checkBoxBaseReverse.Location = new System.Drawing.Point(200, 310);
			this.checkBoxBaseReverse.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			this.checkBoxBaseReverse.Name = "checkBoxBaseReverse";
			this.checkBoxBaseReverse.Text = "Reverse the base";
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.checkBoxUseFlexibleDuct);
			this.Controls.Add(this.checkBoxBaseReverse);
			this.Name = "InsertCreateSettingPanel";
			this.Size = new System.Drawing.Size(566, 335);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
