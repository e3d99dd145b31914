using System.IO;
using System.Text.Json;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// Typed shortcut over System.Text.Json for callers that read one type from a stream.
    /// </summary>
    public static class JsonSerializer<T>
    {
        public static T Deserialize(Stream utf8Json, JsonSerializerOptions options)
            => System.Text.Json.JsonSerializer.Deserialize<T>(utf8Json, options);
    }
}
