/*
 * Holds one version of a model as read from JSON: its number, comment, author and creation time,
 * plus the nested model it belongs to.
 */
using System;
using System.Text.Json.Serialization;
using ValleLia.Web.Json;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubRevision
    {
        [JsonInclude, JsonPropertyName("id")]
        public string Id { get; private set; }

        /// <summary>
        /// Uses the null-conditional operator, so a revision with no model gives null here instead
        /// of throwing.
        /// </summary>
        [JsonIgnore]
        public string ModelId => Model?.Id;

        [JsonInclude, JsonPropertyName("model")]
        public CatendaHubModel Model { get; private set; }

        /// <summary>
        /// Stays 0 when the JSON has no "version".
        /// </summary>
        [JsonInclude, JsonPropertyName("version")]
        public int Version { get; private set; }

        [JsonInclude, JsonPropertyName("comment")]
        public string Comment { get; private set; }

        [JsonInclude, JsonPropertyName("user")]
        public CatendaHubUser CreatedBy { get; private set; }

        [JsonInclude, JsonPropertyName("createdAt"), JsonConverter(typeof(ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? CreatedAt { get; private set; }

        private CatendaHubRevision() { }
    }
}
