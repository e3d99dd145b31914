/*
 * Filters topics by one label, matching when the topic's Labels contain the label's Name; the tag
 * shows the name with the label's colour.
 */
using ValleLia.Web.CatendaHub;
using System;
using System.Linq;
using System.Runtime;

namespace ValleLia.Drawing
{
	public class CatendaHubTopicLabelFilter : CatendaHubTopicFilter
	{
		private CatendaHubLabel label;

		public CatendaHubTopicLabelFilter(CatendaHubLabel label)
		{
			this.label = label;
			TagText = label.Name;
			TagIcon = new ValleLia.Forms.Controls.LabelTagIcon(System.Drawing.Color.FromArgb(label.Color));
		}

		public override string GroupKey
		{
			get
			{
				// Labels in a group get a key per group. Within the combined filter, labels of one
				// group are OR-ed, while different groups and ungrouped labels are AND-ed.
				if (this.label.Group != null)
				{
					string str = string.Concat("Label:", this.label.Group.Name);
					GC.KeepAlive(this);
					return str;
				}
				GC.KeepAlive(this);
				return "Label";
			}
		}

		public CatendaHubLabel Label
		{
			get
			{
				return this.label;
			}
		}

		public override bool IsMatch(CatendaHubTopic topic)
		{
			CatendaHubLabel catendaHubLabel = this.label;
			bool hasLabel = topic.Labels.Contains(catendaHubLabel.Name);
			GC.KeepAlive(this);
			return hasLabel;
		}
	}
}
