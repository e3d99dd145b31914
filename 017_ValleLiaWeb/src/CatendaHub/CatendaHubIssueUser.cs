/*
 * Holds the id and name of a user or team that can be assigned to issues.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubIssueUser
    {
        [JsonInclude, JsonPropertyName("id")]
        public string Id { get; private set; }
        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }
        /// <summary>
        /// A null Id gives false. Otherwise both the prefix and the suffix must match, and the
        /// default culture-sensitive string comparison is used.
        /// </summary>
        [JsonIgnore]
        public bool IsTeam => Id is not null && Id.StartsWith("team-") && Id.EndsWith("@bimsync.com");

        private CatendaHubIssueUser()
        {
        }
    }
}
