/*
 * Pairs a user with that user's role, both read from nested JSON objects.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubMember
    {
        [JsonInclude, JsonPropertyName("user")]
        public CatendaHubUser User { get; private set; }

        [JsonInclude, JsonPropertyName("role")]
        public CatendaHubRole Role { get; private set; }

        private CatendaHubMember() { }
    }
}
