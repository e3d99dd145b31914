using System;

namespace ValleLia.Drawing
{
	public partial class CatendaHubTopicPanel
	{
		/// <summary>
		/// user32 on Windows. Elsewhere (Mono) the one message sent here, LB_SETITEMHEIGHT (416),
		/// is done by setting the item again, which has the list box measure it anew.
		/// </summary>
		private static IntPtr SendMessageW(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				return NativeSendMessageW(hWnd, msg, wParam, lParam);
			}
			int index = (int)wParam.ToUInt32();
			if (msg == 416u && System.Windows.Forms.Control.FromHandle(hWnd) is System.Windows.Forms.ListBox listBox && index < listBox.Items.Count)
			{
				listBox.Items[index] = listBox.Items[index];
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Posts the comment and the attached picture (as a viewpoint) to the topic, then shows the
		/// comments again and clears the input.
		/// </summary>
		private void SubmitFlatButton_Click(object sender, EventArgs e)
		{
			var panel = Parent as CatendaHubPanel;
			if (panel == null || topic == null || (commentMultilineTextBox.Text.Length == 0 && addImage == null))
			{
				return;
			}
			var viewpoint = addImage != null ? CatendaHubViewpoints.Create(addImage, point, direction, upDirection, guids, clippingPlanesDic) : null;
			try
			{
				Enabled = false;
				if (!CatendaHubViewpoints.PostComment(panel, topic.Id, commentMultilineTextBox.Text, viewpoint))
				{
					return;
				}
			}
			finally
			{
				Enabled = true;
			}
			commentMultilineTextBox.Text = string.Empty;
			DeletePictureFlatButton_ButtonClick(null, null);
			panel.RefreshComment();
		}
	}
}
