using System;
using ValleLia.Forms.Controls;
using ValleLia.Web.CatendaHub;

namespace ValleLia.Drawing
{
	public partial class CatendaHubNewIssuePanel
	{
		/// <summary>
		/// Creates the topic on the current issue board from the inputs (title, description, type,
		/// status, due date when checked, assignee and requester, labels), posts the comment and
		/// the attached picture to it, and shows the new topic.
		/// </summary>
		private void SubmitFlatButton_Click(object sender, EventArgs e)
		{
			var panel = Parent as CatendaHubPanel;
			if (panel == null || string.IsNullOrWhiteSpace(titleValueBox.Value))
			{
				return;
			}
			var argument = new CatendaHubTopicArgument
			{
				Title = titleValueBox.Value,
				Description = descriptionMultilineTextBox.Text,
				Type = (typeValueBox.SelectedItem as CatendaHubIssueType)?.Name,
				Status = (statusValueBox.SelectedItem as CatendaHubIssueStatus)?.Name,
				DueDate = dueCheckBox.Checked ? new DateTimeOffset(dueDateTimePicker.Value.Date) : (DateTimeOffset?)null,
			};
			// Index 0 of both lists is the "未設定" placeholder, a string.
			var assigned = assignedValueBox.SelectedItem as CatendaHubAssignableUser;
			if (assigned != null)
			{
				argument.AssignedUser = assigned.UserId;
				argument.AssignedTeam = assigned.TeamId;
			}
			var requested = requestedValueBox.SelectedItem as CatendaHubAssignableUser;
			if (requested != null)
			{
				argument.RequestedUser = requested.UserId;
				argument.RequestedTeam = requested.TeamId;
			}
			foreach (ITag tag in labelTagEdit.Tags)
			{
				argument.Labels.Add(tag.Text);
			}
			var viewpoint = addImage != null ? CatendaHubViewpoints.Create(addImage, point, direction, upDirection, guids, clippingPlanesDic) : null;
			CatendaHubTopic createdTopic = null;
			try
			{
				Enabled = false;
				if (!panel.CreateTopic(panel.CurrentIssueBoardID, argument, false, ref createdTopic))
				{
					return;
				}
				CatendaHubViewpoints.PostComment(panel, createdTopic.Id, commentMultilineTextBox.Text, viewpoint);
			}
			finally
			{
				Enabled = true;
			}
			panel.ShowTopic(createdTopic.Id);
		}
	}
}
