/*
 * Filters topics by issue type, matching when the topic's Type string equals the type Name. The
 * tag shows that name with a colour icon built from the type Color, and all type filters share one
 * group.
 */
using ValleLia.Web.CatendaHub;
using System;
using System.Runtime;

namespace ValleLia.Drawing
{
	public class CatendaHubTopicTypeFilter : CatendaHubTopicFilter
	{
		private CatendaHubIssueType type;

		public CatendaHubTopicTypeFilter(CatendaHubIssueType type)
		{
			this.type = type;
			TagText = type.Name;
			TagIcon = new ValleLia.Forms.Controls.ColorTagIcon(System.Drawing.Color.FromArgb(type.Color));
		}

		public override string GroupKey
		{
			get
			{
				return "Type";
			}
		}

		public CatendaHubIssueType Type
		{
			get
			{
				return this.type;
			}
		}

		public override bool IsMatch(CatendaHubTopic topic)
		{
			CatendaHubIssueType catendaHubIssueType = this.type;
			bool typeMatches = topic.Type == catendaHubIssueType.Name;
			GC.KeepAlive(this);
			return typeMatches;
		}
	}
}
