/*
 * Filters topics by assignee. A given user or team matches when its Id equals the Id of the
 * topic's assigned user or assigned team, and a null filter value matches only topics with no
 * assignee at all.
 */
using ValleLia.Web.CatendaHub;
using System;
using System.Runtime;

namespace ValleLia.Drawing
{
	public class CatendaHubTopicAssignedToFilter : CatendaHubTopicFilter
	{
		private CatendaHubUser assignedTo;

		/// <summary>
		/// assignedTo: a user or a team; null for the topics assigned to nobody.
		/// </summary>
		public CatendaHubTopicAssignedToFilter(CatendaHubUser assignedTo)
		{
			this.assignedTo = assignedTo;
			TagText = assignedTo != null ? assignedTo.Name : "担当者なし";
		}

		public CatendaHubUser AssignedTo
		{
			get
			{
				return this.assignedTo;
			}
		}

		public override string GroupKey
		{
			get
			{
				return "AssignedTo";
			}
		}

		public override bool IsMatch(CatendaHubTopic topic)
		{
			bool noAssignee;
			if (this.assignedTo == null)
			{
				// With no filter value, a topic matches when AssignedTo is missing or has neither
				// User nor Team set.
				noAssignee = (topic.AssignedTo == null ? true : (topic.AssignedTo.User != null ? false : topic.AssignedTo.Team == null));
				GC.KeepAlive(this);
				return noAssignee;
			}
			if (topic.AssignedTo == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			// User is checked before Team, and either one sharing the Id is a match.
			if ((topic.AssignedTo.User != null) && (topic.AssignedTo.User.Id == this.assignedTo.Id))
			{
				GC.KeepAlive(this);
				return true;
			}
			if ((topic.AssignedTo.Team != null) && (topic.AssignedTo.Team.Id == this.assignedTo.Id))
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
	}
}
