/*
 * Holds an event raised on a topic: who raised it, when, and the list of actions it carried. The
 * constructor and OnDeserialized make sure Actions is never null and is always read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using ValleLia.Web.CatendaHub;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubTopicEvent : IJsonOnDeserialized
    {
        [JsonInclude, JsonPropertyName("topic_guid")]
        public string TopicId { get; private set; }

        [JsonInclude, JsonPropertyName("author")]
        public string RaisedBy { get; private set; }

        [JsonInclude, JsonPropertyName("date"), JsonConverter(typeof(Json.ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? RaisedAt { get; private set; }

        [JsonInclude, JsonPropertyName("actions")]
        public IList<CatendaHubTopicAction> Actions { get; private set; }

        private CatendaHubTopicEvent() 
        {
            // Starts Actions as an empty read-only list, so an event whose JSON has no "actions"
            // still has a usable list.
            Actions = Array.AsReadOnly(Array.Empty<CatendaHubTopicAction>());
        }

        void IJsonOnDeserialized.OnDeserialized()
        {
            // A null from JSON becomes an empty list. Any other list is wrapped again, even when
            // it is already read-only. The wrapper is a view over the same list, not a copy of it.
            Actions = new ReadOnlyCollection<CatendaHubTopicAction>(Actions ?? Array.Empty<CatendaHubTopicAction>());
        }
    }
}
