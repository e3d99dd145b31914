/*
 * Holds the identifiers of one model component as read from JSON, with read-only properties and a
 * private constructor.
 */
using System;
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubComponent
    {
        /// <summary>
        /// Read from "ifc_guid", so this is the IFC identifier and not a .NET Guid, despite the
        /// property name.
        /// </summary>
        [JsonInclude, JsonPropertyName("ifc_guid")]
        public string Guid { get; private set; }

        [JsonInclude, JsonPropertyName("originating_system")]
        public string OriginatingSystem { get; private set; }

        [JsonInclude, JsonPropertyName("authoring_tool_id")]
        public string AuthoringToolId { get; private set; }

        private CatendaHubComponent() { }
    }
}
