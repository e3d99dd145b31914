using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLia.Web.ACC
{
    /// <summary>
    /// The body of the hubs listing; each element in Data is one hub.
    /// </summary>
    public sealed class AccHubs
    {
        /// <summary>
        /// Get hub data.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("data")]
        public AccHubData[] Data { get; private set; }

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        private AccHubs()
        {
        }

        public class AccHubData : ICloudStorageContainer
        {
            /// <summary>
            /// Get the attributes.
            /// </summary>
            [JsonIncludeNonPublic]
            [JsonPropertyName("attributes")]
            private Attributes_ Attributes { get; set; }

            /// <summary>
            /// Get the type.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("type")]
            public string Type { get; private set; }

            /// <summary>
            /// Get the id.
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("id")]
            public string Id { get; private set; }

            /// <summary>
            /// Get the name.
            /// </summary>
            public string Name
            {
                // Throws NullReferenceException when the hub came without attributes.
                get => Attributes.Name;
            }

            private class Attributes_
            {
                /// <summary>
                /// Get the name.
                /// </summary>
                [JsonInclude]
                [JsonPropertyName("name")]
                public string Name { get; private set; }
            }
        }
    }
}
