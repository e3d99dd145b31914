/*
 * Reads folders: it resolves a directory by id, by path or through a shared link, and lists a
 * folder's contents page by page. Each request makes sure the root namespace is cached, refreshes
 * the token, scopes itself with the path-root header and runs the shared error check, so service
 * errors become DropboxException. Not-found errors, and in the path-based calls malformed paths,
 * turn into null. Entries the user can neither read nor write are hidden. Lookups never fetch the
 * root: an empty id, "0" or the path "/" yields the synthetic directory from
 * DropboxDirectory.GetDummyDirectory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// The empty id selects the synthetic root built in GetDirectoryAsync.
    /// </summary>
    public Task<DropboxDirectory> GetRootDirectoryAsync(CancellationToken cancellationToken)
    {
        return this.GetDirectoryAsync(string.Empty, cancellationToken);
    }

    /// <summary>
    /// Fetches folder metadata by id: "abc" is sent as path "id:abc", and "id:abc" is sent
    /// unchanged. A null id throws, an unknown id returns null, and the body is deserialized
    /// straight to DropboxDirectory.
    /// </summary>
    public async Task<DropboxDirectory> GetDirectoryAsync(string id, CancellationToken cancellationToken)
    {
        if (id is null)
        {
            throw new ArgumentNullException(nameof(id));
        }
        // Runs before the root check so that IsTeamRoot is known when the synthetic root is built.
        await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);

        if (id == "" || id == "0")
        {
            return DropboxDirectory.GetDummyDirectory(!IsTeamRoot, true);
        }

        var parameters = new Dictionary<string, string>()
        {
            ["path"] = id.StartsWith("id:") ? id : "id:" + id,
        };
        await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        using (var request = new HttpRequestMessage(HttpMethod.Post, RpcApiBaseUrl + "files/get_metadata"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            AddPathRootHeader(request, rootNamespaceId);
            request.Content = parameters.ToJsonContent();
            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    return await response.Content.ReadFromJsonAsync<DropboxDirectory>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
            catch (DropboxException ex) when (ex.Error.Code == DropboxCode.Path && ex.ErrorSummary.StartsWith("path/not_found/"))
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Looks up a folder by path after NormalizePath. The metadata is read as the polymorphic
    /// DropboxEntry, so a path naming a file returns null. A folder the user can neither read nor
    /// write also returns null.
    /// </summary>
    public async Task<DropboxDirectory> FindDirectoryAsync(string path, CancellationToken cancellationToken)
    {
        if (path is null)
        {
            throw new ArgumentNullException(nameof(path));
        }
        await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);

        var normalizedPath = NormalizePath(path);
        // Both "" and "\" normalize to "/" and return the synthetic root without any request.
        if (normalizedPath == "/")
        {
            return DropboxDirectory.GetDummyDirectory(!this.IsTeamRoot, true);
        }
        var parameters = new Dictionary<string, string>()
        {
            ["path"] = normalizedPath,
        };
        await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        using (var request = new HttpRequestMessage(HttpMethod.Post, RpcApiBaseUrl + "files/get_metadata"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            AddPathRootHeader(request, rootNamespaceId);
            request.Content = parameters.ToJsonContent();
            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    if (await response.Content.ReadFromJsonAsync<DropboxEntry>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false) is DropboxDirectory dir)
                    {
                        if (!dir.CanRead && !dir.CanWrite)
                        {
                            return null;
                        }
                        return dir;
                    }
                    return null;
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
            catch (DropboxException ex) when (ex.ErrorSummary.StartsWith("path/not_found") || ex.ErrorSummary.StartsWith("path/malformed_path"))
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Path.Combine uses the platform separator, so on Windows "/docs" and "a" give "/docs\a".
    /// NormalizePath later turns that into "/docs/a".
    /// </summary>
    public Task<DropboxDirectory> FindDirectoryAsync(string name, DropboxDirectory parent, CancellationToken cancellationToken)
    {
        return this.FindDirectoryAsync(Path.Combine(parent.Path, name), cancellationToken);
    }

    public Task<DropboxDirectory> FindDirectoryAsync(Uri sharedLink, CancellationToken cancellationToken)
    {
        return FindDirectoryAsync(sharedLink, null, cancellationToken);
    }

    /// <summary>
    /// Resolves the link through FindEntryAsync; a link to a file yields null.
    /// </summary>
    public async Task<DropboxDirectory> FindDirectoryAsync(Uri sharedLink, string password, CancellationToken cancellationToken)
    {
        return await FindEntryAsync(sharedLink, password, cancellationToken).ConfigureAwait(false) as DropboxDirectory;
    }

    /// <summary>
    /// Finds the folder holding an entry by cutting RawPath at its last '/'. For example,
    /// "/a/b.txt" looks up "/a". "/b.txt" gives "", which normalizes to "/" and returns the
    /// synthetic root.
    /// </summary>
    public async Task<CloudStorage.IDirectory> GetParentDirectory(DropboxEntry entry, CancellationToken cancellationToken)
    {
        return await this.FindDirectoryAsync(entry.RawPath.Substring(0, entry.RawPath.LastIndexOf('/')), cancellationToken);
    }

    /// <summary>
    /// Lists a folder's children through files/list_folder, then files/list_folder/continue with
    /// the returned cursor until has_more is false. Entries with neither CanRead nor CanWrite are
    /// then dropped. Returns null when the folder has neither a path nor a usable id, or when the
    /// listing fails with a not-found or malformed-path error.
    /// </summary>
    public async Task<DropboxEntry[]> GetEntriesAsync(DropboxDirectory directory, CancellationToken cancellationToken)
    {
        if (directory is null)
        {
            throw new ArgumentNullException(nameof(directory));
        }
        await this.GetRootNamespaceIdIfNeedAsync(cancellationToken);

        // Values are typed object so that limit serializes as a JSON number.
        var parameters = new Dictionary<string, object>();
        // A non-empty Path selects listing by RawPath, with "" sent when RawPath is null.
        // Otherwise the Id is used unless it is empty or "0". The limit asks for at most 1000
        // entries per page.
        if (!string.IsNullOrEmpty(directory.Path))
        {
            parameters.Add("path", directory.RawPath is null ? string.Empty : directory.RawPath);
            parameters.Add("limit", 1000);
        }
        else if (!string.IsNullOrEmpty(directory.Id) && directory.Id != "0")
        {
            parameters.Add("path", directory.Id);
            parameters.Add("limit", 1000);
        }
        else
        {
            return null;
        }

        var entries = new List<DropboxEntry>();
        // hasMore and cursor carry the first page's paging state into the loop below.
        var hasMore = false;
        var cursor = "";
        await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        using (var request = new HttpRequestMessage(HttpMethod.Post, RpcApiBaseUrl + "files/list_folder"))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            AddPathRootHeader(request, rootNamespaceId);
            request.Content = new StringContent(JsonSerializer.Serialize(parameters), System.Text.Encoding.UTF8, "application/json");
            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    var slice = await response.Content.ReadFromJsonAsync<Box.DropboxArray<DropboxEntry>>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                    entries.AddRange(slice.Entries);
                    hasMore = slice.HasMore;
                    cursor = slice.Cursor;
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
            catch (DropboxException ex) when (ex.Error.Code == DropboxCode.Path && ex.ErrorSummary.StartsWith("path/not_found/") || ex.ErrorSummary.StartsWith("path/malformed_path"))
            {
                return null;
            }
        }

        // One dictionary is reused, and each pass overwrites cursor with the value from the
        // previous page.
        var continueParameters = new Dictionary<string, string>();
        // If the pages hold 1000, 1000 and 500 entries, one list_folder call and two continue
        // calls gather all 2500.
        while (hasMore)
        {
            continueParameters["cursor"] = cursor;
            await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
            using (var request = new HttpRequestMessage(HttpMethod.Post, RpcApiBaseUrl + "files/list_folder/continue"))
            {
                request.AddOAuth2AuthorizationHeader(this.Token);
                // Returns at once while the namespace is cached.
                await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
                AddPathRootHeader(request, rootNamespaceId);
                request.Content = new StringContent(JsonSerializer.Serialize(continueParameters), System.Text.Encoding.UTF8, "application/json");
                try
                {
                    using (var response = await HttpClientPool.Default.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                    {
                        await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                        var slice = await response.Content.ReadFromJsonAsync<Box.DropboxArray<DropboxEntry>>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                        entries.AddRange(slice.Entries);
                        hasMore = slice.HasMore;
                        cursor = slice.Cursor;
                    }
                }
                catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
                }
                catch (DropboxException ex) when (ex.Error.Code == DropboxCode.Path && ex.ErrorSummary.StartsWith("path/not_found/") || ex.ErrorSummary.StartsWith("path/malformed_path"))
                {
                    return null;
                }
            }
        }

        // Filtering comes after all pages are gathered, so the result can hold fewer entries than
        // the service listed.
        var list = new List<DropboxEntry>();
        foreach (var itm in entries)
        {
            if (itm.CanRead || itm.CanWrite)
            {
                list.Add(itm);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// GetDirectoriesAsync and GetFilesAsync filter the same listing by runtime type.
    /// </summary>
    public async Task<DropboxDirectory[]> GetDirectoriesAsync(DropboxDirectory directory, CancellationToken cancellationToken)
    {
        return (await this.GetEntriesAsync(directory, cancellationToken).ConfigureAwait(false)).OfType<DropboxDirectory>().ToArray();
    }

    public async Task<DropboxFile[]> GetFilesAsync(DropboxDirectory directory, CancellationToken cancellationToken)
    {
        return (await this.GetEntriesAsync(directory, cancellationToken).ConfigureAwait(false)).OfType<DropboxFile>().ToArray();
    }

    /// <summary>
    /// Rewrites a path to use forward slashes, one leading '/' and no trailing '/'. Null stays null
    /// and "" becomes "/". For example, "docs\a\" becomes "/docs/a". Only one trailing slash is
    /// removed, so "a//" becomes "/a/".
    /// </summary>
    protected static string NormalizePath(string beforePath)
    {
        if (beforePath == null)
        {
            return null;
        }
        if (beforePath == string.Empty)
        {
            return "/";
        }
        var path = beforePath.Replace("\\", "/");
        if (path == "/")
        {
            return path;
        }
        if (!path.StartsWith("/", StringComparison.Ordinal))
        {
            path = "/" + path;
        }
        if (path.EndsWith("/", StringComparison.Ordinal))
        {
            path = path.Substring(0, path.Length - 1);
        }
        return path;
    }

}
