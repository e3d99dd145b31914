using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Asked by FloorHeightSettingDialog when the base floor changes and its level moves: OK goes
	/// on with the change, and MoveData says whether the drawing's data moves by the level
	/// difference too (checked at first). Cancel keeps the floor height dialog open.
	/// </summary>
	public class FloorHeightSettingChangeDialog : Form
	{
		private CheckBox checkBoxMoveData;

		public FloorHeightSettingChangeDialog()
		{
			Label label = new Label();
			label.Text = "基準階が変更されました。";
			label.AutoSize = true;
			label.Location = new Point(12, 12);
			this.checkBoxMoveData = new CheckBox();
			this.checkBoxMoveData.Text = "データを基準階の高さの差だけ移動する";
			this.checkBoxMoveData.AutoSize = true;
			this.checkBoxMoveData.Checked = true;
			this.checkBoxMoveData.Location = new Point(12, 38);

			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(144, 72);
			Button cancelButton = new Button();
			cancelButton.Text = "キャンセル";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(225, 72);

			this.Text = "基準階の変更";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(312, 107);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.Controls.AddRange(new Control[] { label, this.checkBoxMoveData, okButton, cancelButton });
		}

		/// <summary>The drawing's data moves with the base floor's level.</summary>
		public bool MoveData
		{
			get { return this.checkBoxMoveData.Checked; }
		}
	}
}
