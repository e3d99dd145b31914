/*
 * Read-only ICloudStorageClient for arbitrary http and https URLs, with WebFile holding each
 * file's metadata. FindFileAsync probes a URL with HEAD, falls back to GET, and returns a WebFile
 * only on status 200. DownloadFileAsync streams the body to a local file with progress reporting
 * and a 30-minute limit. Every directory, upload, delete and lock member, and the remaining
 * lookups, throw NotSupportedException. GetInstance hands out a lazily created shared instance,
 * although the public constructor still allows other instances.
 */
using ValleLia.Tools;
using ValleLia.Web.Properties;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.CloudStorage
{
    public class WebFileClient : ICloudStorageClient
    {
        #region Constants
        /// <summary>
        /// 81920 bytes, passed to CopyToAsync as the size of each buffered read and write during a
        /// download.
        /// </summary>
        private const int DefaultBufferSize = 81920;
        #endregion

        #region Variables
        /// <summary>
        /// Set lazily by GetInstance without a lock, so concurrent first calls may each create an
        /// instance; the class has no instance fields, so all instances behave the same.
        /// </summary>
        private static WebFileClient instance;
        #endregion

        #region Client
        internal static string Key => "Web";

        internal static string Name => "Web";

        public string ServiceKey => Key;

        public string ServiceName => Name;

        public string CloudStorageKey => Key;

        public bool SupportsLock => false;

        public bool SupportsFindSharedLink => true;

        /// <summary>
        /// Reports no path lookup; the path-based FindFileAsync accepts only absolute http or https
        /// URLs.
        /// </summary>
        public bool SupportsFindPath => false;

        public WebFileClient()
        {
        }

        public static WebFileClient GetInstance(SettingsProvider settingsProvider)
        {
            if (instance == null)
            {
                instance = new WebFileClient();
            }

            return instance;
        }
        #endregion

        #region Find FileAsync
        public Task<IFile> FindFileAsync(string path, CancellationToken cancellationToken)
        {
            if (Uri.TryCreate(path, UriKind.Absolute, out var uri) &&
                IsWebLink(uri))
            {
                return FindFileAsync(uri, cancellationToken);
            }
            else
            {
                return null;
            }
        }

        public Task<IFile> FindFileAsync(Uri sharedLink, CancellationToken cancellationToken) =>
            FindFileAsync(sharedLink, null, cancellationToken);

        public async Task<IFile> FindFileAsync(Uri sharedLink, string password, CancellationToken cancellationToken)
        {
            // HEAD comes first to get the headers without a body. A status other than 200 (for
            // example a server that rejects HEAD) falls through to the GET below.
            using (var request = new HttpRequestMessage(HttpMethod.Head, sharedLink))
            {
                try
                {
                    using (var response = await HttpClientPool.Default.SendAsync(
                        request,
                        HttpCompletionOption.ResponseHeadersRead,
                        cancellationToken)
                        .ConfigureAwait(false))
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            return new WebFile(sharedLink, response);
                        }
                    }
                }
                catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TimeoutException(Resources.HttpRequestTimeout, exception);
                }
            }

            // No extra timeout is set on this linked source, so it carries only the caller's
            // cancellation.
            using (var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                try
                {
                    // ResponseHeadersRead means only the headers are awaited; the body is never
                    // read and is dropped when the response is disposed.
                    using (var response = await HttpClientPool.Default.GetAsync(
                        sharedLink,
                        HttpCompletionOption.ResponseHeadersRead,
                        linkedCancellationTokenSource.Token)
                        .ConfigureAwait(false))
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            return new WebFile(sharedLink, response);
                        }
                    }
                }
                catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TimeoutException(Resources.HttpRequestTimeout, exception);
                }
            }

            // Reached only when neither HEAD nor GET returned 200.
            return null;
        }
        #endregion

        #region Actions
        public Task DownloadFileAsync(IFile file, string path, CancellationToken cancellationToken) =>
            DownloadFileAsync(file, path, null, cancellationToken);

        public async Task DownloadFileAsync(IFile file, string path, IHttpProgress progress, CancellationToken cancellationToken)
        {
            // The cast throws InvalidCastException for an IFile that is not a WebFile.
            var webFile = (WebFile)file;
            try
            {
                using (var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    // 30 * 60 * 1000 = 1,800,000 ms. The HTTP client used here has no timeout of
                    // its own, so this limit and the caller's token are the only time bounds.
                    linkedCancellationTokenSource.CancelAfter(30 * 60 * 1000); // 30 minutes
                    using (var response = await HttpClientPool.InfiniteTimeout.GetAsync(
                        webFile.Uri,
                        HttpCompletionOption.ResponseHeadersRead,
                        linkedCancellationTokenSource.Token)
                        .ConfigureAwait(false))
                    {
                        // A failure status throws before the local file is opened, so an error
                        // response creates no file at path.
                        response.EnsureSuccessStatusCode();
                        progress?.Report(0, -1);

                        // FileMode.Create truncates any existing file at path, and FileShare.None
                        // keeps others from opening it during the copy. ContentLength may be null,
                        // and that value is passed on to the progress wrapper.
                        using (var stream = await response.Content.ReadAsStreamAsync()
                            .ConfigureAwait(false))
                        using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                        using (var progressStream = new HttpProgressStream(
                            fileStream,
                            null,
                            new HttpProgressWrapper(progress, response.Content.Headers.ContentLength)))
                        using (linkedCancellationTokenSource.Token.Register(response.Dispose))
                        {
                            // The registration above disposes the response when the linked token
                            // fires, so a read stalled in this copy fails instead of hanging; the
                            // catches below translate that failure.
                            await stream.CopyToAsync(progressStream, DefaultBufferSize, linkedCancellationTokenSource.Token)
                                .ConfigureAwait(false);
                            await progressStream.FlushAsync(linkedCancellationTokenSource.Token)
                                .ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested)
            {
                // The response was disposed because the caller cancelled, so this is reported as
                // cancellation with the caller's token.
                throw new OperationCanceledException(cancellationToken);
            }
            catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                // Cancellation not requested by the caller comes from the 30-minute limit and
                // becomes a TimeoutException.
                throw new TimeoutException(Resources.HttpRequestTimeout, exception);
            }
        }
        #endregion

        #region Helpers
        public static bool IsWebLink(Uri url)
        {
            if (!url.IsAbsoluteUri)
            {
                return false;
            }

            if (url.Scheme != "http" &&
                url.Scheme != "https")
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Not Supported
        /// <summary>
        /// These members are not async, so each one throws as soon as it is called rather than
        /// returning a faulted task.
        /// </summary>
        public Task<IEntry> FindEntryAsync(string path, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IEntry> FindEntryAsync(string name, IDirectory parent, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IEntry> FindEntryAsync(Uri sharedLink, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IEntry> FindEntryAsync(Uri sharedLink, string password, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IDirectory> GetRootDirectoryAsync(CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IDirectory> GetDirectoryAsync(string id, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IDirectory> FindDirectoryAsync(string path, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IDirectory> FindDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IDirectory> FindDirectoryAsync(Uri sharedLink, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IDirectory> FindDirectoryAsync(Uri sharedLink, string password, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IDirectory> CreateDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task DeleteDirectoryAsync(IDirectory directory, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IDirectory> GetParentDirectory(IEntry entry, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IEntry[]> GetEntriesAsync(IDirectory directory, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IDirectory[]> GetDirectoriesAsync(IDirectory directory, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IFile[]> GetFilesAsync(IDirectory directory, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IFile> GetFileAsync(string id, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IFile> FindFileAsync(string name, IDirectory parent, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task DeleteFileAsync(IFile file, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, IHttpProgress progress, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IFile> UploadFileAsync(string path, IFile file, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task<IFile> UploadFileAsync(string path, IFile file, IHttpProgress progress, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task LockFileAsync(IFile file, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public Task UnlockFileAsync(IFile file, CancellationToken cancellationToken) =>
            throw new NotSupportedException();
        #endregion
    }
}
