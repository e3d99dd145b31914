using System.Text.Json.Serialization;

namespace ValleLia.Web.ACC
{
    /// <summary>
    /// The body of the token introspection reply; only Active is used to decide whether the token
    /// is valid.
    /// </summary>
    public sealed class AccIntrospect
    {
        /// <summary>
        /// Get a value indicating whether the token is valid.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("active")]
        public bool Active { get; private set; }

        /// <summary>
        /// Get the scope.
        /// <c>offline scope:data:read</c> <c>offline scope:data:read data:write</c>
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("scope")]
        public string Scope { get; private set; }

        /// <summary>
        /// Get the expires in.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("exp")]
        public int Exp { get; private set; }

        /// <summary>
        /// Get the client id.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("client_id")]
        public string Client_id { get; private set; }

        /// <summary>
        /// Initialize a new instance of the AccIntrospect class.
        /// </summary>
        private AccIntrospect()
        {
        }
    }
}
