/*
 * Holds a user profile as read from JSON: id, type, display name, user name, email, avatar and
 * creation time. All of these can be set only by deserialization.
 */
using System;
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubUser
    {
        [JsonInclude, JsonPropertyName("id")]
        public string Id { get; private set; }

        /// <summary>
        /// Unlike the enum properties on other types here, this one has no converter attribute. How
        /// the value is read therefore depends on the serializer options.
        /// </summary>
        [JsonInclude, JsonPropertyName("type")]
        public CatendaHubUserType Type { get; private set; }

        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        [JsonInclude, JsonPropertyName("username")]
        public string UserName { get; private set; }

        [JsonInclude, JsonPropertyName("email")]
        public string MailAddress { get; private set; }

        /// <summary>
        /// Parsed into a Uri, so a value that is not a valid URI fails deserialization.
        /// </summary>
        [JsonInclude, JsonPropertyName("avatarUrl")]
        public Uri AvatarUrl { get; private set; }

        [JsonInclude, JsonPropertyName("createdAt"), JsonConverter(typeof(Json.ISO8601DateTimeOffsetConverter))]
        public DateTimeOffset? CreatedAt { get; private set; }

        private CatendaHubUser() { }
    }
}
