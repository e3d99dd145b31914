/*
 * Reads a JSON upload response into an uploadKey and an array of URLs; private setters and a
 * private constructor leave deserialization to fill them.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Serialization;


using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;

namespace ValleLia.Web.ACC;

public sealed class AccUploadSignedS3Url
{
    [JsonInclude]
    [JsonPropertyName("uploadKey")]
    public string UploadKey
    {
        get; private set;
    }

    [JsonInclude]
    [JsonPropertyName("urls")]
    public string[] Urls
    {
        get; private set;
    }

    private AccUploadSignedS3Url()
    {
    }
}
