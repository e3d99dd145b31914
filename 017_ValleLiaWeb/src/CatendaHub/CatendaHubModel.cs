/*
 * Holds the id and name of a model, read from JSON, with no public constructor.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubModel
    {
        [JsonInclude, JsonPropertyName("id")]
        public string Id { get; private set; }
        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        private CatendaHubModel() { }
    }
}
