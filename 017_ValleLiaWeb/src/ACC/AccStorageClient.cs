/*
 * Lists, reads and writes one project's folders and files over a JSON:API web service, while a
 * subclass supplies the token, the token refresh and the error mapping through three abstract
 * members. Every API call goes through SendAsync, which refreshes the token first. Every folder or
 * item in a reply goes through ToEntry, which stamps it with the hub, the project and a path built
 * from its parent. Downloads read the item's tip version to find a storage object and fetch it
 * through a signed URL. Uploads create a storage object, PUT the bytes to a signed URL and
 * complete it, then post an item or a version that points at it.
 */
using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;
using ValleLia.Web.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.ACC
{
    /// <summary>
    /// The storage of one project of a hub, through the Data Management API. The root is the
    /// project, whose folders are its top folders; files are items, read through their latest
    /// version and sent through signed S3 URLs. The service keeps what it deletes as versions, so
    /// nothing is deleted from here, and paths are walked by CompatibleCloudStorageClient.
    /// </summary>
    public abstract class AccStorageClient : ICloudStorageClient
    {
        /// <summary>
        /// Ends with a slash, so every endpoint is appended without a leading one, as in
        /// ProjectUrl.
        /// </summary>
        private const string ApiBaseUrl = "https://developer.api.autodesk.com/";

        private const string JsonApiMediaType = "application/vnd.api+json";

        /// <summary>
        /// Buffer size passed to CopyToAsync when a download is written to disk.
        /// </summary>
        private const int DefaultBufferSize = 81920;

        /// <summary>
        /// Get the hub id.
        /// </summary>
        public string HubId { get; }

        /// <summary>
        /// Get the project id.
        /// </summary>
        public string ProjectId { get; }

        /// <summary>
        /// Sent with every SendAsync call and read only after RefreshTokenIfNeededAsync has run, so
        /// a subclass must have it current by then.
        /// </summary>
        protected abstract OAuth2Token Token { get; }

        /// <summary>
        /// Awaited at the start of every SendAsync call, before the request is built.
        /// </summary>
        protected abstract Task RefreshTokenIfNeededAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Called on every reply that SendAsync does not turn into null. It must throw for a
        /// failure status, because SendAsync then goes on to read the body as JSON.
        /// </summary>
        protected abstract Task ThrowIfErrorResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken);

        /// <summary>
        /// Both ids are required; a null for either throws ArgumentNullException. They are placed
        /// into every URL unescaped.
        /// </summary>
        protected AccStorageClient(string hubId, string projectId)
        {
            HubId = hubId ?? throw new ArgumentNullException(nameof(hubId));
            ProjectId = projectId ?? throw new ArgumentNullException(nameof(projectId));
        }

        /// <summary>
        /// Combines AccClient.Key with the hub and project ids, so each project of a hub gets its
        /// own storage key.
        /// </summary>
        public string CloudStorageKey => CloudStorageManager.GetCloudStorageKey(AccClient.Key, HubId, ProjectId);

        /// <summary>
        /// Agrees with LockFileAsync and UnlockFileAsync, which both throw NotSupportedException.
        /// </summary>
        public bool SupportsLock => false;

        /// <summary>
        /// The path and shared-link overloads of FindEntryAsync, FindDirectoryAsync and
        /// FindFileAsync all throw, so callers must look up a path one name at a time under a
        /// parent.
        /// </summary>
        public bool SupportsFindPath => false;

        public bool SupportsFindSharedLink => false;

        /// <summary>
        /// Base of every data/v1 call for this project. The trailing slash lets 'folders/...',
        /// 'items/...', 'storage' and 'versions' be appended directly; only the top-folder list
        /// uses the project/v1 path instead.
        /// </summary>
        private string ProjectUrl => $"{ApiBaseUrl}data/v1/projects/{ProjectId}/";

        #region Requests

        /// <summary>
        /// Returns the parsed reply, which the caller must dispose, or null only when a GET is
        /// answered with 404. Lookups therefore see a missing folder or item as null, while a
        /// failed POST always throws. A body is serialized by its runtime type, which is what lets
        /// callers pass anonymous objects.
        /// </summary>
        private async Task<JsonDocument> SendAsync(HttpMethod method, string url, object body, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
            using (var request = new HttpRequestMessage(method, url))
            {
                if (body != null)
                {
                    // The content is labelled with the JSON:API media type rather than plain JSON.
                    request.Content = JsonContent.Create(body, body.GetType(), new MediaTypeHeaderValue(JsonApiMediaType), JsonSerializerGlobal.DefaultOptions);
                }
                try
                {
                    using (var response = await HttpClientPool.Default.SendAsync(request, Token, cancellationToken).ConfigureAwait(false))
                    {
                        // Only GET maps 404 to null; a 404 on a POST goes on to
                        // ThrowIfErrorResponseAsync.
                        if (method == HttpMethod.Get && response.StatusCode == HttpStatusCode.NotFound)
                        {
                            return null;
                        }
                        await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                        return await response.Content.ReadFromJsonAsync<JsonDocument>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested)
                {
                    // A cancellation the caller did not request comes from the HTTP client's own
                    // timeout, so it is reported as a TimeoutException. A requested cancellation
                    // passes through unchanged.
                    throw new TimeoutException(Resources.HttpRequestTimeout, ex);
                }
            }
        }

        /// <summary>
        /// A folder or an item from its JSON:API resource, filled with where it stands; other
        /// kinds give null.
        /// </summary>
        private AccEntry ToEntry(JsonElement element, IDirectory parent)
        {
            AccEntry entry;
            // The JSON:API 'type' picks the model. A resource with no 'type', or with any other
            // kind, returns null before any field is set.
            switch (element.TryGetProperty("type", out var type) ? type.GetString() : null)
            {
                case "folders":
                    entry = element.Deserialize<AccDirectory>(JsonSerializerGlobal.DefaultOptions);
                    break;
                case "items":
                    entry = element.Deserialize<AccFile>(JsonSerializerGlobal.DefaultOptions);
                    break;
                default:
                    return null;
            }
            entry.HubId = HubId;
            entry.ProjectId = ProjectId;
            // Every entry read here counts as having a parent, top folders included. Only a
            // directory without a parent is listed through topFolders in GetEntriesAsync.
            entry.HasParent = true;
            // No permission data is read from the resource; every entry is reported as readable
            // and writable.
            entry.CanRead = true;
            entry.CanWrite = true;
            // Example: parent path '\Plans' and name 'A.dwg' give '\Plans\A.dwg'. With a null
            // parent, or a parent whose path is '\', TrimEnd leaves an empty string, so the result
            // is '\A.dwg'.
            var parentPath = parent?.Path ?? @"\";
            entry.Path = parentPath.TrimEnd('\\') + @"\" + entry.Name;
            return entry;
        }

        /// <summary>
        /// Gives the bucket and object name used in OSS URLs. Example:
        /// '.../buckets/B1/objects/a%20b?x=1' keeps 'B1/objects/a%20b' once the marker and the
        /// query are cut, and yields ('B1', 'a b'). An urn 'x:y:B1/a' keeps 'B1/a' after the last
        /// colon and yields ('B1', 'a').
        /// </summary>
        private static (string Bucket, string Object) SplitStorageId(string storageId)
        {
            // "urn:adsk.objects:os.object:BUCKET/OBJECT", or the OSS address ending in
            // ".../buckets/BUCKET/objects/OBJECT".
            var marker = "/buckets/";
            var index = storageId.IndexOf(marker, StringComparison.Ordinal);
            if (index >= 0)
            {
                var rest = storageId.Substring(index + marker.Length).Split('?')[0];
                var parts = rest.Split(new[] { "/objects/" }, 2, StringSplitOptions.None);
                // The object name is unescaped because callers escape it again when they build the
                // signed URL; without this, an already escaped name would be escaped twice.
                return (parts[0], Uri.UnescapeDataString(parts[1]));
            }
            // The urn form needs a '/' after the last colon. Without one, IndexOf gives -1 and
            // Substring throws ArgumentOutOfRangeException.
            var key = storageId.Substring(storageId.LastIndexOf(':') + 1);
            var slash = key.IndexOf('/');
            return (key.Substring(0, slash), key.Substring(slash + 1));
        }
        #endregion

        #region Entries

        public Task<IEntry> FindEntryAsync(string path, CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// Lists every page of the parent and returns the first name that matches ignoring case, or
        /// null. Folders and items are searched together, and each lookup costs a full listing.
        /// </summary>
        public async Task<IEntry> FindEntryAsync(string name, IDirectory parent, CancellationToken cancellationToken)
            => (await GetEntriesAsync(parent, cancellationToken).ConfigureAwait(false))
                .FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));

        public Task<IEntry> FindEntryAsync(Uri sharedLink, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<IEntry> FindEntryAsync(Uri sharedLink, string password, CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// The project's top folders under the root, else the folder's contents, all pages.
        /// </summary>
        public async Task<IEntry[]> GetEntriesAsync(IDirectory directory, CancellationToken cancellationToken)
        {
            if (directory == null)
            {
                throw new ArgumentNullException(nameof(directory));
            }
            var entries = new List<IEntry>();
            // Children of the root come from the hub's topFolders endpoint; any other folder is
            // listed through its escaped id.
            var url = directory.HasParent
                ? $"{ProjectUrl}folders/{Uri.EscapeDataString(directory.Id)}/contents"
                : $"{ApiBaseUrl}project/v1/hubs/{HubId}/projects/{ProjectId}/topFolders";
            // Pages are followed until a reply has no 'links.next' object with an href. Each next
            // href is used exactly as given.
            while (url != null)
            {
                using (var json = await SendAsync(HttpMethod.Get, url, null, cancellationToken).ConfigureAwait(false))
                {
                    // A folder that answers 404 ends the loop, so it lists as empty instead of
                    // throwing; entries from earlier pages are kept.
                    if (json == null)
                    {
                        break;
                    }
                    foreach (var element in json.RootElement.GetProperty("data").EnumerateArray())
                    {
                        // Children take the listed directory's path as their parent path.
                        // Resources that are neither folders nor items are dropped.
                        var entry = ToEntry(element, directory);
                        if (entry != null)
                        {
                            entries.Add(entry);
                        }
                    }
                    url = json.RootElement.TryGetProperty("links", out var links)
                        && links.TryGetProperty("next", out var next)
                        && next.ValueKind == JsonValueKind.Object
                        && next.TryGetProperty("href", out var href)
                        ? href.GetString()
                        : null;
                }
            }
            return entries.ToArray();
        }

        /// <summary>
        /// Returns null for an entry that is not an AccEntry, or for one without a parent. An entry
        /// with no ParentId sits under the root; otherwise the parent folder is fetched, which is
        /// null if it answers 404.
        /// </summary>
        public async Task<IDirectory> GetParentDirectory(IEntry entry, CancellationToken cancellationToken)
        {
            var accEntry = entry as AccEntry;
            if (accEntry == null || !accEntry.HasParent)
            {
                return null;
            }
            var parentId = accEntry.ParentId;
            return string.IsNullOrEmpty(parentId)
                ? await GetRootDirectoryAsync(cancellationToken).ConfigureAwait(false)
                : await GetDirectoryAsync(parentId, cancellationToken).ConfigureAwait(false);
        }
        #endregion

        #region Directories

        /// <summary>
        /// The project itself, which holds the top folders.
        /// </summary>
        public Task<IDirectory> GetRootDirectoryAsync(CancellationToken cancellationToken)
            => Task.FromResult<IDirectory>(AccDirectory.CreateDummyDirectory(ProjectId, "", false, null, @"\"));

        /// <summary>
        /// The project id stands for the root and is answered without a request. Any other id is
        /// fetched as a folder; the result is null on 404 or when the resource is not a folder.
        /// Since no parent is passed to ToEntry, the path is just '\' plus the folder's name.
        /// </summary>
        public async Task<IDirectory> GetDirectoryAsync(string id, CancellationToken cancellationToken)
        {
            if (id == ProjectId)
            {
                return await GetRootDirectoryAsync(cancellationToken).ConfigureAwait(false);
            }
            using (var json = await SendAsync(HttpMethod.Get, $"{ProjectUrl}folders/{Uri.EscapeDataString(id)}", null, cancellationToken).ConfigureAwait(false))
            {
                return json == null ? null : ToEntry(json.RootElement.GetProperty("data"), null) as IDirectory;
            }
        }

        public Task<IDirectory> FindDirectoryAsync(string path, CancellationToken cancellationToken) => throw new NotSupportedException();

        public async Task<IDirectory> FindDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken)
            => await FindEntryAsync(name, parent, cancellationToken).ConfigureAwait(false) as IDirectory;

        public Task<IDirectory> FindDirectoryAsync(Uri sharedLink, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<IDirectory> FindDirectoryAsync(Uri sharedLink, string password, CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// Posts a new folder under parent.Id with the folder extension type, then returns it with
        /// a path under parent. parent must not be null, because its Id is read while the body is
        /// built.
        /// </summary>
        public async Task<IDirectory> CreateDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken)
        {
            var body = new
            {
                jsonapi = new { version = "1.0" },
                data = new
                {
                    type = "folders",
                    attributes = new { name, extension = new { type = "folders:autodesk.bim360:Folder", version = "1.0" } },
                    relationships = new { parent = new { data = new { type = "folders", id = parent.Id } } },
                },
            };
            using (var json = await SendAsync(HttpMethod.Post, $"{ProjectUrl}folders", body, cancellationToken).ConfigureAwait(false))
            {
                return ToEntry(json.RootElement.GetProperty("data"), parent) as IDirectory;
            }
        }

        public Task DeleteDirectoryAsync(IDirectory directory, CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// Filters one full listing by type, as GetFilesAsync does.
        /// </summary>
        public async Task<IDirectory[]> GetDirectoriesAsync(IDirectory directory, CancellationToken cancellationToken)
            => (await GetEntriesAsync(directory, cancellationToken).ConfigureAwait(false)).OfType<IDirectory>().ToArray();
        #endregion

        #region Files

        public async Task<IFile[]> GetFilesAsync(IDirectory directory, CancellationToken cancellationToken)
            => (await GetEntriesAsync(directory, cancellationToken).ConfigureAwait(false)).OfType<IFile>().ToArray();

        /// <summary>
        /// Null when the item answers 404 or the resource is not an item. No parent is known here,
        /// so the path is '\' plus the name.
        /// </summary>
        public async Task<IFile> GetFileAsync(string id, CancellationToken cancellationToken)
        {
            using (var json = await SendAsync(HttpMethod.Get, $"{ProjectUrl}items/{Uri.EscapeDataString(id)}", null, cancellationToken).ConfigureAwait(false))
            {
                return json == null ? null : ToEntry(json.RootElement.GetProperty("data"), null) as IFile;
            }
        }

        public Task<IFile> FindFileAsync(string path, CancellationToken cancellationToken) => throw new NotSupportedException();

        public async Task<IFile> FindFileAsync(string name, IDirectory parent, CancellationToken cancellationToken)
            => await FindEntryAsync(name, parent, cancellationToken).ConfigureAwait(false) as IFile;

        public Task<IFile> FindFileAsync(Uri sharedLink, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<IFile> FindFileAsync(Uri sharedLink, string password, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task DeleteFileAsync(IFile file, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task DownloadFileAsync(IFile file, string path, CancellationToken cancellationToken)
            => DownloadFileAsync(file, path, null, cancellationToken);

        /// <summary>
        /// Reads the storage of the item's latest version through a signed download URL.
        /// </summary>
        public async Task DownloadFileAsync(IFile file, string path, IHttpProgress progress, CancellationToken cancellationToken)
        {
            string storageId;
            // The tip is the item's latest version; its storage relationship names the object that
            // holds the bytes.
            using (var tip = await SendAsync(HttpMethod.Get, $"{ProjectUrl}items/{Uri.EscapeDataString(file.Id)}/tip", null, cancellationToken).ConfigureAwait(false))
            {
                storageId = tip.RootElement.GetProperty("data").GetProperty("relationships").GetProperty("storage").GetProperty("data").GetProperty("id").GetString();
            }
            // The bucket and the unescaped object name select the object whose signed download URL
            // is requested next.
            var (bucket, name) = SplitStorageId(storageId);
            string url;
            using (var signed = await SendAsync(HttpMethod.Get, $"{ApiBaseUrl}oss/v2/buckets/{bucket}/objects/{Uri.EscapeDataString(name)}/signeds3download", null, cancellationToken).ConfigureAwait(false))
            {
                url = signed.RootElement.GetProperty("url").GetString();
            }
            // The signed URL is fetched without the token, through the pool's client with no
            // timeout. Reading starts from the headers, so the body streams straight to disk
            // instead of being buffered.
            try
            {
                using (var response = await HttpClientPool.InfiniteTimeout.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    // FileMode.Create truncates any existing file at path. Progress counts bytes
                    // as they reach the file, against the reply's Content-Length, which may be
                    // null. Registering response.Dispose on the token lets a cancel stop a read
                    // that is blocked.
                    using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                    using (var progressStream = new HttpProgressStream(fileStream, null, new HttpProgressWrapper(progress, response.Content.Headers.ContentLength)))
                    using (cancellationToken.Register(response.Dispose))
                    {
                        await stream.CopyToAsync(progressStream, DefaultBufferSize, cancellationToken).ConfigureAwait(false);
                        await progressStream.FlushAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested)
            {
                // Disposing the response on cancel makes the pending read throw
                // ObjectDisposedException; it is reported as the cancellation that caused it.
                throw new OperationCanceledException(cancellationToken);
            }
        }

        public Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, CancellationToken cancellationToken)
            => UploadFileAsync(path, name, parent, null, cancellationToken);

        /// <summary>
        /// Sends the file to a new storage object of parent, then makes an item of it.
        /// </summary>
        public async Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, IHttpProgress progress, CancellationToken cancellationToken)
        {
            // The bytes are stored in the parent folder first; the item post below only links that
            // object.
            var storageId = await UploadStorageAsync(path, name, parent.Id, progress, cancellationToken).ConfigureAwait(false);
            // The tip relationship and the included version share the type 'versions' and the id
            // '1'. This ties the new item's first version to the version resource sent in the same
            // body, whose storage points at the uploaded object.
            var body = new
            {
                jsonapi = new { version = "1.0" },
                data = new
                {
                    type = "items",
                    attributes = new { displayName = name, extension = new { type = "items:autodesk.bim360:File", version = "1.0" } },
                    relationships = new
                    {
                        tip = new { data = new { type = "versions", id = "1" } },
                        parent = new { data = new { type = "folders", id = parent.Id } },
                    },
                },
                included = new[]
                {
                    new
                    {
                        type = "versions",
                        id = "1",
                        attributes = new { name, extension = new { type = "versions:autodesk.bim360:File", version = "1.0" } },
                        relationships = new { storage = new { data = new { type = "objects", id = storageId } } },
                    },
                },
            };
            using (var json = await SendAsync(HttpMethod.Post, $"{ProjectUrl}items", body, cancellationToken).ConfigureAwait(false))
            {
                // The reply's data is the new item, placed under parent's path.
                return ToEntry(json.RootElement.GetProperty("data"), parent) as IFile;
            }
        }

        public Task<IFile> UploadFileAsync(string path, IFile file, CancellationToken cancellationToken)
            => UploadFileAsync(path, file, null, cancellationToken);

        /// <summary>
        /// Sends the file as a new version of the item.
        /// </summary>
        public async Task<IFile> UploadFileAsync(string path, IFile file, IHttpProgress progress, CancellationToken cancellationToken)
        {
            // The new bytes go into the item's parent folder. For a file that is not an AccEntry,
            // the folder id is null.
            var parentId = (file as AccEntry)?.ParentId;
            var storageId = await UploadStorageAsync(path, file.Name, parentId, progress, cancellationToken).ConfigureAwait(false);
            var body = new
            {
                jsonapi = new { version = "1.0" },
                data = new
                {
                    type = "versions",
                    attributes = new { name = file.Name, extension = new { type = "versions:autodesk.bim360:File", version = "1.0" } },
                    relationships = new
                    {
                        item = new { data = new { type = "items", id = file.Id } },
                        storage = new { data = new { type = "objects", id = storageId } },
                    },
                },
            };
            // The version reply is disposed without being read.
            using (await SendAsync(HttpMethod.Post, $"{ProjectUrl}versions", body, cancellationToken).ConfigureAwait(false))
            {
            }
            // The item is read again so that the result carries its new tip; it is null if the
            // item now answers 404.
            return await GetFileAsync(file.Id, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes a storage object in the folder, sends the file to its signed URL and completes it;
        /// gives the object's id.
        /// </summary>
        private async Task<string> UploadStorageAsync(string path, string name, string folderId, IHttpProgress progress, CancellationToken cancellationToken)
        {
            // Asks the project's storage endpoint for a new object named name in folderId. The
            // reply's data.id is the storage id that an item or a version links to later.
            var body = new
            {
                jsonapi = new { version = "1.0" },
                data = new
                {
                    type = "objects",
                    attributes = new { name },
                    relationships = new { target = new { data = new { type = "folders", id = folderId } } },
                },
            };
            string storageId;
            using (var json = await SendAsync(HttpMethod.Post, $"{ProjectUrl}storage", body, cancellationToken).ConfigureAwait(false))
            {
                storageId = json.RootElement.GetProperty("data").GetProperty("id").GetString();
            }
            var (bucket, objectName) = SplitStorageId(storageId);
            // One URL serves both steps: a GET returns the signed upload URLs and an upload key,
            // and a POST with that key completes the object.
            var objectUrl = $"{ApiBaseUrl}oss/v2/buckets/{bucket}/objects/{Uri.EscapeDataString(objectName)}/signeds3upload";
            AccUploadSignedS3Url signed;
            using (var json = await SendAsync(HttpMethod.Get, objectUrl, null, cancellationToken).ConfigureAwait(false))
            {
                signed = json.RootElement.Deserialize<AccUploadSignedS3Url>(JsonSerializerGlobal.DefaultOptions);
            }
            // Only the first signed URL is used, so the whole file goes up in a single PUT.
            // Progress is measured against the local file's length.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var content = new HttpProgressContent(new StreamContent(fileStream), new HttpProgressWrapper(progress, fileStream.Length)))
            using (var response = await HttpClientPool.InfiniteTimeout.PutAsync(signed.Urls[0], content, cancellationToken).ConfigureAwait(false))
            {
                // This PUT goes straight to the signed URL without the token, so a failure
                // surfaces as HttpRequestException instead of passing through
                // ThrowIfErrorResponseAsync.
                response.EnsureSuccessStatusCode();
            }
            // The upload key from the GET identifies which upload this POST completes.
            using (var json = await SendAsync(HttpMethod.Post, objectUrl, new { uploadKey = signed.UploadKey }, cancellationToken).ConfigureAwait(false))
            {
                // The completed object is the one the storage id names; the reply only confirms it.
                json.RootElement.Deserialize<AccUploadFinish>(JsonSerializerGlobal.DefaultOptions);
            }
            return storageId;
        }

        public Task LockFileAsync(IFile file, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task UnlockFileAsync(IFile file, CancellationToken cancellationToken) => throw new NotSupportedException();
        #endregion
    }
}
