/*
 * Holds the identity and name of an issue board as read from JSON.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubIssueBoard
    {
        /// <summary>
        /// Two identifiers are kept apart here: "bimsync_project_id" goes to ProjectId and
        /// "project_id" goes to Id.
        /// </summary>
        [JsonInclude, JsonPropertyName("bimsync_project_id")]
        public string ProjectId { get; private set; }

        [JsonInclude, JsonPropertyName("project_id")]
        public string Id { get; private set; }

        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        private CatendaHubIssueBoard()
        {
        }
    }
}
