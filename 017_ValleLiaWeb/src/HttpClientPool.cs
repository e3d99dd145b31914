using System;
using System.Net;
using System.Net.Http;
using System.Threading;

namespace ValleLia.Web
{
    /// <summary>
    /// The HttpClient instances the web clients share. The handler takes the system's proxy
    /// settings (on Mono the http_proxy / https_proxy variables) when the clients are made;
    /// <see cref="Reset"/> makes new ones after those settings changed.
    /// </summary>
    public static class HttpClientPool
    {
        private static readonly object SyncRoot = new object();
        private static HttpClient defaultClient;
        private static HttpClient infiniteTimeoutClient;

        /// <summary>
        /// A client whose requests time out after <see cref="HttpConfig.DefaultTimeout"/>.
        /// </summary>
        public static HttpClient Default
        {
            get
            {
                lock (SyncRoot)
                {
                    return defaultClient ??= Create(HttpConfig.DefaultTimeout);
                }
            }
        }

        /// <summary>
        /// A client without timeout, for uploads and downloads whose length has no bound; callers
        /// bound them with their own cancellation.
        /// </summary>
        public static HttpClient InfiniteTimeout
        {
            get
            {
                lock (SyncRoot)
                {
                    return infiniteTimeoutClient ??= Create(Timeout.InfiniteTimeSpan);
                }
            }
        }

        /// <summary>
        /// Drops the clients; the next use makes new ones with the current proxy settings. Requests
        /// already running finish on the old clients.
        /// </summary>
        public static void Reset()
        {
            lock (SyncRoot)
            {
                defaultClient = null;
                infiniteTimeoutClient = null;
            }
        }

        private static HttpClient Create(TimeSpan timeout)
        {
            var handler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                UseProxy = true,
                Proxy = WebRequest.GetSystemWebProxy(),
            };
            return new HttpClient(handler) { Timeout = timeout };
        }
    }
}
