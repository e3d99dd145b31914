/*
 * Holds a project's site latitude and longitude. Each is nullable, so either one can be missing on
 * its own.
 */
using System.Text.Json.Serialization;
using ValleLia.Math;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubLocation
    {
        [JsonInclude, JsonPropertyName("latitude")]
        public double? Latitude { get; private set; }

        [JsonInclude, JsonPropertyName("longitude")]
        public double? Longitude { get; private set; }

        private CatendaHubLocation() { }
    }
}
