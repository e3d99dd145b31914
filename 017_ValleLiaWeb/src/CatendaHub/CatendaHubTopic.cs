/*
 * Holds an issue topic as read from JSON. The constructor and IJsonOnDeserialized.OnDeserialized
 * together make sure Labels is never null, is always read-only, and is sorted without regard to
 * case. Dates are nullable and parsed by ISO8601DateTimeOffsetConverter. The people on the topic
 * appear in two forms: assignee and requester as CatendaHubAssignment objects, and author and
 * modifier as plain strings. CatendaHubTopicArgument.Create relies on Labels being non-null when
 * it copies a topic.
 */
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Serialization;
using ValleLia.Web.CatendaHub;
using ValleLia.Web.Json;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubTopic : IJsonOnDeserialized
    {
        [JsonInclude, JsonPropertyName("guid")]
        public string Id { get; private set; }

        /// <summary>
        /// The issue number shown to users, which is separate from the guid in Id.
        /// </summary>
        [JsonInclude, JsonPropertyName("bimsync_issue_number")]
        public int Number { get; private set; }

        [JsonInclude, JsonPropertyName("title")]
        public string Title { get; private set; }

        [JsonInclude, JsonPropertyName("description")]
        public string Description { get; private set; }

        [JsonInclude, JsonPropertyName("topic_type")]
        public string Type { get; private set; }

        [JsonInclude, JsonPropertyName("topic_status")]
        public string Status { get; private set; }

        [JsonInclude, JsonPropertyName("due_date"), JsonConverter(typeof(Json.ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? DueDate { get; private set; }

        [JsonInclude, JsonPropertyName("bimsync_assigned_to")]
        public CatendaHubAssignment AssignedTo { get; private set; }

        [JsonInclude, JsonPropertyName("bimsync_requester")]
        public CatendaHubAssignment RequestedBy { get; private set; }

        [JsonInclude, JsonPropertyName("labels")]
        public IList<string> Labels { get; private set; }

        /// <summary>
        /// A count reported by the server. It is not the size of any comment list held here.
        /// </summary>
        [JsonInclude, JsonPropertyName("bimsync_comments_size")]
        public int CommentCount { get; private set; }

        [JsonInclude, JsonPropertyName("creation_author")]
        public string CreatedBy { get; private set; }

        [JsonInclude, JsonPropertyName("creation_date"), JsonConverter(typeof(Json.ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? CreatedAt { get; private set; }

        [JsonInclude, JsonPropertyName("modified_author")]
        public string ModifiedBy { get; private set; }

        [JsonInclude, JsonPropertyName("modified_date"), JsonConverter(typeof(Json.ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? ModifiedAt { get; private set; }

        [JsonInclude, JsonPropertyName("bimsync_imported_by")]
        public string ImportedBy { get; private set; }

        private CatendaHubTopic()
        {
            // Gives Labels a value when the JSON has no "labels" at all. That value is not a List
            // or an array, so it later reaches the last branch of OnDeserialized.
            Labels = new List<string>().AsReadOnly();
        }

        void IJsonOnDeserialized.OnDeserialized()
        {
            // make sure labels are read only and sorted
            if (Labels == null)
                Labels = new List<string>().AsReadOnly();
            else if (Labels is List<string> list)
            {
                // Sorts in place. For example, ["b", "A", "c"] becomes ["A", "b", "c"]. The sort
                // is not stable, so "a" and "A" may come out in either order.
                list.Sort(StringComparer.OrdinalIgnoreCase);
                // Wrapping the list keeps callers from adding or removing labels. The sort already
                // ran on the same list.
                Labels = list.AsReadOnly();
            }
            else if (Labels is string[] array)
            {
                // Sorts the deserialized array in place before it is wrapped.
                Array.Sort(array, StringComparer.OrdinalIgnoreCase);
                Labels = Array.AsReadOnly(array);
            }
            else
            {
                // Handles any other IList, such as the empty read-only collection from the
                // constructor. Its items are copied into a new array because a read-only list
                // cannot be sorted in place.
                string[] labels = new string[Labels.Count];
                Labels.CopyTo(labels, 0);
                Array.Sort(labels, StringComparer.OrdinalIgnoreCase);
                // The sorted copy becomes a new List, which is then wrapped read-only.
                Labels = new List<string>(labels).AsReadOnly();
            }
        }
    }
}
