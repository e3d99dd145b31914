/*
 * Wraps the service's REST endpoints and its BCF-style issue endpoints in one OAuth2-authenticated
 * client for issues, comments, viewpoints, members, labels, models and revisions, and exposes
 * projects as cloud-storage containers. Most calls follow one sequence: refresh the token, send
 * through the pooled HttpClient with Token, let ThrowIfErrorResponseAsync turn a failed status
 * into an exception, then deserialize with JsonSerializerGlobal.DefaultOptions, using an empty
 * array where a list body is null. A cancellation the caller did not request is rethrown as
 * TimeoutException. Composite methods build on the single-request ones, and the nested storage
 * client borrows this instance's token, refresh and error handling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Serialization;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.Imaging;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;
using ValleLia.Web.Properties;

namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// Acts both as the OAuth2 client for the service and as an ICloudStorageLayeredService whose
    /// containers are projects. Apart from the token kept by the OAuth2Client base, which the
    /// request helpers read through Token, its methods hold no state between calls.
    /// </summary>
    public class CatendaHubClient : OAuth2Client, ICloudStorageLayeredService
    {
        /// <summary>
        /// Root for the user, project, member, model, revision and label endpoints. Every path
        /// appended to it is relative, so the trailing slash must stay.
        /// </summary>
        private const string CatendaApiBaseUrl = "https://api.catenda.com/v2/";

        /// <summary>
        /// Root for the BCF 2.1-style issue endpoints. Here an issue board sits in the projects/
        /// segment, with topics, comments, viewpoints and extensions below it, so every
        /// issueBoardId parameter goes where the URL says projects.
        /// </summary>
        private const string BcfApiBaseUrl = "https://api.catenda.com/opencde/bcf/2.1/";

        /// <summary>
        /// 30 000 ms, that is 30 seconds. The shorter overloads of DownloadRevisionAsync and
        /// UploadRevisionAsync pass it as the deadline for the whole transfer, while the model
        /// download overloads pass thirty minutes instead.
        /// </summary>
        internal const int DefaultTimeoutMilliseconds = 30000;

        /// <summary>
        /// 81 920 bytes, the same size Stream.CopyTo uses by default. Every CopyToAsync in this
        /// class receives it: the snapshot copy and both file downloads.
        /// </summary>
        internal const int DefaultBufferSize = 81920;

        #region CatendaHub.Issue Board API

        /// <summary>
        /// Lists all comments of one topic. ThrowIfErrorResponseAsync runs before any body is read,
        /// so an error payload is never parsed as comments. A JSON null body yields an empty array
        /// rather than null, so callers such as GetTopicSnapshotViewpointIdAsync can enumerate the
        /// result directly.
        /// </summary>
        public async Task<CatendaHubComment[]> GetCommentsAsync(string issueBoardId, string topicId, CancellationToken cancellationToken)
        {
            // The refresh has to finish before Token is read for the request below, otherwise an
            // expired token could be sent.
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                // The using declaration disposes the response and its content when the method
                // leaves, including on the error and timeout paths.
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/comments",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                // On failure this throws CatendaHubException for a JSON error body or
                // HttpRequestException for any other body, so nothing below runs with an error
                // response.
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubComment[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubComment>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                // An OperationCanceledException while the caller's token is not cancelled comes
                // from the HTTP layer itself, such as HttpClient's own timeout. It is rethrown as
                // TimeoutException with the original as inner exception. A real caller
                // cancellation does not match the filter and propagates unchanged. Most methods
                // below end with this same filter.
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Fetches one comment by id. Unlike the list variant it has no empty fallback, so a JSON
        /// null body is returned as null.
        /// </summary>
        public async Task<CatendaHubComment> GetCommentsAsync(string issueBoardId, string topicId, string commentId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/comments/{commentId}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubComment>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Posts a new comment to a topic and returns the comment from the response. The body is an
        /// anonymous object whose member names, comment and viewpoint_guid, become the JSON keys,
        /// so renaming the comment parameter changes the wire format. viewpointId may be null, and
        /// how that null is written depends on the options ToJsonContent applies.
        /// </summary>
        public async Task<CatendaHubComment> CreateCommentAsync(string issueBoardId, string topicId, string comment, string? viewpointId, CancellationToken cancellationToken)
        {
            var content = new
            {
                comment,
                viewpoint_guid = viewpointId
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .PostAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/comments",
                        content.ToJsonContent(),
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubComment>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Replaces the text and viewpoint link of an existing comment with PUT. The body has the
        /// same shape as in CreateCommentAsync, so the two should change together.
        /// </summary>
        public async Task<CatendaHubComment> UpdateCommentAsync(string issueBoardId, string topicId, string commentId, string comment, string? viewpointId, CancellationToken cancellationToken)
        {
            var content = new
            {
                comment,
                viewpoint_guid = viewpointId
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .PutAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/comments/{commentId}",
                        content.ToJsonContent(),
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubComment>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);

            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Deletes a comment. No body is read; completing without an exception is the only sign of
        /// success.
        /// </summary>
        public async Task DeleteCommentAsync(string issueBoardId, string topicId, string commentId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .DeleteAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/comments/{commentId}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Lists the issue boards linked to one project. The project id goes in the
        /// bimsync_project_id query parameter rather than in the path.
        /// </summary>
        public async Task<CatendaHubIssueBoard[]> GetIssueBoardsAsync(string projectId, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>()
            {
                ["bimsync_project_id"] = projectId
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubIssueBoard[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubIssueBoard>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Fetches one issue board; its id fills the projects/ segment of the BCF-style root.
        /// </summary>
        public async Task<CatendaHubIssueBoard> GetIssueBoardAsync(string issueBoardId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubIssueBoard>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Reads the status definitions of an issue board with include-unlinked=true in the query.
        /// The token is refreshed before the dictionary is built here, the reverse of
        /// GetIssueBoardsAsync. The order does not matter, because building the dictionary makes no
        /// call.
        /// </summary>
        public async Task<CatendaHubIssueStatus[]> GetIssueStatusesAsync(string issueBoardId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            var parameters = new Dictionary<string, string>()
            {
                ["include-unlinked"] = "true"
            };
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/extensions/statuses{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubIssueStatus[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubIssueStatus>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Reads the issue type definitions of a board under extensions/types, also with
        /// include-unlinked=true.
        /// </summary>
        public async Task<CatendaHubIssueType[]> GetIssueTypesAsync(string issueBoardId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            var parameters = new Dictionary<string, string>()
            {
                ["include-unlinked"] = "true"
            };
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/extensions/types{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubIssueType[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubIssueType>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Reads the entries of the board's extensions/users endpoint. GetIssueUsersAsUser and
        /// GetIssueUsersAsTeam split these entries on each one's IsTeam flag.
        /// </summary>
        public async Task<CatendaHubIssueUser[]> GetIssueUsersAsync(string issueBoardId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/extensions/users",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubIssueUser[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubIssueUser>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Keeps only entries whose IsTeam is false, in server order. The one request goes through
        /// GetIssueUsersAsync, so its timeout and error handling apply.
        /// </summary>
        public async Task<CatendaHubIssueUser[]> GetIssueUsersAsUser(string issueBoardId, CancellationToken cancellationToken)
        {
            var users = await GetIssueUsersAsync(issueBoardId, cancellationToken)
                .ConfigureAwait(false);
            return users?
                .Where(c => !c.IsTeam)
                .ToArray();
        }

        /// <summary>
        /// Mirror of GetIssueUsersAsUser that keeps only entries whose IsTeam is true. Calling both
        /// methods makes two separate requests.
        /// </summary>
        public async Task<CatendaHubIssueUser[]> GetIssueUsersAsTeam(string issueBoardId, CancellationToken cancellationToken)
        {
            var users = await GetIssueUsersAsync(issueBoardId, cancellationToken)
                .ConfigureAwait(false);
            return users?
                .Where(c => c.IsTeam)
                .ToArray();
        }

        #endregion

        #region CatendaHub API
        /// <summary>
        /// Returns the account behind the current token from the user endpoint.
        /// ValidateTokenCoreAsync probes the same endpoint to decide whether the token still works.
        /// </summary>
        public async Task<CatendaHubUser> GetCurrentUser(CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync( $"{CatendaApiBaseUrl}user", Token, cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubUser>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Lists the members of a project with no userType filter, so entries of every type come
        /// back together. GetAssignableUsers depends on this and separates users from teams locally
        /// by Type.
        /// </summary>
        public async Task<CatendaHubMember[]> GetMembersAsync(string projectId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync( $"{CatendaApiBaseUrl}projects/{projectId}/members", Token, cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubMember[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubMember>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Maps each member to its User, keeping order and length. GetMembersAsync never returns
        /// null, so a project without members gives an empty array.
        /// </summary>
        public async Task<CatendaHubUser[]> GetMembersAndUnwrapAsync(string projectId, CancellationToken cancellationToken)
        {
            var result = await GetMembersAsync(projectId, cancellationToken)
                .ConfigureAwait(false);
            var users = new CatendaHubUser[result.Length];
            for (int i = 0; i < result.Length; i++)
            {
                users[i] = result[i].User;
            }
            return users;
        }

        /// <summary>
        /// Same members endpoint, filtered on the server with userType=user. The team and
        /// organization variants differ only in that value.
        /// </summary>
        public async Task<CatendaHubMember[]> GetMembersAsUserAsync(string projectId, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>
            {
                ["userType"] = "user"
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/members{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubMember[]>(
                        JsonSerializerGlobal.DefaultOptions, 
                        cancellationToken)
                    .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubMember>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Unwraps the user-only member list the same way GetMembersAndUnwrapAsync unwraps the full
        /// list.
        /// </summary>
        public async Task<CatendaHubUser[]> GetMembersAsUserAndUnwrapAsync(string projectId, CancellationToken cancellationToken)
        {
            var result = await GetMembersAsUserAsync(projectId, cancellationToken)
                .ConfigureAwait(false);
            var users = new CatendaHubUser[result.Length];
            for (int i = 0; i < result.Length; i++)
            {
                users[i] = result[i].User;
            }
            return users;
        }

        /// <summary>
        /// Server-side filter userType=team. GetAssignableUsers does not call it and filters the
        /// full list locally instead.
        /// </summary>
        public async Task<CatendaHubMember[]> GetMembersAsTeamAsync(string projectId, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>
            {
                ["userType"] = "team"
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/members{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubMember[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubMember>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Unwraps the team-only member list to user records, keeping server order.
        /// </summary>
        public async Task<CatendaHubUser[]> GetMembersAsTeamAndUnwrapAsync(string projectId, CancellationToken cancellationToken)
        {
            var result = await GetMembersAsTeamAsync(projectId, cancellationToken)
                .ConfigureAwait(false);
            var users = new CatendaHubUser[result.Length];
            for (int i = 0; i < result.Length; i++)
            {
                users[i] = result[i].User;
            }
            return users;
        }

        /// <summary>
        /// Server-side filter userType=organization on the members endpoint.
        /// </summary>
        public async Task<CatendaHubMember[]> GetMembersAsOrganizationAsync(string projectId, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>
            {
                ["userType"] = "organization"
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/members{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubMember[]>(
                            JsonSerializerGlobal.DefaultOptions, 
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubMember>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Unwraps the organization-only member list to user records, keeping server order.
        /// </summary>
        public async Task<CatendaHubUser[]> GetMembersAsOrganizationAndUnwrapAsync(string projectId, CancellationToken cancellationToken)
        {
            var result = await GetMembersAsOrganizationAsync(projectId, cancellationToken)
                .ConfigureAwait(false);
            var users = new CatendaHubUser[result.Length];
            for (int i = 0; i < result.Length; i++)
            {
                users[i] = result[i].User;
            }
            return users;
        }

        /// <summary>
        /// Fetches a single membership record by user id. A JSON null body is returned as null, and
        /// GetMemberAndUnwrapAsync then maps it to a null user.
        /// </summary>
        public async Task<CatendaHubMember> GetMemberAsync(string projectId, string userId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/members/{userId}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubMember>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// The null-conditional access returns null both when the membership is null and when its
        /// User is null.
        /// </summary>
        public async Task<CatendaHubUser?> GetMemberAndUnwrapAsync(string projectId, string userId, CancellationToken cancellationToken)
        {
            var result = await GetMemberAsync(projectId, userId, cancellationToken)
                .ConfigureAwait(false);
            return result?.User;
        }

        // https://docs.catenda.com/apiv2/#get-team-members
        public async Task<CatendaHubMember[]> GetTeamMembersAsync(string projectId, string teamId, CancellationToken cancellationToken)
        {
            // Lists the members of one team inside a project. GetAssignableUsers issues one such
            // request per team to learn which users belong to which team.
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/teams/{teamId}/members",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubMember[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubMember>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Reduces team members to user records so that GetAssignableUsers can collect their ids.
        /// </summary>
        public async Task<CatendaHubUser[]> GetTeamMembersAndUnwrapAsync(string projectId, string teamId, CancellationToken cancellationToken)
        {
            var result = await GetTeamMembersAsync(projectId, teamId, cancellationToken)
                .ConfigureAwait(false);
            var users = new CatendaHubUser[result.Length];
            for (int i = 0; i < result.Length; i++)
            {
                users[i] = result[i].User;
            }
            return users;
        }

        /// <summary>
        /// 割り当て可能なユーザーを取得します。
        /// </summary>
        /// <remarks>
        /// カレントユーザー(自分)、チームの一覧、ユーザーの一覧、それら以外の全ての組み合わせのように取得します。<br/>
        /// カレントユーザー、カレントユーザー+チーム、チーム、他ユーザー、他ユーザー+チームの順です。<br/>
        /// </remarks>
        public async Task<CatendaHubAssignableUser[]> GetAssignableUsers(string projectId, CancellationToken cancellationToken)
        {
            // Both requests start before either is awaited, so the member list and the current
            // user load in parallel. The current-user task is awaited only after the team lookups
            // below.
            var membersTask = GetMembersAndUnwrapAsync(projectId, cancellationToken);
            var currentUserTask = GetCurrentUser(cancellationToken);
            var members = await membersTask
                .ConfigureAwait(false);
            // Ordinal ordering compares character codes and ignores culture, so for example "Zed"
            // sorts before "adam".
            var users = members
                .Where(c => c.Type == CatendaHubUserType.User)
                .OrderBy(c => c.Name, StringComparer.Ordinal)
                .ToArray();
            // Teams come from the same member list and are sorted the same way. Their order fixes
            // the order of every team entry added below.
            var teams = members
                .Where(c => c.Type == CatendaHubUserType.Team)
                .OrderBy(c => c.Name, StringComparer.Ordinal)
                .ToArray();
            // Starts one GetTeamMembersAndUnwrapAsync call per team, keyed by team id, all in
            // flight together. Team ids serve as dictionary keys, and ToDictionary throws on a
            // repeated key. With no teams the dictionary is empty and WhenAll completes at once.
            var teamMembersTasks = teams
                .ToDictionary(
                    c => c.Id,
                    c => GetTeamMembersAndUnwrapAsync(projectId, c.Id, cancellationToken));
            await Task.WhenAll(teamMembersTasks.Values)
                .ConfigureAwait(false);
            // After WhenAll every task has completed, so Result does not block. Each user list
            // becomes a set of ids for the membership checks below. If any team request failed,
            // WhenAll has already thrown and this line is not reached.
            var teamMembers = teamMembersTasks
                .ToDictionary(
                    c => c.Key,
                    c => c.Value.Result.Select(__ => __.Id).ToHashSet());
            // Awaiting before reading Result rethrows a failed current-user request as its own
            // exception rather than wrapped in AggregateException.
            await currentUserTask.ConfigureAwait(false);
            var currentUser = currentUserTask.Result;
            var assignableUsers = new List<CatendaHubAssignableUser>()
            {
                CatendaHubAssignableUser.Create(currentUser, null),
            };
            // A team is paired with the current user only when its member set exists and contains
            // that user's id. The pairs keep the teams' name order.
            assignableUsers.AddRange(
                teams
                    .Where(c => teamMembers.TryGetValue(c.Id, out var memberIds) && memberIds.Contains(currentUser.Id))
                    .Select(c => CatendaHubAssignableUser.Create(currentUser, c)));
            // Each team is also listed alone, whether or not any listed user belongs to it.
            assignableUsers.AddRange(
                teams
                    .Select(c => CatendaHubAssignableUser.Create(null, c)));
            // The other users follow in name order, each followed by the teams that include them.
            foreach (var user in users)
            {
                // The current user already heads the list, so a matching id is skipped to avoid a
                // second entry.
                if (user.Id == currentUser.Id)
                {
                    continue;
                }
                assignableUsers.Add(CatendaHubAssignableUser.Create(user, null));
                assignableUsers.AddRange(
                    teams
                        .Where(c => teamMembers.TryGetValue(c.Id, out var memberIds) && memberIds.Contains(user.Id))
                        .Select(c => CatendaHubAssignableUser.Create(user, c)));
            }
            // Example: current user P and another user Q, with team A containing Q and team B
            // containing P and Q. The result is P, P+B, A, B, Q, Q+A, Q+B.
            return assignableUsers.ToArray();
        }

        /// <summary>
        /// Resolves the user through GetMemberAndUnwrapAsync, which refreshes the token, then hands
        /// the user to the overload below.
        /// </summary>
        public async Task<Image> GetAvatarAsync(string projectId, string userId, CancellationToken cancellationToken)
        {
            var user = await GetMemberAndUnwrapAsync(projectId, userId, cancellationToken)
                .ConfigureAwait(false);
            return await GetAvatarAsync(projectId, user, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// With no AvatarUrl, the avatar is made by CatendaHubIconFactory from the user's name and
        /// no request is sent. Otherwise the image at AvatarUrl is downloaded and passed to the
        /// same factory.
        /// </summary>
        public async Task<Image> GetAvatarAsync(string projectId, CatendaHubUser user, CancellationToken cancellationToken)
        {
            if (user.AvatarUrl == null)
            {
                return CatendaHubIconFactory.Create(user.Name);
            }
            try
            {
                // This GET sends no Token and does not refresh it, so AvatarUrl must be reachable
                // as it is.
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(user.AvatarUrl, cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                // The response stream and the decoded image are both disposed when the method
                // returns, so only the image that CatendaHubIconFactory.Create returns outlives
                // the call.
                using var stream = await response.Content.ReadAsStreamAsync()
                    .ConfigureAwait(false);
                using var image = Image.FromStream(stream);
                return CatendaHubIconFactory.Create(image);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Lists a topic's viewpoints. GetTopicSnapshotViewpointIdAsync scans this list for one
        /// that carries a snapshot.
        /// </summary>
        public async Task<CatendaHubViewpoint[]> GetViewpointsAsync(string issueBoardId, string topicId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/viewpoints",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubViewpoint[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubViewpoint>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Fetches a single viewpoint of a topic by id; a JSON null body is returned as null.
        /// </summary>
        public async Task<CatendaHubViewpoint> GetViewpointAsync(string issueBoardId, string topicId, string viewpointId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/viewpoints/{viewpointId}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubViewpoint>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Creates a viewpoint by mapping a CatendaHubViewpointArgument to a snake_case JSON body,
        /// then returns the viewpoint from the response.
        /// </summary>
        public async Task<CatendaHubViewpoint> CreateViewpointAsync(string issueBoardId, string topicId, CatendaHubViewpointArgument argument, CancellationToken cancellationToken)
        {
            // Each selected id becomes an object with one ifc_guid member. A null Selection leaves
            // selectionComponents null, and that null decides below whether coloring and
            // components are sent at all.
            var selectionComponents = argument.Selection?.Select(c => new { ifc_guid = c }).ToArray();
            // Coloring is built only when a selection exists and SelectionColor is not zero. It
            // applies that one color value to the same components as the selection.
            var coloring = selectionComponents != null && argument.SelectionColor != 0
                ? new[]
                {
                    new
                    {
                        color = argument.SelectionColor,
                        components = selectionComponents
                    }
                }
                : null;
            // With a selection, components carries the selection, the optional coloring and
            // default_visibility set to true. Without one, components is null, and snapshot, the
            // cameras and clipping_planes are null whenever the argument leaves them null.
            var content = new
            {
                snapshot = argument.Snapshot != null
                    ? new {
                        snapshot_data = argument.Snapshot
                    }
                    : null,
                orthogonal_camera = argument.OrthogonalCamera,
                perspective_camera = argument.PerspectiveCamera,
                components = selectionComponents != null
                    ? new
                    {
                        selection = selectionComponents,
                        coloring,
                        visibility = new
                        {
                            default_visibility = true,
                        },
                    }
                    : null,
                clipping_planes = argument.ClippingPlanes
            };
            // A copy is taken because a JsonSerializerOptions instance refuses new converters once
            // it has been used, and because changing the shared defaults would affect every other
            // call.
            var options = new JsonSerializerOptions(JsonSerializerGlobal.DefaultOptions);
            // Inserting at positions 0 and 1 puts these converters ahead of any that the defaults
            // carry. System.Text.Json uses the first converter in the list that can handle a type.
            options.Converters.Insert(0, new MajorImageConverter());
            options.Converters.Insert(1, new RgbConverter());
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .PostAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/viewpoints",
                        content.ToJsonContent(options),
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                // The response is read with the unmodified defaults, so the two added converters
                // shape only the request body.
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubViewpoint>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Downloads a viewpoint's snapshot and decodes it into an Image. The image depends on its
        /// backing stream, so the caller owns it and disposing it is left to the caller.
        /// </summary>
        public async Task<Image?> GetSnapshotAsync(string issueBoardId, string topicId, string viewpointId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                // ResponseHeadersRead lets the snapshot bytes be copied straight into a memory
                // stream that the returned image keeps for its lifetime.
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/viewpoints/{viewpointId}/snapshot",
                        Token,
                        HttpCompletionOption.ResponseHeadersRead,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                // The network stream is disposed by the using block right after the copy, so the
                // returned image does not refer to it.
                var stream = await response
                    .Content
                    .ReadAsStreamAsync()
                    .ConfigureAwait(false);
                using (stream)
                {
                    // This MemoryStream is not disposed here. With System.Drawing, the stream
                    // given to Image.FromStream has to stay open for as long as the image is used.
                    var memoryStream = new MemoryStream();
                    await stream.CopyToAsync(memoryStream, DefaultBufferSize, cancellationToken)
                        .ConfigureAwait(false);
                    // CopyToAsync leaves the position at the end. Rewinding to 0 lets
                    // Image.FromStream read from the first byte.
                    memoryStream.Position = 0;
                    // Image.FromStream throws ArgumentException when the bytes are not an image
                    // format it supports.
                    return Image.FromStream(memoryStream);
                }
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Returns null when GetSnapshotAsync gives null; otherwise it wraps the full image
        /// together with a thumbnail of the requested width and height.
        /// </summary>
        public async Task<ImageWithThumbnail?> GetSnapshotWithThumbnailAsync(string issueBoardId, string topicId, string viewpointId, int thumbnailWidth, int thumbnailHeight, CancellationToken cancellationToken)
        { 
            var image = await GetSnapshotAsync(issueBoardId, topicId, viewpointId, cancellationToken);
            if (image == null)
            {
                return null;
            }
            return new ImageWithThumbnail(image, thumbnailWidth, thumbnailHeight);
        }

        /// <summary>
        /// Reads a viewpoint's selection resource as a JSON document and deserializes only its
        /// selection member into components.
        /// </summary>
        public async Task<CatendaHubComponent[]> GetSelectionAsync(string issueBoardId, string topicId, string viewpointId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/viewpoints/{viewpointId}/selection",
                        Token,
                        HttpCompletionOption.ResponseHeadersRead,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                // JsonDocument keeps the parsed body in pooled memory; the using declaration
                // releases it once the member has been deserialized.
                using var jsonDocument = await response
                    .Content
                    .ReadFromJsonAsync<JsonDocument>(
                        JsonSerializerGlobal.DefaultOptions, 
                        cancellationToken)
                    .ConfigureAwait(false);
                var jsonElement = jsonDocument.RootElement;
                // GetProperty throws KeyNotFoundException when the body has no selection member. A
                // selection of JSON null yields an empty array.
                return JsonSerializer.Deserialize<CatendaHubComponent[]>(
                        jsonElement.GetProperty("selection"),
                        JsonSerializerGlobal.DefaultOptions)
                    ?? Array.Empty<CatendaHubComponent>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Same approach as GetSelectionAsync for the coloring member, except that a JSON null
        /// coloring is returned as null, not as an empty array.
        /// </summary>
        public async Task<CatendaHubColoring[]?> GetColoringAsync(string issueBoardId, string topicId, string viewpointId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/viewpoints/{viewpointId}/coloring",
                        Token,
                        HttpCompletionOption.ResponseHeadersRead,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                using var jsonDocument = await response
                    .Content
                    .ReadFromJsonAsync<JsonDocument>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
                var jsonElement = jsonDocument.RootElement;
                return JsonSerializer.Deserialize<CatendaHubColoring[]?>(
                        jsonElement.GetProperty("coloring"),
                        JsonSerializerGlobal.DefaultOptions);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Same approach for the visibility member, returning null when it is JSON null. A missing
        /// member still throws from GetProperty.
        /// </summary>
        public async Task<CatendaHubVisibility?> GetVisibilityAsync(string issueBoardId, string topicId, string viewpointId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/viewpoints/{viewpointId}/visibility",
                        Token,
                        HttpCompletionOption.ResponseHeadersRead,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                using var jsonDocument = await response
                    .Content
                    .ReadFromJsonAsync<JsonDocument>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
                var jsonElement = jsonDocument.RootElement;
                return JsonSerializer.Deserialize<CatendaHubVisibility?>(
                    jsonElement.GetProperty("visibility"),
                    JsonSerializerGlobal.DefaultOptions);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        #endregion

        #region CatendaHub.Document Management API

        /// <summary>
        /// Lists the models of a project from the document management endpoints.
        /// </summary>
        public async Task<CatendaHubModel[]> GetModelsAsync(string projectId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/models",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubModel[]>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubModel>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Creates a model with the given name. The one-entry dictionary is written by
        /// ToJsonContent as a JSON object with a single name key.
        /// </summary>
        public async Task<CatendaHubModel> CreateModelAsync(string projectId, string name, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<String, String>()
            {
                ["name"] = name,
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .PostAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/models",
                        parameters.ToJsonContent(),
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubModel>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        public Task DownloadModelAsync(string projectId, string modelId, string path, CancellationToken cancellationToken)
        {
            // 30 * 60 * 1000 = 1 800 000 ms, so the whole download has thirty minutes, and no
            // progress is reported.
            return DownloadModelAsync(projectId, modelId, path, 30 * 60 * 1000, null, cancellationToken);
        }

        public Task DownloadModelAsync(string projectId, string modelId, string path, int timeoutMilliseconds, CancellationToken cancellationToken)
        {
            // Caller-chosen deadline without progress reporting.
            return DownloadModelAsync(projectId, modelId, path, timeoutMilliseconds, null, cancellationToken);
        }

        public Task DownloadModelAsync(string projectId, string modelId, string path, IHttpProgress? progress, CancellationToken cancellationToken)
        {
            // Progress reporting with the thirty-minute default deadline.
            return DownloadModelAsync(projectId, modelId, path, 30 * 60 * 1000, progress, cancellationToken);
        }

        // https://docs.catenda.com/docapi/#download-model
        public async Task DownloadModelAsync(string projectId, string modelId, string path, int timeoutMilliseconds, IHttpProgress? progress, CancellationToken cancellationToken)
        {
            // Streams a model file to path under one deadline covering send, copy and flush. The
            // request is built by hand because it needs an Accept header of application/ifc and a
            // Connection: close header. It is sent with ResponseHeadersRead, so the body is
            // written to disk as it arrives instead of being buffered in memory first.
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            using var request = new HttpRequestMessage(
                HttpMethod.Get,
                $"{CatendaApiBaseUrl}projects/{projectId}/models/{modelId}");
            // Adds the authorization header from Token, read only after the refresh above.
            request.AddOAuth2AuthorizationHeader(Token);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/ifc"));
            // Connection: close asks for the connection to be closed after this response instead
            // of being kept for reuse.
            request.Headers.ConnectionClose = true;
            try
            {
                // Linking to the caller's token lets either the caller or the deadline cancel. The
                // catch filters below tell the two apart by checking only the caller's token.
                using var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // The clock starts here. A value of -1 means no deadline, and any other negative
                // value throws ArgumentOutOfRangeException.
                linkedCancellationTokenSource.CancelAfter(timeoutMilliseconds);
                // Unlike the short calls, this one goes through HttpClientPool.InfiniteTimeout and
                // takes its deadline from the linked token passed here.
                using var response = await HttpClientPool
                    .InfiniteTimeout
                    .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
                // The status is checked before the file is opened, so an error response neither
                // creates nor truncates the target file.
                await ThrowIfErrorResponseAsync(response, linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
                var contentStream = await response.Content
                    .ReadAsStreamAsync()
                    .ConfigureAwait(false);
                // The using declaration disposes the network stream on every exit path.
                using var sourceStream = contentStream;
                // FileMode.Create truncates any existing file at path, and FileShare.None keeps
                // other handles off it until it is closed. If the copy fails, the file keeps the
                // bytes written so far.
                using var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                // Writes pass through HttpProgressStream into the file. HttpProgressWrapper
                // receives the response's Content-Length, which is null when the server sends
                // none.
                using var progressStream = new HttpProgressStream(
                    fileStream, 
                    null, 
                    new HttpProgressWrapper(progress, response.Content.Headers.ContentLength));
                // When either token cancels, the registration disposes the response, which also
                // tears down a read still pending on it. That can surface as
                // ObjectDisposedException, handled below. Disposing the registration at the end
                // unhooks the callback.
                using var registration = linkedCancellationTokenSource.Token.Register(response.Dispose);
                await sourceStream.CopyToAsync(
                            progressStream,
                            DefaultBufferSize,
                            linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
                // Flushes what the progress and file streams still hold before they are disposed,
                // under the same deadline.
                await progressStream.FlushAsync(linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
            }
            catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested)
            {
                // When the caller has cancelled, a read broken by the disposed response is
                // reported as OperationCanceledException carrying the caller's token, as a
                // cancellation appears elsewhere.
                throw new OperationCanceledException(cancellationToken);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                // A cancellation the caller did not request means the linked deadline fired, so it
                // becomes TimeoutException.
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        // https://docs.catenda.com/docapi/#revision
        public async Task<CatendaHubRevision[]> GetRevisionsAsync(string projectId, string modelId, CancellationToken cancellationToken)
        {
            // Lists the revisions of one model. The project goes in the path and the model id in
            // the model query parameter.
            var parameters = new Dictionary<String, String>
            {
                ["model"] = modelId
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/revisions{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubRevision[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubRevision>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        public Task DownloadRevisionAsync(string projectId, string revisionId, string path, CancellationToken cancellationToken)
        {
            // Uses DefaultTimeoutMilliseconds, 30 seconds, as the deadline for the whole download,
            // without progress.
            return DownloadRevisionAsync(projectId, revisionId, path, DefaultTimeoutMilliseconds, null, cancellationToken);
        }

        public Task DownloadRevisionAsync(string projectId, string revisionId, string path, int timeoutMilliseconds, CancellationToken cancellationToken)
        {
            // Caller-chosen deadline without progress reporting.
            return DownloadRevisionAsync(projectId, revisionId, path, timeoutMilliseconds, null, cancellationToken);
        }

        public Task DownloadRevisionAsync(string projectId, string revisionId, string path, IHttpProgress? progress, CancellationToken cancellationToken)
        {
            // Progress reporting with the 30-second default deadline.
            return DownloadRevisionAsync(projectId, revisionId, path, DefaultTimeoutMilliseconds, progress, cancellationToken);
        }

        // https://docs.catenda.com/docapi/#download-revision
        public async Task DownloadRevisionAsync(string projectId, string revisionId, string path, int timeoutMilliseconds, IHttpProgress? progress, CancellationToken cancellationToken)
        {
            // Streams a revision file to path. It follows DownloadModelAsync step for step on the
            // revisions path, and also reports a first progress value before the body is read.
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            using var request = new HttpRequestMessage(
                HttpMethod.Get,
                $"{CatendaApiBaseUrl}projects/{projectId}/revisions/{revisionId}");
            request.AddOAuth2AuthorizationHeader(Token);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/ifc"));
            request.Headers.ConnectionClose = true;
            try
            {
                using var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                linkedCancellationTokenSource.CancelAfter(timeoutMilliseconds);
                using var response = await HttpClientPool
                    .InfiniteTimeout
                    .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
                // The first report, with position 0, is made once the headers are accepted. The
                // wrapper created below then gets the actual Content-Length.
                progress?.Report(0L, -1);
                var contentStream = await response.Content
                    .ReadAsStreamAsync()
                    .ConfigureAwait(false);
                using var sourceStream = contentStream;
                using var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                using var progressStream = new HttpProgressStream(
                    fileStream,
                    null,
                    new HttpProgressWrapper(progress, response.Content.Headers.ContentLength));
                // Same cancel-to-dispose hook as in DownloadModelAsync, turned into
                // OperationCanceledException or TimeoutException by the filters below.
                using var registration = linkedCancellationTokenSource.Token.Register(response.Dispose);
                await sourceStream.CopyToAsync(
                            progressStream, 
                            DefaultBufferSize, 
                            linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
                await progressStream.FlushAsync(linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
            }
            catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested)
            {
                throw new OperationCanceledException(cancellationToken);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        public Task<CatendaHubRevisionStatus> UploadRevisionAsync(string projectId, string modelId, string path, String comment, CancellationToken cancellationToken)
        {
            // Upload with the 30-second default deadline and no progress reporting.
            return UploadRevisionAsync(projectId, modelId, path, comment, DefaultTimeoutMilliseconds, null, cancellationToken);
        }

        public Task<CatendaHubRevisionStatus> UploadRevisionAsync(string projectId, string modelId, string path, string comment, int timeoutMilliseconds, CancellationToken cancellationToken)
        {
            // Caller-chosen deadline without progress reporting.
            return UploadRevisionAsync(projectId, modelId, path, comment, timeoutMilliseconds, null, cancellationToken);
        }

        public Task<CatendaHubRevisionStatus> UploadRevisionAsync(string projectId, string modelId, string path, String comment, IHttpProgress? progress, CancellationToken cancellationToken)
        {
            // Progress reporting with the 30-second default deadline.
            return UploadRevisionAsync(projectId, modelId, path, comment, DefaultTimeoutMilliseconds, progress, cancellationToken);
        }

        // https://docs.catenda.com/docapi/#revision-create
        public async Task<CatendaHubRevisionStatus> UploadRevisionAsync(string projectId, string modelId, string path, String comment, int timeoutMilliseconds, IHttpProgress? progress, CancellationToken cancellationToken)
        {
            // Uploads a local file as a new revision of a model and returns the processing status
            // from the response, which GetRevisionStatusCompletedAsync can poll. Model, file name
            // and comment travel in a Bimsync-Params header, so the body is the raw file. Only the
            // last path segment is sent as filename; for example /data/a.ifc sends a.ifc.
            var parameters = new Dictionary<String, String>()
            {
                ["model"] = modelId,
                ["filename"] = System.IO.Path.GetFileName(path),
                ["comment"] = comment,
            };
            // The refresh comes before the file is opened, so a refresh failure leaves the file
            // untouched.
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            // The file is opened outside the try block, so a missing or locked file throws its own
            // IO exception rather than TimeoutException. FileShare.None keeps other handles off
            // the file during the upload.
            using var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
            using var content = new StreamContent(fileStream);
            // The length is read once and used for the Content-Length header, the first progress
            // report and the progress wrapper.
            var contentLength = fileStream.Length;
            content.Headers.ContentType = new MediaTypeHeaderValue("application/ifc");
            content.Headers.ContentLength = contentLength;
            // The parameters are written as compact single-line JSON because a header value cannot
            // contain line breaks. WriteIndented is turned off on a copy, so the shared defaults
            // stay as they are.
            content.Headers.Add(
                "Bimsync-Params",
                JsonSerializer.Serialize(
                    parameters,
                    new JsonSerializerOptions(JsonSerializerGlobal.DefaultOptions)
                    {
                        WriteIndented = false
                    }));
            // Reports zero out of the full length before sending starts.
            progress?.Report(0L, contentLength);
            try
            {
                // This deadline covers sending the whole file and reading the reply. The default
                // overloads allow 30 seconds for both together.
                using var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                linkedCancellationTokenSource.CancelAfter(timeoutMilliseconds);
                // HttpProgressContent wraps the file content so that upload progress is reported
                // against the Content-Length set above.
                using var progressContent = new HttpProgressContent(
                    content,
                    new HttpProgressWrapper(progress, content.Headers.ContentLength));
                using var response = await HttpClientPool
                    .InfiniteTimeout
                    .PostAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/revisions",
                        progressContent,
                        Token,
                        linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
                // The reply is also read under the linked token, so a slow reply counts against
                // the same deadline.
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubRevisionStatus>(
                        JsonSerializerGlobal.DefaultOptions,
                        linkedCancellationTokenSource.Token)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        // https://docs.catenda.com/docapi/#revision-status
        public async Task<CatendaHubRevisionStatus> GetRevisionStatusAsync(string projectId, string revisionStatusId, CancellationToken cancellationToken)
        {
            // Reads one revision-processing status record by its id.
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/revision_status/{revisionStatusId}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubRevisionStatus>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        // https://forum.catenda.com/t/trigger-processing-on-catenda-revision/111
        public async Task<CatendaHubRevisionStatus> GetRevisionStatusCompletedAsync(string projectId, string revisionStatusId, IProgress<double>? progress, CancellationToken cancellationToken)
        {
            // Polls GetRevisionStatusAsync once a second until Processing.Status is Success or
            // Failure, then returns that last status. It reports 0 first and then each polled
            // Processing.Progress value. Any other status keeps looping, so only the caller's
            // token ends the wait. Each poll still has its own request timeout inside
            // GetRevisionStatusAsync.
            progress?.Report(0d);
            while (true)
            {
                var revisionStatus = await GetRevisionStatusAsync(projectId, revisionStatusId, cancellationToken)
                    .ConfigureAwait(false);
                progress?.Report(revisionStatus.Processing.Progress);
                switch (revisionStatus.Processing.Status)
                {
                    case CatendaHubProcessingStatus.Success:
                    case CatendaHubProcessingStatus.Failure:
                        return revisionStatus;
                }
                // The one-second pause watches the same token; a cancellation throws
                // TaskCanceledException straight to the caller.
                await Task.Delay(1000, cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        #endregion

        #region CatendaHub.Issue Manager API

        /// <summary>
        /// Lists the projects visible to the token. ICloudStorageLayeredService.GetContainersAsync
        /// returns this list as the storage containers.
        /// </summary>
        public async Task<CatendaHubProject[]> GetProjectsAsync(CancellationToken cancellationToken) 
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubProject[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubProject>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }
        
        /// <summary>
        /// Fetches one project by id; a JSON null body is returned as null.
        /// </summary>
        public async Task<CatendaHubProject> GetProjectAsync(string projectId, CancellationToken cancellationToken) 
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubProject>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Lists a project's labels with include=group in the query.
        /// </summary>
        public async Task<CatendaHubLabel[]> GetLabels(string projectId, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>()
            {
                ["include"] = "group"
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/labels{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubLabel[]>(
                            JsonSerializerGlobal.DefaultOptions, 
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubLabel>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Fetches one label with the same include=group query as GetLabels.
        /// </summary>
        public async Task<CatendaHubLabel> GetLabel(string projectId, string labelId, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>()
            {
                ["include"] = "group"
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/labels/{labelId}{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubLabel>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Lists the label groups of a project and sorts them by Name before returning.
        /// </summary>
        public async Task<CatendaHubLabelGroup[]> GetLabelGroups(string projectId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/labels/label-groups",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                var result = await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubLabelGroup[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubLabelGroup>();
                // String.CompareOrdinal puts null names first and otherwise orders by character
                // code, so "B" comes before "a". The null-conditional access lets a null element
                // sort as a null name instead of throwing.
                Array.Sort(result, (x, y) => String.CompareOrdinal(x?.Name, y?.Name));
                return result;
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        public async Task<CatendaHubLabelGroup> GetLabelGroup(string projectId, string labelGroupId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}projects/{projectId}/labels/label-groups/{labelGroupId}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubLabelGroup>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        public Task<CatendaHubTopic[]> GetTopicsAsync(string issueBoardId, CancellationToken cancellationToken)
        {
            // Catendaの制限に合わせて最大値の500を指定
            return GetTopicsAsync(issueBoardId, 500, 0, cancellationToken);
        }

        public Task<CatendaHubTopic[]> GetTopicsAsync(string issueBoardId, int limit, CancellationToken cancellationToken)
        {
            // Requests the first page, with skip 0, at the given page size.
            return GetTopicsAsync(issueBoardId, limit, 0, cancellationToken);
        }

        /// <summary>
        /// Fetches one page of topics ordered by bimsync_issue_number, highest first. The select
        /// list adds bimsync_assigned_to, bimsync_requester and bimsync_comments_size to all
        /// default fields. top and skip page through that order, so limit 500 with skip 1000 starts
        /// at the 1001st topic.
        /// </summary>
        public async Task<CatendaHubTopic[]> GetTopicsAsync(string issueBoardId, int limit, int skip, CancellationToken cancellationToken)
        {
            // GetTopicAsync, CreateTopicAsync and UpdateTopicAsync use the same select list, so
            // all of them return topics with the same fields filled.
            var parameters = new Dictionary<string, string>()
            {
                ["select"] = "*,bimsync_assigned_to,bimsync_requester,bimsync_comments_size",
                ["orderby"] = "bimsync_issue_number desc",
                ["top"] = limit.ToString(),
                ["skip"] = skip.ToString(),
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubTopic[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubTopic>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Collects every topic of a board by requesting 500-topic pages, highest issue number
        /// first, until a page is empty or short. Topics added between requests can push numbers
        /// already seen into the next page. Such leading repeats are dropped by keeping, from each
        /// page, only the part below the lowest number kept so far.
        /// </summary>
        public async Task<CatendaHubTopic[]> GetAllTopicsAsync(string issueBoardId, CancellationToken cancellationToken)
        { 
            // Pages are held as Memory slices of the fetched arrays, so trimming a page copies
            // nothing until the final merge.
            var results = new List<Memory<CatendaHubTopic>>();
            // Catendaの制限に合わせて最大値の500を指定
            const int pageSize = 500;
            var skip = 0;
            var count = 0;
            // next holds the lowest issue number kept so far. Starting at Int32.MaxValue lets the
            // whole first page through.
            var next = Int32.MaxValue;
            while (true)
            {
                var result = await GetTopicsAsync(issueBoardId, pageSize, skip, cancellationToken)
                    .ConfigureAwait(false);
                // An empty page ends the loop. That covers a board with no topics, and a total
                // that is an exact multiple of 500.
                if (result.Length == 0)
                {
                    break;
                }
                // When no topic in a page is below next, nothing from that page is kept, yet
                // paging continues.
                for (var i = 0; i < result.Length; i++)
                {
                    // Example: page one holds numbers 1000 to 501, and next becomes 501. If topic
                    // 1001 is added before page two, skip 500 returns 501 to 2. 501 is not below
                    // next, so the slice starts at index 1 and adds 499 topics. Page three at skip
                    // 1000 returns just 1 and ends the loop, giving 1000 topics.
                    if (result[i].Number < next)
                    {
                        count += result.Length - i;
                        // next moves to the page's last number, which is its lowest given the
                        // descending order.
                        next = result[result.Length - 1].Number;
                        results.Add(result.AsMemory(i));
                        break;
                    }
                }
                // A page shorter than pageSize is the last one, so no further request is made.
                if (result.Length < pageSize)
                {
                    break;
                }
                // skip advances by the full page length, repeats included, because the server
                // counts them in its offset.
                skip += result.Length;
            }
            // count is the exact total of kept topics, so one array is allocated and the slices
            // are copied into it in page order, which keeps the descending order.
            var topics = new CatendaHubTopic[count];
            var memory = topics.AsMemory();
            for (var i = 0; i < results.Count; i++)
            {
                // Each slice is copied to the front of the remaining space, which then moves past
                // it.
                results[i].CopyTo(memory);
                memory = memory.Slice(results[i].Length);
            }
            return topics;
        }

        /// <summary>
        /// Fetches a single topic with the same extra fields as the list calls.
        /// </summary>
        public async Task<CatendaHubTopic> GetTopicAsync(string issueBoardId, string topicId, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>()
            {
                ["select"] = "*,bimsync_assigned_to,bimsync_requester,bimsync_comments_size",
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}{parameters.ToQueryString()}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubTopic>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Creates a topic and returns it with the extra fields. assigned_to and requester each
        /// hold a user and a group member; each is null or an object with only an id, so a topic
        /// can name a user, a team, both or neither.
        /// </summary>
        public async Task<CatendaHubTopic> CreateTopicAsync(string issueBoardId, CatendaHubTopicArgument topic, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>()
            {
                ["select"] = "*,bimsync_assigned_to,bimsync_requester,bimsync_comments_size"
            };
            // topic.Labels must be non-null, because ToArray is called on it directly.
            var content = new
            {
                title = topic.Title,
                description = topic.Description,
                type = topic.Type,
                status = topic.Status,
                due_date = topic.DueDate,
                assigned_to = new
                {
                    user = topic.AssignedUser == null
                        ? null
                        : new { id = topic.AssignedUser },
                    group = topic.AssignedTeam == null
                        ? null
                        : new { id = topic.AssignedTeam },
                },
                requester = new
                {
                    user = topic.RequestedUser == null
                        ? null
                        : new { id = topic.RequestedUser },
                    group = topic.RequestedTeam == null
                        ? null
                        : new { id = topic.RequestedTeam },
                },
                labels = topic.Labels.ToArray()
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .PostAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics{parameters.ToQueryString()}",
                        content.ToJsonContent(),
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubTopic>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }
        
        /// <summary>
        /// Sends the same body as CreateTopicAsync with PUT to the topic's own URL, so the whole
        /// set of fields goes out on each update, not only the changed ones.
        /// </summary>
        public async Task<CatendaHubTopic> UpdateTopicAsync(string issueBoardId, string topicId, CatendaHubTopicArgument topic, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>()
            {
                ["select"] = "*,bimsync_assigned_to,bimsync_requester,bimsync_comments_size"
            };
            var content = new
            {
                title = topic.Title,
                description = topic.Description,
                type = topic.Type,
                status = topic.Status,
                due_date = topic.DueDate,
                assigned_to = new
                {
                    user = topic.AssignedUser == null
                        ? null
                        : new { id = topic.AssignedUser },
                    group = topic.AssignedTeam == null
                        ? null
                        : new { id = topic.AssignedTeam },
                },
                requester = new
                {
                    user = topic.RequestedUser == null
                        ? null
                        : new { id = topic.RequestedUser },
                    group = topic.RequestedTeam == null
                        ? null
                        : new { id = topic.RequestedTeam },
                },
                labels = topic.Labels.ToArray()
            };
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .PutAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}{parameters.ToQueryString()}",
                        content.ToJsonContent(),
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                    .Content
                    .ReadFromJsonAsync<CatendaHubTopic>(
                        JsonSerializerGlobal.DefaultOptions,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Deletes a topic; success is signalled only by the absence of an exception.
        /// </summary>
        public async Task DeleteTopicAsync(string issueBoardId, string topicId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .DeleteAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Lists the change events of a topic, with an empty array for a JSON null body.
        /// </summary>
        public async Task<CatendaHubTopicEvent[]> GetTopicEventsAsync(string issueBoardId, string topicId, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken)
                .ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{BcfApiBaseUrl}projects/{issueBoardId}/topics/{topicId}/events",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return await response
                        .Content
                        .ReadFromJsonAsync<CatendaHubTopicEvent[]>(
                            JsonSerializerGlobal.DefaultOptions,
                            cancellationToken)
                        .ConfigureAwait(false)
                    ?? Array.Empty<CatendaHubTopicEvent>();
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Finds the viewpoint that holds the topic's snapshot and downloads it. Returns null
        /// without a third request when no viewpoint has one.
        /// </summary>
        public async Task<Image?> GetTopicSnapshotAsync(string issueBoardId, string topicId, CancellationToken cancellationToken)
        {
            var viewpointId = await GetTopicSnapshotViewpointIdAsync(issueBoardId, topicId, cancellationToken)
                .ConfigureAwait(false);
            if (viewpointId == null)
            {
                return null;
            }
            return await GetSnapshotAsync(issueBoardId, topicId, viewpointId, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when the topic has no snapshot; otherwise it wraps the image together with
        /// a thumbnail of the given size.
        /// </summary>
        public async Task<ImageWithThumbnail?> GetTopicSnapshotWithThumbnailAsync(string issueBoardId, string topicId, int thumbnailWidth, int thumbnailHeight, CancellationToken cancellationToken)
        {
            var image = await GetTopicSnapshotAsync(issueBoardId, topicId, cancellationToken)
                .ConfigureAwait(false);
            if (image == null)
            {
                return null;
            }
            return new ImageWithThumbnail(image, thumbnailWidth, thumbnailHeight);
        }

        // Catendaの仕様ではスナップショットを取得する場合はシステム的に付与されているスナップショットを取得する必要がある。
        // システム的に付与されているスナップは、
        // * viewpointsのidと、commentsのいずれかのviewpoint_guidが同じで、かつviewpointsのsnapshotが存在する
        //   - スナップショットはviewpointsから取得
        // * commentsには存在しないスナップは、viewpointsにスナップが存在するid
        //   - スナップショットはviewpointsから取得
        private async Task<String?> GetTopicSnapshotViewpointIdAsync(string issueBoardId, string topicId, CancellationToken cancellationToken)
        {
            // 並列実行
            var commentsTask = GetCommentsAsync(issueBoardId, topicId, cancellationToken);
            var viewpointsTask = GetViewpointsAsync(issueBoardId, topicId, cancellationToken);
            // WhenAll rethrows the first failure when awaited, so a failing comment or viewpoint
            // request ends the search with that exception.
            await Task.WhenAll(
                    commentsTask,
                    viewpointsTask)
                .ConfigureAwait(false);
            // Both tasks are already complete, so these awaits only unwrap the results.
            var comments = await commentsTask;
            var viewpoints = await viewpointsTask;
            // Comments are scanned newest first. A comment without CreatedAt sorts as MinValue and
            // so comes last; ties keep server order, because the sort is stable.
            var reverseComments = comments
                .OrderByDescending(c => c.CreatedAt ?? DateTimeOffset.MinValue);
            foreach (var comment in reverseComments)
            {
                // Each comment looks up its viewpoint by id, so the newest comment whose linked
                // viewpoint has a snapshot decides the result.
                var viewpoint = viewpoints.FirstOrDefault(c => c.Id == comment.ViewpointId);
                if (viewpoint?.Snapshot != null)
                {
                    return viewpoint.Id;
                }
            }
            // Fallback: the first viewpoint in server order that has a snapshot, which covers
            // snapshots that no comment refers to.
            foreach (var viewpoint in viewpoints)
            {
                if (viewpoint?.Snapshot != null)
                {
                    return viewpoint.Id;
                }
            }
            // Neither pass found a snapshot, so the caller skips the download.
            return null;
        }

        #endregion

        // CatendaHub
        internal static String Key => "CatendaHub";
        /// <summary>
        /// Fixed display name returned by ServiceName, paired with Key, which ServiceKey returns.
        /// </summary>
        internal static String Name => "Catenda Hub";

        public override string ServiceKey => Key;

        public override string ServiceName => Name;

        /// <summary>
        /// Token key reported to the OAuth2Client base; it is a different string from ServiceKey.
        /// </summary>
        protected override string TokenKey => "CatendaHub.Token";

        /// <summary>
        /// Signs in through Catenda's OAuth 2.0 authorization code flow.
        /// </summary>
        public CatendaHubClient()
        {
            // Configures the authorization code flow against the service's authorize and token
            // endpoints. It sends a state parameter, skips PKCE and uses the Semidynamic redirect
            // port type; the second argument is passed as null.
            InitializeOAuth2(new OAuth2Setting
            {
                ClientID = "YOUR_CATENDA_CLIENT_ID",
                ClientSecret = "YOUR_CATENDA_CLIENT_SECRET",
                AuthorizationEndpointUrl = new Uri("https://api.catenda.com/oauth2/authorize"),
                TokenEndpointUrl = new Uri("https://api.catenda.com/oauth2/token"),
                UseState = true,
                UsePKCE = false,
                RedirectPortType = OAuth2RedirectPortType.Semidynamic,
            }, null);
        }

        /// <summary>
        /// All three optional storage features are reported as unsupported: locking, finding shared
        /// links and finding by path.
        /// </summary>
        public Boolean SupportsLock => false;

        public Boolean SupportsFindSharedLink => false;

        public Boolean SupportsFindPath => false;

        // OAuth
        protected override Task RevokeTokenCoreAsync(CancellationToken cancellationToken)
        {
            // Revocation makes no request and completes at once.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Tests the token by calling the user endpoint directly, without
        /// RefreshTokenIfNeededAsync, so the token as it stands is what gets checked. Any success
        /// status means valid, the token errors handled below mean invalid, and every other failure
        /// propagates.
        /// </summary>
        protected override async Task<bool> ValidateTokenCoreAsync(CancellationToken cancellationToken)
        {
            try
            {
                using var response = await HttpClientPool
                    .Default
                    .GetAsync(
                        $"{CatendaApiBaseUrl}user",
                        Token,
                        cancellationToken)
                    .ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                return true;
            }
            catch (CatendaHubException exception)
            {
                // Only these three access-token error types count as an invalid token. Any other
                // service error is rethrown with throw; so its stack trace is kept.
                switch (exception.Type)
                {
                    case CatendaHubErrorType.AccessTokenMissing:
                    case CatendaHubErrorType.AccessTokenExpired:
                    case CatendaHubErrorType.AccessTokenInvalid:
                        return false;
                    default:
                        throw;
                }
            }
            catch (OAuth2Exception exception)
            {
                // An OAuth2Exception with InvalidGrant also means the token can no longer be used;
                // other OAuth2 errors propagate.
                switch (exception.Error)
                {
                    case OAuth2Error.InvalidGrant:
                        return false;
                    default:
                        throw;
                }
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Error translation shared by this client and its nested storage client. A success status
        /// returns without touching the body. A JSON body becomes CatendaHubException, read from a
        /// top-level error member when present, else from the root object. Any other content type
        /// falls through to EnsureSuccessStatusCode, which throws HttpRequestException.
        /// </summary>
        private async Task ThrowIfErrorResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }
            // MediaType excludes parameters such as charset, so "application/json; charset=utf-8"
            // also matches, in any letter case.
            if (response.Content?.Headers?.ContentType?.MediaType?.Equals("application/json", StringComparison.OrdinalIgnoreCase) == true)
            {
                using var jsonDocument = await response
                    .Content
                    .ReadFromJsonAsync<JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken)
                    .ConfigureAwait(false);
                // A body shaped as {"error": {...}} is unwrapped to the inner object before being
                // deserialized.
                if (jsonDocument.RootElement.TryGetProperty("error", out var errorProperty))
                {
                    throw new CatendaHubException(errorProperty.Deserialize<CatendaHubError>(JsonSerializerGlobal.DefaultOptions));
                }
                // Without an error member, the whole root object is read as CatendaHubError.
                throw new CatendaHubException(jsonDocument.RootElement.Deserialize<CatendaHubError>(JsonSerializerGlobal.DefaultOptions));
            }
            // Reached only for a failure with a non-JSON body; this throws HttpRequestException
            // carrying the status code.
            response.EnsureSuccessStatusCode();
        }

        /// <inheritdoc/>
        string ICloudStorageLayeredService.CloudStoragePrimaryContainerName { get; }

        /// <summary>
        /// Only per-container access is offered, so asking for a client without a container throws
        /// NotSupportedException.
        /// </summary>
        ICloudStorageClient ICloudStorageService.GetCloudStorageClient()
            => throw new NotSupportedException();

        /// <summary>
        /// Returns a storage client scoped to one project id. A null id throws
        /// ArgumentNullException and an empty one throws ArgumentException, before any client is
        /// created.
        /// </summary>
        ICloudStorageClient ICloudStorageLayeredService.GetCloudStorageClient(String containerId)
        {
            if (containerId is null)
            {
                throw new ArgumentNullException(nameof(containerId));
            }
            if (containerId.Length == 0)
            {
                throw new ArgumentException();
            }
            // The new client keeps a reference to this instance, so a token refresh by either one
            // is seen by both.
            return new CatendaHubStorageClientImpl(this, containerId);
        }

        /// <summary>
        /// Projects are returned directly as the containers. The array converts to
        /// ICloudStorageContainer[] because CatendaHubProject implements that interface and arrays
        /// are covariant.
        /// </summary>
        async Task<ICloudStorageContainer[]> ICloudStorageLayeredService.GetContainersAsync(CancellationToken cancellationToken)
        => await GetProjectsAsync(cancellationToken)
            .ConfigureAwait(false);

        #region CatendaHubStorageClientImpl

        /// <summary>
        /// Adapter that makes the CatendaHubStorageClient base run its requests with the outer
        /// client's token, refresh and error translation.
        /// </summary>
        private class CatendaHubStorageClientImpl : CatendaHubStorageClient
        {
            private CatendaHubClient Client { get; }

            /// <summary>
            /// Reads the outer client's Token on every access, so it reflects the latest refresh
            /// rather than a copy taken at construction.
            /// </summary>
            protected override OAuth2Token? Token => Client?.Token;

            public CatendaHubStorageClientImpl(CatendaHubClient client, string projectId)
                : base(projectId)
            {
                Client = client;
            }

            /// <summary>
            /// Refresh is delegated to the outer client, so there is only one token to keep
            /// current.
            /// </summary>
            protected override async Task RefreshTokenIfNeededAsync(CancellationToken cancellationToken)
            {
                await Client.RefreshTokenIfNeededAsync(cancellationToken)
                    .ConfigureAwait(false);
            }

            /// <summary>
            /// Storage requests go through the same translation as the client's own calls, so a
            /// JSON error body surfaces as CatendaHubException in both.
            /// </summary>
            protected override async Task ThrowIfErrorResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
            { 
                await Client.ThrowIfErrorResponseAsync(response, cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        #endregion
    }
}
