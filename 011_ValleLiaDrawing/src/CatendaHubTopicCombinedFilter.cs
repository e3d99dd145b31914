/*
 * Combines many filters into one: filters with the same GroupKey are OR-ed and the groups are
 * AND-ed. For example, two status filters and one label filter match a topic that is in either
 * status and also has the label.
 */
using ValleLia.Web.CatendaHub;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;

namespace ValleLia.Drawing
{
	public class CatendaHubTopicCombinedFilter : CatendaHubTopicFilter
	{
		private CatendaHubTopicFilter[][] filters;

		/// <summary>
		/// The filters are grouped by their GroupKey; see IsMatch.
		/// </summary>
		public CatendaHubTopicCombinedFilter(IEnumerable<CatendaHubTopicFilter> filters)
		{
			// GroupBy keeps the groups in first-seen order, and every group holds at least one
			// filter.
			this.filters = filters.GroupBy<CatendaHubTopicFilter, string, CatendaHubTopicFilter[]>(GetGroupKey, ToArray).ToArray();
		}

		public override string GroupKey
		{
			get
			{
				return "Combined";
			}
		}

		public override bool IsMatch(CatendaHubTopic topic)
		{
			for (int i = 0; i < (int)this.filters.Length; i++)
			{
				CatendaHubTopicFilter[] catendaHubTopicFilterArray = this.filters[i];
				int j = 0;
				while (j < (int)catendaHubTopicFilterArray.Length)
				{
					if (!catendaHubTopicFilterArray[j].IsMatch(topic))
					{
						j++;
					}
					else
					{
						break;
					}
				}
				// j reaching the group length means no filter in this group matched, which fails
				// the whole combination; an empty filter list matches every topic.
				if (j >= (int)catendaHubTopicFilterArray.Length)
				{
					return false;
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		private static string GetGroupKey(CatendaHubTopicFilter filter)
		{
			return filter.GroupKey;
		}

		private static CatendaHubTopicFilter[] ToArray(string key, IEnumerable<CatendaHubTopicFilter> filters)
		{
			return filters.ToArray<CatendaHubTopicFilter>();
		}
	}
}
