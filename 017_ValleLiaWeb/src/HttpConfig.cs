using System;

namespace ValleLia.Web
{
    /// <summary>
    /// Timeouts of the web clients' requests.
    /// </summary>
    public static class HttpConfig
    {
        /// <summary>
        /// Time allowed to an ordinary API request (the pool's default client).
        /// </summary>
        public static TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Time allowed to a download that is read whole before it is used.
        /// </summary>
        public static TimeSpan DownloadTimeout { get; set; } = TimeSpan.FromMinutes(10);
    }
}
