/*
 * Describes an uploaded file and its processing state. It holds the model, the revision it
 * produced, the uploader, and a nested CatendaHubProcessing.
 */
using System.Text.Json.Serialization;
using ValleLia.Web.Json;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubRevisionStatus
    {
        [JsonInclude, JsonPropertyName("id")]
        public string Id { get; private set; }

        /// <summary>
        /// Takes the id only from the top-level Model, not from Revision.Model, and gives null when
        /// Model is absent.
        /// </summary>
        [JsonIgnore]
        public string ModelId => Model?.Id;

        [JsonInclude, JsonPropertyName("model")]
        public CatendaHubModel Model { get; private set; }

        /// <summary>
        /// Can be null, for example while processing has not yet produced a revision.
        /// </summary>
        [JsonInclude, JsonPropertyName("revision")]
        public CatendaHubRevision Revision { get; private set; }

        [JsonInclude, JsonPropertyName("filename")]
        public string FileName { get; private set; }

        [JsonInclude, JsonPropertyName("user")]
        public CatendaHubUser CreateBy { get; private set; }

        [JsonInclude, JsonPropertyName("processing")]
        public CatendaHubProcessing Processing { get; private set; }

        private CatendaHubRevisionStatus() { }
    }
}
