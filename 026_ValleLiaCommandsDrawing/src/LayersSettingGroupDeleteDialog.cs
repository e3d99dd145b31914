/*
 * Offers two exclusive choices for the layers of the groups being deleted, with keeping them as
 * the default. The OK button closes the dialog with OK directly, after which the caller reads
 * IsDeleteLayer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Asks what becomes of the layers of the groups being deleted: deleted with them, or kept
	/// and moved to the unset group.
	/// </summary>
	public class LayersSettingGroupDeleteDialog : Form
	{
		private Label labelMessage;
		private RadioButton radioButtonKeepLayer;
		private RadioButton radioButtonDeleteLayer;
		private Button okButton;
		private Button cancelButton;

		public LayersSettingGroupDeleteDialog()
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		private void InitializeComponent()
		{
			this.labelMessage = new Label();
			this.radioButtonKeepLayer = new RadioButton();
			this.radioButtonDeleteLayer = new RadioButton();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.labelMessage.Location = new Point(12, 12);
			this.labelMessage.Size = new Size(336, 24);
			this.labelMessage.Text = "グループを削除します。グループのレイヤーをどうしますか。";
			this.radioButtonKeepLayer.Location = new Point(24, 40);
			this.radioButtonKeepLayer.Size = new Size(320, 22);
			this.radioButtonKeepLayer.Text = "レイヤーを残す（グループ未設定にする）";
			this.radioButtonKeepLayer.Checked = true;
			this.radioButtonDeleteLayer.Location = new Point(24, 64);
			this.radioButtonDeleteLayer.Size = new Size(320, 22);
			this.radioButtonDeleteLayer.Text = "レイヤーも削除する";
			this.okButton.Location = new Point(192, 96);
			this.okButton.Size = new Size(75, 24);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.Location = new Point(273, 96);
			this.cancelButton.Size = new Size(75, 24);
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(360, 132);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.radioButtonKeepLayer);
			this.Controls.Add(this.radioButtonDeleteLayer);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "LayersSettingGroupDeleteDialog";
			this.Text = "グループの削除";
			this.ResumeLayout(false);
		}

		public bool IsDeleteLayer
		{
			// False means the layers are kept.
			get { return radioButtonDeleteLayer.Checked; }
		}
	}
}
