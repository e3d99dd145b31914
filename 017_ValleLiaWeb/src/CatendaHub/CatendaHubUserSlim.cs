/*
 * Holds a short user reference with id, name and email.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubUserSlim
    {
        /// <summary>
        /// Id is read from "ref", and UserName is read from "email", not from a user name field.
        /// </summary>
        [JsonInclude, JsonPropertyName("ref")]
        public string Id { get; private set; }

        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        [JsonInclude, JsonPropertyName("email")]
        public string UserName { get; private set; }

        private CatendaHubUserSlim() { }
    }
}
