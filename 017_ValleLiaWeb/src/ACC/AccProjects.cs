/*
 * Maps one page of a JSON project listing onto read-only objects: a data array of projects, each
 * with type, id and a nested attributes.name, plus a links.next.href that decides whether another
 * page follows.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Serialization;


using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;

using static System.StringComparison;
using static System.Threading.CancellationToken;

namespace ValleLia.Web.ACC;

public sealed class AccProjects
{
    [JsonIncludeNonPublic]
    [JsonPropertyName("links")]
    private Links_ Links
    {
        get; set;
    }

    [JsonInclude]
    [JsonPropertyName("data")]
    public AccProjectData[] Data
    {
        get; private set;
    }

    public bool HasNextPage
    {
        // The null-conditional chain treats a missing links, next or href object the same as an
        // empty href, so any of these reads as no further page.
        get => !string.IsNullOrEmpty(
            Links?.Next?.Href
        );
    }

    /// <summary>
    /// The private constructor and private setters mean instances come only from JSON
    /// deserialization, not from callers.
    /// </summary>
    private AccProjects()
    {
    }

    private class Links_
    {
        [JsonInclude]
        [JsonPropertyName("next")]
        public Page_ Next
        {
            get; private set;
        }

        public class Page_
        {
            [JsonInclude]
            [JsonPropertyName("href")]
            public string Href
            {
                get; private set;
            }
        }
    }

    public class AccProjectData : ICloudStorageContainer
    {
        [JsonIncludeNonPublic]
        [JsonPropertyName("attributes")]
        private Attributes_ Attributes
        {
            get; set;
        }

        [JsonInclude]
        [JsonPropertyName("type")]
        public string Type
        {
            get; private set;
        }

        [JsonInclude]
        [JsonPropertyName("id")]
        public string Id
        {
            get; private set;
        }

        /// <summary>
        /// Flattens attributes.name so callers read the project name directly on each item.
        /// </summary>
        public string Name => Attributes.Name;

        private class Attributes_
        {
            [JsonInclude]
            [JsonPropertyName("name")]
            public string Name
            {
                get; private set;
            }
        }
    }
}
