/*
 * Filters topics by requester. A given user or team matches when its Id equals the Id of the
 * topic's requesting user or team, and a null filter value matches only topics with no requester.
 */
using ValleLia.Web.CatendaHub;
using System;
using System.Runtime;

namespace ValleLia.Drawing
{
	public class CatendaHubTopicRequestedByFilter : CatendaHubTopicFilter
	{
		private CatendaHubUser requestedBy;

		/// <summary>
		/// requestedBy: a user or a team; null for the topics requested by nobody.
		/// </summary>
		public CatendaHubTopicRequestedByFilter(CatendaHubUser requestedBy)
		{
			this.requestedBy = requestedBy;
			TagText = requestedBy != null ? requestedBy.Name : "依頼者なし";
		}

		public override string GroupKey
		{
			get
			{
				return "RequestedBy";
			}
		}

		public CatendaHubUser RequestedBy
		{
			get
			{
				return this.requestedBy;
			}
		}

		public override bool IsMatch(CatendaHubTopic topic)
		{
			bool noRequester;
			if (this.requestedBy == null)
			{
				// With no filter value, a topic matches when RequestedBy is missing or has neither
				// User nor Team set.
				noRequester = (topic.RequestedBy == null ? true : (topic.RequestedBy.User != null ? false : topic.RequestedBy.Team == null));
				GC.KeepAlive(this);
				return noRequester;
			}
			if (topic.RequestedBy == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			// The user is checked before the team, and either one sharing the Id is a match.
			if ((topic.RequestedBy.User != null) && (topic.RequestedBy.User.Id == this.requestedBy.Id))
			{
				GC.KeepAlive(this);
				return true;
			}
			if ((topic.RequestedBy.Team != null) && (topic.RequestedBy.Team.Id == this.requestedBy.Id))
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
	}
}
