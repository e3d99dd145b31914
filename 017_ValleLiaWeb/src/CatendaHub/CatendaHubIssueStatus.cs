/*
 * Holds an issue status name, a color parsed by RgbConverter and a type parsed from its string
 * name. After deserialization, a color of 0 is replaced by DefaultColor.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubIssueStatus : IJsonOnDeserialized
    {
        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        [JsonInclude, JsonPropertyName("color"), JsonConverter(typeof(Json.RgbConverter))]
        public int Color { get; private set; }

        /// <summary>
        /// The literal is larger than int.MaxValue, so the cast has to be unchecked and gives a
        /// negative int.
        /// </summary>
        public static int DefaultColor => unchecked((int) 0xFFCCCCCC);

        [JsonInclude, JsonPropertyName("type"), JsonConverter(typeof(JsonStringEnumConverter))]
        public CatendaHubIssueStatusType Type { get; private set; }

        /// <summary>
        /// Runs after all JSON properties are set. An absent color and an explicit 0 both end up as
        /// DefaultColor.
        /// </summary>
        void IJsonOnDeserialized.OnDeserialized()
        {
            if (Color == 0)
            {
                Color = DefaultColor;
            }
        }
    }
}
