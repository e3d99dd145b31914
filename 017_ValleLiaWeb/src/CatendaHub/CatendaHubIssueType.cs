/*
 * Holds an issue type name and its color. A color that is still 0 after deserialization is
 * replaced by DefaultColor.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubIssueType : IJsonOnDeserialized
    {
        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        [JsonInclude, JsonPropertyName("color"), JsonConverter(typeof(Json.RgbConverter))]
        public int Color { get; private set; }

        /// <summary>
        /// Needs an unchecked cast, because the literal is larger than int.MaxValue.
        /// </summary>
        public static int DefaultColor => unchecked((int) 0xFFCCCCCC);

        void IJsonOnDeserialized.OnDeserialized()
        {
            if (Color == 0)
            {
                Color = DefaultColor;
            }
        }
    }
}
