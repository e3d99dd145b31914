using System;

namespace ValleLia.Drawing
{
	public partial class CatendaHubTopicPanel
	{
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
