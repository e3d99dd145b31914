/*
 * Creates and deletes Dropbox folders and files through the service's RPC endpoints. Each public
 * method builds a parameter dictionary and passes it to PostRpcAsync. PostRpcAsync posts the
 * parameters as JSON with authorization and path-root headers, turns error replies into
 * exceptions, and returns the parsed reply, which the caller must dispose. Deletions address an
 * entry by its id, not its path.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.Json;

namespace ValleLia.Web.Dropbox;

public partial class DropboxClient
{
    /// <summary>
    /// Makes the folder name under parent (files/create_folder_v2) and returns it. A name already
    /// taken fails with the service's conflict error.
    /// </summary>
    public async Task<DropboxDirectory> CreateDirectoryAsync(string name, DropboxDirectory parent, CancellationToken cancellationToken)
    {
        if (name is null)
        {
            throw new ArgumentNullException(nameof(name));
        }
        if (parent is null)
        {
            throw new ArgumentNullException(nameof(parent));
        }
        // The path joins the parent's RawPath and the name with a slash, so "/Photos" and "Trips"
        // give "/Photos/Trips"; autorename false makes a clash fail instead of picking another
        // name.
        var parameters = new Dictionary<string, object>
        {
            ["path"] = parent.RawPath + "/" + name,
            ["autorename"] = false,
        };
        using var metadata = await PostRpcAsync("files/create_folder_v2", parameters, cancellationToken).ConfigureAwait(false);
        // Only the reply's "metadata" object becomes the DropboxDirectory, and it is read before
        // the using disposes the document.
        return metadata.RootElement.GetProperty("metadata").Deserialize<DropboxDirectory>(JsonSerializerGlobal.DefaultOptions);
    }

    /// <summary>
    /// Deletes the folder with all it holds (files/delete_v2).
    /// </summary>
    public Task DeleteDirectoryAsync(DropboxDirectory directory, CancellationToken cancellationToken)
        => DeleteEntryAsync(directory, cancellationToken);

    /// <summary>
    /// Deletes the file (files/delete_v2).
    /// </summary>
    public Task DeleteFileAsync(DropboxFile file, CancellationToken cancellationToken)
        => DeleteEntryAsync(file, cancellationToken);

    private async Task DeleteEntryAsync(DropboxEntry entry, CancellationToken cancellationToken)
    {
        if (entry is null)
        {
            throw new ArgumentNullException(nameof(entry));
        }
        var parameters = new Dictionary<string, object>
        {
            ["path"] = entry.Id.StartsWith("id:") ? entry.Id : "id:" + entry.Id,
        };
        // The reply is not needed, so it is disposed at once; an error reply has already thrown
        // inside PostRpcAsync.
        using var _ = await PostRpcAsync("files/delete_v2", parameters, cancellationToken).ConfigureAwait(false);
    }

    private async Task<JsonDocument> PostRpcAsync(string endpoint, Dictionary<string, object> parameters, CancellationToken cancellationToken)
    {
        // Both waits finish before the request is built, so Token and rootNamespaceId are read
        // only after they complete.
        await GetRootNamespaceIdIfNeedAsync(cancellationToken).ConfigureAwait(false);
        await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
        using (var request = new HttpRequestMessage(HttpMethod.Post, RpcApiBaseUrl + endpoint))
        {
            request.AddOAuth2AuthorizationHeader(this.Token);
            AddPathRootHeader(request, rootNamespaceId);
            request.Content = parameters.ToJsonContent();
            try
            {
                using (var response = await HttpClientPool.Default.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                    return await response.Content.ReadFromJsonAsync<JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
            }
        }
    }
}
