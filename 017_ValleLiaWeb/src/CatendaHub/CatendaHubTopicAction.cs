/*
 * Holds one change in a topic event, with a type read from a snake_case string and the new value
 * as plain text.
 */
using System.Text.Json.Serialization;
using ValleLia.Web.CatendaHub;
using ValleLia.Web.Json;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubTopicAction
    {
        [JsonInclude, JsonPropertyName("type"), JsonConverter(typeof(Json.SnakeCaseStringEnumConverter))]
        public CatendaHubTopicActionType Type { get; private set; }

        /// <summary>
        /// The value is kept as a string whatever the action type is, and nothing here parses it.
        /// </summary>
        [JsonInclude, JsonPropertyName("value")]
        public string Value { get; private set; }

        private CatendaHubTopicAction() { }
    }
}
