/*
 * Carries one comment on a topic as read from JSON. Every property has a private setter and is
 * filled only through its JSON name. The only constructor is private, so outside code cannot build
 * or change an instance directly.
 */
using System;
using System.Text.Json.Serialization;
using ValleLia.Web.Json;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubComment
    {
        [JsonInclude, JsonPropertyName("guid")]
        public string Id { get; private set; }

        /// <summary>
        /// Matches the "guid" value that CatendaHubTopic reads into its Id, which links the comment
        /// to its topic.
        /// </summary>
        [JsonInclude, JsonPropertyName("topic_guid")]
        public string TopicId { get; private set; }

        [JsonInclude, JsonPropertyName("comment")]
        public string Comment { get; private set; }

        [JsonInclude, JsonPropertyName("description")]
        public string Description { get; private set; }

        [JsonInclude, JsonPropertyName("author")]
        public string CreatedBy { get; private set; }

        /// <summary>
        /// Nullable, so an absent date stays null rather than becoming a default timestamp.
        /// </summary>
        [JsonInclude, JsonPropertyName("date"), JsonConverter(typeof(Json.ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? CreatedAt { get; private set; }

        [JsonInclude, JsonPropertyName("modified_author")]
        public string ModifiedBy { get; private set; }

        [JsonInclude, JsonPropertyName("modified_date"), JsonConverter(typeof(Json.ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? ModifiedAt { get; private set; }

        /// <summary>
        /// The viewpoint this comment refers to, given by its id; it can be null when the comment
        /// has none.
        /// </summary>
        [JsonInclude, JsonPropertyName("viewpoint_guid")]
        public string ViewpointId { get; private set; }

        private CatendaHubComment() { }
    }
}
