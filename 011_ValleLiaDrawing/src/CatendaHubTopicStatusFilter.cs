/*
 * Filters topics by status, matching when the topic's Status string equals the status Name; the
 * tag shows that name with a colour icon built from the status Color.
 */
using ValleLia.Web.CatendaHub;
using System;
using System.Runtime;

namespace ValleLia.Drawing
{
	public class CatendaHubTopicStatusFilter : CatendaHubTopicFilter
	{
		private CatendaHubIssueStatus status;

		public CatendaHubTopicStatusFilter(CatendaHubIssueStatus status)
		{
			this.status = status;
			TagText = status.Name;
			TagIcon = new ValleLia.Forms.Controls.ColorTagIcon(System.Drawing.Color.FromArgb(status.Color));
		}

		public override string GroupKey
		{
			get
			{
				return "Status";
			}
		}

		public CatendaHubIssueStatus Status
		{
			get
			{
				return this.status;
			}
		}

		public override bool IsMatch(CatendaHubTopic topic)
		{
			CatendaHubIssueStatus catendaHubIssueStatus = this.status;
			// The comparison is ordinal and case-sensitive, on names rather than objects.
			bool statusMatches = topic.Status == catendaHubIssueStatus.Name;
			GC.KeepAlive(this);
			return statusMatches;
		}
	}
}
