/*
 * Connects the app to Dropbox as a cloud storage backend. It builds the OAuth2 provider, revokes
 * and validates tokens, caches the account's root namespace and team flag, and turns error
 * responses into DropboxException. The other partial-class files call
 * GetRootNamespaceIdIfNeedAsync before building a request, scope it with AddPathRootHeader, and
 * pass each response through ThrowIfErrorResponseAsync. rootNamespaceId and IsTeamRoot are state
 * shared by every request; they are filled lazily and cleared on revoke. The generic
 * ICloudStorageClient members are explicit implementations that downcast to the Dropbox types and
 * forward to the public methods.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;

namespace ValleLia.Web.Dropbox;

public partial class DropboxClient : OAuth2Client, CloudStorage.ICloudStorageService, IService, CloudStorage.ICloudStorageClient
{
    /// <summary>
    /// Base for the RPC-style endpoints, whose arguments, when there are any, travel as a JSON
    /// request body. The metadata, listing, sharing, lock and account calls are all built on it.
    /// </summary>
    protected string RpcApiBaseUrl { get => "https://api.dropboxapi.com/2/"; }
    /// <summary>
    /// Base for the content endpoints used for file transfers. Their arguments go in the
    /// Dropbox-API-Arg header because the body carries file bytes, or is empty for upload session
    /// start and finish.
    /// </summary>
    protected string ContentApiBaseUrl { get => "https://content.dropboxapi.com/2/"; }
    /// <summary>
    /// Upload size limit in bytes, equal to 150 × 1024 × 1024. A local file shorter than this goes
    /// up in a single files/upload request. A file of exactly this length or longer goes through an
    /// upload session.
    /// </summary>
    private const ulong SessionUploadThreshold = 157286400UL;
    /// <summary>
    /// Size in bytes of each append in a session upload, equal to 140 × 1024 × 1024. It is smaller
    /// than the threshold, so every session upload has at least two parts. For example, a file of
    /// exactly 157286400 bytes goes up as 146800640 bytes and then 10485760 bytes.
    /// </summary>
    private const long PartialStreamSize = 146800640L;
    /// <summary>
    /// Buffer size passed to CopyToAsync when a download is streamed into the local file.
    /// </summary>
    private const int DefaultBufferSize = 81920;
    /// <summary>
    /// Root namespace of the signed-in account, filled lazily by GetRootNamespaceIdIfNeedAsync and
    /// sent in the Dropbox-API-Path-Root header. A null or empty value means it is not known yet,
    /// so the next lookup queries the account again.
    /// </summary>
    private string rootNamespaceId;

    /// <summary>
    /// Key and Name hold the same text, and ServiceKey, CloudStorageKey and ServiceName all expose
    /// it.
    /// </summary>
    internal static string Key { get; } = "Dropbox";

    internal static string Name { get; } = "Dropbox";

    public override string ServiceKey => Key;

    public override string ServiceName => Name;

    public string CloudStorageKey => Key;

    protected override string TokenKey => "Dropbox.Token";

    /// <summary>
    /// Capability flags read by callers of the generic interfaces. Locking is advertised
    /// unconditionally, yet LockFileAsync and UnlockFileAsync return without doing anything unless
    /// CanUseFileLockAsync finds a business account with a team.
    /// </summary>
    public bool SupportsLock => true;

    public bool SupportsFindPath => true;

    public bool SupportsFindSharedLink => true;

    /// <summary>
    /// True when the account's root namespace differs from its home namespace, as worked out in
    /// GetRootNamespaceIdIfNeedAsync. The synthetic root directory is built with its negation, and
    /// revoking resets it to false.
    /// </summary>
    private bool IsTeamRoot { get; set; }

    public DropboxClient()
    {
        // The provider is configured to send a state parameter and to use PKCE for the
        // authorization-code exchange, against the service's authorize and token endpoints.
        var provider = new DropboxOAuth2(new OAuth2Setting()
        {
            ClientID = "YOUR_DROPBOX_APP_KEY",
            ClientSecret = "YOUR_DROPBOX_APP_SECRET",
            AuthorizationEndpointUrl = new Uri("https://www.dropbox.com/oauth2/authorize"),
            TokenEndpointUrl = new Uri("https://api.dropboxapi.com/oauth2/token"),
            UseState = true,
            UsePKCE = true,
            RedirectPortType = OAuth2RedirectPortType.Semidynamic,
        });
        // Registers the provider with the base OAuth2Client. Every request in this class then
        // takes its bearer token from this.Token.
        InitializeOAuth2(provider);
    }

    /// <summary>
    /// Revokes the current access token on the server. The cached namespace and team flag are
    /// cleared only after the call succeeds, so a failed revoke throws and leaves them as they
    /// were.
    /// </summary>
    protected override async Task RevokeTokenCoreAsync(CancellationToken cancellationToken)
    {
        using (var response = await HttpClientPool.Default.PostAsync(RpcApiBaseUrl + "auth/token/revoke", null, this.Token, cancellationToken).ConfigureAwait(false))
        {
            await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
        }
        this.rootNamespaceId = null;
        this.IsTeamRoot = false;
    }

    /// <summary>
    /// Checks the token by fetching the current account, and a successful response means the token
    /// is valid. An invalid-access-token service error or an invalid-grant OAuth error yields false
    /// instead of an exception, and any other failure propagates.
    /// </summary>
    protected override async Task<bool> ValidateTokenCoreAsync(CancellationToken cancellationToken)
    {
        try
        {
            using (var response = await HttpClientPool.Default.PostAsync(RpcApiBaseUrl + "users/get_current_account", null, this.Token, cancellationToken).ConfigureAwait(false))
            {
                await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                return true;
            }
        }
        catch (DropboxException ex) when (ex.Error.Code == DropboxCode.InvalidAccessToken)
        {
            return false;
        }
        catch (OAuth2Exception ex) when (ex.Error == OAuth2Error.InvalidGrant)
        {
            return false;
        }
        catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
        {
            throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
        }
    }

    /// <summary>
    /// Fills rootNamespaceId and IsTeamRoot from users/get_current_account. Later calls return at
    /// once while the cached id is non-empty. Callers run it before AddPathRootHeader so that the
    /// header can carry the namespace.
    /// </summary>
    private async Task GetRootNamespaceIdIfNeedAsync(CancellationToken cancellationToken)
    {
        if (!string.IsNullOrEmpty(this.rootNamespaceId))
        {
            return;
        }

        // Refreshes the token before the account request, as the other request builders do before
        // theirs.
        await this.RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            using (var response = await HttpClientPool.Default.PostAsync(RpcApiBaseUrl + "users/get_current_account", null, this.Token, cancellationToken).ConfigureAwait(false))
            {
                await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                var content = await response.Content.ReadAsStringAsync();
                var json = System.Text.Json.JsonDocument.Parse(content).RootElement;
                // root_info carries root_namespace_id and home_namespace_id. For example, root "A"
                // with home "B" sets IsTeamRoot to true, and equal ids set it to false. If either
                // id is missing, the flag keeps its previous value.
                if (json.TryGetProperty("root_info", out var rootInfoElement))
                {
                    this.rootNamespaceId = rootInfoElement.TryGetProperty("root_namespace_id", out var rootNamespaceIdElement) ? rootNamespaceIdElement.GetString() : null;
                    var homeNamespaceId = rootInfoElement.TryGetProperty("home_namespace_id", out var homeNamespaceIdElement) ? homeNamespaceIdElement.GetString() : null;
                    if (this.rootNamespaceId != null && homeNamespaceId != null)
                    {
                        this.IsTeamRoot = this.rootNamespaceId != homeNamespaceId;
                    }
                }
                else
                {
                    // Without root_info the id stays null. Requests then go out with no path-root
                    // header, and the next call asks the account again.
                    this.rootNamespaceId = null;
                }
            }
        }
        catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
        {
            throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
        }

    }

    /// <summary>
    /// Scopes a request to the cached namespace by adding Dropbox-API-Path-Root with a JSON value
    /// such as {".tag": "root", "root": "&lt;id&gt;"}. With no id, the request is left unchanged
    /// and addresses the default root. The argument is returned so the call can be chained.
    /// </summary>
    private HttpRequestMessage AddPathRootHeader(HttpRequestMessage request, string rootNamespaceId)
    {
        if (!string.IsNullOrEmpty(rootNamespaceId))
        {
            request.Headers.Add("Dropbox-API-Path-Root", "{\".tag\": \"root\", \"root\": \"" + rootNamespaceId + "\"}");
        }
        return request;
    }

    /// <summary>
    /// Adds the same header to upload content. PostAsync with a token takes content rather than a
    /// request message, so the header has to sit on the content headers.
    /// </summary>
    private HttpProgressContent AddPathRootHeader(HttpProgressContent progressContent, string rootNamespaceId)
    {
        if (!string.IsNullOrEmpty(rootNamespaceId))
        {
            progressContent.Headers.Add("Dropbox-API-Path-Root", "{\".tag\": \"root\", \"root\": \"" + rootNamespaceId + "\"}");
        }
        return progressContent;
    }

    /// <summary>
    /// Variant for the empty text bodies sent to start and finish an upload session.
    /// </summary>
    private StringContent AddPathRootHeader(StringContent content, string rootNamespaceId)
    {
        if (!string.IsNullOrEmpty(rootNamespaceId))
        {
            content.Headers.Add("Dropbox-API-Path-Root", "{\".tag\": \"root\", \"root\": \"" + rootNamespaceId + "\"}");
        }
        return content;
    }

    /// <summary>
    /// Decides whether file locking is available. It returns true only when account_type's .tag
    /// equals "business", ignoring case, and the account JSON has a team property. A missing field,
    /// a non-string tag or an unparsable body gives false, while HTTP errors still throw. Each call
    /// makes a fresh account request; nothing is cached.
    /// </summary>
    private async Task<bool> CanUseFileLockAsync(CancellationToken cancellationToken)
    {
        using (var request = new HttpRequestMessage(HttpMethod.Post, this.RpcApiBaseUrl + "users/get_current_account"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);

            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);

                    using (var json = await response.Content.ReadFromJsonAsync<System.Text.Json.JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false))
                    {
                        if (json is null) return false;
                        var json2 = json.RootElement;
                        if (!json2.TryGetProperty("account_type", out var accountTypeElement) || !accountTypeElement.TryGetProperty(".tag", out var accountTypeValueElement))
                        {
                            return false;
                        }
                        if (accountTypeValueElement.ValueKind != System.Text.Json.JsonValueKind.String)
                        {
                            return false;
                        }
                        if (!string.Equals(accountTypeValueElement.GetString(), "business", StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }

                        // Only the presence of team is checked; its contents are not read.
                        if (!json2.TryGetProperty("team", out var _))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            catch (System.Text.Json.JsonException)
            {
                return false;
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
        }
    }

    /// <summary>
    /// Returns silently on a 2xx status. A JSON error body becomes a DropboxException carrying the
    /// parsed DropboxError and the HTTP status. Non-JSON errors fall through to
    /// EnsureSuccessStatusCode, which throws HttpRequestException.
    /// </summary>
    private async Task ThrowIfErrorResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        if (response.IsSuccessStatusCode)
        {
            return;
        }

        // The null-conditional chain treats a missing body or content type as non-JSON.
        if (response.Content?.Headers?.ContentType?.MediaType?.Equals("application/json", StringComparison.OrdinalIgnoreCase) == true)
        {
            using (var error = await response.Content.ReadFromJsonAsync<System.Text.Json.JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false))
            {
                DropboxError dbError = null;
                try
                {
                    dbError = System.Text.Json.JsonSerializer.Deserialize<DropboxError>(error);
                    dbError.Status = (int)response.StatusCode;
                    dbError.FillUserMessageFromErrorSummaryIfEmpty();
                }
                catch (Exception ex)
                {
                    // Any failure to map the body ends here, including a null result from
                    // Deserialize, because setting Status on null throws. The exception then
                    // carries DropboxCode.Unknown, the status and the failure's message.
                    throw new DropboxException((int)response.StatusCode, DropboxCode.Unknown, ex.Message);
                }
                // Thrown outside the try, so the parsed error is not rewrapped as Unknown.
                throw new DropboxException(dbError);
            }
        }

        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Parses an error response the way ThrowIfErrorResponseAsync does, but returns the error
    /// instead of throwing it. A non-JSON body gives null. JSON that does not map gives a synthetic
    /// DropboxError with code Unknown and the status copied.
    /// </summary>
    private async Task<DropboxError> GetErrorFromResponse(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        if (response.Content?.Headers?.ContentType?.MediaType?.Equals("application/json", StringComparison.OrdinalIgnoreCase) == true)
        {
            using (var error = await response.Content.ReadFromJsonAsync<System.Text.Json.JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false))
            {
                DropboxError dbError;
                try
                {
                    dbError = System.Text.Json.JsonSerializer.Deserialize<DropboxError>(error);
                    dbError.Status = (int)response.StatusCode;
                    dbError.FillUserMessageFromErrorSummaryIfEmpty();
                }
                catch (Exception ex)
                {
                    return new DropboxError()
                    {
                        Status = (int)response.StatusCode,
                        ErrorSummary = "Unknown",
                        UserMessage = new UserMessage { Locale = "ja", Text = "Unknown error" },
                        Error = new ErrorDetail()
                        {
                            Code = DropboxCode.Unknown,
                        },
                    };
                }
                return dbError;
            }
        }

        return null;
    }

    /// <summary>
    /// Detects a lock conflict listed in a lock_file_batch response body. Only the first entry is
    /// inspected; it must have .tag "failure" and failure.tag "lock_conflict". For example,
    /// {"entries":[{".tag":"failure","failure":{".tag":"lock_conflict"}}]} gives true, and an empty
    /// entries array gives false.
    /// </summary>
    private async Task<bool> IsLockConflictResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        string responseContent;
        try
        {
            // Reading as a string buffers the content, so ThrowIfErrorResponseAsync can still
            // parse it afterwards. A body that cannot be read counts as no conflict.
            responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            return false;
        }

        try
        {
            using var json = System.Text.Json.JsonDocument.Parse(responseContent);
            var root = json.RootElement;

            if (!root.TryGetProperty("entries", out var entriesElement) ||
                entriesElement.ValueKind != System.Text.Json.JsonValueKind.Array ||
                entriesElement.GetArrayLength() == 0)
            {
                return false;
            }

            var firstEntry = entriesElement[0];
            if (!firstEntry.TryGetProperty(".tag", out var tagElement) || tagElement.GetString() != "failure")
            {
                return false;
            }

            if (!firstEntry.TryGetProperty("failure", out var failureElement) ||
                !failureElement.TryGetProperty(".tag", out var failureTypeElement) ||
                failureTypeElement.GetString() != "lock_conflict")
            {
                return false;
            }

            return true;
        }
        catch (Exception ex) when (ex is ArgumentNullException || ex is System.Text.Json.JsonException)
        {
            return false;
        }
        catch (Exception)
        {
            throw;
        }
    }

    #region ICloudStorageClient 実装

    /// <summary>
    /// The explicit ICloudStorageClient members forward to the public Dropbox-typed methods.
    /// Parameters are cast directly, so an entry, file or directory object from another provider
    /// throws InvalidCastException, while null passes the cast and reaches the target method.
    /// </summary>
    async Task<CloudStorage.IDirectory> CloudStorage.ICloudStorageClient.GetRootDirectoryAsync(CancellationToken cancellationToken)
    {
        return await GetRootDirectoryAsync(cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IDirectory> CloudStorage.ICloudStorageClient.GetDirectoryAsync(string id, CancellationToken cancellationToken)
    {
        return await GetDirectoryAsync(id, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IDirectory> CloudStorage.ICloudStorageClient.FindDirectoryAsync(string path, CancellationToken cancellationToken)
    {
        return await FindDirectoryAsync(path, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IDirectory> CloudStorage.ICloudStorageClient.FindDirectoryAsync(string name, CloudStorage.IDirectory parent, CancellationToken cancellationToken)
    {
        return await FindDirectoryAsync(name, (DropboxDirectory)parent, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IDirectory> CloudStorage.ICloudStorageClient.FindDirectoryAsync(Uri sharedLink, CancellationToken cancellationToken)
    {
        return await FindDirectoryAsync(sharedLink, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IDirectory> CloudStorage.ICloudStorageClient.FindDirectoryAsync(Uri sharedLink, string password, CancellationToken cancellationToken)
    {
        return await FindDirectoryAsync(sharedLink, password, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IDirectory> CloudStorage.ICloudStorageClient.CreateDirectoryAsync(string name, CloudStorage.IDirectory parent, CancellationToken cancellationToken)
    {
        return await CreateDirectoryAsync(name, (DropboxDirectory)parent, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Forwards with no result return the inner task as is. The async ones await only to turn a
    /// Dropbox-typed result into the interface type, since Task&lt;T&gt; is not covariant.
    /// </summary>
    Task CloudStorage.ICloudStorageClient.DeleteDirectoryAsync(CloudStorage.IDirectory directory, CancellationToken cancellationToken)
    {
        return DeleteDirectoryAsync((DropboxDirectory)directory, cancellationToken);
    }

    async Task<CloudStorage.IDirectory> CloudStorage.ICloudStorageClient.GetParentDirectory(CloudStorage.IEntry entry, CancellationToken cancellationToken)
    {
        return await GetParentDirectory((DropboxEntry)entry, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IEntry[]> CloudStorage.ICloudStorageClient.GetEntriesAsync(CloudStorage.IDirectory directory, CancellationToken cancellationToken)
    {
        return await GetEntriesAsync((DropboxDirectory)directory, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IDirectory[]> CloudStorage.ICloudStorageClient.GetDirectoriesAsync(CloudStorage.IDirectory directory, CancellationToken cancellationToken)
    {
        return await GetDirectoriesAsync((DropboxDirectory)directory, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IFile[]> CloudStorage.ICloudStorageClient.GetFilesAsync(CloudStorage.IDirectory directory, CancellationToken cancellationToken)
    {
        return await GetFilesAsync((DropboxDirectory)directory, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IEntry> CloudStorage.ICloudStorageClient.FindEntryAsync(string path, CancellationToken cancellationToken)
    {
        return await FindEntryAsync(path, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IEntry> CloudStorage.ICloudStorageClient.FindEntryAsync(string name, CloudStorage.IDirectory parent, CancellationToken cancellationToken)
    {
        return await FindEntryAsync(name, (DropboxDirectory)parent, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IEntry> CloudStorage.ICloudStorageClient.FindEntryAsync(Uri sharedLink, CancellationToken cancellationToken)
    {
        return await FindEntryAsync(sharedLink, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IEntry> CloudStorage.ICloudStorageClient.FindEntryAsync(Uri sharedLink, string password, CancellationToken cancellationToken)
    {
        return await FindEntryAsync(sharedLink, password, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IFile> CloudStorage.ICloudStorageClient.GetFileAsync(string id, CancellationToken cancellationToken)
    {
        return await GetFileAsync(id, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IFile> CloudStorage.ICloudStorageClient.FindFileAsync(string path, CancellationToken cancellationToken)
    {
        return await FindFileAsync(path, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IFile> CloudStorage.ICloudStorageClient.FindFileAsync(string name, CloudStorage.IDirectory parent, CancellationToken cancellationToken)
    {
        return await FindFileAsync(name, (DropboxDirectory)parent, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IFile> CloudStorage.ICloudStorageClient.FindFileAsync(Uri sharedLink, CancellationToken cancellationToken)
    {
        return await FindFileAsync(sharedLink, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IFile> CloudStorage.ICloudStorageClient.FindFileAsync(Uri sharedLink, string password, CancellationToken cancellationToken)
    {
        return await FindFileAsync(sharedLink, password, cancellationToken).ConfigureAwait(false);
    }

    Task CloudStorage.ICloudStorageClient.DeleteFileAsync(CloudStorage.IFile file, CancellationToken cancellationToken)
    {
        return DeleteFileAsync((DropboxFile)file, cancellationToken);
    }

    Task CloudStorage.ICloudStorageClient.DownloadFileAsync(CloudStorage.IFile file, string path, CancellationToken cancellationToken)
    {
        return DownloadFileAsync((DropboxFile)file, path, cancellationToken);
    }

    Task CloudStorage.ICloudStorageClient.DownloadFileAsync(CloudStorage.IFile file, string path, IHttpProgress progress, CancellationToken cancellationToken)
    {
        return DownloadFileAsync((DropboxFile)file, path, progress, cancellationToken);
    }

    async Task<CloudStorage.IFile> CloudStorage.ICloudStorageClient.UploadFileAsync(string path, string name, CloudStorage.IDirectory parent, CancellationToken cancellationToken)
    {
        return await UploadFileAsync(path, name, (DropboxDirectory)parent, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IFile> CloudStorage.ICloudStorageClient.UploadFileAsync(string path, string name, CloudStorage.IDirectory parent, IHttpProgress progress, CancellationToken cancellationToken)
    {
        return await UploadFileAsync(path, name, (DropboxDirectory)parent, progress, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IFile> CloudStorage.ICloudStorageClient.UploadFileAsync(string path, CloudStorage.IFile file, CancellationToken cancellationToken)
    {
        return await UploadFileAsync(path, (DropboxFile)file, cancellationToken).ConfigureAwait(false);
    }

    async Task<CloudStorage.IFile> CloudStorage.ICloudStorageClient.UploadFileAsync(string path, CloudStorage.IFile file, IHttpProgress progress, CancellationToken cancellationToken)
    {
        return await UploadFileAsync(path, (DropboxFile)file, progress, cancellationToken).ConfigureAwait(false);
    }

    Task CloudStorage.ICloudStorageClient.LockFileAsync(CloudStorage.IFile file, CancellationToken cancellationToken)
    {
        return LockFileAsync((DropboxFile)file, cancellationToken);
    }

    Task CloudStorage.ICloudStorageClient.UnlockFileAsync(CloudStorage.IFile file, CancellationToken cancellationToken)
    {
        return UnlockFileAsync((DropboxFile)file, cancellationToken);
    }

    #endregion

    #region ICloudStorageService 実装

    /// <summary>
    /// The service and its client are the same object, so all client state, including the cached
    /// namespace, is shared.
    /// </summary>
    CloudStorage.ICloudStorageClient CloudStorage.ICloudStorageService.GetCloudStorageClient()
    {
        return this;
    }

    #endregion

}
