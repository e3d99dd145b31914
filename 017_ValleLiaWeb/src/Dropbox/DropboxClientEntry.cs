/*
 * Resolves an entry that may be a file or a folder, either by path or by shared link. Path lookups
 * try FindDirectoryAsync first and fall back to FindFileAsync only when the path has no trailing
 * separator. Shared-link lookups call sharing/get_shared_link_metadata. The result keeps the link
 * password, which DownloadFileFromUrlAsync later sends, and folders are marked IsURLRoot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;

namespace ValleLia.Web.Dropbox;

public partial class DropboxClient
{
    /// <summary>
    /// "docs/" and "docs\" are folder-only and return null if no such folder exists. "docs/a.txt"
    /// first fails as a folder, because its metadata names a file, and is then fetched as a file.
    /// </summary>
    public async Task<DropboxEntry> FindEntryAsync(string path, CancellationToken cancellationToken)
    {
        if (path is null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        var IsEstimatedFile = !path.EndsWith("/", StringComparison.Ordinal) && !path.EndsWith("\\", StringComparison.Ordinal);
        var normalizedPath = NormalizePath(path);
        var dir = await FindDirectoryAsync(normalizedPath, cancellationToken).ConfigureAwait(false);
        if (dir != null)
        {
            return dir;
        }
        if (!IsEstimatedFile)
        {
            return null;
        }
        // normalizedPath has already lost its trailing slash, and FindFileAsync normalizes once
        // more without changing it.
        return await FindFileAsync(normalizedPath.TrimEnd('/'), cancellationToken).ConfigureAwait(false);
    }

    public Task<DropboxEntry> FindEntryAsync(string name, DropboxDirectory parent, CancellationToken cancellationToken)
    {
        return this.FindEntryAsync(Path.Combine(parent.Path, name), cancellationToken);
    }

    public Task<DropboxEntry> FindEntryAsync(Uri sharedLink, CancellationToken cancellationToken)
    {
        return FindEntryAsync(sharedLink, null, cancellationToken);
    }

    /// <summary>
    /// The service answers with metadata that deserializes to the matching DropboxEntry subtype for
    /// a file or a folder. The password is sent only when non-empty. A SharedLinkNotFound error
    /// returns null, and other service errors propagate.
    /// </summary>
    public async Task<DropboxEntry> FindEntryAsync(Uri sharedLink, string password, CancellationToken cancellationToken)
    {
        if (sharedLink == null)
        {
            throw new ArgumentNullException(nameof(sharedLink));
        }
        var parameters = new Dictionary<string, string>()
        {
            ["url"] = sharedLink.AbsoluteUri,
        };
        if (!string.IsNullOrEmpty(password))
        {
            parameters.Add("link_password", password);
        }

        await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        using (var request = new HttpRequestMessage(HttpMethod.Post, RpcApiBaseUrl + "sharing/get_shared_link_metadata"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
            AddPathRootHeader(request, rootNamespaceId);
            request.Content = parameters.ToJsonContent();
            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    var entry = await response.Content.ReadFromJsonAsync<DropboxEntry>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                    // Stored on the entry so that DownloadFileFromUrlAsync can repeat it as
                    // link_password.
                    if (!string.IsNullOrEmpty(password))
                    {
                        entry.Password = password;
                    }
                    // Folders reached through a link are flagged IsURLRoot.
                    if (entry is DropboxDirectory directory)
                    {
                        directory.IsURLRoot = true;
                    }
                    return entry;
                }
            }
            catch (DropboxException ex)
            {
                if (ex.Error.Code == DropboxCode.SharedLinkNotFound)
                {
                    return null;
                }
                throw;
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
        }
    }
}
