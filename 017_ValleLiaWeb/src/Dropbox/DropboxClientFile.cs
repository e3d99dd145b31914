/*
 * Handles file metadata, downloads, uploads and locks. Metadata lookups follow the same request
 * pattern as folder lookups and return null for not-found or malformed paths. Downloads stream the
 * response body into a local file, by id through files/download or, for link-only files, through
 * sharing/get_shared_link_file. Uploads use one files/upload request below SessionUploadThreshold,
 * and otherwise a session of start, sequential append_v2 parts and finish. Either way, a known
 * revision is written in update mode and anything else in overwrite mode with autorename. Locking
 * runs only for business accounts with a team.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;

namespace ValleLia.Web.Dropbox;

public partial class DropboxClient
{
    /// <summary>
    /// Fetches file metadata by id, adding the "id:" prefix when absent as GetDirectoryAsync does.
    /// Unlike that method, "" and "0" are sent to the service rather than mapped to a root.
    /// </summary>
    public async Task<DropboxFile> GetFileAsync(string id, CancellationToken cancellationToken)
    {
        if (id is null)
        {
            throw new ArgumentNullException(nameof(id));
        }
        var parameters = new Dictionary<string, string>()
        {
            ["path"] = id.StartsWith("id:") ? id : "id:" + id,
        };
        await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        using (var request = new HttpRequestMessage(HttpMethod.Post, this.RpcApiBaseUrl + "files/get_metadata"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
            AddPathRootHeader(request, rootNamespaceId);
            request.Content = parameters.ToJsonContent();
            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    return await response.Content.ReadFromJsonAsync<DropboxFile>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
            catch (DropboxException ex) when (ex.ErrorSummary.StartsWith("path/not_found/") || ex.ErrorSummary.StartsWith("path/malformed_path"))
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Path-based counterpart: the normalized path goes to files/get_metadata and the body is read
    /// as DropboxFile.
    /// </summary>
    public async Task<DropboxFile> FindFileAsync(string path, CancellationToken cancellationToken)
    {
        if (path is null)
        {
            throw new ArgumentNullException(nameof(path));
        }
        var normalizedPath = NormalizePath(path);
        var parameters = new Dictionary<string, string>()
        {
            ["path"] = normalizedPath,
        };
        await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        using (var request = new HttpRequestMessage(HttpMethod.Post, this.RpcApiBaseUrl + "files/get_metadata"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
            AddPathRootHeader(request, rootNamespaceId);
            request.Content = parameters.ToJsonContent();
            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    return await response.Content.ReadFromJsonAsync<DropboxFile>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
            catch (DropboxException ex) when (ex.ErrorSummary.StartsWith("path/not_found/") || ex.ErrorSummary.StartsWith("path/malformed_path"))
            {
                return null;
            }
        }
    }

    public Task<DropboxFile> FindFileAsync(string name, DropboxDirectory parent, CancellationToken cancellationToken)
    {
        return this.FindFileAsync(Path.Combine(parent.Path, name), cancellationToken);
    }

    public Task<DropboxFile> FindFileAsync(Uri sharedLink, CancellationToken cancellationToken)
    {
        return FindFileAsync(sharedLink, null, cancellationToken);
    }

    public async Task<DropboxFile> FindFileAsync(Uri sharedLink, string password, CancellationToken cancellationToken)
    {
        return await this.FindEntryAsync(sharedLink, password, cancellationToken).ConfigureAwait(false) as DropboxFile;
    }

    public Task DownloadFileAsync(DropboxFile file, string path, CancellationToken cancellationToken)
    {
        return DownloadFileAsync(file, path, null, cancellationToken);
    }

    /// <summary>
    /// Chooses the transfer by IsLinkOnlyFile. Such files are fetched through their shared link and
    /// password; others are fetched by id.
    /// </summary>
    public async Task DownloadFileAsync(DropboxFile file, string path, IHttpProgress progress, CancellationToken cancellationToken)
    {
        if (file.IsLinkOnlyFile)
        {
            await DownloadFileFromUrlAsync(file, path, progress, cancellationToken).ConfigureAwait(false);
        }
        else
        {
            await DownloadFileFromPathAsync(file, path, progress, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Downloads by id, with the id in the Dropbox-API-Arg header and an empty GET body. The client
    /// without a timeout is used, bounded instead by the linked token source. The local file is
    /// created or truncated only after the response headers arrive.
    /// </summary>
    public async Task DownloadFileFromPathAsync(DropboxFile file, string path, IHttpProgress progress, CancellationToken cancellationToken)
    {

        var DropboxApiArg = new { path = file.Id };
        await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        using (var request = new HttpRequestMessage(HttpMethod.Get, ContentApiBaseUrl + "files/download"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            request.Headers.Add("Dropbox-API-Arg", System.Text.Json.JsonSerializer.Serialize(DropboxApiArg));
            await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
            AddPathRootHeader(request, rootNamespaceId);
            try
            {
                using (var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    // HttpCompletionOption.ResponseHeadersReadの場合、 HttpClient.Timeout (デフォルト100秒) は
                    // ファイルの内容全体の読み込みではなく、レスポンスヘッダーを読み込み終わるまでの時間に影響する
                    // .CancelAfterの有効期限は30分にした
                    linkedCancellationTokenSource.CancelAfter(1800000);
                    using (var response = await HttpClientPool.InfiniteTimeout.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linkedCancellationTokenSource.Token).ConfigureAwait(false))
                    {
                        // Error parsing uses the caller's token, not the linked one.
                        await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                        // An initial progress report is made once the headers have arrived, before
                        // any bytes are copied.
                        progress?.Report(0, -1);
                        // Registering response.Dispose on the linked token lets cancellation or
                        // the time limit abort a read blocked inside CopyToAsync. The read then
                        // fails with ObjectDisposedException.
                        using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                        using (var progressStream = new HttpProgressStream(fileStream, null, new HttpProgressWrapper(progress, response.Content.Headers.ContentLength)))
                        using (linkedCancellationTokenSource.Token.Register(response.Dispose))
                        {
                            await stream.CopyToAsync(progressStream, DefaultBufferSize, linkedCancellationTokenSource.Token).ConfigureAwait(false);
                            await progressStream.FlushAsync(linkedCancellationTokenSource.Token).ConfigureAwait(false);
                            return;
                        }
                    }
                }
            }
            catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested)
            {
                // When the caller cancelled, the ObjectDisposedException from the disposed
                // response is reported as an OperationCanceledException. When only the time limit
                // fired, this filter does not apply.
                throw new System.OperationCanceledException(cancellationToken);
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
        }
    }

    /// <summary>
    /// Downloads through a shared link. url is the link, path is the entry's RawPath within it, and
    /// link_password is added only when the entry carries one. Unlike the id-based download, no
    /// path-root header is added; the streaming, time limit and exception mapping are the same.
    /// </summary>
    public async Task DownloadFileFromUrlAsync(DropboxFile file, string path, IHttpProgress progress, CancellationToken cancellationToken)
    {

        // https://content.dropboxapi.com/2/sharing/get_shared_link_file
        var DropboxApiArg = new Dictionary<string, object>()
        {
            ["url"] = file.SharedLink,
            ["path"] = file.RawPath,
        };
        if (!string.IsNullOrEmpty(file.Password))
        {
            DropboxApiArg.Add("link_password", file.Password);
        }
        await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        using (var request = new HttpRequestMessage(HttpMethod.Get, ContentApiBaseUrl + "sharing/get_shared_link_file"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            request.Headers.Add("Dropbox-API-Arg", System.Text.Json.JsonSerializer.Serialize(DropboxApiArg));
            try
            {
                using (var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    // HttpCompletionOption.ResponseHeadersReadの場合、 HttpClient.Timeout (デフォルト100秒) は
                    // ファイルの内容全体の読み込みではなく、レスポンスヘッダーを読み込み終わるまでの時間に影響する
                    // .CancelAfterの有効期限は30分にした
                    linkedCancellationTokenSource.CancelAfter(1800000);
                    using (var response = await HttpClientPool.InfiniteTimeout.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linkedCancellationTokenSource.Token).ConfigureAwait(false))
                    {
                        await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                        progress?.Report(0, -1);
                        using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                        using (var progressStream = new HttpProgressStream(fileStream, null, new HttpProgressWrapper(progress, response.Content.Headers.ContentLength)))
                        using (linkedCancellationTokenSource.Token.Register(response.Dispose))
                        {
                            await stream.CopyToAsync(progressStream, DefaultBufferSize, linkedCancellationTokenSource.Token).ConfigureAwait(false);
                            await progressStream.FlushAsync(linkedCancellationTokenSource.Token).ConfigureAwait(false);
                            return;
                        }
                    }
                }
            }
            catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested)
            {
                throw new System.OperationCanceledException(cancellationToken);
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
        }
    }

    public Task<DropboxFile> UploadFileAsync(string path, string name, DropboxDirectory parent, CancellationToken cancellationToken)
    {
        return UploadFileAsync(path, name, parent, null, cancellationToken);
    }

    /// <summary>
    /// A 100000000-byte file is below 157286400 and goes up in one request, while a 200000000-byte
    /// file uses a session. rev is passed as null, so the file is written in overwrite mode with
    /// autorename.
    /// </summary>
    public Task<DropboxFile> UploadFileAsync(string path, string name, DropboxDirectory parent, IHttpProgress progress, CancellationToken cancellationToken)
    {
        var info = new FileInfo(path);
        // The cast to ulong matches the constant's type. A file length is never negative, so no
        // value changes.
        if ((ulong)info.Length < SessionUploadThreshold)
        {
            return UploadFileWithoutSessionAsync(path, name, null, parent, progress, cancellationToken);
        }
        else
        {
            return UploadFileWithSessionAsync(path, name, null, parent, progress, cancellationToken);
        }
    }

    public Task<DropboxFile> UploadFileAsync(string path, DropboxFile file, CancellationToken cancellationToken)
    {
        return UploadFileAsync(path, file, null, cancellationToken);
    }

    /// <summary>
    /// Replaces an existing file with the same size split. The file's Rev is passed, so the write
    /// is sent in update mode against that revision.
    /// </summary>
    public Task<DropboxFile> UploadFileAsync(string path, DropboxFile file, IHttpProgress progress, CancellationToken cancellationToken)
    {
        var info = new FileInfo(path);
        if ((ulong)info.Length < SessionUploadThreshold)
        {
            return UploadFileWithoutSessionAsync(path, file, progress, cancellationToken);
        }
        else
        {
            return UploadFileWithSessionAsync(path, file, progress, cancellationToken);
        }
    }

    /// <summary>
    /// Single-request upload: the whole file is hashed with DropboxContentHasher and the hash is
    /// sent as content_hash. The target is parent.RawPath + "/" + name.
    /// </summary>
    private async Task<DropboxFile> UploadFileWithoutSessionAsync(string path, string name, string rev, DropboxDirectory parent, IHttpProgress progress, CancellationToken cancellationToken)
    {
        using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            var hash = await DropboxContentHasher.ComputeHashAsync(fileStream, cancellationToken).ConfigureAwait(false);

            var modeParameters = new Dictionary<string, string>();

            // With a revision the mode is {".tag":"update","update":rev}; without one it is
            // {".tag":"overwrite"}. autorename is on in both cases.
            if (rev != null)
            {
                modeParameters.Add(".tag", "update");
                modeParameters.Add("update", rev);
            }
            else
            {
                modeParameters.Add(".tag", "overwrite");
            }
            var parameters = new Dictionary<string, object>
            {
                ["path"] = parent.RawPath + "/" + name,
                ["mode"] = modeParameters,
                ["autorename"] = true,
                ["mute"] = false,
                ["strict_conflict"] = false,
                ["content_hash"] = hash,
            };
            // The body streams from the same FileStream that was hashed, wrapped to report
            // progress against its length.
            using (var fileContent = new StreamContent(fileStream))
            using (var fileProgressContent = new HttpProgressContent(fileContent, new HttpProgressWrapper(progress, fileStream.Length)))
            {
                fileProgressContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                fileProgressContent.Headers.Add("Dropbox-API-Arg", JsonSerializer.Serialize(parameters));
                await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
                AddPathRootHeader(fileProgressContent, rootNamespaceId);
                try
                {
                    // The token is refreshed right before sending, after hashing has read the
                    // whole file.
                    await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
                    using (var response = await HttpClientPool.InfiniteTimeout.PostAsync(ContentApiBaseUrl + "files/upload", fileProgressContent, this.Token, cancellationToken).ConfigureAwait(false))
                    {
                        await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                        return await response.Content.ReadFromJsonAsync<DropboxFile>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
                }
            }
        }
    }

    /// <summary>
    /// Finds the parent folder from RawPath and throws InvalidOperationException if it is gone. It
    /// then re-uploads under the same name with the file's Rev.
    /// </summary>
    private async Task<DropboxFile> UploadFileWithoutSessionAsync(string path, DropboxFile file, IHttpProgress progress, CancellationToken cancellationToken)
    {
        // RawPath "/docs/a.txt" gives parent "/docs", and "/a.txt" gives "", which resolves to the
        // synthetic root.
        var parent = await this.FindDirectoryAsync(file.RawPath.Substring(0, file.RawPath.LastIndexOf('/')), cancellationToken).ConfigureAwait(false);
        if (parent == null)
        {
            throw new InvalidOperationException("Parent directory not found.");
        }
        return await UploadFileWithoutSessionAsync(path, file.Name, file.Rev, parent, progress, cancellationToken);
    }

    /// <summary>
    /// Session upload: starts a session, appends the file in parts of PartialStreamSize bytes with
    /// close set on the last part, then commits with an offset equal to the bytes sent. For
    /// 314572800 bytes, parts of 146800640 bytes go at offsets 0 and 146800640, then 20971520 bytes
    /// at 293601280 with close, and finish runs at offset 314572800.
    /// </summary>
    private async Task<DropboxFile> UploadFileWithSessionAsync(string path, string name, string rev, DropboxDirectory parent, IHttpProgress progress, CancellationToken cancellationToken)
    {
        using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            try
            {
                var totalLength = fileStream.Length;
                var currentPosition = 0L;
                var sessionId = string.Empty;
                sessionId = await StartUploadSessionAsync(cancellationToken).ConfigureAwait(false);
                var hasmore = true;
                while (hasmore)
                {
                    // Offsets come from fileStream.Position, so each part upload must leave the
                    // stream just past its bytes for the next offset to be right.
                    currentPosition = fileStream.Position;
                    var length = System.Math.Min(PartialStreamSize, totalLength - currentPosition);
                    // hasmore turns false once fewer than PartialStreamSize bytes remain, which
                    // makes that part the closing one.
                    if (PartialStreamSize > length)
                    {
                        hasmore = false;
                    }
                    using (var partialStream = new PartialStream(fileStream, length, true))
                    {
                        await UploadPartAsync(sessionId, partialStream, currentPosition, totalLength, !hasmore, progress, cancellationToken).ConfigureAwait(false);
                    }
                }
                // After the loop, Position equals the total bytes appended, which finish needs as
                // its cursor offset.
                currentPosition = fileStream.Position;
                return await FinishUploadSessionAsync(sessionId, parent.RawPath + "/" + name, rev, currentPosition, totalLength, progress, cancellationToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
        }
    }

    private async Task<DropboxFile> UploadFileWithSessionAsync(string path, DropboxFile file, IHttpProgress progress, CancellationToken cancellationToken)
    {
        var parent = await this.FindDirectoryAsync(file.RawPath.Substring(0, file.RawPath.LastIndexOf('/')), cancellationToken).ConfigureAwait(false);
        if (parent == null)
        {
            throw new InvalidOperationException("Parent directory not found.");
        }
        return await UploadFileWithSessionAsync(path, file.Name, file.Rev, parent, progress, cancellationToken);
    }

    /// <summary>
    /// Opens an upload session and returns its session_id. The body is empty, and the arguments
    /// travel in Dropbox-API-Arg. The sequential session type matches the in-order appends of
    /// UploadFileWithSessionAsync. Throws when the response lacks session_id.
    /// </summary>
    private async Task<string> StartUploadSessionAsync(CancellationToken cancellationToken)
    {
        // https://www.dropbox.com/developers/documentation/http/documentation#files-upload_session-start
        var parameters = new
        {
            close = false,
            session_type = "sequential",
        };
        using (var content = new StringContent(string.Empty))
        {
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/plain");
            content.Headers.ContentType.CharSet = "dropbox-cors-hack";
            content.Headers.Add("Dropbox-API-Arg", JsonSerializer.Serialize(parameters));
            await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
            AddPathRootHeader(content, rootNamespaceId);
            try
            {
                await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
                using (var response = await HttpClientPool.InfiniteTimeout.PostAsync(ContentApiBaseUrl + "files/upload_session/start", content, this.Token, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    using (var json = System.Text.Json.JsonDocument.Parse(result))
                    {
                        if (json.RootElement.TryGetProperty("session_id", out var sessionIdElement))
                        {
                            return sessionIdElement.GetString();
                        }
                        throw new Exception("The 'session_id' property was not found in the response.");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Commits the session to uploadPath. The cursor offset is the total number of bytes appended,
    /// and the mode follows the same rev rule as single uploads. Returns the metadata of the
    /// written file.
    /// </summary>
    private async Task<DropboxFile> FinishUploadSessionAsync(string session, string uploadPath, string rev, long currentPosition, long totalLength, IHttpProgress progress, CancellationToken cancellationToken)
    {
        using (var content = new StringContent(string.Empty))
        {
            var modeParameters = new Dictionary<string, string>();
            if (rev != null)
            {
                modeParameters.Add(".tag", "update");
                modeParameters.Add("update", rev);
            }
            else
            {
                modeParameters.Add(".tag", "overwrite");
            }
            // https://www.dropbox.com/developers/documentation/http/documentation#files-upload_session-finish
            var parameters = new
            {
                commit = new
                {
                    path = uploadPath,
                    mode = modeParameters,
                    autorename = true,
                    mute = false,
                    strict_conflict = false,
                },
                cursor = new
                {
                    offset = currentPosition,
                    session_id = session,
                },
            };
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/plain");
            content.Headers.ContentType.CharSet = "dropbox-cors-hack";
            content.Headers.Add("Dropbox-API-Arg", JsonSerializer.Serialize(parameters));
            await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
            AddPathRootHeader(content, rootNamespaceId);
            try
            {
                await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
                using (var progressContent = new HttpProgressContent(content, new HttpProgressWrapper(progress, currentPosition, totalLength)))
                using (var response = await HttpClientPool.InfiniteTimeout.PostAsync(ContentApiBaseUrl + "files/upload_session/finish", progressContent, this.Token, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    return await response.Content.ReadFromJsonAsync<DropboxFile>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Appends one part at offset currentPosition with its own content_hash computed over that
    /// part. close is set on the last part so that the session is closed before finish.
    /// </summary>
    private async Task UploadPartAsync(string session, PartialStream partialStream, long currentPosition, long totalLength, bool IsLastPart, IHttpProgress progress, CancellationToken cancellationToken)
    {
        using (var content = new StreamContent(partialStream))
        {
            var hash = await DropboxContentHasher.ComputeHashAsync(partialStream, cancellationToken).ConfigureAwait(false);

            // https://www.dropbox.com/developers/documentation/http/documentation#files-upload_session-append_v2
            var parameters = new
            {
                close = IsLastPart,
                cursor = new
                {
                    offset = currentPosition,
                    session_id = session,
                },
                content_hash = hash,
            };
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            content.Headers.Add("Dropbox-API-Arg", JsonSerializer.Serialize(parameters));
            try
            {
                await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
                using (var progressContent = (new HttpProgressContent(content, new HttpProgressWrapper(progress, currentPosition, totalLength))))
                using (var response = await HttpClientPool.InfiniteTimeout.PostAsync(ContentApiBaseUrl + "files/upload_session/append_v2", progressContent, this.Token, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Locks one file by id through lock_file_batch. For accounts without business locking it
    /// returns without locking and without error. A conflict listed in the response body throws
    /// DropboxException with DropboxCode.LockConflict and status 200, before the status check runs.
    /// </summary>
    public async Task LockFileAsync(DropboxFile file, CancellationToken cancellationToken)
    {
        if (!await CanUseFileLockAsync(cancellationToken).ConfigureAwait(false))
        {
            return;
        }

        // https://www.dropbox.com/developers/documentation/http/documentation#files-lock_file_batch
        var LockFileArg = new
        {
            entries = new[] { new { path = file.Id } }
        };
        // https://www.dropbox.com/developers/documentation/http/documentation#files-lock_file
        using (var request = new HttpRequestMessage(HttpMethod.Post, RpcApiBaseUrl + "files/lock_file_batch"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
            AddPathRootHeader(request, rootNamespaceId);
            // The batch holds a single entry, which is why IsLockConflictResponseAsync reads only
            // the first one.
            request.Content = LockFileArg.ToJsonContent();
            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    if (await this.IsLockConflictResponseAsync(response, cancellationToken).ConfigureAwait(false))
                    {
                        throw new DropboxException(200, DropboxCode.LockConflict, Properties.Resources.CloudErrorMessage02);
                    }
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    return;
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
        }
    }

    /// <summary>
    /// Counterpart of LockFileAsync using unlock_file_batch. Per-entry failures in a successful
    /// response are not examined.
    /// </summary>
    public async Task UnlockFileAsync(DropboxFile file, CancellationToken cancellationToken)
    {
        if (!await CanUseFileLockAsync(cancellationToken).ConfigureAwait(false))
        {
            return;
        }

        // https://www.dropbox.com/developers/documentation/http/documentation#files-unlock_file_batch
        var LockFileArg = new
        {
            entries = new[] { new { path = file.Id } }
        };
        // https://www.dropbox.com/developers/documentation/http/documentation#files-unlock_file_batch
        using (var request = new HttpRequestMessage(HttpMethod.Post, RpcApiBaseUrl + "files/unlock_file_batch"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
            AddPathRootHeader(request, rootNamespaceId);
            request.Content = LockFileArg.ToJsonContent();
            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    return;
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
        }
    }
}
