using System;
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// A label of a project's topics, with the group it belongs to when the reply includes it.
    /// </summary>
    public class CatendaHubLabel
    {
        [JsonInclude, JsonPropertyName("id")]
        public string Id { get; private set; }

        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        /// <summary>
        /// ARGB; 0 when the label has no colour.
        /// </summary>
        [JsonInclude, JsonPropertyName("color"), JsonConverter(typeof(Json.RgbConverter))]
        public int Color { get; private set; }

        [JsonInclude, JsonPropertyName("group")]
        public CatendaHubLabelGroup Group { get; private set; }

        private CatendaHubLabel() { }
    }

    public class CatendaHubLabelGroup
    {
        [JsonInclude, JsonPropertyName("id")]
        public string Id { get; private set; }

        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        private CatendaHubLabelGroup() { }
    }

    public abstract class CatendaHubLabelComparer : CatendaHubComparer<CatendaHubLabel>
    {
        public static CatendaHubLabelComparer NameAscending { get; } = new CatendaHubLabelNameAscendingComparer();

        private class CatendaHubLabelNameAscendingComparer : CatendaHubLabelComparer
        {
            /// <summary>
            /// Null labels, then null names, sort last. Names compare ordinally, ignoring case.
            /// </summary>
            public override int Compare(CatendaHubLabel x, CatendaHubLabel y)
            {
                if (x == null || y == null)
                {
                    return (x == null ? 1 : 0) - (y == null ? 1 : 0);
                }
                if (x.Name == null || y.Name == null)
                {
                    return (x.Name == null ? 1 : 0) - (y.Name == null ? 1 : 0);
                }
                return StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
            }
        }
    }
}
