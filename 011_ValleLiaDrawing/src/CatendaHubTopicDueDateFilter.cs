/*
 * Filters topics by due date relative to the current UTC time, using one
 * CatendaHubTopicDueDateFilterType per filter; the constructor also sets the tag text shown for
 * that type. Topics without a due date match only NoDueDate, and dated topics match AllDueDate.
 * Past dates match only Overdue, and future dates match a window type when the remaining whole
 * days fall below its limit.
 */
using ValleLia.Web.CatendaHub;
using System;
using System.Runtime;

namespace ValleLia.Drawing
{
	public class CatendaHubTopicDueDateFilter : CatendaHubTopicFilter
	{
		private CatendaHubTopicDueDateFilterType type;

		public CatendaHubTopicDueDateFilter(CatendaHubTopicDueDateFilterType type)
		{
			this.type = type;
			TagText = GetTagText(type);
		}

		public override string GroupKey
		{
			get
			{
				return "DueDate";
			}
		}

		public CatendaHubTopicDueDateFilterType Type
		{
			get
			{
				return this.type;
			}
		}

		public override bool IsMatch(CatendaHubTopic topic)
		{
			DateTimeOffset dateTimeOffset;
			CatendaHubTopicDueDateFilterType catendaHubTopicDueDateFilterType;
			if (topic.DueDate == null)
			{
				bool wantsNoDueDate = this.type == CatendaHubTopicDueDateFilterType.NoDueDate;
				GC.KeepAlive(this);
				return wantsNoDueDate;
			}
			// NoDueDate is not tested again below, so it falls through to false for every dated
			// topic.
			if (this.type == CatendaHubTopicDueDateFilterType.AllDueDate)
			{
				return true;
			}
			dateTimeOffset = DateTimeOffset.UtcNow;
			TimeSpan value = topic.DueDate.Value - dateTimeOffset;
			// A negative span means the due date has already passed.
			if (value.Ticks < (long)0)
			{
				bool wantsOverdue = this.type == CatendaHubTopicDueDateFilterType.Overdue;
				GC.KeepAlive(this);
				return wantsOverdue;
			}
			catendaHubTopicDueDateFilterType = this.type;
			if (catendaHubTopicDueDateFilterType == CatendaHubTopicDueDateFilterType.OneDay)
			{
				// Days truncates: with 1 day 23 hours left, Days is 1, so OneDay fails but OneWeek
				// passes. The windows nest, so OneMonth also takes every topic that OneDay takes.
				bool days = value.Days < 1;
				GC.KeepAlive(this);
				return days;
			}
			if (catendaHubTopicDueDateFilterType == CatendaHubTopicDueDateFilterType.OneWeek)
			{
				bool days1 = value.Days < 7;
				GC.KeepAlive(this);
				return days1;
			}
			if (catendaHubTopicDueDateFilterType == CatendaHubTopicDueDateFilterType.TwoWeek)
			{
				bool days2 = value.Days < 14;
				GC.KeepAlive(this);
				return days2;
			}
			if (catendaHubTopicDueDateFilterType == CatendaHubTopicDueDateFilterType.OneMonth)
			{
				// OneMonth is a flat 30 days, whatever the calendar month.
				bool days3 = value.Days < 30;
				GC.KeepAlive(this);
				return days3;
			}
			GC.KeepAlive(this);
			return false;
		}

		private static string GetTagText(CatendaHubTopicDueDateFilterType type)
		{
			switch (type)
			{
				case CatendaHubTopicDueDateFilterType.Overdue:
				{
					return "期日を過ぎた";
				}
				case CatendaHubTopicDueDateFilterType.OneDay:
				{
					return "期日まで1日未満";
				}
				case CatendaHubTopicDueDateFilterType.OneWeek:
				{
					return "期日まで1週間未満";
				}
				case CatendaHubTopicDueDateFilterType.TwoWeek:
				{
					return "期日まで2週間未満";
				}
				case CatendaHubTopicDueDateFilterType.OneMonth:
				{
					return "期日まで1ヶ月未満";
				}
				case CatendaHubTopicDueDateFilterType.AllDueDate:
				{
					return "期日あり";
				}
				case CatendaHubTopicDueDateFilterType.NoDueDate:
				{
					return "期日なし";
				}
			}
			return "";
		}
	}
}
