/*
 * Holds an error code and message as read from JSON, and exposes the code as a
 * CatendaHubErrorType.
 */
using System;
using System.Text.Json.Serialization;
using ValleLia.Web.Json;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubError
    {
        [JsonInclude, JsonPropertyName("code")]
        public int Code { get; private set; }

        /// <summary>
        /// A plain cast, so a code with no named enum member still gives an enum value and never
        /// throws.
        /// </summary>
        [JsonIgnore]
        public CatendaHubErrorType Type => (CatendaHubErrorType) Code;

        [JsonInclude, JsonPropertyName("message")]
        public string Message { get; private set; }

        private CatendaHubError() { }
    }
}
