using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.Json;

namespace ValleLia.Web.OAuth {

    /// <remarks>
    /// RFC 6749
    /// </remarks>
    public class OAuth2Token : IJsonOnDeserialized {

        private const long TicksPerMillisecond = 10000;
        private const long TicksPerSecond = TicksPerMillisecond * 1000;

        /// <summary>
        /// Allow a margin of error. Must be larger than zero;
        /// </summary>
        private const long TokenMarginSeconds = 10;

        /// <summary>
        /// Allow a margin of <see cref="TokenRefreshWindowSeconds"/> seconds before expiration to refresh. Must be larger than <see cref="TokenMarginSeconds"/>.
        /// </summary>
        private const long TokenRefreshWindowSeconds = TokenMarginSeconds * 12;

        /// <summary>
        /// JsonRequired makes deserialization fail when access_token is absent. A present JSON null
        /// still leaves AccessToken null.
        /// </summary>
        [JsonInclude, JsonPropertyName("access_token"), JsonRequired]
        public string AccessToken { get; private set; }

        /// <summary>
        /// True if there is an access token. May be false, however, if <see cref="ShouldRefresh"/> is true.
        /// </summary>
        [JsonIgnore]
        public bool HasAccessToken => AccessToken != null;

        [JsonInclude, JsonPropertyName("refresh_token")]
        public string RefreshToken { get; private set; }

        [JsonIgnore]
        public bool HasRefreshToken => RefreshToken != null;

        /// <summary>
        /// Deserialization fails if token_type is missing.
        /// </summary>
        [JsonInclude, JsonPropertyName("token_type"), JsonRequired]
        public OAuth2TokenType TokenType { get; private set; }

