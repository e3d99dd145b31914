/*
 * Holds a project as read from JSON and implements ICloudStorageContainer. Unlike the topic types,
 * its JSON names are camelCase. Timestamps are nullable and parsed by
 * ISO8601DateTimeOffsetConverter. Owner and site location are nested objects that can be null when
 * absent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text.Json.Serialization;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubProject : ICloudStorageContainer
    {
        [JsonInclude, JsonPropertyName("id")]
        public string Id { get; private set; }

        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        [JsonInclude, JsonPropertyName("description")]
        public string Description { get; private set; }

        /// <summary>
        /// Parsed into a Uri, so a value that is not a valid URI makes deserialization fail instead
        /// of giving a string.
        /// </summary>
        [JsonInclude, JsonPropertyName("imageUrl")]
        public Uri ImageUrl { get; private set; }

        /// <summary>
        /// Read from "siteLocation". Its latitude and longitude are themselves nullable.
        /// </summary>
        [JsonInclude, JsonPropertyName("siteLocation")]
        public CatendaHubLocation Location { get; private set; }

        [JsonInclude, JsonPropertyName("owner")]
        public CatendaHubUser Owner { get; private set; }

        [JsonInclude, JsonPropertyName("createdAt"), JsonConverter(typeof(ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? CreatedAt { get; private set; }

        [JsonInclude, JsonPropertyName("updatedAt"), JsonConverter(typeof(ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? ModifiedAt { get; private set; }

        /// <summary>
        /// Having no public constructor means outside code cannot build or change a project.
        /// </summary>
        private CatendaHubProject() { }
    }
}
