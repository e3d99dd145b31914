/*
 * Holds the objectId read from a JSON upload-finish response; the private constructor leaves
 * deserialization as its only source.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Serialization;


using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;

namespace ValleLia.Web.ACC;

public sealed class AccUploadFinish
{
    [JsonInclude]
    [JsonPropertyName("objectId")]
    public string ObjectId
    {
        get; private set;
    }

    private AccUploadFinish()
    {
    }
}