        /// <summary>
        /// The scope is carried as a single space-delimited string. It is left out of the written
        /// JSON only when Scopes is null.
        /// </summary>
        [JsonInclude, JsonPropertyName("scope"), JsonConverter(typeof(SpaceDelimitedStringListConverter)), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<string> Scopes { get; private set; }

        /// <summary>
        /// expires_in can be read from a number or a string, and is always written as a string. If
        /// it is missing, it stays 0, and the token counts as expired right away.
        /// </summary>
        [JsonInclude, JsonPropertyName("expires_in"), JsonNumberHandling(JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.WriteAsString)]
        public int ExpiresInSeconds { get; private set; }

        /// <summary>
        /// The time the token was issued. Token will be considered expired <see cref="ExpiresInSeconds"/> seconds from this time.
        /// </summary>
        /// <remarks>
        /// Custom extension to OAuth2 recommended by Microsoft.
        /// See also https://learn.microsoft.com/en-us/azure/active-directory/develop/v2-oauth2-auth-code-flow#successful-response-3.
        /// </remarks>
        [JsonInclude, JsonPropertyName("issued")]
        public DateTimeOffset Issued { get; private set; }

        /// <returns>True if the refresh token is valid, and the access token is either absent or close to expiring. False if the refresh token is missing or the access token does not require refreshing yet.</returns>
        [JsonIgnore]
        public bool ShouldRefresh {
            get {
                if (HasRefreshToken) {
                    if (HasAccessToken) {
                        // Refresh becomes due 120 seconds (TokenRefreshWindowSeconds) before
                        // expiry. For example, with expires_in 3600 it is due 3480 seconds after
                        // Issued. If ExpiresInSeconds is below the window, the offset is negative
                        // and refresh is due at once.
                        return Issued.AddTicks((ExpiresInSeconds - TokenRefreshWindowSeconds) * TicksPerSecond) <= DateTimeOffset.UtcNow;
                    } else {
                        // No access token but a refresh token - we need to refresh
                        return true;
                    }
                }
                // With no refresh token there is nothing to refresh with, even if the access token
                // has expired.
                return false;
            }
        }

        /// <returns>True if there is no access token or it is expired.</returns>
        [JsonIgnore]
        public bool IsExpired {
            get {
                if (HasAccessToken) {
                    // Expiry is reported 10 seconds (TokenMarginSeconds) early, so a token with
                    // expires_in 3600 counts as expired 3590 seconds after Issued. Because that
                    // margin is smaller than the refresh window, ShouldRefresh turns true before
                    // IsExpired does.
                    return Issued.AddTicks((ExpiresInSeconds - TokenMarginSeconds) * TicksPerSecond) <= DateTimeOffset.UtcNow;
                } else {
                    // No access token, so all tokens must be refreshed
                    return true;
                }
            }
        }

        /// <summary>
        /// JSON members that are not mapped to a property are kept here, so ToJson writes them back
        /// out unchanged.
        /// </summary>
        [JsonInclude, JsonExtensionData]
        public IDictionary<string, object> ExtensionData { get; private set; }

        /// <summary>
        /// Used for serialization and as a constructor to make derived classes easier to write.
        /// </summary>
        public OAuth2Token() { }

        public OAuth2Token(string accessToken, OAuth2TokenType tokenType, int expiresInSeconds)
            : this(accessToken, null, tokenType, expiresInSeconds, DateTimeOffset.UtcNow) { }

        /// <param name="issued">Issue time to use for expiration time calculation in calculations such as <see cref="IsExpired"/>.</param>
        public OAuth2Token(string accessToken, OAuth2TokenType tokenType, int expiresInSeconds, DateTime issued)
            : this(accessToken, null, tokenType, expiresInSeconds, new DateTimeOffset(issued)) { }

        /// <param name="issued">Issue time to use for expiration time calculation in calculations such as <see cref="IsExpired"/>.</param>
        public OAuth2Token(string accessToken, OAuth2TokenType tokenType, int expiresInSeconds, DateTimeOffset issued)
            : this(accessToken, null, tokenType, expiresInSeconds, issued) { }

        public OAuth2Token(string accessToken, string refreshToken, OAuth2TokenType tokenType, int expiresInSeconds)
            : this(accessToken, refreshToken, tokenType, expiresInSeconds, DateTimeOffset.UtcNow) { }

        /// <param name="issued">Issue time to use for expiration time calculation in calculations such as <see cref="IsExpired"/>.</param>
        public OAuth2Token(string accessToken, string refreshToken, OAuth2TokenType tokenType, int expiresInSeconds, DateTime issued)
            : this(accessToken, refreshToken, tokenType, expiresInSeconds, new DateTimeOffset(issued)) { }

        /// <param name="issued">Issue time to use for expiration time calculation in calculations such as <see cref="IsExpired"/>.</param>
        public OAuth2Token(string accessToken, string refreshToken, OAuth2TokenType tokenType, int expiresInSeconds, DateTimeOffset issued) {
            AccessToken = accessToken;
            RefreshToken = refreshToken;

            // Scopes and ExtensionData start as empty read-only collections instead of null,
            // matching the state after deserialization.
            Scopes = new ReadOnlyCollection<string>(Array.Empty<string>());
            TokenType = tokenType;
            ExpiresInSeconds = expiresInSeconds;
            Issued = issued;

            ExtensionData = new ReadOnlyDictionary<string, object>(new Dictionary<string, object>());
        }

        void IJsonOnDeserialized.OnDeserialized() {
            // This runs after deserialization. The deserializer leaves Scopes and ExtensionData
            // null when their JSON is absent, so they are wrapped read-only here, giving the same
            // empty, non-null state that the full constructor sets.
            Scopes = new ReadOnlyCollection<string>(Scopes ?? Array.Empty<string>());
            ExtensionData = new ReadOnlyDictionary<string, object>(ExtensionData ?? new Dictionary<string, object>());
        }

        public static OAuth2Token FromJson(string json) {
            var token = JsonSerializer.Deserialize<OAuth2Token>(json, JsonSerializerGlobal.DefaultOptions);

            return token;
        }

        /// <summary>
        /// The DateTime is converted with new DateTimeOffset, so Local and Unspecified values take
        /// the local offset.
        /// </summary>
        public static OAuth2Token FromJson(string json, DateTime issued)
            => FromJson(json, new DateTimeOffset(issued));

        public static OAuth2Token FromJson(string json, DateTimeOffset issued) {
            // Deserialize returns null for the JSON literal null. In that case tokenData is null
            // and the next line throws.
            var tokenData = JsonSerializer.Deserialize<OAuth2Token>(json, JsonSerializerGlobal.DefaultOptions);

            // The parsed issue time is replaced by the caller's issue time. Scopes and
            // ExtensionData are copied over from the parsed token, which has already made them
            // read-only in OnDeserialized, replacing the empty collections set by the constructor.
            var token = new OAuth2Token(tokenData.AccessToken, tokenData.RefreshToken, tokenData.TokenType, tokenData.ExpiresInSeconds, issued) {
                Scopes = tokenData.Scopes,
                ExtensionData = tokenData.ExtensionData,
            };

            return token;
        }

        public string ToJson()
            => JsonSerializer.Serialize(this, JsonSerializerGlobal.DefaultOptions);

        public static async Task<OAuth2Token> FromStreamAsync(Stream utf8Stream, CancellationToken cancellationToken) {
            var token = await JsonSerializer.DeserializeAsync<OAuth2Token>(utf8Stream, JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);

            return token;
        }

        public static Task<OAuth2Token> FromStreamAsync(Stream utf8Stream, DateTime issued, CancellationToken cancellationToken)
            => FromStreamAsync(utf8Stream, new DateTimeOffset(issued), cancellationToken);

        public static async Task<OAuth2Token> FromStreamAsync(Stream utf8Stream, DateTimeOffset issued, CancellationToken cancellationToken) {
            // A JSON null body gives a null tokenData here, and the constructor call below then
            // throws.
            var tokenData = await JsonSerializer.DeserializeAsync<OAuth2Token>(utf8Stream, JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);

            var token = new OAuth2Token(tokenData.AccessToken, tokenData.RefreshToken, tokenData.TokenType, tokenData.ExpiresInSeconds, issued) {
                Scopes = tokenData.Scopes,
                ExtensionData = tokenData.ExtensionData,
            };

            return token;
        }
    }
}
