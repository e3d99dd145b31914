using System;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// What the CatendaHub panel shows after a failed request: a note and a button that starts
	/// the panel over (login, then the issue board).
	/// </summary>
	public class CatendaHubErrorPanel : UserControl
	{
		private readonly Label messageLabel;
		private readonly Button retryButton;

		public CatendaHubErrorPanel()
		{
			messageLabel = new Label
			{
				Text = "CatendaHubとの通信でエラーが発生しました。",
				AutoSize = false,
				Dock = DockStyle.Top,
				Height = Application.DpiHelper.ToDevice(40),
				TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
			};
			retryButton = new Button { Text = "再接続", AutoSize = true, Anchor = AnchorStyles.Top };
			retryButton.Click += RetryButton_Click;
			var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown };
			buttonPanel.Controls.Add(retryButton);
			Controls.Add(buttonPanel);
			Controls.Add(messageLabel);
		}

		private void RetryButton_Click(object sender, EventArgs e)
		{
			(Parent as CatendaHubPanel)?.PanelStart();
		}
	}
}
