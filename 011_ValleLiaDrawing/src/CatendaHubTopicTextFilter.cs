/*
 * Filters topics by free text: a topic matches when its Title or, failing that, its Description
 * contains the text. A null Title or Description counts as no match for that field.
 */
using ValleLia.Web.CatendaHub;
using System;

namespace ValleLia.Drawing
{
	public class CatendaHubTopicTextFilter : CatendaHubTopicFilter
	{
		private string text;

		public CatendaHubTopicTextFilter(string text)
		{
			this.text = text;
			TagText = text;
		}

		public override string GroupKey
		{
			get
			{
				return "Text";
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
		}

		public override bool IsMatch(CatendaHubTopic topic)
		{
			if ((topic.Title != null) && (topic.Title.Contains(this.text)))
			{
				GC.KeepAlive(this);
				return true;
			}
			if ((topic.Description != null) && (topic.Description.Contains(this.text)))
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
	}
}
