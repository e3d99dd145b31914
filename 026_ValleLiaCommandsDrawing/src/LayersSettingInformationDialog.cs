/*
 * Shows a notice, chosen by SetInformation from a LayersSettingDialog pattern, that other display
 * masks were changed so a hidden layer could be shown. IsNext passes the "do not show again" check
 * box in and out, so the caller can preset it before ShowDialog and store it afterwards. Call
 * SetInformation before showing the dialog, because the label starts empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Tells the user that turning a layer on also changed the masks above the one being edited
	/// (all, layout tab group, layout, model), so that the layer can be shown where it was asked.
	/// IsNext is the "do not show this again" choice; the callers store it.
	/// </summary>
	public class LayersSettingInformationDialog : Form
	{
		private Label labelMessage;
		private CheckBox checkBoxNotShow;
		private Button okButton;

		public LayersSettingInformationDialog()
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		private void InitializeComponent()
		{
			this.labelMessage = new Label();
			this.checkBoxNotShow = new CheckBox();
			this.okButton = new Button();
			this.SuspendLayout();
			this.labelMessage.Location = new Point(12, 12);
			this.labelMessage.Size = new Size(396, 84);
			this.labelMessage.Name = "labelMessage";
			this.checkBoxNotShow.Location = new Point(12, 104);
			this.checkBoxNotShow.Size = new Size(300, 24);
			this.checkBoxNotShow.Name = "checkBoxNotShow";
			this.checkBoxNotShow.Text = "次回から表示しない";
			this.okButton.Location = new Point(333, 104);
			this.okButton.Size = new Size(75, 24);
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new Size(420, 140);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.checkBoxNotShow);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "LayersSettingInformationDialog";
			this.Text = "レイヤー設定";
			this.ResumeLayout(false);
		}

		public bool IsNext
		{
			get { return checkBoxNotShow.Checked; }
			set { checkBoxNotShow.Checked = value; }
		}

		/// <summary>
		/// Only replaces the label text; layout and size do not change with the message length.
		/// </summary>
		public void SetInformation(LayersSettingDialog.LayersSettingInformationMessagePattern pattern)
		{
			string message;
			switch (pattern)
			{
			case LayersSettingDialog.LayersSettingInformationMessagePattern.AllOffViewOn:
				message = "全体で非表示のレイヤーをビューで表示するため、全体の表示をオンにし、他のレイアウトグループ、レイアウト、ビューを非表示にしました。";
				break;
			case LayersSettingDialog.LayersSettingInformationMessagePattern.AllOffLayoutOn:
				message = "全体で非表示のレイヤーをレイアウトで表示するため、全体の表示をオンにし、他のレイアウトグループ、レイアウトを非表示にしました。";
				break;
			case LayersSettingDialog.LayersSettingInformationMessagePattern.AllOffLayoutTabGroupOn:
				message = "全体で非表示のレイヤーをレイアウトグループで表示するため、全体の表示をオンにし、他のレイアウトグループを非表示にしました。";
				break;
			case LayersSettingDialog.LayersSettingInformationMessagePattern.LayoutOffViewOn:
				message = "レイアウトで非表示のレイヤーをビューで表示するため、レイアウトの表示をオンにし、他のビューを非表示にしました。";
				break;
			case LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplay:
				message = "モデルで非表示のレイヤーを表示するため、モデルの表示をオンにし、他のレイアウトとビューを非表示にしました。";
				break;
			case LayersSettingDialog.LayersSettingInformationMessagePattern.ModelDisplayViewport:
				message = "モデルで非表示のレイヤーをビューで表示するため、モデルの表示をオンにし、他のレイアウトとビューを非表示にしました。";
				break;
			// Any other pattern shows the same text as LayoutOffViewOn.
			default:
				message = "レイアウトで非表示のレイヤーをビューで表示するため、レイアウトの表示をオンにし、他のビューを非表示にしました。";
				break;
			}
			labelMessage.Text = message;
		}
	}
}
