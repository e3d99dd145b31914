// Stand-in: the BIMcloud server is not available here (see the class comment).
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Tools
{
    /// <summary>
    /// BIMcloud のクライアントの代わり（plain stand-in）。BIMcloud のポータル／BLOBサーバーの
    /// やり取りは手元に無いため、サインインは常に失敗し、サインインが要る操作は
    /// AuthenticationRequiredError の BimCloudPortalServerException を投げる。
    /// </summary>
    public class BimCloudClient
    {
        private const string NotAvailableMessage = "BIMcloud server is not available here.";
        private Uri server;
        private readonly IWebProxy proxy;

        public BimCloudClient(Uri server, IWebProxy proxy)
        {
            this.server = server;
            this.proxy = proxy;
        }

        /// <summary>サーバーのURLを文字列で渡すとき（読めないURLは null）</summary>
        public BimCloudClient(string serverUrl, IWebProxy proxy)
        {
            // Only absolute URLs are accepted; a relative URL also leaves server null.
            Uri.TryCreate(serverUrl, UriKind.Absolute, out this.server);
            this.proxy = proxy;
        }

        /// <summary>サーバーの場所</summary>
        public Uri Server { get { return server; } }

        /// <summary>サインインする（サーバーが無いので常に false）</summary>
        public bool Login(string account, string password)
        {
            // The account and password are not checked or kept.
            return false;
        }

        /// <summary>
        /// The directory and file queries throw the exception from NotSignedIn rather than
        /// returning empty results.
        /// </summary>
        public BimCloudDirectoryEntry GetRootDirectoryEntry() { throw NotSignedIn(); }
        public BimCloudEntry[] GetEntries() { throw NotSignedIn(); }
        public BimCloudEntry[] GetEntries(BimCloudDirectoryEntry directory) { throw NotSignedIn(); }
        public BimCloudDirectoryEntry GetDirectoryEntryFromPath(string path) { throw NotSignedIn(); }
        public BimCloudFileEntry GetFileEntryFromPath(string path) { throw NotSignedIn(); }

        /// <summary>
        /// The upload and download methods do not throw when called; they return a task that is
        /// already faulted, so the exception comes up when the task is awaited.
        /// </summary>
        public Task UploadFileAsync(BimCloudDirectoryEntry directory, string filePath, CancellationToken cancellationToken)
        {
            return Failed();
        }

        public Task DownloadFileAsync(BimCloudFileEntry file, string directory, CancellationToken cancellationToken)
        {
            return Failed();
        }

        private static BimCloudPortalServerException NotSignedIn()
        {
            // The error code is the numeric value of AuthenticationRequiredError, so callers can
            // tell it apart from other portal errors.
            return new BimCloudPortalServerException((int)BimCloudPortalServerError.AuthenticationRequiredError, NotAvailableMessage);
        }

        private static Task Failed()
        {
            // TaskCompletionSource gives a faulted task without running any work; a Task<bool> is
            // returned as a plain Task.
            TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
            source.SetException(NotSignedIn());
            return source.Task;
        }
    }
}
