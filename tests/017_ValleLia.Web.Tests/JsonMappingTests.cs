/*
 * Feeds sample replies from the Catenda Hub, Box and OAuth token endpoints through the
 * deserialisation the clients use, JsonSerializerGlobal.DefaultOptions or OAuth2Token.FromJson.
 * Each test checks how the JSON fields land on the model's properties, including renamed fields,
 * derived values and nulls. A reply missing a required field is checked to fail.
 */
using System;
using System.Text.Json;
using ValleLia.Web.Box;
using ValleLia.Web.CatendaHub;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;
using Xunit;

namespace ValleLia.Web.Tests
{
    /// <summary>
    /// Replies of the services, written here, read with the options the clients use.
    /// </summary>
    public class JsonMappingTests
    {
        [Fact]
        public void CatendaHubTopicReplyIsMapped()
        {
            const string reply = @"{
                ""guid"": ""a1b2"", ""bimsync_issue_number"": 7, ""title"": ""Duct clash"",
                ""topic_status"": ""Open"", ""labels"": [""zeta"", ""Alpha""],
                ""due_date"": ""2024-03-01T09:30:00.000+0900"",
                ""creation_date"": ""2024-02-01T00:00:00Z"", ""modified_date"": null,
                ""bimsync_comments_size"": 3 }";

            // guid becomes Id, bimsync_issue_number becomes Number, and bimsync_comments_size
            // becomes CommentCount.
            var topic = JsonSerializer.Deserialize<CatendaHubTopic>(reply, JsonSerializerGlobal.DefaultOptions);

            Assert.Equal("a1b2", topic.Id);
            Assert.Equal(7, topic.Number);
            Assert.Equal("Duct clash", topic.Title);
            // Labels come back ordered, Alpha before zeta, not in reply order.
            Assert.Equal(new[] { "Alpha", "zeta" }, topic.Labels);
            // The due date's offset is written without a colon; 09:30 at +09:00 is 00:30 UTC, and
            // the offset itself is kept.
            Assert.Equal(new DateTimeOffset(2024, 3, 1, 0, 30, 0, TimeSpan.Zero), topic.DueDate.Value.ToUniversalTime());
            Assert.Equal(TimeSpan.FromHours(9), topic.DueDate.Value.Offset);
            Assert.Equal(new DateTimeOffset(2024, 2, 1, 0, 0, 0, TimeSpan.Zero), topic.CreatedAt);
            // A JSON null date gives a null ModifiedAt.
            Assert.Null(topic.ModifiedAt);
            Assert.Equal(3, topic.CommentCount);
        }

        [Fact]
        public void BoxFolderReplyIsMapped()
        {
            const string reply = @"{
                ""type"": ""folder"", ""id"": ""42"", ""name"": ""Drawings"",
                ""path_collection"": { ""total_count"": 2, ""entries"": [
                    { ""type"": ""folder"", ""id"": ""0"", ""name"": ""All Files"" },
                    { ""type"": ""folder"", ""id"": ""11"", ""name"": ""Project"" } ] },
                ""permissions"": { ""can_download"": true, ""can_upload"": false } }";

            var folder = JsonSerializer.Deserialize<BoxDirectory>(reply, JsonSerializerGlobal.DefaultOptions);

            Assert.Equal("42", folder.Id);
            Assert.Equal("Drawings", folder.Name);
            // The parent is the last entry of path_collection, id 11; the first entry, id 0, is
            // the top of the path.
            Assert.True(folder.HasParent);
            Assert.Equal("11", folder.ParentId);
            // can_download maps to CanRead, and can_upload maps to CanWrite.
            Assert.True(folder.CanRead);
            Assert.False(folder.CanWrite);
        }

        [Fact]
        public void BoxRootFolderHasNoParent()
        {
            const string reply = @"{ ""type"": ""folder"", ""id"": ""0"", ""name"": ""All Files"",
                ""path_collection"": { ""total_count"": 0, ""entries"": [] } }";

            var folder = JsonSerializer.Deserialize<BoxDirectory>(reply, JsonSerializerGlobal.DefaultOptions);

            // An empty path_collection means no parent, and the path is then a single backslash.
            Assert.False(folder.HasParent);
            Assert.Null(folder.ParentId);
            Assert.Equal("\\", folder.Path);
        }

        [Fact]
        public void TokenReplyIsMappedAndKeptThroughSaving()
        {
            const string reply = @"{ ""access_token"": ""at"", ""refresh_token"": ""rt"", ""token_type"": ""bearer"",
                ""expires_in"": ""3600"", ""scope"": ""read write"", ""host"": ""api.example.test"" }";
            var issued = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);

            // The reply is read, written back with ToJson and read again, so every check below
            // covers both directions.
            var token = OAuth2Token.FromJson(OAuth2Token.FromJson(reply, issued).ToJson());

            Assert.Equal("at", token.AccessToken);
            Assert.Equal(OAuth2TokenType.Bearer, token.TokenType);
            // expires_in arrives as a string and is read as a number.
            Assert.Equal(3600, token.ExpiresInSeconds);
            // The space-separated scope string becomes a list.
            Assert.Equal(new[] { "read", "write" }, token.Scopes);
            Assert.Equal(issued, token.Issued);
            // A field the model does not declare is kept in ExtensionData through the round trip.
            Assert.Equal("api.example.test", token.ExtensionData["host"]?.ToString());
            // The token was issued long ago with a 3600 second lifetime, so it counts as expired
            // against the current clock.
            Assert.True(token.IsExpired);
        }

        [Fact]
        public void TokenReplyWithoutAccessTokenIsRefused()
        {
            // ThrowsAny also accepts exception types derived from JsonException.
            Assert.ThrowsAny<JsonException>(() => OAuth2Token.FromJson(@"{ ""token_type"": ""bearer"" }"));
        }
    }
}
