/*
 * Exposes one project's models through the generic cloud-storage interface as one flat folder. The
 * project is the only directory, and each model is a file whose content is the IFC of its latest
 * revision. Every listing and lookup goes through GetModelFilesAsync, which fetches all models and
 * all revisions and pairs them in memory, so each find or get costs two requests and scans the
 * whole project. Transfers refresh the token first and run on a client with no timeout of its own,
 * under a linked token cancelled after thirty minutes. A cancellation the caller did not request
 * becomes TimeoutException, and subclasses supply the token, its refresh and the handling of error
 * responses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;
using ValleLia.Web.Properties;

namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// An entry of a project's storage in Catenda Hub.
    /// </summary>
    public abstract class CatendaHubEntry : IEntry
    {
        /// <summary>
        /// For a file this is the model id, which downloads and revision uploads put in their URLs
        /// and parameters; for the directory it is the project id.
        /// </summary>
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public string ProjectId { get; internal set; }
        public abstract string Path { get; }
        public abstract bool HasParent { get; }
        public bool CanRead => true;
        public bool CanWrite => true;
    }

    /// <summary>
    /// The project, the one folder of its storage.
    /// </summary>
    public sealed class CatendaHubDirectory : CatendaHubEntry, IDirectory
    {
        public override string Path => @"\";
        public override bool HasParent => false;
    }

    /// <summary>
    /// A model of the project; its content is the model's latest revision.
    /// </summary>
    public sealed class CatendaHubFile : CatendaHubEntry, IFile
    {
        /// <summary>
        /// Files sit directly under the root, so the path is a backslash followed by the name; a
        /// model named A.ifc gives \A.ifc.
        /// </summary>
        public override string Path => @"\" + Name;
        public override bool HasParent => true;
        /// <summary>
        /// Taken from the model name, so it is empty when the name has no extension.
        /// </summary>
        public string Extension => System.IO.Path.GetExtension(Name);
        /// <summary>
        /// The model listing carries no byte size, so this is always null.
        /// </summary>
        public ulong? Size => null;
        /// <summary>
        /// Creation time of the latest revision; null for a model with no revisions.
        /// </summary>
        public DateTimeOffset? ModifiedAt { get; internal set; }
        /// <summary>
        /// The latest revision's id, which changes with every upload.
        /// </summary>
        public string Hash { get; internal set; }
    }

    /// <summary>
    /// The storage of one project: its models are the files of its one folder. A file is sent as
    /// a new model, or as a new revision of a model; it is read as the model's IFC. Models are not
    /// deleted or locked from here, and there are no sub-folders.
    /// </summary>
    public abstract class CatendaHubStorageClient : ICloudStorageClient
    {
        private const string CatendaApiBaseUrl = "https://api.catenda.com/v2/";

        /// <summary>
        /// Thirty minutes, the limit on a whole download or revision upload. Those calls use a
        /// client without its own timeout, so this linked cancellation is the only thing bounding
        /// them.
        /// </summary>
        private const int TransferTimeoutMilliseconds = 30 * 60 * 1000;

        public string ProjectId { get; }

        /// <summary>
        /// Read after RefreshTokenIfNeededAsync has run and passed unchanged to every request.
        /// </summary>
        protected abstract OAuth2Token? Token { get; }

        /// <summary>
        /// Awaited before each request so that Token is current when it is read.
        /// </summary>
        protected abstract Task RefreshTokenIfNeededAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Expected to throw for a failed status; callers read the body only after it returns.
        /// </summary>
        protected abstract Task ThrowIfErrorResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken);

        protected CatendaHubStorageClient(string projectId)
        {
            // A null id is rejected here because every URL and the storage key are built from it.
            ProjectId = projectId ?? throw new ArgumentNullException(nameof(projectId));
        }

        /// <summary>
        /// Combines the client key with the project id, so each project is a separate storage.
        /// </summary>
        public string CloudStorageKey => CloudStorageManager.GetCloudStorageKey(CatendaHubClient.Key, ProjectId);

        public bool SupportsLock => false;

        public bool SupportsFindPath => false;

        public bool SupportsFindSharedLink => false;

        private string ProjectUrl => $"{CatendaApiBaseUrl}projects/{ProjectId}";

        /// <summary>
        /// Refreshes the token, sends a GET to url and deserializes the JSON body as T. An
        /// OperationCanceledException while the caller has not cancelled can only come from the
        /// pooled client timing out, so it is rethrown as TimeoutException; a cancellation by the
        /// caller passes through unchanged.
        /// </summary>
        private async Task<T> GetAsync<T>(string url, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                using var response = await HttpClientPool.Default.GetAsync(url, Token, cancellationToken).ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                return await response.Content.ReadFromJsonAsync<T>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        /// <summary>
        /// Builds one file per model. For each model, the revision with the highest Version among
        /// those with a matching ModelId supplies ModifiedAt and Hash. With revisions of versions
        /// 1, 3 and 2 for a model, version 3's id becomes its Hash. A model without revisions gets
        /// null for both, and a null array from either request counts as empty. Revisions are
        /// scanned once per model, so the cost grows with models times revisions.
        /// </summary>
        private async Task<CatendaHubFile[]> GetModelFilesAsync(CancellationToken cancellationToken)
        {
            var models = await GetAsync<CatendaHubModel[]>($"{ProjectUrl}/models", cancellationToken).ConfigureAwait(false) ?? Array.Empty<CatendaHubModel>();
            var revisions = await GetAsync<CatendaHubRevision[]>($"{ProjectUrl}/revisions", cancellationToken).ConfigureAwait(false) ?? Array.Empty<CatendaHubRevision>();
            return models.Select(model =>
            {
                var latest = revisions.Where(r => r.ModelId == model.Id).OrderByDescending(r => r.Version).FirstOrDefault();
                return new CatendaHubFile { Id = model.Id, Name = model.Name, ProjectId = ProjectId, ModifiedAt = latest?.CreatedAt, Hash = latest?.Id };
            }).ToArray();
        }

        #region Entries

        /// <summary>
        /// Paths are not supported; entries are found by name in the root or by id.
        /// </summary>
        public Task<IEntry> FindEntryAsync(string path, CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// The parent is ignored and only files can be found, since the root has no sub-folders.
        /// </summary>
        public async Task<IEntry> FindEntryAsync(string name, IDirectory parent, CancellationToken cancellationToken)
            => await FindFileAsync(name, parent, cancellationToken).ConfigureAwait(false);

        public Task<IEntry> FindEntryAsync(Uri sharedLink, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<IEntry> FindEntryAsync(Uri sharedLink, string password, CancellationToken cancellationToken) => throw new NotSupportedException();

        public async Task<IEntry[]> GetEntriesAsync(IDirectory directory, CancellationToken cancellationToken)
            => await GetFilesAsync(directory, cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Every file's parent is the root, which is fetched again here; the root or any other
        /// entry gets null.
        /// </summary>
        public async Task<IDirectory> GetParentDirectory(IEntry entry, CancellationToken cancellationToken)
            => entry is CatendaHubFile ? await GetRootDirectoryAsync(cancellationToken).ConfigureAwait(false) : null;
        #endregion

        #region Directories

        /// <summary>
        /// Fetches the project only for its name. The directory's id is always ProjectId, which is
        /// what GetDirectoryAsync matches.
        /// </summary>
        public async Task<IDirectory> GetRootDirectoryAsync(CancellationToken cancellationToken)
        {
            var project = await GetAsync<CatendaHubProject>(ProjectUrl, cancellationToken).ConfigureAwait(false);
            return new CatendaHubDirectory { Id = ProjectId, Name = project?.Name, ProjectId = ProjectId };
        }

        /// <summary>
        /// Only the project id names a directory; any other id yields null without a request.
        /// </summary>
        public async Task<IDirectory> GetDirectoryAsync(string id, CancellationToken cancellationToken)
            => id == ProjectId ? await GetRootDirectoryAsync(cancellationToken).ConfigureAwait(false) : null;

        public Task<IDirectory> FindDirectoryAsync(string path, CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// With no sub-folders, a name lookup never finds one, and the result is null rather than
        /// an exception.
        /// </summary>
        public Task<IDirectory> FindDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken) => Task.FromResult<IDirectory>(null);

        public Task<IDirectory> FindDirectoryAsync(Uri sharedLink, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<IDirectory> FindDirectoryAsync(Uri sharedLink, string password, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<IDirectory> CreateDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task DeleteDirectoryAsync(IDirectory directory, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<IDirectory[]> GetDirectoriesAsync(IDirectory directory, CancellationToken cancellationToken) => Task.FromResult(Array.Empty<IDirectory>());
        #endregion

        #region Files

        /// <summary>
        /// The directory is ignored, since all models are files of the one folder.
        /// </summary>
        public async Task<IFile[]> GetFilesAsync(IDirectory directory, CancellationToken cancellationToken)
            => await GetModelFilesAsync(cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Lists every model and picks the one whose model id matches; null when none does.
        /// </summary>
        public async Task<IFile> GetFileAsync(string id, CancellationToken cancellationToken)
            => (await GetModelFilesAsync(cancellationToken).ConfigureAwait(false)).FirstOrDefault(f => f.Id == id);

        public Task<IFile> FindFileAsync(string path, CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// Names match ordinally, ignoring case; when several models match, the first in the
        /// listing wins.
        /// </summary>
        public async Task<IFile> FindFileAsync(string name, IDirectory parent, CancellationToken cancellationToken)
            => (await GetModelFilesAsync(cancellationToken).ConfigureAwait(false))
                .FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

        public Task<IFile> FindFileAsync(Uri sharedLink, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<IFile> FindFileAsync(Uri sharedLink, string password, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task DeleteFileAsync(IFile file, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task DownloadFileAsync(IFile file, string path, CancellationToken cancellationToken)
            => DownloadFileAsync(file, path, null, cancellationToken);

        /// <summary>
        /// Writes the model's IFC to path.
        /// </summary>
        public async Task DownloadFileAsync(IFile file, string path, IHttpProgress progress, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
            using var request = new HttpRequestMessage(HttpMethod.Get, $"{ProjectUrl}/models/{file.Id}");
            // Asks for the IFC form of the model, so the body streamed below is the file content
            // of its latest revision.
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/ifc"));
            try
            {
                using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // The linked token also follows the caller's token, so either the caller or the
                // thirty-minute limit can stop the transfer.
                linked.CancelAfter(TransferTimeoutMilliseconds);
                // ResponseHeadersRead returns as soon as the headers arrive, so the body streams
                // to disk instead of being buffered in memory.
                using var response = await HttpClientPool.InfiniteTimeout.SendAsync(request, Token, HttpCompletionOption.ResponseHeadersRead, linked.Token).ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, linked.Token).ConfigureAwait(false);
                using var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                // FileMode.Create truncates an existing file at path, and FileShare.None keeps
                // other handles off it while writing.
                using var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                // Progress is counted as bytes are written, against Content-Length, which is null
                // when the server sends none.
                using var progressStream = new HttpProgressStream(fileStream, null, new HttpProgressWrapper(progress, response.Content.Headers.ContentLength));
                // Disposing the response on cancellation aborts a pending read even if the stream
                // does not observe the token. The read then fails with ObjectDisposedException,
                // which the first catch turns back into a cancellation.
                using var registration = linked.Token.Register(response.Dispose);
                await stream.CopyToAsync(progressStream, CatendaHubClient.DefaultBufferSize, linked.Token).ConfigureAwait(false);
                // Flushes the progress wrapper so that the last buffered bytes reach the file
                // before the streams are disposed.
                await progressStream.FlushAsync(linked.Token).ConfigureAwait(false);
            }
            catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested)
            {
                // The caller cancelled and the read died through the disposal above, so it is
                // reported as the cancellation it is.
                throw new OperationCanceledException(cancellationToken);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                // The caller did not cancel, so the linked token fired at the thirty-minute limit.
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }

        public Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, CancellationToken cancellationToken)
            => UploadFileAsync(path, name, parent, null, cancellationToken);

        /// <summary>
        /// Makes a model named name and sends the file as its first revision.
        /// </summary>
        public async Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, IHttpProgress progress, CancellationToken cancellationToken)
        {
            await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
            CatendaHubModel model;
            try
            {
                // Creates the model with a JSON body holding only its name. The reply supplies the
                // id that the first revision is attached to.
                using var response = await HttpClientPool.Default.PostAsync($"{ProjectUrl}/models", new Dictionary<string, string> { ["name"] = name }.ToJsonContent(), Token, cancellationToken).ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, cancellationToken).ConfigureAwait(false);
                model = await response.Content.ReadFromJsonAsync<CatendaHubModel>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
            // By this point the model exists on the server, even if sending the revision fails.
            return await UploadRevisionAsync(path, model.Id, progress, cancellationToken).ConfigureAwait(false);
        }

        public Task<IFile> UploadFileAsync(string path, IFile file, CancellationToken cancellationToken)
            => UploadFileAsync(path, file, null, cancellationToken);

        /// <summary>
        /// Sends the file as a new revision of the model.
        /// </summary>
        public Task<IFile> UploadFileAsync(string path, IFile file, IHttpProgress progress, CancellationToken cancellationToken)
            => UploadRevisionAsync(path, file.Id, progress, cancellationToken);

        /// <summary>
        /// Sends the local file as the raw request body. Because the body is the file itself, the
        /// model id, file name and an empty comment travel as JSON in a header. Returns the model
        /// read back from the listing, so Hash and ModifiedAt reflect the new revision; the result
        /// is null if the model is not listed.
        /// </summary>
        private async Task<IFile> UploadRevisionAsync(string path, string modelId, IHttpProgress progress, CancellationToken cancellationToken)
        {
            // GetFileName drops the folder, so C:\work\a.ifc is sent with the file name a.ifc.
            var parameters = new Dictionary<string, string>
            {
                ["model"] = modelId,
                ["filename"] = System.IO.Path.GetFileName(path),
                ["comment"] = "",
            };
            await RefreshTokenIfNeededAsync(cancellationToken).ConfigureAwait(false);
            // FileShare.Read lets others read the file but not write to it during the send, so the
            // length taken below stays accurate.
            using var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var content = new StreamContent(fileStream);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/ifc");
            // The declared length and the progress total are both fileStream.Length, so progress
            // reaches exactly the size sent.
            content.Headers.ContentLength = fileStream.Length;
            content.Headers.Add("Bimsync-Params", JsonSerializer.Serialize(parameters, JsonSerializerGlobal.DefaultOptions));
            try
            {
                using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                linked.CancelAfter(TransferTimeoutMilliseconds);
                // Progress is reported as the content is written to the request.
                using var progressContent = new HttpProgressContent(content, new HttpProgressWrapper(progress, fileStream.Length));
                using var response = await HttpClientPool.InfiniteTimeout.PostAsync($"{ProjectUrl}/revisions", progressContent, Token, linked.Token).ConfigureAwait(false);
                await ThrowIfErrorResponseAsync(response, linked.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
            // Reads the model back with the caller's token, outside the thirty-minute limit.
            return await GetFileAsync(modelId, cancellationToken).ConfigureAwait(false);
        }

        public Task LockFileAsync(IFile file, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task UnlockFileAsync(IFile file, CancellationToken cancellationToken) => throw new NotSupportedException();
        #endregion
    }
}
