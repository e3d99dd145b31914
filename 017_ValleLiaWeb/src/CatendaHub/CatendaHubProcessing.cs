/*
 * Reports the processing state of an uploaded revision. It holds a status, a numeric progress, and
 * an error that is null when the JSON has none.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubProcessing
    {
        [JsonInclude, JsonPropertyName("status")]
        public CatendaHubProcessingStatus Status { get; private set; }

        /// <summary>
        /// Kept as the raw JSON number; nothing here checks or converts its range.
        /// </summary>
        [JsonInclude, JsonPropertyName("progress")]
        public double Progress { get; private set; }

        [JsonInclude, JsonPropertyName("error")]
        public CatendaHubError Error { get; private set; }

        private CatendaHubProcessing() { }
    }
}
