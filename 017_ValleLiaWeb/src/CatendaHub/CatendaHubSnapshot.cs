/*
 * Holds a topic snapshot. Its type is read from a snake_case string and its data is turned into a
 * System.Drawing.Image by MajorImageConverter.
 */
using System.Drawing;
using System.Text.Json.Serialization;
using ValleLia.Web.CatendaHub;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubSnapshot
    {
        [JsonInclude, JsonPropertyName("snapshot_type"), JsonConverter(typeof(Json.SnakeCaseStringEnumConverter))]
        public CatendaHubSnapshotType Type { get; private set; }

        /// <summary>
        /// The image is built during deserialization, not later when it is used.
        /// </summary>
        [JsonInclude, JsonPropertyName("snapshot_data"), JsonConverter(typeof(Json.MajorImageConverter))]
        public Image Image { get; private set; }

        private CatendaHubSnapshot() { }
    }
}
