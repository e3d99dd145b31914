using System.Text.Json.Serialization;

namespace ValleLia.Web.ACC
{
    /// <summary>
    /// One entry of the "errors" array in a JSON:API error response.
    /// </summary>
    public class AccError
    {
        /// <summary>
        /// Get the id.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("id")]
        public string Id { get; private set; }

        /// <summary>
        /// Get the status.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("status")]
        public string Status { get; private set; }

        /// <summary>
        /// Get the code.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("code")]
        public string Code { get; private set; }

        /// <summary>
        /// Get the detail.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("detail")]
        public string Detail { get; private set; }

        /// <summary>
        /// Initialize a new instance of the AccError class.
        /// </summary>
        private AccError()
        {
        }
    }
}
