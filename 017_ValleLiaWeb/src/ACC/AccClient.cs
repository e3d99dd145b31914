/*
 * Connects the application to the Autodesk developer API. It configures OAuth2 sign-in, revokes
 * and introspects tokens, and lists hubs and the projects inside a hub. The OAuth2Client base
 * supplies Token and RefreshTokenIfNeededAsync. Each data call refreshes first, sends its request
 * with Token, and passes the response through ThrowIfErrorResponseAsync before reading JSON.
 * Through ICloudStorageDoubleLayeredService, hubs act as primary containers and projects as
 * secondary ones, and a hub id plus a project id yield an AccStorageClientImpl that shares this
 * client's token and error handling. A cancellation the caller did not request is reported as
 * TimeoutException.
 */
using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;
using ValleLia.Web.Properties;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.ACC
{
    /// <summary>
    /// This class represents an access class for Autodesk Forma service.
    /// </summary>
    public partial class AccClient : OAuth2Client, ICloudStorageDoubleLayeredService
    {
        /// <summary>
        /// The base URL of the Autodesk Forma API.
        /// </summary>
        private const string ApiBaseUrl = "https://developer.api.autodesk.com/";

        /// <summary>
        /// The key of the service.
        /// </summary>
        internal static string Key { get => "ACC"; }

        /// <summary>
        /// The name of the service.
        /// </summary>
        internal static string Name { get => "Autodesk Forma"; }

        /// <summary>
        /// Get the service key.
        /// </summary>
        public override string ServiceKey { get => Key; }

        /// <summary>
        /// Get the service name.
        /// </summary>
        public override string ServiceName { get => Name; }

        /// <summary>
        /// Get the token key for the authentication code.
        /// </summary>
        protected override string TokenKey { get => "ACC.Token"; }

        /// <summary>
        /// A value indicating whether the service supports locks.
        /// </summary>
        public bool SupportsLock { get => true; }

        /// <summary>
        /// A value indicating whether the service supports FindSharedLink.
        /// </summary>
        public bool SupportsFindSharedLink { get => false; }

        /// <summary>
        /// A value indicating whether the service supports FindPath.
        /// </summary>
        public bool SupportsFindPath { get => false; }

        /// <summary>
        /// Signs in through the Autodesk authorization code flow as a public client (PKCE).
        /// </summary>
        public AccClient()
        {
            // Sets up a public client with no secret, so PKCE and a state value protect the
            // authorization code exchange. The three data scopes cover reading, writing and
            // creating content, and both endpoints are built from ApiBaseUrl.
            InitializeOAuth2(new OAuth2Setting
            {
                ClientID = "YOUR_APS_CLIENT_ID",
                ClientSecret = null,
                AuthorizationEndpointUrl = new Uri($"{ApiBaseUrl}authentication/v2/authorize"),
                TokenEndpointUrl = new Uri($"{ApiBaseUrl}authentication/v2/token"),
                Scopes = new[] { "data:read", "data:write", "data:create" },
                UseState = true,
                UsePKCE = true,
                RedirectPortType = OAuth2RedirectPortType.Semidynamic,
            }, null);
        }

        /// <summary>
        /// Revoke the Forma token.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>Returns a task.</returns>
        protected override async Task RevokeTokenCoreAsync(CancellationToken cancellationToken)
        {
            // The refresh token is revoked first. A failure here surfaces through
            // ThrowIfErrorResponseAsync as AccException or HttpRequestException, so the access
            // token is not touched when this step fails.
            var parameters = new Dictionary<string, string>
            {
                ["client_id"] = OAuth2.Setting.ClientID,
                ["token"] = Token.RefreshToken,
                ["token_type_hint"] = "refresh_token",
            };

            using (var response = await HttpClientPool.Default
                .PostAsync("https://developer.api.autodesk.com/authentication/v2/revoke",
                    parameters.ToFormUrlEncodedContent(), cancellationToken)
                .ConfigureAwait(false))
            {
                await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
            }

            // The same variable is reused for the access token request, and client_id is sent
            // again because each revoke call is a separate form post.
            parameters = new Dictionary<string, string>
            {
                ["client_id"] = OAuth2.Setting.ClientID,
                ["token"] = Token.AccessToken,
                ["token_type_hint"] = "access_token",
            };

            await HttpClientPool.Default
                .PostAsync("https://developer.api.autodesk.com/authentication/v2/revoke",
                    parameters.ToFormUrlEncodedContent(), cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Verify the token.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>Returns a task.</returns>
        protected override async Task<bool> ValidateTokenCoreAsync(CancellationToken cancellationToken)
        {
            // Asks the introspection endpoint whether the current access token is active, so a
            // token the server no longer accepts yields false even if it looks unexpired locally.
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    ["token"] = Token.AccessToken,
                    ["client_id"] = OAuth2.Setting.ClientID,
                };

                // The token and client_id travel as a form-encoded body.
                using (var response = await HttpClientPool.Default
                    .PostAsync("https://developer.api.autodesk.com/authentication/v2/introspect",
                        parameters.ToFormUrlEncodedContent(), cancellationToken)
                    .ConfigureAwait(false))
                {
                    // Any non-success status makes EnsureSuccessStatusCode throw
                    // HttpRequestException. A success code other than 200, such as 204, passes
                    // that check and reaches the OAuth2Exception below instead.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        response.EnsureSuccessStatusCode();

                        throw new OAuth2Exception("unknown", $"Invalid status code. ({(int)response.StatusCode})");
                    }
                    else if (response.Content == null)
                    {
                        throw new OAuth2Exception("unknown", "Missing response content.");
                    }
                    else
                    {
                        // The body is read as AccIntrospect with the shared serializer options,
                        // and only its Active flag decides the result.
                        var result = await response.Content
                            .ReadFromJsonAsync<AccIntrospect>(JsonSerializerGlobal.DefaultOptions, cancellationToken)
                            .ConfigureAwait(false);

                        return result.Active;
                    }
                }
            }
            catch (OAuth2Exception err)
            {
                // Only an invalid grant is treated as "token not valid". Every other OAuth2 error
                // propagates to the caller.
                if (err.Error == OAuth2Error.InvalidGrant)
                {
                    return false;
                }
                else
                {
                    throw;
                }
            }
            catch (OperationCanceledException err) when (!cancellationToken.IsCancellationRequested)
            {
                // A cancellation the caller did not request comes from the HTTP timeout, so it is
                // rethrown as TimeoutException with the original exception kept as the inner
                // exception.
                throw new TimeoutException(Resources.HttpRequestTimeout, err);
            }
        }

        /// <summary>
        /// Throw an exception if the response indicates an error.
        /// </summary>
        /// <param name="response">The response to check.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Return a task.</returns>
        /// <exception cref="AccException">Thrown when the status code indicates and error.</exception>
        private async Task ThrowIfErrorResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // Success responses return without reading the body, so the caller can still read the
            // content afterwards.
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            // Only JSON:API error bodies are parsed, meaning media type application/vnd.api+json
            // compared case-insensitively. A missing content type or any other type falls through
            // to EnsureSuccessStatusCode.
            if (response.Content?.Headers?.ContentType?.MediaType?
                .Equals("application/vnd.api+json", StringComparison.OrdinalIgnoreCase) ?? false)
            {
                using var document = await response.Content.ReadFromJsonAsync<JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);

                if (document.RootElement.TryGetProperty("errors", out var errors))
                {
                    // Only the first entry of the errors array becomes the AccException. A missing
                    // errors property, a null result or an empty array all fall through to the
                    // generic check.
                    var error = JsonSerializer.Deserialize<AccError[]>(errors, JsonSerializerGlobal.DefaultOptions);

                    if (error?.Length > 0)
                    {
                        throw new AccException(error[0]);
                    }
                }
            }

            // Reached only for failures without a usable JSON:API error, and throws
            // HttpRequestException carrying the status code.
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Get a list of BIM 360 hubs.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Returns a task.</returns>
        public async Task<AccHubs.AccHubData[]> GetHubsAsync(CancellationToken cancellationToken)
        {
            // Refreshing before the request ensures the Token passed to GetAsync below is current.
            await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                using (var response = await HttpClientPool.Default
                    .GetAsync($"{ApiBaseUrl}project/v1/hubs", Token, cancellationToken)
                    .ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);

                    var hubs = await response.Content
                        .ReadFromJsonAsync<AccHubs>(JsonSerializerGlobal.DefaultOptions, cancellationToken)
                        .ConfigureAwait(false);

                    // Sorting is ordinal, so upper-case names come before lower-case ones ("Zeta"
                    // sorts before "alpha"), and a null entry or null name sorts first.
                    Array.Sort(hubs.Data, (x, y) => string.CompareOrdinal(x?.Name, y?.Name));

                    return hubs.Data;
                }
            }
            catch (OperationCanceledException err) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, err);
            }
        }

        /// <summary>
        /// Get a list of projects.
        /// </summary>
        /// <param name="hubId">The hub ID.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Returns a task.</returns>
        public async Task<AccProjects.AccProjectData[]> GetProjectsAsync(string hubId, CancellationToken cancellationToken)
        {
            // Pages are requested by number starting at 0. The same dictionary is changed between
            // iterations so that the query string advances on each pass.
            var parameters = new Dictionary<string, string>
            {
                ["page[number]"] = "0",
            };

            var results = new List<AccProjects.AccProjectData>();

            while (true)
            {
                // The token is checked again for every page, since a long listing may run past its
                // expiry.
                await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);

                try
                {
                    using (var response = await HttpClientPool.Default
                        .GetAsync($"{ApiBaseUrl}project/v1/hubs/{hubId}/projects{parameters.ToQueryString()}", Token, cancellationToken)
                        .ConfigureAwait(false))
                    {
                        await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);

                        var projects = await response.Content
                            .ReadFromJsonAsync<AccProjects>(JsonSerializerGlobal.DefaultOptions, cancellationToken)
                            .ConfigureAwait(false);

                        // Projects from every page accumulate in results, and one sort is applied
                        // at the end.
                        results.AddRange(projects.Data);

                        if (!projects.HasNextPage)
                        {
                            break;
                        }
                        else
                        {
                            // Advances the page parameter by one (for example "0" becomes "1"),
                            // and the loop continues until the response reports no next page.
                            parameters["page[number]"] = (int.Parse(parameters["page[number]"]) + 1).ToString();
                        }
                    }
                }
                catch (OperationCanceledException err) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TimeoutException(Resources.HttpRequestTimeout, err);
                }
            }

            // Uses the same ordinal ordering as GetHubsAsync, applied across all pages together.
            results.Sort((x, y) => string.CompareOrdinal(x?.Name, y?.Name));

            return results.ToArray();
        }

        /// <inheritdoc />
        string ICloudStorageLayeredService.CloudStoragePrimaryContainerName => throw new NotSupportedException();

        /// <inheritdoc />
        string ICloudStorageDoubleLayeredService.CloudStorageSecondaryContainerName => throw new NotSupportedException();

        /// <inheritdoc />
        ICloudStorageClient ICloudStorageService.GetCloudStorageClient() => throw new NotSupportedException();

        /// <inheritdoc />
        ICloudStorageClient ICloudStorageLayeredService.GetCloudStorageClient(string primaryContainerId) => throw new NotSupportedException();

        /// <inheritdoc />
        ICloudStorageClient ICloudStorageDoubleLayeredService.GetCloudStorageClient(string primaryContainerId, string secondaryContainerId)
        {
            // Both ids must be non-null and non-empty. The primary id is the hub and the secondary
            // id is the project, passed in that order to AccStorageClientImpl.
            if (primaryContainerId == null)
            {
                throw new ArgumentNullException(nameof(primaryContainerId));
            }

            if (primaryContainerId.Length == 0)
            {
                throw new ArgumentException();
            }

            if (secondaryContainerId == null)
            {
                throw new ArgumentNullException(nameof(secondaryContainerId));
            }

            if (secondaryContainerId.Length == 0)
            {
                throw new ArgumentException();
            }

            // The storage client keeps a reference to this instance, so it uses the same token,
            // refresh logic and error translation.
            return new AccStorageClientImpl(this, primaryContainerId, secondaryContainerId);
        }

        /// <inheritdoc />
        async Task<ICloudStorageContainer[]> ICloudStorageLayeredService.GetContainersAsync(CancellationToken cancellationToken) => await GetHubsAsync(cancellationToken).ConfigureAwait(false);

        /// <inheritdoc />
        async Task<ICloudStorageContainer[]> ICloudStorageDoubleLayeredService.GetContainersAsync(string primaryContainerId, CancellationToken cancellationToken) => await GetProjectsAsync(primaryContainerId, cancellationToken).ConfigureAwait(false);
    }
}
